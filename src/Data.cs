using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

//A catch record (/listcatch.php, /listcatchdevice.php)
public class CatchData
{
    public long no;
    public long dolls;//item id
    public string date = string.Empty;
    public string file = string.Empty;//video
}

//A catch of one player (/listcatch.php UserCatchListResult.result)
public class UserCatchData : CatchData
{
}

//A catch on one machine (/listcatchdevice.php DeviceCatchListResult.result)
public class DeviceCatchData : CatchData
{
    public long guestno;
    public string nickname = string.Empty;
    public string headurl = string.Empty;
}

//A claw machine (TCP RecvLogin.device, RecvDeviceAndStorage.devices, RecvGameDeviceInfo)
public class ShopInfo
{
    public long shopid;
    public long modelid;
    public long sortid;
    public int cost;
    /// <summary>
    /// A percent; 100 or more is full price.
    /// </summary>
    public int sale = 100;
    /// <summary>
    /// 0 open, 1 under repair, 2 sold out.
    /// </summary>
    public int maintain;
    public int busy;
    public int wait;
    public int watch;
    public string camera1 = string.Empty;
    public int camera1_port;
    public string camera2 = string.Empty;
    public int camera2_port;
    public string localip1 = string.Empty;
    public string localip2 = string.Empty;
    public string rtmp1 = string.Empty;
    public string rtmp2 = string.Empty;

    public bool Busy { get { return busy != 0; } }
    public bool Repair { get { return maintain == 1; } }
    public bool Soldout { get { return maintain == 2; } }
    public bool NewItem { get { return ShopManager.getInstance().HotItems.Contains(shopid); } }
    /// <summary>
    /// The creative field of the item's type flag (bits 12-15, see Shop.ShopOption.filter) is set.
    /// </summary>
    public bool Creative
    {
        get
        {
            ItemInfo item = ItemManager.getInstance()[modelid];
            return item != null && ((item.type >> 12) & 0x0F) != 0;
        }
    }

    /// <summary>
    /// Camera index 0 is camera1, 1 is camera2. The legacy MJPEG stream: http://camera:port/.
    /// </summary>
    public string GetCameraUrl(int camid)
    {
        return string.Format("http://{0}:{1}/", camid == 0 ? camera1 : camera2,
            camid == 0 ? camera1_port : camera2_port);
    }

    /// <summary>
    /// DIRECT is the camera's stream, rtsp://camera:port/; CDN is the relayed rtmp URL as sent.
    /// </summary>
    public string GetVideoUrl(int index, CameraSelector.CameraSRC src)
    {
        if (src == CameraSelector.CameraSRC.CDN)
        {
            return index == 0 ? rtmp1 : rtmp2;
        }
        return string.Format("rtsp://{0}:{1}/", index == 0 ? camera1 : camera2,
            index == 0 ? camera1_port : camera2_port);
    }

    /// <summary>
    /// The camera on the machine's own network, rtsp://localip/, for StreamType.CAPTURE.
    /// </summary>
    public string GetVideoCapture(int index)
    {
        return string.Format("rtsp://{0}/", index == 0 ? localip1 : localip2);
    }
}

//An item of the catalogue (/listdoll.php ItemListResult.list)
public class ItemInfo
{
    public long id;
    public string name = string.Empty;
    /// <summary>
    /// Image names split by ',' or ';'.
    /// </summary>
    public string icon = string.Empty;
    public string Icon_Inside = string.Empty;//detail images, split by ';'
    public int pricegold;
    /// <summary>
    /// Packed flag: type bits 0-3, newbie 4-7, hot 8-11, creative 12-15.
    /// </summary>
    public int type;
    public int country;
    public int belong;
    public string Belong_Name = string.Empty;
    public string Material = string.Empty;
    public string Length = string.Empty;
    public string Width = string.Empty;
    public string Notes = string.Empty;
}

//A delivery address (/queryaddress.php AddressListResult.result)
public class AddressData
{
    public long no = -1;
    public string name = string.Empty;
    public string phone = string.Empty;
    public string address = string.Empty;
    public string zipcode = string.Empty;
}

//A top-up offer (/listshopitem.php PayItemListResult.list)
public class PayItem
{
    public long pid;
    public string name = string.Empty;
    public int price;//cents
    public int coin;
    public int youhui;//sale bonus
    public int fistCong;//first-charge bonus
    /// <summary>
    /// 0 coins; otherwise the card id (CardManager[flag]) that the item sells.
    /// </summary>
    public int flag;
    public string background = string.Empty;
    public string tag = string.Empty;

    /// <summary>
    /// The first-charge bonus applies while the account has never charged.
    /// </summary>
    public bool isFirstCong()
    {
        return fistCong > 0 && AccountManager.getInstance().FirstCongTime == new DateTime(1970, 1, 1);
    }

    /// <summary>
    /// Coins the item gives, bonus included, as its pay row shows them.
    /// </summary>
    public int getCoin()
    {
        return isFirstCong() ? coin + fistCong : coin + youhui;
    }
}

//A prize in the cart (/cartinfo.php CartDataResult.dollsinfo)
public class CartData
{
    public long NO;//prize serial
    public long ID;//item id
    public string TIME = string.Empty;//"yyyy-MM-dd HH:mm:ss"
}

//A shipped prize (/cartinfo2.php OrderDataResult.dollsinfo)
public class OrderData : CartData
{
    public long PARCEL;
    public string SENDTIME = string.Empty;
    public string name = string.Empty;
    public string phone = string.Empty;
    public string address = string.Empty;
    public string zipcode = string.Empty;
    public string companyno = string.Empty;//waybill
    public int flag;//sent
}

//A points exchange offer (TCP RecvAccumulateList.list)
public class AccumulateItem
{
    public long id;
    public long item_id;
    public int count;
    public int cost_points;
    public int flag;//sold out
    public string icon = string.Empty;
}

//A rank board row (/rankconsume.php, /rankclaw.php and the week boards: list)
public class RankData
{
    public long guestno;
    public string name = string.Empty;
    public double point;
    public int count;
    /// <summary>
    /// Set on the client from point or count, by board.
    /// </summary>
    public double value;
}

//A card for sale (/listcard.php CardListResult.list)
public class CardData
{
    public int id;
    public string descripet = string.Empty;
    public int total_coin;
    public string logo = string.Empty;
    public string icon = string.Empty;
    public int term;//days
    /// <summary>
    /// The reward of each day as JSON text: [{"item_id":1,"count":100},...].
    /// </summary>
    public string bonus = string.Empty;

    private CheckinBonus[] days = new CheckinBonus[0];

    public CheckinBonus[] Bonus { get { return days; } }

    public void unpack()
    {
        days = string.IsNullOrEmpty(bonus) ? new CheckinBonus[0] : JsonMapper.ToObject<CheckinBonus[]>(bonus);
    }
}

//A card the player owns (/listusercard.php result, TCP RecvSyncOrder.card, RecvDistributeOrder.card)
public class UserCardData
{
    public long id;
    public int cardid;
    public string buy_time = string.Empty;//"yyyy-MM-dd HH:mm:ss"
    public string last_get = string.Empty;

    public CardData card { get { return CardManager.getInstance()[cardid]; } }

    /// <summary>
    /// Past the card's term days, counted from the buy day (server clock).
    /// </summary>
    public bool IsPast { get { return Today >= End; } }
    /// <summary>
    /// The last day of the term has been claimed.
    /// </summary>
    public bool IsGetFinish { get { return Day(last_get).AddDays(1) >= End; } }
    public bool IsTodayGet { get { return Day(last_get) == Today; } }

    /// <summary>
    /// Until the card list is known the card counts as running.
    /// </summary>
    private DateTime End
    {
        get
        {
            CardData c = card;
            return c != null ? Day(buy_time).AddDays(c.term) : DateTime.MaxValue;
        }
    }

    private static DateTime Today
    {
        get
        {
            DateTime now = DateTime.Now;
            return (now - TimeManager.getInstance().getDelta(now)).Date;
        }
    }

    private static DateTime Day(string time)
    {
        DateTime t;
        DateTime.TryParse(time, out t);
        return t.Date;
    }
}

//A check-in reward (TCP RecvCheckinBonus.list), also a day of CardData.bonus
public class CheckinBonus
{
    public long id;//day, from 1
    public long item_id;
    public int count;
}

//A mail in the list (/listmsg.php MailListResult.list)
public class MailHead
{
    public long no;
    public string title = string.Empty;
    public int isnew;
    public int attach;//attachments not yet collected
}

//A mail read (/readmsg.php MailDataResult.msg)
public class MailBody
{
    public long no;
    public string title = string.Empty;
    public string body = string.Empty;
    public string source = string.Empty;
    public string sendtime = string.Empty;//"yyyy-MM-dd HH:mm:ss"
    public long attach1_itemid;
    public int attach1_count;
    public long attach2_itemid;
    public int attach2_count;
    public long attach3_itemid;
    public int attach3_count;
}

//A lottery prize (/infolottery.php LotteryListResult.list)
public class LotteryInfo
{
    public long id;
    public string icon = string.Empty;
    public long bonus;//item id
    public int count;
}

//A lottery draw (/lotteryinfo.php LotteryLogResult.list)
public class LotteryLog
{
    public long bonus;
    public int count;
    public string date = string.Empty;//"yyyy-MM-dd HH:mm:ss"
}

//A stock entry (TCP RecvCheckStorage.list); nothing reads its fields
public class StorageData
{
}

//The discount after a number of plays (/drawbonuslist.php DrawBonusListResult.result)
public class DrawRate
{
    public int no;//plays
    public float rate;//price factor, 1 = none
}

//The account's local record, kept as JSON in account.txt
[Serializable]
public class AccountData
{
    public string createTime = string.Empty;
    public string loginDate = string.Empty;//"yyyy-MM-dd"
    /// <summary>
    /// Guides still to show, in order; guide 11 is the first shop tile (Shop.cs).
    /// </summary>
    public List<int> guides = new List<int>() { 11 };
    public int nextGuideID = 11;

    public bool IsTodayLogin { get { return loginDate == DateTime.Now.ToString("yyyy-MM-dd"); } }

    public void Login()
    {
        loginDate = DateTime.Now.ToString("yyyy-MM-dd");
    }

    public void GuideFinish()
    {
        guides.Remove(nextGuideID);
        nextGuideID = guides.Count > 0 ? guides[0] : 0;
    }

    /// <summary>
    /// A missing or unreadable file leaves the values as they are.
    /// </summary>
    public void Load(string path, string filename)
    {
        var file = new FileInfo(path + "//" + filename);
        if (file.Exists)
        {
            string info = File.ReadAllText(file.FullName);
            try
            {
                AccountData obj = JsonMapper.ToObject<AccountData>(info);
                if (obj != null)
                {
                    this.createTime = obj.createTime;
                    this.loginDate = obj.loginDate;
                    this.guides = obj.guides ?? new List<int>();
                    this.nextGuideID = obj.nextGuideID;
                }
            }
            catch (Exception exc)
            {
                Debug.LogWarning(exc.Message);
            }
        }
    }

    public void Save(string path, string filename)
    {
        Directory.CreateDirectory(path);
        File.WriteAllText(path + "//" + filename, JsonMapper.ToJson(this));
    }
}

//Coins, free plays and points of the account
[Serializable]
public class GameData
{
    public int leftMoney;
    public int fressTimes;
    public int accumulate;
}
