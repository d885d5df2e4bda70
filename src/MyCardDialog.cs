/*
 * Rebuilds every row from CardManager when it is created and again after each purchase or claim,
 * because both hand Refresh back as their callback. Each row gets a type that decides its label
 * and what its button does.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's cards: each owned card with its reward and the days left, claimable once a day,
/// and the week and month cards not yet owned, offered for sale.
/// </summary>
public class MyCardDialog : UIView
{
    [SerializeField]
    private UIView content;
    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private ExtButton close;

    protected override void onCreate()
    {
        base.onCreate();
        close.onClick.AddListener(RemoveView);
        Refresh();
    }

    private void Refresh()
    {
        // Old rows are cleared first, so a refresh never shows a card twice.
        content.RemoveChildren();
        foreach (UserCardData data in SingletonBehaviour<CardManager>.getInstance().GetUserCards(CardManager.ASCEND_USER))
        {
            CardData card = data.card;
            string title = card != null ? card.descripet : string.Empty;
            string reward = card != null ? string.Format("共{0}金币", card.total_coin) : string.Empty;
            // A negative id, IsPast or IsGetFinish gives type 0, whose button opens the pay list;
            // otherwise IsTodayGet gives 2 and anything else gives 1.
            int type = data.id < 0 || data.IsPast || data.IsGetFinish ? 0 : (data.IsTodayGet ? 2 : 1);
            string leftDay = type == 0 || card == null ? string.Empty : string.Format("剩余{0}天", LeftDays(data, card));
            UIMyCardItem row = content.AddView<UIMyCardItem>(itemPrefab, Vector3.zero, Vector3.one, Quaternion.identity);
            row.SetInfo(data, title, reward, leftDay, type);
            // type is declared inside the loop, so each click handler keeps the type of its own
            // row.
            row.onGetClick += (UserCardData clicked) => OnGetClick(clicked, type);
        }
    }

    private static int LeftDays(UserCardData data, CardData card)
    {
        DateTime bought;
        DateTime.TryParse(data.buy_time, out bought);
        // Counts the days from today to the buy date plus the term, never below 0. Bought on the
        // 1st with a 30-day term and viewed on the 10th gives 31 − 10 = 21.
        return Math.Max(0, (bought.Date.AddDays(card.term) - DateTime.Now.Date).Days);
    }

    private void OnGetClick(UserCardData data, int type)
    {
        // Type 0 opens the pay list, and closing it rebuilds these rows.
        if (type == 0)
            PayDialog.Show(Refresh);
        else
            SingletonBehaviour<CardManager>.getInstance().RewardCardRequest(data.cardid, Refresh);
    }
}
