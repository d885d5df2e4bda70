/*
 * Holds settings pulled from the server after each login: banner pictures with their extra and
 * status lists, help texts, several URLs and two on/off switches. Awake hooks LoadData to the
 * login event, and LoadData passes the caller's start and end callbacks to loadBanner. loadBanner
 * fires the start callback and sends one request. On success it overwrites every field, then
 * fetches a word list from word_url before firing the end callback. The properties read the fields
 * as they stand, so they show old or default values until a load succeeds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MixDataManager : SingletonBehaviour<MixDataManager>, IDataManager
{
    private List<String> bannerList = new List<String>();
    private List<String> extraList = new List<String>();
    private List<int> statusList = new List<int>();
    private String help = String.Empty;
    private String help_lottery = String.Empty;
    private String help_invite = String.Empty;
    private String invite_url = String.Empty;
    private String word_url = String.Empty;
    private String yifan_url = String.Empty;
    private int checkinOpen = 0;
    private int shareOpen = 0;

    public event Action loadStart = () => { };
    public event Action loadEnd = () => { };

    /// <summary>
    /// These properties hand out the live lists, so a caller holding one sees it cleared and
    /// refilled by the next successful load.
    /// </summary>
    public List<String> Banners { get { return bannerList; } }
    public List<String> Extras { get { return extraList; } }
    public List<int> Statuses { get { return statusList; } }
    public bool HasBanner { get { return bannerList.Count > 0; } }
    public String Help { get { return help; } }
    public String HelpLottery { get { return help_lottery; } }
    public String HelpInvite { get { return help_invite; } }
    public String InviteUrl { get { return invite_url; } }
    public String YifanUrl { get { return yifan_url; } }
    /// <summary>
    /// Both switches count as on for any positive value; zero and negative values are off.
    /// </summary>
    public bool IsCheckinOpen { get { return checkinOpen > 0; } }
    public bool IsShareOpen { get { return shareOpen > 0; } }

    protected override void Awake()
    {
        // Registered before base.Awake so that every later login reloads this data.
        AccountManager.onLogin += LoadData;
        base.Awake();
    }

    public void LoadData(Action loadStart, Action loadEnd)
    {
        loadBanner(loadStart, loadEnd);
    }

    /// <summary>
    /// A new list replaces the one from an earlier login.
    /// </summary>
    private void loadBanner(Action loadStart, Action loadEnd)
    {
        loadStart();
        HttpMessage.BannerListRequest req = new HttpMessage.BannerListRequest();
        HttpRequest.getInstance().Request<HttpMessage.BannerListResult>(req, 
        (HttpMessage.BannerListResult result) =>
        {
            // On a nonzero errcode all fields keep their previous values.
            if (result.errcode == 0)
            {
                bannerList.Clear();
                extraList.Clear();
                statusList.Clear();
                bannerList.AddRange(result.pics);
                extraList.AddRange(result.extras);
                statusList.AddRange(result.statuses);
                help = result.help;
                help_lottery = result.help_lottery;
                help_invite = result.help_invite;
                invite_url = result.invite_url;
                word_url = result.word_url;
                yifan_url = result.yifan_url;
                checkinOpen = result.checkinOpen;
                shareOpen = result.shareOpen;
                // The end callback waits for the word list, so a caller is told the load is done
                // only after RegWords.words has been handled. On success loadEnd runs from this
                // inner callback, not from the outer one.
                FileManager.getInstance().LoadText(0, word_url, true, 
                (long id, string text) =>
                {
                    // The text is a comma-separated list; "a,b,,c" gives four entries, one of them
                    // empty. A word list that fails to load keeps the old one.
                    if (text != null)
                        RegWords.words = new List<string>(text.Split(','));
                    loadEnd();
                });
                
            }
            else
            {
                // A failed request still ends the load, so whatever loadStart opened on the
                // caller's side gets its matching end.
                loadEnd();
            }
        });
    }
}
