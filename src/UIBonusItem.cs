/*
 * Shows one bonus reward: the item name, a count, and an icon fitted into its rect. Money, ticket
 * and point use inspector sprites and remove the loading marker at once. Other items look up the
 * catalogue and load their icon asynchronously, and unknown items get a cyan tint instead. The
 * count text is set in every case, even before an asynchronous icon arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBonusItem : UIView
{
    [SerializeField]
    private Image icon;

    [SerializeField]
    private Text count;

    [SerializeField]
    private Sprite coin;

    [SerializeField]
    private Sprite ticket;

    [SerializeField]
    private Sprite point;

    [SerializeField]
    private Text title;

    [SerializeField]
    private GameObject loading;

    public void SetInfo(long itemid, int num)
    {
        title.text = SingletonBehaviour<ItemManager>.getInstance().getItemName(itemid);

        // Built-in currencies need no download, so the loading marker goes right away.
        if (itemid == ItemManager.MONEY)
        {
            icon.sprite = coin;
            Destroy(loading);

            Vector2 size = icon.rectTransform.rect.size;
            // Fits the sprite's texture into the rect without enlarging it. For a 100x100 rect and
            // a 200x50 texture, the ratio is min(0.5, 1) = 0.5, giving 100x25.
            float ratio = Mathf.Min(Mathf.Clamp01(size.x / coin.texture.width), Mathf.Clamp01(size.y / coin.texture.height));
            icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, coin.texture.width * ratio);
            icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, coin.texture.height * ratio);
        }
        else if (itemid == ItemManager.TICKET)
        {
            icon.sprite = ticket;
            Destroy(loading);

            Vector2 size = icon.rectTransform.rect.size;
            float ratio = Mathf.Min(Mathf.Clamp01(size.x / ticket.texture.width), Mathf.Clamp01(size.y / ticket.texture.height));
            icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ticket.texture.width * ratio);
            icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ticket.texture.height * ratio);
        }
        else if (itemid == ItemManager.POINT)
        {
            icon.sprite = point;
            Destroy(loading);

            Vector2 size = icon.rectTransform.rect.size;
            float ratio = Mathf.Min(Mathf.Clamp01(size.x / point.texture.width), Mathf.Clamp01(size.y / point.texture.height));
            icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, point.texture.width * ratio);
            icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, point.texture.height * ratio);

        }
        else
        {
            // Catalogue lookup by id for any other reward; the load callback repeats the same
            // shrink-to-fit step with the downloaded texture.
            ItemInfo p = SingletonBehaviour<ItemManager>.getInstance()[itemid];
            if (p != null)
            {
                SingletonBehaviour<FileManager>.getInstance().LoadTexture(p.id, p.icon, true, delegate(long id, Texture2D texture)
                {
                    // The marker is removed even when the texture comes back null, leaving the
                    // icon unchanged.
                    Destroy(loading);

                    if (texture != null)
                    {
                        icon.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        icon.type = Image.Type.Simple;

                        Vector2 size = icon.rectTransform.rect.size;
                        float ratio = Mathf.Min(Mathf.Clamp01(size.x / texture.width), Mathf.Clamp01(size.y / texture.height));
                        icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * ratio);
                        icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * ratio);
                    }
                });
            }
            else
            {
                // An id missing from the catalogue gets no image, only a cyan tint, so the row
                // still shows something.
                icon.color = Color.cyan;
                Destroy(loading);
            }
        }

        // Written after branching, so the count appears immediately, whatever the icon path.
        count.text = string.Format("{0}", num);
    }
}
