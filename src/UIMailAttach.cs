/*
 * Shows one mail attachment. The coin and ticket items use built-in sprites, and any other item id
 * has its icon loaded through FileManager. The loading indicator is destroyed once an image is
 * settled or known to be missing. Each icon is shrunk to fit the current rect with its aspect
 * kept.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMailAttach : UIView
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
    private GameObject loading;

    public void SetInfo(long itemid, int num)
    {
        if(itemid == ItemManager.MONEY)
        {
            icon.sprite = coin;
            GameObject.Destroy(loading);
            Vector2 size = icon.rectTransform.rect.size;
            // Scale is capped at 1 so small textures are never enlarged: a 100x100 rect with a
            // 50x200 texture gives min(1, 0.5) = 0.5, so 25x100.
            float scale = Mathf.Min(Mathf.Clamp01(size.x / coin.texture.width), Mathf.Clamp01(size.y / coin.texture.height));
            icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, coin.texture.width * scale);
            icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, coin.texture.height * scale);
        }
        else if (itemid == ItemManager.TICKET)
        {
            icon.sprite = ticket;
            GameObject.Destroy(loading);
            Vector2 size = icon.rectTransform.rect.size;
            float scale = Mathf.Min(Mathf.Clamp01(size.x / ticket.texture.width), Mathf.Clamp01(size.y / ticket.texture.height));
            icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ticket.texture.width * scale);
            icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ticket.texture.height * scale);
        }
        else
        {
            // The count label at the end is set straight away, while this icon arrives later in
            // the callback.
            ItemInfo item = SingletonBehaviour<ItemManager>.getInstance()[itemid];
            if (item != null)
            {
                SingletonBehaviour<FileManager>.getInstance().LoadTexture(item.id, item.icon, true, (long id, Texture2D texture) =>
                    {
                        GameObject.Destroy(loading);
                        if (texture != null)
                        {
                            // The sprite spans the whole texture with a centred pivot; a null
                            // texture only removes the loading indicator and keeps the old icon.
                            icon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                            icon.type = Image.Type.Simple;
                            Vector2 size = icon.rectTransform.rect.size;
                            float scale = Mathf.Min(Mathf.Clamp01(size.x / texture.width), Mathf.Clamp01(size.y / texture.height));
                            icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * scale);
                            icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * scale);
                        }
                    });
            }
            else
            {
                // Item ids the ItemManager does not know get a cyan tint instead of an icon.
                icon.color = Color.cyan;
                GameObject.Destroy(loading);
            }
        }

        count.text = string.Format("{0}", num);
    }
}
