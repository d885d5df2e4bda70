/*
 * Shows one advert image for a shop and reports that shop when QuickStart is called. SetInfo
 * stores the shop id and loads the image asynchronously, destroying the loading marker once the
 * load finishes. The image is shrunk, never enlarged, to fit its rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAdItem : UIView
{
    [SerializeField]
    private Image image;

    [SerializeField]
    private GameObject loading;

    /// <summary>
    /// The default empty handler lets QuickStart raise the event without a null check.
    /// </summary>
    public event System.Action<long> onQuickStart = delegate(long shopid) { };

    private long shopid;

    public void SetInfo(long shopid, string icon)
    {
        this.shopid = shopid;

        SingletonBehaviour<FileManager>.getInstance().LoadTexture(shopid, icon, true, delegate(long id, Texture2D texture)
        {
            Destroy(loading);

            if (texture != null)
            {
                image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                image.type = Image.Type.Simple;

                Vector2 size = image.rectTransform.rect.size;
                // Scale is the smaller of the two fit ratios, each capped at 1, so the aspect
                // ratio is kept.
                float ratio = Mathf.Min(Mathf.Clamp01(size.x / texture.width), Mathf.Clamp01(size.y / texture.height));
                image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * ratio);
                image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * ratio);
            }
        });
    }

    public void QuickStart()
    {
        onQuickStart(shopid);
    }
}
