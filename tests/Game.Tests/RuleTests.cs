/*
 * Checks rules that need no server: the shop filter, error texts, pay item and card ordering, and
 * the newbie card and cart expiry clocks. The card and cart clock checks are driven by a login
 * reply dispatched straight into a fresh Stage.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Every field defaults to 15, which the filter treats as matching anything.
    /// </summary>
    static Shop.ShopOption Option(int type = 15, int newbie = 15, int hot = 15, int creative = 15)
    {
        Shop.ShopOption o = new Shop.ShopOption();
        o.type = type;
        o.newbie = newbie;
        o.hot = hot;
        o.creative = creative;
        return o;
    }

    [Fact]
    public void ShopFilterReadsEachPackedFieldAndFifteenMeansAny()
    {
        // The expectations read 0x2105 as type 5 in the lowest nibble, then newbie 0, hot 1 and
        // creative 2. A negative value passes when the field differs from its magnitude, so
        // against type 5, -4 passes and -5 fails.
        int flag = 0x2105;
        Assert.True(Option().filter(flag, 1, 0));
        Assert.True(Option(type: 5).filter(flag, 1, 0));
        Assert.False(Option(type: 4).filter(flag, 1, 0));
        Assert.False(Option(type: -5).filter(flag, 1, 0));
        Assert.True(Option(type: -4).filter(flag, 1, 0));
        Assert.True(Option(newbie: 0, hot: 1).filter(flag, 1, 0));
        Assert.False(Option(hot: 0).filter(flag, 1, 0));
        Assert.True(Option(creative: 2).filter(flag, 1, 0));
        Assert.False(Option(creative: 0).filter(flag, 1, 0));
    }

    [Fact]
    public void ErrorTextsForKnownAndUnknownCodes()
    {
        // A code with no text gives a generic message with the number in parentheses.
        Assert.Equal("未知错误(12345)", ErrorMessage.GetContext(12345));
        Assert.DoesNotContain("未知", ErrorMessage.GetContext((int)HttpCode.ALREADY_CHECKIN));
        Assert.NotEqual(ErrorMessage.GetContext(-16), ErrorMessage.GetContext(-17));
    }

    [Fact]
    public void PayItemsSortCardsFirstThenByPrice()
    {
        List<PayItem> items = new List<PayItem> {
            new PayItem { pid = 1, price = 600 }, new PayItem { pid = 2, price = 100 },
            new PayItem { pid = 3, price = 3000, flag = 30048 }, new PayItem { pid = 4, price = 2000, flag = 1 } };
        // The two flagged items, pids 4 and 3, lead in the same order under both comparers; only
        // the unflagged pids 2 (price 100) and 1 (price 600) swap between ascending and
        // descending.
        items.Sort(PayItemManager.ASCEND);
        Assert.Equal(new long[] { 4, 3, 2, 1 }, items.ConvertAll(i => i.pid).ToArray());
        items.Sort(PayItemManager.DESCEND);
        Assert.Equal(new long[] { 4, 3, 1, 2 }, items.ConvertAll(i => i.pid).ToArray());
    }

    static void Login(string createtime)
    {
        // Dispatch hands the pack to its registered handlers, so managers created before the call
        // react as they would to a real reply.
        byte[] head = { 0, 0, 0xE8, 0x03 };
        ResponsePack.CreatePack(head, "{\"result\":0,\"createtime\":\"" + createtime + "\",\"date\":\"" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\"}").dispatch();
    }

    [Fact]
    public void TheNewbieCardIsOfferedForADayAfterTheAccountIsMade()
    {
        Stage.Fresh();
        new GameObject("AccountManager").AddComponent<AccountManager>();
        CardManager cards = new GameObject("CardManager").AddComponent<CardManager>();
        // An account made 23 hours ago has about one hour (3600 s) of its day left; at 25 hours
        // the offer is gone.
        Login(System.DateTime.Now.AddHours(-23).ToString("yyyy-MM-dd HH:mm:ss"));
        Assert.True(cards.CanBuyNewbieWeekCard);
        Assert.InRange(cards.LeftLimitSeconds, 3500, 3700);
        Login(System.DateTime.Now.AddHours(-25).ToString("yyyy-MM-dd HH:mm:ss"));
        Assert.False(cards.CanBuyNewbieWeekCard);
    }

    [Fact]
    public void MyCardsListsOwnedCardsNewbieFirstAndOffersTheMissingWeekAndMonthCards()
    {
        Stage.Fresh();
        CardManager cards = new GameObject("CardManager").AddComponent<CardManager>();
        cards.AddUserCard(new UserCardData { id = 9, cardid = cards.MonthCardPid });
        cards.AddUserCard(new UserCardData { id = 8, cardid = cards.NewbieWeekCardPid });
        List<UserCardData> list = cards.GetUserCards(CardManager.ASCEND_USER);
        // The newbie card (id 8) comes first. The missing week card appears as an entry with id -2
        // carrying WeekCardPid, and descending order puts it after the month card (id 9).
        Assert.Equal(new long[] { 8, -2, 9 }, list.ConvertAll(c => c.id).ToArray());
        Assert.Equal(cards.WeekCardPid, list[1].cardid);
        list = cards.GetUserCards(CardManager.DESCEND_USER);
        Assert.Equal(new long[] { 8, 9, -2 }, list.ConvertAll(c => c.id).ToArray());
    }

    [Fact]
    public void AWonDollMustBeOrderedWithinSevenDaysOfItsCatch()
    {
        Stage.Fresh();
        Stage.Canvas(1f);
        new GameObject("TimeManager").AddComponent<TimeManager>();
        UIView root = new GameObject("Root").AddComponent<UIView>();
        UICartItem row = root.AddView<UICartItem>("UI/U_CartItem");
        // TIME has no fractional seconds, so a catch 25 hours ago leaves just under 143 of the 168
        // hours, shown in whole days and hours as 5 days 22 hours.
        row.SetInfo(new CartData { NO = 1, ID = 101, TIME = System.DateTime.Now.AddHours(-25).ToString("yyyy-MM-dd HH:mm:ss") }, 5);
        // One frame lets the row write its expiry text.
        Engine.Step(0.05f);
        Assert.Contains(">5天22小时</color>内下单", Player.Find("U_CartItem/expire").GetComponent<UnityEngine.UI.Text>().text);
        // A catch three minutes short of seven days old leaves just under 3 minutes, shown as 2.
        row.SetInfo(new CartData { NO = 2, ID = 101, TIME = System.DateTime.Now.AddDays(-7).AddMinutes(3).ToString("yyyy-MM-dd HH:mm:ss") }, 5);
        Engine.Step(0.05f);
        Assert.Contains(">2分钟", Player.Find("U_CartItem/expire").GetComponent<UnityEngine.UI.Text>().text);
    }
}
