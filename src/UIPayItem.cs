/*
 * Drives one purchasable coin package tile. SetInfo picks one promotional badge from the Sale,
 * FirstCharge and Card groups and fills the coin and price labels. It then loads the background
 * and icon textures asynchronously. Pressing the button runs Pay. Pay either requests an order id
 * and starts the platform payment, or first asks the user to bind a platform account and retries
 * after a successful bind. The payment result goes to subscribers and then to a dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable group of inspector references for the discount badge; SetActive toggles its whole
/// board.
/// </summary>
[Serializable]
public class Sale
{
    [SerializeField]
    private GameObject board;
    [SerializeField]
    private Text origin;
    [SerializeField]
    private Text save;

    public void SetActive(bool bActive)
    {
        board.SetActive(bActive);
    }
    public void SetInfo(int origin, int save)
    {
        // Both values are written into fixed text templates as whole numbers.
        this.origin.text = string.Format("原价:{0}", origin);
        this.save.text = string.Format("省{0}", save);
    }
}

[Serializable]
public class FirstCharge
{
    [SerializeField]
    private GameObject board;
    [SerializeField]
    private Text present;

    public void SetActive(bool bActive)
    {
        board.SetActive(bActive);
    }
    /// <summary>
    /// Shows the given number in a fixed template.
    /// </summary>
    public void SetInfo(int present)
    {
        this.present.text = string.Format("送{0}", present);
    }
}

[Serializable]
public class Card
{
    [SerializeField]
    private GameObject board;
    [SerializeField]
    private Text origin;
    [SerializeField]
    private Text save;

    public void SetActive(bool bActive)
    {
        board.SetActive(bActive);
    }
    /// <summary>
    /// The P0 format prints the fraction as a whole percentage in the current culture, so 0.5
    /// becomes 50 %.
    /// </summary>
    public void SetInfo(float add) {

        save.text = string.Format("{0:P0}", add);
    }
}

public class UIPayItem : UIView
{
    /// <summary>
    /// Both events start with empty handlers, so they can be raised with no subscribers and no null
    /// check.
    /// </summary>
    public event Action<ElnoNor.PayResult> onPayResult = result => { };
    public event Action onPayFinish = () => { };

    [SerializeField]
    private ExtButton payButton;
    [SerializeField]
    private Text lblCoin;
    [SerializeField]
    private Image imgIcon;
    [SerializeField]
    private Text lblPrice;
    [SerializeField]
    private GameObject loading;

    [SerializeField]
    private Image board;

    [SerializeField]
    private Sale sale;

    [SerializeField]
    private FirstCharge first;

    [SerializeField]
    private Card card;
    [SerializeField]
    private GameObject top;
    [SerializeField]
    private GameObject topCard;
    [SerializeField]
    private Text cardDesc;
    /// <summary>
    /// Package id saved by SetInfo; onPayStart and its callback use it later to request the order
    /// and look up the item.
    /// </summary>
    private long pid;
    protected override void onCreate()
    {
        base.onCreate();

        payButton.onClick.AddListener(Pay);
    }

    public void SetInfo(PayItem item)
    {
        pid = item.pid;

        // Every badge is hidden first, so only the branch taken below can show one.
        sale.SetActive(false);
        first.SetActive(false);
        card.SetActive(false);
        // A flag of zero shows the plain header, and a positive flag shows the card header.
        top.SetActive(item != null && item.flag == 0);
        topCard.SetActive(item != null && item.flag > 0);
        if (item.isFirstCong())
        {
            // First-charge case: the label shows coin plus bonus, and the badge shows the bonus
            // divided by 10 with integer division.
            lblCoin.text = string.Format("{0}+{1}", item.coin, item.fistCong);

            first.SetActive(true);
            first.SetInfo(item.fistCong/10);
        }
        else if ((item.youhui + item.coin) * 10 > item.price)
        {
            // Here the item itself is changed, so a later call with the same object sees a nonzero
            // youhui and skips this step. Example: price 600, coin 80, youhui 0 gives 800 > 600,
            // so youhui becomes 80 - 60 = 20 and coin becomes 60. The label shows 80, and the
            // badge shows 8 and 2.
            if (item.youhui == 0)
            {
                item.youhui = item.coin - item.price / 10;
                item.coin = item.coin - item.youhui;
            }

            lblCoin.text = string.Format("{0}", item.coin + item.youhui);

            sale.SetActive(true);
            sale.SetInfo((item.coin + item.youhui)/10, item.youhui/10);
        }
        else
        {
            lblCoin.text = string.Format("{0}", item.coin);
        }

        // The price is in hundredths, so 600 shows as 6.00 after the symbol.
        lblPrice.text = string.Format("<size=40>￥</size> {0:N2}", item.price * 0.01f);

        if (item.flag > 0)
        {
            CardData cd = CardManager.getInstance()[item.flag];

            cardDesc.text = string.Format("{0}", cd!=null? cd.descripet : string.Empty);
            // The ratio is the extra value over the price. Example: total_coin 90 and price 600
            // give (900 - 600) / 600 = 0.5, shown as 50 %. The cast to float keeps this from
            // becoming integer division.
            if (cd != null && cd.total_coin * 10 > item.price)
            {
                card.SetActive(true);
                card.SetInfo((float)(cd.total_coin * 10 - item.price)/item.price);
            }
        }
        // The background loads with id 0, and a null texture keeps the current sprite.
        FileManager.getInstance().LoadTexture(0L, item.background, true, (long id, Texture2D texture) =>
        {
            if (texture != null)
            {
                board.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                board.type = Image.Type.Simple;
            }
        });
        // The icon loads under the package id; the loading marker goes away in either outcome, and
        // the icon is shrunk to fit its rect without enlarging.
        FileManager.getInstance().LoadTexture(item.pid, item.tag, true, (long id, Texture2D texture) =>
        {
            Destroy(loading);
            if (texture != null)
            {
                imgIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                imgIcon.type = Image.Type.Simple;
                Vector2 size = imgIcon.rectTransform.rect.size;
                float scale = Mathf.Min(Mathf.Clamp01(size.x / texture.width),
                    Mathf.Clamp01(size.y / texture.height));
                imgIcon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * scale);
                imgIcon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * scale);
            }
        });
    }

    /// <summary>
    /// Returns false only for a non-platform account. Otherwise it starts the asynchronous order
    /// request and returns true at once, so true means the request was sent, not that payment
    /// succeeded.
    /// </summary>
    private bool onPayStart()
    {
        if (!AccountManager.getInstance().isPlatformAccount)
        {
            return false;
        }
        PayItemManager.getInstance().RequestOrderID(pid, 1, result =>
        {
            if (result.errcode == 0)
            {
                // The item is looked up again by pid when the response arrives, and its name goes
                // into both name arguments. The fee is in hundredths and becomes a two-decimal
                // string.
                PayItem item = PayItemManager.getInstance()[pid];
                AccountManager.getInstance().Pay(pid, result.orderid, item.name, item.name,
                                        string.Format("{0:N2}", result.fee * 0.01f), PayResult);
            }
            else
            {
                MessageDialog.Show("友情提示",
                                    ErrorMessage.GetContext(result.errcode),
                    new Color(0.4f, 0.4f, 0.4f, 0.4f),
                    null, null, MessageDialog.DialogStyle.Confirm);
            }
        });

        return true;
    }
    private void Pay()
    {
        // A guest account gets a confirm or cancel dialog. On confirm it binds the platform
        // account, retries onPayStart when the bind returns 0, and shows the error text for any
        // other code.
        if (!onPayStart())
        {
            MessageDialog.Show("友情提示",
                "游客您好，为了您的资金安全，充值前请前往绑定帐号。",
                new Color(0.4f, 0.4f, 0.4f, 0.4f),
                () =>
                {
                    AccountManager.getInstance().BindPlatform(errcode =>
                    {
                        if (errcode == 0)
                        {
                            onPayStart();
                        }
                        else
                        {
                            MessageDialog.Show("友情提示",
                                                ErrorMessage.GetContext(errcode),
                                new Color(0.4f, 0.4f, 0.4f, 0.4f),
                                null, null, MessageDialog.DialogStyle.Confirm);
                        }
                    });
                }, null, MessageDialog.DialogStyle.ConfirmCancel);
        }
    }
    private void PayResult(ElnoNor.PayResult result)
    {
        // Subscribers are told before the dialog appears, and onPayFinish runs from the dialog's
        // confirm whether or not the payment succeeded.
        onPayResult(result);

        // Calling Equals on the literal means a null result string counts as failure instead of
        // throwing.
        if ("success".Equals(result.result))
        {
            MessageDialog.Show("恭喜", "恭喜您，充值成功！",
                                    new Color(0.4f, 0.4f, 0.4f, 0.4f),
                                    onPayFinish, null, MessageDialog.DialogStyle.Confirm);
        }
        else
        {
            MessageDialog.Show("友情提示", "充值失败！",
                                    new Color(0.4f, 0.4f, 0.4f, 0.4f),
                                    onPayFinish, null, MessageDialog.DialogStyle.Confirm);
        }
    }
}
