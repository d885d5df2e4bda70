/*
 * Defines the HTTP message pairs for a client. Each request class turns its public fields into a
 * string-keyed parameter dictionary in serialize and names a server script path through REQUEST.
 * Each result class is a plain holder of public fields for the matching reply. Numbers are written
 * as decimal text with string.Format or ToString, lists and arrays as JSON text through LitJson's
 * JsonMapper.ToJson, and image bytes as percent-escaped Base64. Requests with no input still build
 * an empty dictionary, because C# requires an out parameter to be assigned before the method
 * returns.
 */
using LitJson;
using System;
using System.Collections.Generic;

namespace HttpMessage
{
    //修改收货地址
    public class AddAddressResult : HttpResponsePack
    {
        public long no = -1;//编号
        public string name = string.Empty;//收件人姓名
        public string phone = string.Empty;//手机号码
        public string address = string.Empty;//收件地址
        public string zipcode = string.Empty;//邮政编码
    }

    //删除收货地址
    public class RemoveAddressRequest : HttpRequestPack
    {
        /// <summary>
        /// Starts at -1, so a request sent without setting it goes out with "no" = "-1".
        /// </summary>
        public long no = -1;
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            // The "{0}" format gives plain decimal text, so 42 is sent as "42" and -1 keeps its
            // minus sign.
            dst.Add("no", string.Format("{0}", no));
        }

        public override string REQUEST { get { return "/removeaddress.php"; } }
    }

    public class RemoveAddressResult : HttpResponsePack
    {
        /// <summary>
        /// Uses the same -1 initial value as AddAddressResult.no, so an instance whose number was
        /// never assigned reads -1.
        /// </summary>
        public long no = -1;//编号
    }


    public class CartDataRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }
        public override string REQUEST { get { return "/cartinfo.php"; } }
    }

    public class CartDataResult : HttpResponsePack
    {
        public CartData[] dollsinfo;
    }

    /// <summary>
    /// Takes the same empty request shape as CartDataRequest but uses a different script path, and
    /// its reply is typed as OrderData entries instead of CartData.
    /// </summary>
    public class OrderDataRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }
        public override string REQUEST { get { return "/cartinfo2.php"; } }
    }

    public class OrderDataResult : HttpResponsePack
    {
        public OrderData[] dollsinfo;
    }

    public class DistributionRequest : HttpRequestPack
    {
        /// <summary>
        /// Doll numbers go out as one JSON array string under "dollsinfo". For example, a list
        /// holding 3 and 7 is sent as "[3,7]", and the initial empty list is sent as "[]".
        /// </summary>
        public List<long> dollsinfo = new List<long>();
        /// <summary>
        /// Sent beside the list as decimal text; stays -1 if the caller never sets it.
        /// </summary>
        public long no = -1;
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            dst.Add("no", string.Format("{0}", no));
            dst.Add("dollsinfo", JsonMapper.ToJson(dollsinfo));
        }
        public override string REQUEST { get { return "/distribution.php"; } }
    }
    public class DistributionResult : HttpResponsePack
    {
        /// <summary>
        /// Nested type used only for the dolls array, pairing a doll number with its model number.
        /// </summary>
        public class Doll
        {
            public long no;//娃娃编号
            public long modelid;//模型编号
        }

        public int distrino;
        public Doll[] dolls;
        /// <summary>
        /// Unlike most ids here, sendtime is held as raw text rather than a parsed date.
        /// </summary>
        public string sendtime = string.Empty;
        public string name = string.Empty;//收件人姓名
        public string phone = string.Empty;//手机号码
        public string address = string.Empty;//收件地址
        public string zipcode = string.Empty;//邮政编码
    }
    //补充计费点
    public class NorvelinPayItemListRequest : HttpRequestPack
    {
        /// <summary>
        /// Added to the dictionary as-is, without formatting. A null value would be stored as null,
        /// since Dictionary&lt;string, string&gt; accepts null values.
        /// </summary>
        public string version = string.Empty;

        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            dst.Add("version", version);
        }
        public override string REQUEST { get { return "/listshopitem.php"; } }
    }

    public class PayItemListResult : HttpResponsePack
    {
        public PayItem[] list;
    }
    public class NorvelinPayOrderRequest : HttpRequestPack
    {
        /// <summary>
        /// Both fields start at 0 and go out as decimal text. For example, pid 5 and num 2 produce
        /// "pid" = "5" and "num" = "2".
        /// </summary>
        public long pid;//计费点ID
        public int num;//购买数量

        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            dst.Add("pid", string.Format("{0}", pid));
            dst.Add("num", string.Format("{0}", num));
        }
        public override string REQUEST { get { return "/requestorder.php"; } }
    }

    public class NorvelinPayOrderResult : HttpResponsePack
    {
        /// <summary>
        /// Besides the pid and num fields, which share their names with the request's, the reply
        /// adds an order id as text and fee as an int.
        /// </summary>
        public string orderid = string.Empty;
        public long pid;//计费点ID
        public int num;//购买数量
        public int fee;//花费
    }

    public class RankConsumeRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }

        public override string REQUEST { get { return "/rankconsume.php"; } }
    }
    public class RankConsumeResult : HttpResponsePack
    {
        /// <summary>
        /// The consume rankings hold point as a double, while the claw rankings use int, so a
        /// fractional score can only be kept here.
        /// </summary>
        public double point;//点
        public RankData[] list;//排行榜
    }

    public class RankClawRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }

        public override string REQUEST { get { return "/rankclaw.php"; } }
    }
    public class RankClawResult : HttpResponsePack
    {
        public int point;//点
        public RankData[] list;//排行榜
    }

    //周
    public class RankWeekConsumeRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }

        public override string REQUEST { get { return "/rankconsumeweek.php"; } }
    }
    public class RankWeekConsumeResult : HttpResponsePack
    {
        /// <summary>
        /// Follows the same split as the all-time pair: point is a double here and an int in
        /// RankWeekClawResult.
        /// </summary>
        public double point;//点
        public RankData[] list;//排行榜
    }

    //周
    public class RankWeekClawRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }

        public override string REQUEST { get { return "/rankclawweek.php"; } }
    }
    public class RankWeekClawResult : HttpResponsePack
    {
        public int point;//点
        public RankData[] list;//排行榜
    }


    public class MailListRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }
        public override string REQUEST { get { return "/listmsg.php"; } }
    }
    public class MailListResult : HttpResponsePack
    {
        public MailHead[] list;
    }

    public class MailDataRequest : HttpRequestPack
    {
        /// <summary>
        /// Unlike RemoveAddressRequest.no, this starts at 0, so a request sent without setting it
        /// asks for "no" = "0".
        /// </summary>
        public long no;
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            dst.Add("no", string.Format("{0}", no));
        }
        public override string REQUEST { get { return "/readmsg.php"; } }
    }

    public class MailDataResult : HttpResponsePack
    {
        public MailBody msg;
    }

    //申请游戏意见
    public class FeedbackRequest : HttpRequestPack
    {
        /// <summary>
        /// Passed through verbatim with no escaping, unlike the Base64 text that UploadImageRequest
        /// escapes itself.
        /// </summary>
        public string advice = string.Empty;
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            dst.Add("advice", advice);
        }
        public override string REQUEST { get { return "/insertadvice.php"; } }
    }
    /// <summary>
    /// Declares no fields, so an instance holds only the members inherited from HttpResponsePack.
    /// </summary>
    public class FeedbackResult : HttpResponsePack
    {
    }

    public class ReadRemoteNotificationRequest : HttpRequestPack
    {
        /// <summary>
        /// Starts at 0, the same as MailDataRequest.no, and is written the same way as decimal
        /// text.
        /// </summary>
        public long no;
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            dst.Add("no", string.Format("{0}", no));
        }
        public override string REQUEST { get { return "/updatepushmsg.php"; } }
    }

    public class ReadRemoteNotificationResult : HttpResponsePack
    {
    }

    //跳转分享页面
    public class RedirectRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }

        public override string REQUEST { get { return "/redirect.php"; } }
    }

    public class RedirectResult : HttpResponsePack
    {
        public string txt = string.Empty;
    }

    //新品推荐
    public class HotMachineListRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }

        public override string REQUEST { get { return "/newmachine.php"; } }
    }

    public class HotMachineListResult : HttpResponsePack
    {
        /// <summary>
        /// Holds numbers (long), not text, despite the name. It starts as an empty list rather than
        /// null.
        /// </summary>
        public List<long> msg = new List<long>();
    }



    //旗帜广告
    public class BannerListRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }

        public override string REQUEST { get { return "/bannerlist.php"; } }
    }

    public class BannerListResult : HttpResponsePack
    {
        public List<string> pics = new List<string>();
        public List<string> extras = new List<string>();
        /// <summary>
        /// These are integer flags rather than bool, and both start at 0.
        /// </summary>
        public int checkinOpen = 0;          //签到开启
        public int shareOpen = 0;            //分享开启
        /// <summary>
        /// The help and link strings start empty rather than null, so string methods can be called
        /// on an unset instance.
        /// </summary>
        public string help = string.Empty;              //帮助
        public string help_lottery = string.Empty;      //幸运转盘帮助
        public string help_invite = string.Empty;       //邀请好友助力
        public string invite_url = string.Empty;        //邀请好友链接
        public string word_url = string.Empty;          //服务条款
        public string yifan_url = string.Empty;         //意见反馈
        public List<int> statuses = new List<int>();//进入状态 1限时满500送500  2新手红包300  3储物柜规则  4幸运转盘
    }

    public class LotteryRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }

        public override string REQUEST { get { return "/lottery.php"; } }
    }

    /// <summary>
    /// One draw: the reward (bonus item and count) and, for a doll, the prize it put in the cart.
    /// </summary>
    public class LotteryResult : HttpResponsePack
    {
        public long id;
        public long itemid;
        public long bonus;
        public int count;
    }

    public class UserCatchListRequest : HttpRequestPack
    {
        /// <summary>
        /// ToString on a long gives the same decimal text as the string.Format("{0}") used by other
        /// requests.
        /// </summary>
        public long guestno = 0;
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            dst.Add("guestno", guestno.ToString());
        }

        public override string REQUEST { get { return "/listcatch.php"; } }
    }

    public class UserCatchListResult : HttpResponsePack
    {
        public long money;
        public long freefees;
        public long score;
        public long times;
        public long favourite;
        public string nickname = string.Empty;
        public string headurl = string.Empty;
        /// <summary>
        /// Per-catch rows follow the profile counters above; the array starts null.
        /// </summary>
        public UserCatchData[] result;
    }

    public class DeviceCatchListRequest : HttpRequestPack
    {
        /// <summary>
        /// Starts at 0, so an unset request asks for "deviceno" = "0".
        /// </summary>
        public long deviceno = 0;
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            dst.Add("deviceno", deviceno.ToString());
        }

        public override string REQUEST { get { return "/listcatchdevice.php"; } }
    }
    
    public class DeviceCatchListResult : HttpResponsePack
    {
        public DeviceCatchData[] result;
    }
    
    //幸运转盘
    public class LotteryListRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }

        public override string REQUEST { get { return "/infolottery.php"; } }
    }
    
    //幸运转盘
    public class LotteryListResult : HttpResponsePack
    {
        public LotteryInfo[] list;
    }
    
    public class LotteryLogRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }

        public override string REQUEST { get { return "/lotteryinfo.php"; } }
    }
    
    public class LotteryLogResult : HttpResponsePack
    {
        public LotteryLog[] list;
        /// <summary>
        /// The initial values 10 and 3600 remain on any instance where these fields are never
        /// assigned.
        /// </summary>
        public int limit = 10;
        public int cooldown = 3600;
    }

    //头像
    public class UploadImageRequest : HttpRequestPack
    {
        /// <summary>
        /// Must be non-null before serialize runs, because Convert.ToBase64String throws
        /// ArgumentNullException on a null array.
        /// </summary>
        public byte[] png;
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            string code = Convert.ToBase64String(png);
            // Percent-escapes the three Base64 symbols that form encoding would change; for
            // example, '+' would otherwise read back as a space. The bytes FB FF encode to "+/8="
            // and are sent as "%2B%2F8%3D". The order of the Replace calls does not matter,
            // because no replacement text contains '+', '/' or '='.
            code = code.Replace("+", "%2B").Replace("/", "%2F").Replace("=", "%3D");
            dst.Add("png", code);
        }

        public override string REQUEST { get { return "/uploadimage.php"; } }
    }
    public class UploadImageResult : HttpResponsePack
    {
        public string file = string.Empty;
    }


    //抽取奖励
    public class DrawBonusListRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }

        public override string REQUEST { get { return "/drawbonuslist.php"; } }
    }

    public class DrawBonusListResult : HttpResponsePack
    {
        public DrawRate[] result;
    }

    public class AddFavouriteRequest : HttpRequestPack
    {
        /// <summary>
        /// Has no initializer, so it defaults to 0 and goes out as "0" unless set.
        /// </summary>
        public long guestno;
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            dst.Add("guestno", guestno.ToString());
        }
        public override string REQUEST { get { return "/addfavourite.php"; } }
    }

    public class AddFavouriteResult : HttpResponsePack
    {
        public long favourite;
    }

    //卡列表
    public class CardListRequest : HttpRequestPack
    {
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
        }

        public override string REQUEST { get { return "/listcard.php"; } }
    }

    public class CardListResult : HttpResponsePack
    {
        public CardData[] list;
    }

    public class UserCardListRequest : HttpRequestPack
    {
        /// <summary>
        /// Uses the same "deviceno" key and 0 default as DeviceCatchListRequest, but targets a
        /// different script.
        /// </summary>
        public long deviceno = 0;
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            dst.Add("deviceno", deviceno.ToString());
        }

        public override string REQUEST { get { return "/listusercard.php"; } }
    }

    public class UserCardListResult : HttpResponsePack
    {
        public UserCardData[] result;
    }

    public class RewardCardRequest : HttpRequestPack
    {
        /// <summary>
        /// Player card ids are sent as one JSON array, so ids 11 and 12 become "[11,12]". The array
        /// has no initializer and starts null.
        /// </summary>
        public long[] cardid ;//玩家卡ID

        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            dst.Add("cardid", JsonMapper.ToJson(cardid));
        }
        public override string REQUEST { get { return "/rewardcard.php"; } }
    }

    public class RewardCardResult : HttpResponsePack
    {
        public int money;
        /// <summary>
        /// Holds long ids beside an int money value; the array starts null.
        /// </summary>
        public long[] id ;
    }

    //绑定手机号
    public class BindPhoneRequest : HttpRequestPack
    {
        /// <summary>
        /// Sent exactly as given, with no format or length check in this class.
        /// </summary>
        public string phone = string.Empty;
        override protected void serialize(out Dictionary<string, string> dst)
        {
            dst = new Dictionary<string, string>();
            dst.Add("phone", phone);
        }
        public override string REQUEST { get { return "/bindphone.php"; } }
    }

    public class BindPhoneResult : HttpResponsePack
    {
        public string phone = string.Empty;
    }

    public class ConfigResult : HttpResponsePack
    {
        public int guest_entry_login;   //游客是否直接登录
        public int share_shop; //分享是否开启
        public int yifan; // 是否配置刮卡
    }
}

/// <summary>
/// Declared after the namespace block closes, so ConfigRequest sits in the global namespace while
/// its reply is HttpMessage.ConfigResult. Callers can name it without a using directive for
/// HttpMessage.
/// </summary>
public class ConfigRequest : HttpRequestPack
{
    public int type;
    override protected void serialize(out Dictionary<string, string> dst)
    {
        dst = new Dictionary<string, string>();
        // The int type is written as decimal text and defaults to 0.
        dst.Add("type", string.Format("{0}", type));
    }
    public override string REQUEST { get { return "/config.php"; } }
}
