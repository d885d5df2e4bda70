using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The newbie week card's seven days: claimed days are signed, today's tile claims the day's
/// reward.
/// </summary>
public class NewbieWeekCardDialog : FadeDialog
{
    [SerializeField]
    private List<UINewbieWeekCardItem> items = new List<UINewbieWeekCardItem>();
    /// <summary>
    /// Coins, free plays, points, and any other item.
    /// </summary>
    [SerializeField]
    private List<Sprite> sprites = new List<Sprite>();
    private bool filled;

    /// <summary>
    /// Both the login sync (1032) and the lobby's start ask for it: it opens once, and one already
    /// open comes to the front, over the lobby added after it, filled if the card list has come
    /// since.
    /// </summary>
    public static void Show()
    {
        NewbieWeekCardDialog open = FindObjectOfType<NewbieWeekCardDialog>();
        if (open == null)
            FadeDialog.Show(null, "UI/U_NewbieWeekCardDialog");
        else
        {
            open.transform.SetAsLastSibling();
            open.Fill();
        }
    }

    protected override void onCreate()
    {
        base.onCreate();
        Fill();
    }

    /// <summary>
    /// Fills the days once the user's card and the card list are both known.
    /// </summary>
    private void Fill()
    {
        CardManager cards = SingletonBehaviour<CardManager>.getInstance();
        UserCardData data = cards.TodayGetNewbieWeekCard;
        CardData card = cards[cards.NewbieWeekCardPid];
        if (filled || data == null || card == null)
            return;
        filled = true;
        int claimed = Claimed(data);
        // A card listing fewer days than tiles gives its last day's reward on the days after.
        for (int i = 0; i < items.Count && card.Bonus.Length > 0; i++)
        {
            CheckinBonus bonus = card.Bonus[Math.Min(i, card.Bonus.Length - 1)];
            int sprite = bonus.item_id >= ItemManager.MONEY && bonus.item_id <= ItemManager.POINT ? (int)bonus.item_id - 1 : 3;
            items[i].SetInfo(bonus, i < claimed, i == claimed && !data.IsTodayGet, sprites[sprite]);
            if (i == claimed)
                items[i].onCheckin += () => cards.RewardCardRequest(cards.NewbieWeekCardPid, OnClose);
        }
    }

    /// <summary>
    /// Days claimed so far: the card is claimed day by day from the day it was bought.
    /// </summary>
    private static int Claimed(UserCardData data)
    {
        DateTime bought, last;
        if (!DateTime.TryParse(data.last_get, out last) || !DateTime.TryParse(data.buy_time, out bought))
            return 0;
        return (last.Date - bought.Date).Days + 1;
    }
}
