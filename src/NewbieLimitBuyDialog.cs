using UnityEngine;

/// <summary>
/// Offers the newbie week card while the account is new: the card's pay row and the time left to
/// buy it.
/// </summary>
public class NewbieLimitBuyDialog : FadeDialog
{
    [SerializeField]
    private UIPayItem item;
    [SerializeField]
    private CountDownText countdown;

    public static void Show()
    {
        FadeDialog.Show(null, "UI/U_NewbieLimitBuyDialog");
    }

    protected override void onCreate()
    {
        base.onCreate();
        CardManager cards = SingletonBehaviour<CardManager>.getInstance();
        foreach (PayItem pay in SingletonBehaviour<PayItemManager>.getInstance().GetItems(PayItemManager.ASCEND))
        {
            if (pay.flag == cards.NewbieWeekCardPid)
                item.SetInfo(pay);
        }
        item.onPayFinish += OnClose;
        countdown.onFinish += OnClose;
        countdown.StartCount(cards.LeftLimitSeconds);
    }
}
