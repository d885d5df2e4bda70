/*
 * Fills an order panel and its rows from an order group. SetInfo sets the time label and status
 * icon, then builds one work entry per doll id and count. It hands those entries to a LoadingTask
 * component, which calls onAddItem for each entry. Each call adds a UIOrderItem row to the grid
 * and fills it from the item catalogue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIOrder : UIView
{
    [SerializeField]
    private Text time;
    [SerializeField]
    private UIGridLayoutGroup group;
    [SerializeField]
    private Image status;

    [SerializeField]
    private OrderInfoBar infoBar;

    public void SetInfo(OrderManager.OrderGroup data)
    {
        time.text = "下单时间 " + data.SENDTIME;
        // The status image shows only for a positive flag; zero or negative hides it.
        status.enabled = (data.flag > 0);

        GameObject prefab = PrefabsManager.getInstance().Load("UI/U_OrderItem");

        // Each entry packs prefab, id and count as a three-element array, in the order onAddItem
        // unpacks it.
        List<object> src = new List<object>();
        foreach (KeyValuePair<long, int> item in data.Dolls)
        {
            src.Add(new object[3] { prefab, item.Key, item.Value });
        }

        LoadingTask loading = transform.GetComponent<LoadingTask>();
        // With no LoadingTask on this object, no rows are created at all.
        if (loading != null)
        {
            loading.RunTask(src, onAddItem, 5);
        }

        // The info bar gets its data now but starts hidden.
        infoBar.SetInfo(data);
        infoBar.gameObject.SetActive(false);
    }

    private bool onAddItem( object data )
    {
        object[] src = data as object[];
        GameObject prefab = src[0] as GameObject;
        // Unboxing needs the exact boxed type, so the entries must hold a long and an int, as
        // built from the dictionary pair.
        long id = (long)src[1];
        int count = (int)src[2];
        UIOrderItem child = group.AddView<UIOrderItem>(
                                    prefab,
                                    Vector3.zero,
                                    Vector3.one,
                                    Quaternion.identity);

        // An unknown id leaves the row with its count only, and no name or icon.
        ItemInfo item = ItemManager.getInstance()[id];
        child.SetCount(count);
        if (item != null)
        {
            child.SetName(item.name);
            child.SetIcon(item.icon);
        }

        // Always reports success back to the loading task.
        return true;
    }
}

public class UIOrderItem : UIView
{
    [SerializeField]
    private Image icon;

    [SerializeField]
    private Text count;
    [SerializeField]
    private Text username;

    [SerializeField]
    private GameObject loading;

    /// <summary>
    /// Shrinks the icon to fit its rect while keeping the aspect ratio, and never enlarges it.
    /// Example: a 100x100 rect and a 200x50 texture give ratios 0.5 and 2, clamped to 1, so the
    /// minimum 0.5 sizes the icon to 100x25.
    /// </summary>
    public void SetIcon(Texture2D texture)
    {
        icon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        icon.type = Image.Type.Simple;
        Vector2 size = icon.rectTransform.rect.size;
        float scale = Mathf.Min(Mathf.Clamp01(size.x / texture.width),
            Mathf.Clamp01(size.y / texture.height));
        icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * scale);
        icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * scale);
    }

    public void SetIcon(string url)
    {
        // Loads asynchronously with id 0; the loading marker is destroyed whether or not a texture
        // arrives, and a null texture leaves the icon unchanged.
        FileManager.getInstance().LoadTexture(0L, url, true, (long id, Texture2D texture) =>
        {
            Destroy(loading);
            if (texture != null)
            {
                icon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                icon.type = Image.Type.Simple;
                // Same fit-without-enlarging rule as the texture overload.
                Vector2 size = icon.rectTransform.rect.size;
                float scale = Mathf.Min(Mathf.Clamp01(size.x / texture.width),
                    Mathf.Clamp01(size.y / texture.height));
                icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * scale);
                icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * scale);
            }
        });
    }

    public void SetName( string username)
    {
        this.username.text = username;
    }

    public void SetCount( int count )
    {
        this.count.text = count.ToString();
    }
}
