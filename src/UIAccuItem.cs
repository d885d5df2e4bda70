/*
 * Fills one exchange-shop entry from an AccumulateItem and lets the user redeem it for points.
 * SetInfo stores the entry id, sets labels, and starts an asynchronous icon load that removes the
 * loading marker and fits the image into its rect. Exchange looks the id up again in the
 * AccumulateManager, compares its cost against the account's points, and either confirms and sends
 * an exchange request or shows a shortage notice.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAccuItem : UIView
{
    [SerializeField]
    private Image icon;

    [SerializeField]
    private Image coin;

    [SerializeField]
    private Image ticket;

    [SerializeField]
    private Text title;

    [SerializeField]
    private Text price;

    [SerializeField]
    private ExtButton exchange;

    [SerializeField]
    private GameObject loading;

    [SerializeField]
    private GameObject soldout;

    private long id;

    /// <summary>
    /// Starts with an empty handler, so raising it with no subscribers does not throw.
    /// </summary>
    public event System.Action<int> onClose = (int type) => { };

    protected override void onCreate()
    {
        base.onCreate();

        exchange.onClick.AddListener(Exchange);

        // Both currency markers start hidden; SetInfo turns on at most one of them.
        coin.enabled = false;
        ticket.enabled = false;
    }

    public void SetInfo(AccumulateItem info)
    {
        // A null entry leaves the view and the stored id unchanged.
        if (info == null)
        {
            return;
        }

        // Taken from the entry first; it falls back to the catalogue icon below only when empty.
        string _icon = info.icon;

        id = info.id;

        price.text = string.Format("所需积分：{0}", info.cost_points);
        // Any nonzero flag shows the sold-out overlay.
        soldout.SetActive(info.flag != 0);

        // Currency rewards show the amount as the title, shifted right by 20 to leave room for the
        // coin or ticket marker.
        if (info.item_id == ItemManager.MONEY)
        {
            title.text = string.Format("{0}", info.count);
            title.rectTransform.anchoredPosition = new Vector2(20f, 0f);
            coin.enabled = true;
        }
        else if (info.item_id == ItemManager.TICKET)
        {
            title.text = string.Format("{0}", info.count);
            title.rectTransform.anchoredPosition = new Vector2(20f, 0f);
            ticket.enabled = true;
        }
        else
        {
            // For ordinary items, the name and fallback icon come from the item catalogue; if the
            // id is unknown, the title is left as it was.
            ItemInfo item = SingletonBehaviour<ItemManager>.getInstance()[info.item_id];
            if (item != null)
            {
                title.text = item.name;
                title.rectTransform.anchoredPosition = new Vector2(0f, 0f);
                if (string.IsNullOrEmpty(_icon))
                {
                    _icon = item.icon;
                }
            }
        }

        SingletonBehaviour<FileManager>.getInstance().LoadTexture(id, _icon, true, delegate(long pid, Texture2D texture)
        {
            // The loading marker is destroyed even when no texture arrives, so a failed load
            // leaves an empty icon.
            Destroy(loading);

            if (texture != null)
            {
                icon.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                icon.type = Image.Type.Simple;

                if (info.item_id < 3L)
                {
                    icon.rectTransform.anchoredPosition = new Vector2(0f, 70f);
                }

                Vector2 size = icon.rectTransform.rect.size;
                // Shrinks to fit but never enlarges. For a 200x200 rect and a 400x100 texture, the
                // ratios clamp to 0.5 and 1, and the smaller, 0.5, gives a 200x50 icon.
                float ratio = Mathf.Min(Mathf.Clamp01(size.x / texture.width), Mathf.Clamp01(size.y / texture.height));
                icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * ratio);
                icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * ratio);
            }
        });
    }

    private void Exchange()
    {
        // Uses the id stored by SetInfo; if that entry is no longer known, the click does nothing.
        AccumulateItem item = SingletonBehaviour<AccumulateManager>.getInstance()[id];

        if (item != null)
        {
            // Equal cost and balance is enough to proceed.
            if (item.cost_points <= SingletonBehaviour<AccountManager>.getInstance().Accumulate)
            {
                MessageDialog.Show("友情提示", string.Format("确认花费{0}积分兑换该商品？", item.cost_points), new Color(0.4f, 0.4f, 0.4f, 0.4f), delegate()
                {
                    TcpMessage.AccumulateExchangeRequest exchange = new TcpMessage.AccumulateExchangeRequest();
                    // The request carries the id as decimal text. The balance is not changed here.
                    exchange.id = string.Format("{0}", id);
                    SingletonBehaviour<TcpRequest>.getInstance().Send(exchange);
                }, null, MessageDialog.DialogStyle.ConfirmCancel);
            }
            else
            {
                MessageDialog.Show("友情提示", "当前积分不足！\n进行游戏可快速获得积分。", new Color(0.4f, 0.4f, 0.4f, 0.4f), delegate()
                {
                    // Closing the shortage notice raises onClose with 1.
                    onClose(1);
                }, null, MessageDialog.DialogStyle.Confirm);
            }
        }
    }
}
