/*
 * Keeps four leaderboards and the player's own score on each, indexed 0 to 3: consume, claw,
 * weekly consume and weekly claw, going by the requests that fill them. LoadData clears all four
 * and starts one coroutine per board. Each coroutine fires loadStart, waits a frame, sends its
 * request and fires loadEnd when its answer arrives. A caller therefore sees four starts and four
 * ends, in no set order.
 */
using System;
using LitJson;
using System.Collections;
using System.Collections.Generic;

public class RankManager : SingletonBehaviour<RankManager>, IDataManager
{
    private List<RankData>[] ranks = { new List<RankData>(), new List<RankData>(), new List<RankData>(), new List<RankData>() };
    double[] selfRank = new double[4];

    public event Action loadStart = () => { };
    public event Action loadEnd = () => { };

    /// <summary>
    /// type must be 0 to 3; any other value throws IndexOutOfRangeException.
    /// </summary>
    public double SelfRank(int type)
    {
        return selfRank[type];
    }

    public List<RankData> AllItems(int type)
    {
        // Returns the live list, which LoadData clears and the answers refill.
        return ranks[type];
    }

    protected override void Awake()
    {
        AccountManager.onLogin += LoadData;        
        base.Awake();
    }
    public void LoadData(Action loadStart, Action loadEnd)
    {
        ranks[0].Clear();
        ranks[1].Clear();
        ranks[2].Clear();
        ranks[3].Clear();
        // Resetting selfRank makes a board whose request fails report 0 rather than the previous
        // login's score.
        selfRank[0] = 0;
        selfRank[1] = 0;
        selfRank[2] = 0;
        selfRank[3] = 0;
        StartCoroutine(UpdateConsumeRank(loadStart, loadEnd));
        StartCoroutine(UpdateClawRank(loadStart, loadEnd));
        StartCoroutine(UpdateConsumeRankWeek(loadStart, loadEnd));
        StartCoroutine(UpdateClawRankWeek(loadStart, loadEnd));
    }

    IEnumerator UpdateConsumeRank(Action loadStart, Action loadEnd)
    {
        loadStart();    
        yield return null;

        HttpMessage.RankConsumeRequest req = new HttpMessage.RankConsumeRequest();
        HttpRequest.getInstance().Request<HttpMessage.RankConsumeResult>(req,
        (HttpMessage.RankConsumeResult result) =>
        {
            if (result.errcode == 0)
            {
                for (int i = 0; i < result.list.Length; ++i)
                {
                    // Copies the board's own score into value (point here, count on the claw
                    // boards), so a view can read value on every board.
                    result.list[i].value = result.list[i].point;
                    ranks[0].Add(result.list[i]);
                }
                selfRank[0] = result.point;
            }
            // Every board ends its load, a failed one too, so a caller counting to four finishes.
            loadEnd();
        });
    }

    IEnumerator UpdateClawRank(Action loadStart, Action loadEnd)
    {
        loadStart();   
        yield return null;

        HttpMessage.RankClawRequest req = new HttpMessage.RankClawRequest();
        HttpRequest.getInstance().Request<HttpMessage.RankClawResult>(req,
        (HttpMessage.RankClawResult result) =>
        {
            if (result.errcode == 0)
            {
                for (int i = 0; i < result.list.Length; ++i)
                {
                    // Claw boards rank by count rather than point, but selfRank still takes
                    // result.point.
                    result.list[i].value = result.list[i].count;
                    ranks[1].Add(result.list[i]);
                }
                selfRank[1] = result.point;
            }
            loadEnd();
        });
    }


    IEnumerator UpdateConsumeRankWeek(Action loadStart, Action loadEnd)
    {
        loadStart();
        yield return null;

        HttpMessage.RankWeekConsumeRequest req = new HttpMessage.RankWeekConsumeRequest();
        HttpRequest.getInstance().Request<HttpMessage.RankWeekConsumeResult>(req,
        (HttpMessage.RankWeekConsumeResult result) =>
        {
            if (result.errcode == 0)
            {
                for (int i = 0; i < result.list.Length; ++i)
                {
                    result.list[i].value = result.list[i].point;
                    ranks[2].Add(result.list[i]);
                }
                selfRank[2] = result.point;
            }
            loadEnd();
        });
    }

    IEnumerator UpdateClawRankWeek(Action loadStart, Action loadEnd)
    {
        loadStart();
        yield return null;

        HttpMessage.RankWeekClawRequest req = new HttpMessage.RankWeekClawRequest();
        HttpRequest.getInstance().Request<HttpMessage.RankWeekClawResult>(req,
        (HttpMessage.RankWeekClawResult result) =>
        {
            if (result.errcode == 0)
            {
                for (int i = 0; i < result.list.Length; ++i)
                {
                    result.list[i].value = result.list[i].count;
                    ranks[3].Add(result.list[i]);
                }
                selfRank[3] = result.point;
            }
            loadEnd();
        });
    }
}
