using System;
using System.Collections.Generic;

/// <summary>
/// The lucky wheel's prizes (/infolottery.php) and the player's draw log (/lotteryinfo.php, with
/// the daily limit and the cooldown between draws), loaded after login.
/// </summary>
public class LotteryManager : SingletonBehaviour<LotteryManager>, IDataManager
{
    private Dictionary<long, LotteryInfo> items = new Dictionary<long, LotteryInfo>();
    private List<LotteryLog> logs = new List<LotteryLog>();
    private int limit;
    private int cooldown;

    public Dictionary<long, LotteryInfo> AllItems { get { return items; } }
    public int ItemCount { get { return items.Count; } }
    public int Limit { get { return limit; } }
    public int Cooldown { get { return cooldown; } }

    /// <summary>
    /// Draws made today.
    /// </summary>
    public int LogCount
    {
        get
        {
            int count = 0;
            foreach (LotteryLog log in logs)
            {
                if (Date(log).Date == DateTime.Now.Date)
                    count++;
            }
            return count;
        }
    }

    /// <summary>
    /// Time of the last draw; the cooldown runs from it.
    /// </summary>
    public DateTime Latest
    {
        get
        {
            DateTime latest = DateTime.MinValue;
            foreach (LotteryLog log in logs)
            {
                if (Date(log) > latest)
                    latest = Date(log);
            }
            return latest;
        }
    }

    private static DateTime Date(LotteryLog log)
    {
        DateTime date;
        DateTime.TryParse(log.date, out date);
        return date;
    }

    protected override void Awake()
    {
        AccountManager.onLogin += LoadData;
        base.Awake();
    }

    public void LoadData(Action loadStart, Action loadEnd)
    {
        loadStart();
        loadStart();
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.LotteryListResult>(new HttpMessage.LotteryListRequest(), (result) =>
        {
            if (result.errcode == 0 && result.list != null)
            {
                items.Clear();
                foreach (LotteryInfo info in result.list)
                    items[info.id] = info;
            }
            loadEnd();
        });
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.LotteryLogResult>(new HttpMessage.LotteryLogRequest(), (result) =>
        {
            if (result.errcode == 0)
            {
                logs = result.list != null ? new List<LotteryLog>(result.list) : new List<LotteryLog>();
                limit = result.limit;
                cooldown = result.cooldown;
            }
            loadEnd();
        });
    }

    /// <summary>
    /// A prize's name: the item and its count, as the reward pad shows it.
    /// </summary>
    public string getItemName(long id)
    {
        LotteryInfo info;
        if (!items.TryGetValue(id, out info))
            return string.Empty;
        return SingletonBehaviour<ItemManager>.getInstance().getItemName(info.bonus) + "*" + info.count;
    }

    public void AddLog(long bonus, int count)
    {
        LotteryLog log = new LotteryLog();
        log.bonus = bonus;
        log.count = count;
        log.date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        logs.Add(log);
    }

    /// <summary>
    /// The prize that gives this reward, or 0 when none does (a losing draw).
    /// </summary>
    public long getItemId(long bonus, int count)
    {
        foreach (LotteryInfo info in items.Values)
        {
            if (info.bonus == bonus && info.count == count)
                return info.id;
        }
        return 0;
    }
}
