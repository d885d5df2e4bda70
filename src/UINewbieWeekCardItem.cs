/*
 * One day's tile in a check-in row, with two SetInfo forms: one builds the reward text from a
 * CheckinBonus, the other takes ready text. Both size the icon, then pick the signed, current or
 * pending look. Both also set the ExtButton required on the object so only the current day can be
 * pressed, and route clicks to onCheckin. Update spins the highlight while it is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ExtButton))]
public class UINewbieWeekCardItem : UIView
{
    [SerializeField]
    private List<Sprite> sprites = new List<Sprite>();

    [SerializeField]
    private Image background;
    [SerializeField]
    private ExtButton btn;
    [SerializeField]
    private Image day;
    [SerializeField]
    private Text gain;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image sign;
    [SerializeField]
    private Image highlight;

    public event Action onCheckin = delegate { };

    /// <summary>
    /// Falls further each frame while the highlight is on, and drives its rotation angle.
    /// </summary>
    private float time = 0.0f;

    protected override void onCreate()
    {
        base.onCreate();
    }

    protected override void onDestroy()
    {
        base.onDestroy();
    }

    public void SetInfo(CheckinBonus bonus, bool signed, bool current, Sprite sprite)
    {
        // Joins the ItemManager name for bonus.item_id, " X " and the count.
        gain.text = SingletonBehaviour<ItemManager>.getInstance().getItemName(bonus.item_id) + " X " + string.Format("{0}", bonus.count);

        sign.enabled = signed;
        highlight.enabled = current;
        icon.sprite = sprite;
        Vector2 size = icon.rectTransform.rect.size;
        // Only the height is fitted, with no enlarging: an 80-high slot and a 160x120 texture give
        // 80/120 ≈ 0.667, so about 107x80, and the width may pass the slot.
        float scale = Mathf.Clamp01(size.y / sprite.texture.height);
        icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.texture.width * scale);
        icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.texture.height * scale);

        if (signed)
        {
            // Signed days disable the component itself so presses are ignored; current re-enables
            // it, while pending days only turn off interactable.
            GetComponent<ExtButton>().enabled = false;
            background.sprite = sprites[1];
            background.color = new Color(1, 1, 1, 0.5f);
            day.color = new Color(226.0f / 255, 66.0f / 255, 66.0f / 255, 0.5f);
            icon.color = new Color(1, 1, 1, 0.5f);
            gain.color = new Color(1, 1, 1, 0.5f);
            sign.sprite = sprites[0];
        }
        else if (current)
        {
            // An item set up before as another day can be checked in again.
            GetComponent<ExtButton>().enabled = true;
            GetComponent<ExtButton>().interactable = true;
            background.sprite = sprites[1];
            background.color = new Color(1, 1, 1, 1.0f);
            day.color = new Color(226.0f / 255, 66.0f / 255, 66.0f / 255, 1.0f);
            icon.color = new Color(1, 1, 1, 1.0f);
            gain.color = new Color(1, 1, 1, 1.0f);
        }
        else
        {
            // enabled is left as it was, so a tile set up earlier as signed stays disabled when
            // shown as pending.
            GetComponent<ExtButton>().interactable = false;
            background.sprite = sprites[1];
            background.color = new Color(1, 1, 1, 1.0f);
            day.color = new Color(226.0f / 255, 66.0f / 255, 66.0f / 255, 1.0f);
            icon.color = new Color(1, 1, 1, 1.0f);
            gain.color = new Color(1, 1, 1, 1.0f);
        }

        // One listener however often SetInfo is called for the same card.
        btn.onClick.RemoveListener(CheckinClick);
        btn.onClick.AddListener(CheckinClick);
    }

    public void SetInfo(string reward, bool signed, bool current, Sprite sprite)
    {
        gain.text = reward;

        sign.enabled = signed;
        highlight.enabled = current;
        icon.sprite = sprite;
        Vector2 size = icon.rectTransform.rect.size;
        float scale = Mathf.Clamp01(size.y / sprite.texture.height);
        icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.texture.width * scale);
        icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.texture.height * scale);

        // Unlike the bonus form, a signed day here switches the background to sprites[0] and
        // leaves the background colour unchanged.
        if (signed)
        {
            GetComponent<ExtButton>().enabled = false;
            background.sprite = sprites[0];
            icon.color = new Color(1, 1, 1, 0.5f);
        }
        else if (current)
        {
            GetComponent<ExtButton>().enabled = true;
            GetComponent<ExtButton>().interactable = true;
            background.sprite = sprites[1];
            background.color = new Color(1, 1, 1, 1.0f);
            icon.color = new Color(1, 1, 1, 1.0f);
        }
        else
        {
            GetComponent<ExtButton>().interactable = false;
            background.sprite = sprites[1];
            // Pending days in this form are drawn at half alpha, where the bonus form keeps them
            // opaque.
            background.color = new Color(1, 1, 1, 0.5f);
            icon.color = new Color(1, 1, 1, 0.5f);
        }

        btn.onClick.RemoveListener(CheckinClick);
        btn.onClick.AddListener(CheckinClick);
    }

    private void CheckinClick()
    {
        onCheckin();
    }

    void Update()
    {
        // Turns the highlight 120 degrees per second while it is enabled; time keeps counting down
        // and is never reset.
        if (highlight.enabled)
        {
            time -= Time.deltaTime;
            highlight.transform.localRotation = Quaternion.Euler(0, 0, time * 120);
        }
    }
}
