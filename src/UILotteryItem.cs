/*
 * One tile in a lottery grid: SetInfo fits the prize picture into the slot, Selected toggles a
 * mask and the object's own Animation, and SetInteractive decides whether the background takes
 * clicks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UILotteryItem : UIView
{
    [SerializeField]
    private Image background;
    [SerializeField]
    private Image mask;
    [SerializeField]
    private Image picture;
    [SerializeField]
    private Text title;

    private long id;
    private Animation anim;
    private Vector2 initSize = Vector2.zero;

    protected override void onCreate()
    {
        base.onCreate();

        // Captured once before any resize, so every later SetInfo fits to the original slot rather
        // than to the previous picture's size.
        initSize = picture.rectTransform.rect.size;

        mask.gameObject.SetActive(false);
        mask.raycastTarget = false;
        picture.raycastTarget = false;
        title.raycastTarget = false;
        anim = gameObject.GetComponent<Animation>();
    }

    protected override void onDestroy()
    {
        base.onDestroy();
    }

    public void SetInteractive(bool inter)
    {
        background.raycastTarget = inter;
    }

    public void Selected(bool selected)
    {
        mask.gameObject.SetActive(selected);
        if (selected)
        {
            anim.Play();
        }
        else
        {
            anim.Stop();
        }
    }

    public void SetInfo(long id, string title, Sprite sprite)
    {
        this.id = id;
        if (sprite != null)
        {
            picture.sprite = sprite;
            picture.type = Image.Type.Simple;

            // Fits inside the slot without enlarging: a 200x100 slot and a 400x100 texture give
            // min(0.5, 1) = 0.5, so 200x50; a null sprite leaves the old picture and size.
            float scale = Mathf.Min(Mathf.Clamp01(initSize.x / sprite.texture.width), Mathf.Clamp01(initSize.y / sprite.texture.height));

            picture.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.texture.width * scale);
            picture.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.texture.height * scale);
        }
        this.title.text = title;
    }
}
