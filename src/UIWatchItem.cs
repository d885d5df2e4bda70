/*
 * Shows one watchable item with its name, gold price and a picture loaded by model id. A click
 * passes the picture's current sprite to subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIWatchItem : UIView
{
    /// <summary>
    /// Starts with an empty handler, so OnClick can raise it with no subscribers.
    /// </summary>
    public event Action<Sprite> onClick = sprite => { };

    private long model_id;

    [SerializeField]
    private Image picture;
    [SerializeField]
    private Text itemName;
    [SerializeField]
    private Text cost;
    [SerializeField]
    private GameObject loading;

    public long ID
    {
        get { return model_id; }
    }
    public void SetInfo(long model_id, string name, int pricegold, string image)
    {
        this.model_id = model_id;
        cost.text = string.Format("{0}", pricegold);
        itemName.text = name;
        FileManager.getInstance().LoadTexture(model_id, image, true, (id, texture) =>
        {
            // The loading marker is removed whether or not the texture arrived.
            Destroy(loading);
            if (texture != null)
            {
                picture.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                picture.type = Image.Type.Simple;
                Vector2 size = picture.rectTransform.rect.size;
                // This scale is not clamped, so small textures are enlarged to fill the rect.
                // Example: a 200x200 rect and a 100x50 texture give min(2, 4) = 2, so the picture
                // becomes 200x100.
                float scale = Mathf.Min(size.x / texture.width,
                    size.y / texture.height);
                picture.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * scale);
                picture.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * scale);
            }
        });
    }

    public void OnClick()
    {
        // Passes whatever sprite the Image holds at the time of the click, which may be its
        // initial sprite if loading has not finished.
        onClick(picture.sprite);
    }
}
