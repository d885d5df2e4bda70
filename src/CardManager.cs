/*
 * Keeps the card catalog (cards, keyed by int id) and the user's owned cards (userCards, keyed by
 * long id). Both are refilled by HTTP requests on login, and owned cards are also merged in from
 * order messages arriving over TCP. GetUserCards builds the display list: at most one live newbie
 * week card, plus placeholder entries when no week or month card is owned. Several properties scan
 * userCards to decide whether a reward can be claimed today, and RewardCardRequest claims all
 * owned cards of one product id, then updates the balance and shows the money gained. The newbie
 * week card can be bought only while the account is younger than cooldown seconds.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TcpMessage;

public class CardManager : SingletonBehaviour<CardManager>, IDataManager
{
    public event Action loadStart = () => { };
    public event Action loadEnd = () => { };

	//新手周卡id
	private int newbieWeekCardPid = 20006;
	//周卡id
	private int weekCardPid = 30048;
	//月卡id
	private int monthCardPid = 30098;

	//新手周卡购买冷却时间（86400 = 1天）
	private int cooldown = 86400;

    private Dictionary<int, CardData> cards = new Dictionary<int, CardData>();
    private Dictionary<long, UserCardData> userCards = new Dictionary<long, UserCardData>();

    /// <summary>
    /// Newbie week cards sort ahead of everything else; other cards sort by cardid ascending, with
    /// nulls first. DESCEND_USER keeps the newbie card on top but reverses the rest and puts nulls
    /// last.
    /// </summary>
    public static System.Comparison<UserCardData> ASCEND_USER = (UserCardData v1, UserCardData v2) =>
    {
        if (v1 == null)
        {
            if (v2 == null) return 0;
			return -1;
        }

        if (v2 == null) return 1;

		//新手周卡永远置顶
		if (v1.cardid == SingletonBehaviour<CardManager>.getInstance().NewbieWeekCardPid) return -1;
		if (v2.cardid == SingletonBehaviour<CardManager>.getInstance().NewbieWeekCardPid) return 1;

        return v1.cardid.CompareTo(v2.cardid);
    };
    public static System.Comparison<UserCardData> DESCEND_USER = (UserCardData v1, UserCardData v2) =>
    {
        if (v1 == null)
        {
            if (v2 == null) return 0;

			return 1;
        }

        if (v2 == null) return -1;

		//新手周卡永远置顶
		if (v1.cardid == SingletonBehaviour<CardManager>.getInstance().NewbieWeekCardPid) return -1;
		if (v2.cardid == SingletonBehaviour<CardManager>.getInstance().NewbieWeekCardPid) return 1;

        return -v1.cardid.CompareTo(v2.cardid);
    };

    public int NewbieWeekCardPid{get{ return newbieWeekCardPid; }}
    public int WeekCardPid{get{ return weekCardPid; }}
    public int MonthCardPid{get{ return monthCardPid; }}

	public int Cooldown{get{return cooldown;}}

    public CardData this[int idx]
    {
        get
        {
            CardData data = null;
            cards.TryGetValue(idx, out data);

            return data;
        }
    }
    public UserCardData this[long idx]
    {
        get
        {
            UserCardData data = null;
            userCards.TryGetValue(idx, out data);

            return data;
        }
    }
    /// <summary>
    /// Returns a new list sorted by the given comparison; cards itself is not reordered.
    /// </summary>
    public List<CardData> GetCardData(Comparison<CardData> comparison)
    {
        List<CardData> list = new List<CardData>();
        foreach (KeyValuePair<int, CardData> pair in cards)
        {
            list.Add(pair.Value);
        }

        list.Sort(comparison);
        return list;
    }
    public List<UserCardData> GetUserCards(Comparison<UserCardData> comparison)
    {
        List<UserCardData> list = new List<UserCardData>();

		bool hasNewbieWeek = false;
		bool hasWeek = false;
		bool hasMonth = false;

        foreach (KeyValuePair<long, UserCardData> pair in userCards)
        {
			if(pair.Value.cardid == newbieWeekCardPid)
			{
				// Newbie week cards that have expired, been fully claimed, or come after the first
				// live one found are skipped, so at most one appears.
				if(pair.Value.IsPast || pair.Value.IsGetFinish || hasNewbieWeek)
				{
					continue;
				}
				else
				{
					if(!pair.Value.IsPast && !pair.Value.IsGetFinish && !hasNewbieWeek)
					{
						hasNewbieWeek = true;
					}
				}
			}

			// These flags only record whether a week or month card exists; every such card is
			// still added to the list.
			if(pair.Value.cardid == weekCardPid && hasWeek == false)
			{
				hasWeek = true;
			}

			if(pair.Value.cardid == monthCardPid && hasMonth == false)
			{
				hasMonth = true;
			}

            list.Add(pair.Value);
        }

		//添加缺省的周月卡信息
		if(!hasWeek)
		{
			// Placeholders with ids -2 and -3 keep a week and a month entry in the list even when
			// none is owned. For example, owning only a month card yields that card plus a -2 week
			// entry.
			list.Add(new UserCardData{id = -2, cardid = weekCardPid});
		}
		if(!hasMonth)
		{
			list.Add(new UserCardData{id = -3, cardid = monthCardPid});
		}

        list.Sort(comparison);
        return list;
    }

    

    //是否有 新手周卡
    public bool HasNewbieWeekCard
    {
        get
        {
            // Counts any newbie week card, whatever its expiry or claim state.
            bool has = false;
            foreach (KeyValuePair<long, UserCardData> pair in userCards)
            {
                if(pair.Value.cardid == newbieWeekCardPid)
                {
                    return true;
                }
            }
            return has;
        }
    }
    
    //是否有可领取的 激活卡
    public bool HasTodayGetCard
    {
        get
        {
            bool has = false;
            foreach (KeyValuePair<long, UserCardData> pair in userCards)
            {
				// A card qualifies when it is unexpired, not fully claimed and not yet claimed
				// today; the first match ends the scan.
				if(pair.Value.IsPast == false && pair.Value.IsGetFinish == false && pair.Value.IsTodayGet == false)
                {
                    return true;
                }
            }
            return has;
        }
    }

    //是否有可领取的 新手周卡
    public UserCardData TodayGetNewbieWeekCard
    {
        get
        {
			UserCardData has = null;
            foreach (KeyValuePair<long, UserCardData> pair in userCards)
            {
				// Same test as HasTodayGetCard, limited to newbie week cards; returns the first
				// match, or null when there is none.
				if(pair.Value.cardid == newbieWeekCardPid && pair.Value.IsPast == false && pair.Value.IsGetFinish == false && pair.Value.IsTodayGet == false)
                {
                    return pair.Value;
                }
            }
            return has;
        }
    }

	//是否能买 新手周卡
	public bool CanBuyNewbieWeekCard
	{
		get
		{
			// Example: an account created 3600 s ago gives LimitSeconds 3600 and LeftLimitSeconds
			// 86400 - 3600 = 82800, so buying is allowed. From 86400 s onward it is not.
			return LeftLimitSeconds > 0;
		}
	}

	//计算账号创建多久
	public int LimitSeconds
	{
		get
		{
			DateTime createTime;
			DateTime.TryParse(AccountManager.getInstance().CreateTime,out createTime);
            // Age is measured against local DateTime.Now, starting from the account's CreateTime
            // string.
            return (int)(DateTime.Now - createTime).TotalSeconds; 
		}
	}

	//计算CD时间
	public int LeftLimitSeconds
    {
        get
        {
            return cooldown - LimitSeconds;
        }
    }


    protected override void Awake()
    {
        // Subscribes to Login.onLogin for the reload, and to the two TCP order messages that
        // deliver new cards.
        Login.onLogin += LoadData;
        ResponsePack<RecvSyncOrder>.callBack += onSyncOrder;
        ResponsePack<RecvDistributeOrder>.callBack += OnDistributeOrder;
        base.Awake();
    }
	//开发测试
    private void OnDistributeOrder(RecvDistributeOrder result)
    {
        Debug.Log("OnDistributeOrder："+ result.result );
        Debug.Log("OnDistributeOrder："+ LitJson.JsonMapper.ToJson(result) );
        // Merges the delivered cards, then opens the newbie week dialog if one can be claimed now.
        if (result.result == 0 && result.card != null)
        {
            foreach (UserCardData data in result.card)
            {
                AddUserCard(data);
            }
            
            if (CardManager.getInstance().TodayGetNewbieWeekCard != null)
            {
                NewbieWeekCardDialog.Show();
            }
        }
    }
	//开发测试
	private void onSyncOrder(RecvSyncOrder result)
    {
        // Same merge and dialog as OnDistributeOrder, without the logging.
        if (result.result == 0 && result.card != null)
        {
            foreach (UserCardData data in result.card)
            {
                AddUserCard(data);
            }
            if (CardManager.getInstance().TodayGetNewbieWeekCard != null)
            {
                NewbieWeekCardDialog.Show();
            }
        }
    }

    
    public void AddCard(CardData info)
    {
        // Upsert by id: a new id is added and an existing one is replaced. AddUserCard below works
        // the same way.
        if (!cards.ContainsKey(info.id))
        {
            cards.Add(info.id, info);
        }
        else
        {
            cards[info.id] = info;
        }
    }
    public void AddUserCard(UserCardData info)
    {
        if (!userCards.ContainsKey(info.id))
        {
            userCards.Add(info.id, info);
        }
        else
        {
            userCards[info.id] = info;
        }
    }
    /// <summary>
    /// Marks each id as claimed now by stamping last_get with local time; ids not held are skipped.
    /// </summary>
    public void UseCardSuccess(long[] ids)
    {
        foreach (long id in ids)
        {
            UserCardData info = this[id];
            if (info != null)
            {
                info.last_get = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
    }


    public void LoadData(System.Action loadStart, System.Action loadEnd)
    {
        // This login's handlers replace an earlier login's.
        this.loadStart = loadStart;
        this.loadEnd = loadEnd;
        // Each of the two coroutines calls loadStart and loadEnd once, so each handler fires twice
        // per load. The handlers are kept after firing rather than dropped.
        StartCoroutine(UpdateCardData());
        StartCoroutine(UpdateUserCardData());
    }

    private IEnumerator UpdateCardData()
    {
        loadStart();
        // One frame passes before the request is sent.
        yield return null;

        HttpMessage.CardListRequest
            req = new HttpMessage.CardListRequest();

        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.CardListResult>(req, result =>
        {
            if (result.errcode == 0)
            {
                // The catalog is cleared only when a successful response carries a list, so a
                // failed response or a null list keeps the old cards. loadEnd fires either way.
                if (result.list != null)
                {
                    cards.Clear();
                    foreach (CardData info in result.list)
                    {
                        // Each entry is unpacked before it is stored.
                        info.unpack();
                        AddCard(info);
                    }
                }
            }

            loadEnd();//结束 load cards 事件
        });
    }
    private IEnumerator UpdateUserCardData()
    {
        loadStart();
        yield return null;

        HttpMessage.UserCardListRequest
            req = new HttpMessage.UserCardListRequest() { deviceno = 0 };

        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.UserCardListResult>(req, result =>
        {
            if (result.errcode == 0)
            {
                if (result.result != null)
                {
                    userCards.Clear();
                    foreach (UserCardData data in result.result)
                    {
						// Fully claimed newbie week cards are kept out of userCards, so
						// HasNewbieWeekCard does not count them.
						if(data.cardid == newbieWeekCardPid && data.IsGetFinish)
						{
							continue;
						}
						
                        AddUserCard(data);
                    }
                }
            }

            loadEnd();//结束 load userCards 事件
        });
    }
	
	/// <summary>
	/// Collects every owned card id with the given product id; returns an empty array when there
	/// are none.
	/// </summary>
	public long[] GetIdsByCardId(int id)
	{
		List<long> ids = new List<long>();
        foreach (KeyValuePair<long, UserCardData> pair in userCards)
        {
			if(pair.Value.cardid == id)
			{
				ids.Add(pair.Value.id);
			}
        }
		
		return ids.ToArray();
	}
	
	//领取套卡
    public void RewardCardRequest(int id, System.Action callback = null)
    {
        HttpMessage.RewardCardRequest req =
            new HttpMessage.RewardCardRequest() 
			{ 
				cardid = GetIdsByCardId(id)
			};

        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.RewardCardResult>(req, result =>
        {
            if (result.errcode == 0)
            {
                // Marks the returned ids as claimed; per the inline note, some of them may have
                // been claimed before.
                CardManager.getInstance().UseCardSuccess(result.id);//有可能是已经领取过的

                var dic = new Dictionary<long, int>();
                // The gain is measured before UpdateMoney overwrites the balance. For example, 100
                // held and 150 returned gives 50, which is shown in the bonus dialog; no gain
                // shows nothing.
                var diff = result.money - AccountManager.getInstance().Money;
                if (diff > 0) dic.Add(ItemManager.MONEY, diff);

                AccountManager.getInstance().UpdateMoney(result.money);
                AccountManager.getInstance().UpdateAccumulate();

                if (dic.Count > 0)
                {
                    BonusDialog.Show("恭喜获得", dic,
                        new Color(.4F, .4F, .4F, .4F),
                        null);
                }

                // The callback runs only on success; a failure shows the server's error message
                // instead.
                if (callback != null) callback();
            }
            else
            {
                MessageDialog.Show("友情提示",
                    ErrorMessage.GetContext(result.errcode),
                    new Color(.4F, .4F, .4F, .4F));
            }
        });
    }
}
