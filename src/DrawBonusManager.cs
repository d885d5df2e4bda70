using System;
using System.Collections.Generic;

/// <summary>
/// The discounts that come after a number of plays (/drawbonuslist.php, loaded after login).
/// </summary>
public class DrawBonusManager : SingletonBehaviour<DrawBonusManager>, IDataManager
{
    private List<DrawRate> rates = new List<DrawRate>();

    protected override void Awake()
    {
        AccountManager.onLogin += LoadData;
        base.Awake();
    }

    public void LoadData(Action loadStart, Action loadEnd)
    {
        loadStart();
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.DrawBonusListResult>(new HttpMessage.DrawBonusListRequest(), (result) =>
        {
            if (result.errcode == 0 && result.result != null)
            {
                rates = new List<DrawRate>(result.result);
                rates.Sort((DrawRate v1, DrawRate v2) => v1.no.CompareTo(v2.no));
            }
            loadEnd();
        });
    }

    /// <summary>
    /// The first discount that count plays have not yet passed; past the last one, the last; with
    /// none, no discount. The list is the same for every machine.
    /// </summary>
    public DrawRate NextSale(long game, int count)
    {
        foreach (DrawRate rate in rates)
        {
            if (rate.no >= count)
                return rate;
        }
        if (rates.Count > 0)
            return rates[rates.Count - 1];
        DrawRate none = new DrawRate();
        none.rate = 1f;
        return none;
    }
}
