/*
 * Defines the socket message catalogue. MessageID gives each command a 16-bit number, request
 * classes declare public fields plus the COMMAND id they travel under, and response classes
 * rebuild themselves from a JSON string in unpack. An unpack that reads data parses it with
 * LitJson's JsonMapper.ToObject into a second, separate instance, then copies chosen fields onto
 * this one, because a method cannot replace the object it runs on. Fields the copy skips, or that
 * the JSON omits, keep their initial values, and a few responses ignore data entirely.
 */
using System;

namespace TcpMessage
{
    /// <summary>
    /// The codes are static readonly rather than const, so they cannot be used as case labels in a
    /// switch and must be compared with equality checks. The series runs upward from 1000, skips
    /// 1033, 1037 and 1039, and SOCKET_ERROR alone is negative.
    /// </summary>
    public class MessageID
    {
        public static readonly Int16 SOCKET_ERROR = -1;
        public static readonly Int16 LOGIN_SERVER = 1000;
        public static readonly Int16 GET_DEVICE_INFO = 1001;
        public static readonly Int16 ORDER_DEVICE = 1002;
        public static readonly Int16 CANCEL_DEVICE = 1003;
        public static readonly Int16 SELECT_DEVICE = 1004;
        public static readonly Int16 START_MOVE = 1005;
        public static readonly Int16 STOP_MOVE = 1006;
        public static readonly Int16 CATCH_DOLL = 1007;
        public static readonly Int16 PLAY_SUCCESS = 1008;
        public static readonly Int16 PLAY_TIMEOUT = 1009;
        public static readonly Int16 DEVICE_READY = 1010;
        public static readonly Int16 START_WATCH = 1011;
        public static readonly Int16 STOP_WATCH = 1012;
        public static readonly Int16 CHECKSTORAGE = 1013;
        public static readonly Int16 BUY_DOLL = 1014;
        public static readonly Int16 ORDER_DISTRIBUTE = 1015;
        public static readonly Int16 VERIFY_RECEIPT = 1016;
        public static readonly Int16 PLAY_CATCH_DOLL = 1017;
        public static readonly Int16 BROADCAST_CATCH_DOLL = 1018;
        public static readonly Int16 LEAVE_GAME = 1019;
        public static readonly Int16 ACCUMULATE_EXCHANGE = 1020;//积分兑换
        public static readonly Int16 ACCUMULATE_UPDATE = 1021;//积分刷新
        public static readonly Int16 ACCUMULATE_LIST = 1022;//兑换列表
        public static readonly Int16 DRAWATTACH = 1023;//提取附件
        public static readonly Int16 CHECKIN = 1024;//签到
        public static readonly Int16 CHECKINSTATUS = 1025;//签到状态
        public static readonly Int16 CHECKINBONUS = 1026;//签到奖励
        public static readonly Int16 DEVICE_STATUS = 1027;
        public static readonly Int16 PING = 1028;
        public static readonly Int16 KICK_OFF = 1029;
        public static readonly Int16 EXCHANGE = 1030;
        public static readonly Int16 PLAYER_COUNTER = 1031;
        public static readonly Int16 SYNC_ORDER = 1032;
        public static readonly Int16 BROADCAST_MAINTAIN = 1034;
        public static readonly Int16 BRORDCAST_DEVICE_STATUS = 1035;
        public static readonly Int16 DECIVE_AND_STORAGE = 1036;
        public static readonly Int16 BROADCAST_DEVICE_MAINTAIN = 1038;
        public static readonly Int16 CHAT_MESSAGE = 1040;
    }

    //套接字报错
    public class RaiseSocketError : ResponsePack<RaiseSocketError>
    {
        /// <summary>
        /// The class never assigns this field, and its unpack reads nothing, so it stays null
        /// unless set from outside.
        /// </summary>
        public Exception ex = null;

        protected override void unpack(string data)
        {
        }
    }

    //登录服务器
    public class LoginRequest : RequestPack
    {
        public string guestno = string.Empty;
        public string token = string.Empty;
        public string os_version = string.Empty;
        public string os_type = string.Empty;
        public string major_version = string.Empty;
        public string minor_version = string.Empty;

        /// <summary>
        /// Each request picks its command id this way; the id has to match a MessageID entry for
        /// the right code to be used.
        /// </summary>
        override protected Int16 COMMAND { get { return MessageID.LOGIN_SERVER; } }//命令
    }

    public class RecvLogin : ResponsePack<RecvLogin>
    {
        public class ShopData
        {
            public int index;
            public long modelid;
            public int fee;
            public int flag;
        }

        /// <summary>
        /// Both date strings start as the Unix epoch in text form, and that text is copied through
        /// when the reply omits them.
        /// </summary>
        public string date = "1970-01-01 00:00:00";
        public string createtime = "1970-01-01 00:00:00";
        public string url = string.Empty;
        public int freefees;
        public int money;
        public string foreshow = string.Empty;
        /// <summary>
        /// Stays null when the reply has no device array, so callers must check for null before
        /// iterating it.
        /// </summary>
        public ShopData[] device = null;
        protected override void unpack(string data)
        {
            // Parses the reply into a fresh RecvLogin, then copies result and every field this
            // class declares.
            RecvLogin ret = LitJson.JsonMapper.ToObject<RecvLogin>(data);
            result = ret.result;
            url = ret.url;
            date = ret.date;
            createtime = ret.createtime;
            freefees = ret.freefees;
            money = ret.money;
            foreshow = ret.foreshow;
            device = ret.device;
        }
    }

    //下单
    public class OrderDeviceRequest : RequestPack
    {
        public string no = string.Empty;

        override protected Int16 COMMAND { get { return MessageID.ORDER_DEVICE; } }//命令
    }

    public class RecvOrderDevice : ResponsePack<RecvOrderDevice>
    {
        protected override void unpack(string data)
        {
            // Parses the reply with RecvGameDeviceInfo's field set instead of its own type and
            // keeps only result, so any device details in the reply are dropped.
            RecvGameDeviceInfo ret = LitJson.JsonMapper.ToObject<RecvGameDeviceInfo>(data);
            result = ret.result;
        }
    }

    //取消下单
    public class CancelDeviceRequest : RequestPack
    {
        public string no = string.Empty;

        override protected Int16 COMMAND { get { return MessageID.CANCEL_DEVICE; } }//命令
    }


    //取道机器信息
    public class GameDeviceInfoRequest : RequestPack
    {
        public string no = string.Empty;

        override protected Int16 COMMAND { get { return MessageID.GET_DEVICE_INFO; } }//命令
    }

    public class RecvGameDeviceInfo : ResponsePack<RecvGameDeviceInfo>
    {
        /// <summary>
        /// Here no is an int, while every request in this file sends no as a string.
        /// </summary>
        public int no = 0;
        public string camera1 = string.Empty;
        public int camera1_port = 0;
        public string camera2 = string.Empty;
        public int camera2_port = 0;
        public string localip1 = string.Empty;
        public string localip2 = string.Empty;
        public string rtmp1 = string.Empty;
        public string rtmp2 = string.Empty;
        protected override void unpack(string data)
        {
            RecvGameDeviceInfo ret = LitJson.JsonMapper.ToObject<RecvGameDeviceInfo>(data);
            result = ret.result;
            no = ret.no;
            camera1 = ret.camera1;
            camera1_port = ret.camera1_port;
            camera2 = ret.camera2;
            camera2_port = ret.camera2_port;
            localip1 = ret.localip1;
            localip2 = ret.localip2;
            rtmp1 = ret.rtmp1;
            rtmp2 = ret.rtmp2;
        }
    }


    //使用机器
    public class UseGameDeviceRequest : RequestPack
    {
        public string no = string.Empty;

        override protected Int16 COMMAND { get { return MessageID.SELECT_DEVICE; } }//命令
    }

    public class RecvUseGameDevice : ResponsePack<RecvUseGameDevice>
    {
        public int free; //免费抓取次数
        public int money; //当前余额
        public int jifen; //当前积分
        /// <summary>
        /// Copies result and the three counters; free, money and jifen start at 0 when the reply
        /// lacks them.
        /// </summary>
        protected override void unpack(string data)
        {
            RecvUseGameDevice ret = LitJson.JsonMapper.ToObject<RecvUseGameDevice>(data);
            result = ret.result;
            free = ret.free;
            money = ret.money;
            jifen = ret.jifen;
        }
    }

    public class RecvGameDeviceReady : ResponsePack<RecvGameDeviceReady>
    {
        /// <summary>
        /// Parses a whole object only to keep result; any other keys in the reply are discarded.
        /// </summary>
        protected override void unpack(string data)
        {
            RecvGameDeviceReady ret = LitJson.JsonMapper.ToObject<RecvGameDeviceReady>(data);
            result = ret.result; 
        }
    }

    /// <summary>
    /// StartWatchGameRequest and StopWatchGameRequest differ only in their command id.
    /// </summary>
    public class StartWatchGameRequest : RequestPack
    {
        public string no = string.Empty;

        override protected Int16 COMMAND { get { return MessageID.START_WATCH; } }//命令
    }

    public class StopWatchGameRequest : RequestPack
    {
        public string no = string.Empty;

        override protected Int16 COMMAND { get { return MessageID.STOP_WATCH; } }//命令
    }

    /// <summary>
    /// The move requests share the same fields (no and cmd) and differ only in the command they
    /// use.
    /// </summary>
    public class StartMoveRequest : RequestPack
    {
        public string no = string.Empty;
        public string cmd = string.Empty;
        override protected Int16 COMMAND { get { return MessageID.START_MOVE; } }//命令
    }

    public class StopMoveRequest : RequestPack
    {
        public string no = string.Empty;
        public string cmd = string.Empty;
        override protected Int16 COMMAND { get { return MessageID.STOP_MOVE; } }//命令
    }

    public class CatchDollRequest : RequestPack
    {
        public string no = string.Empty;
        override protected Int16 COMMAND { get { return MessageID.CATCH_DOLL; } }//命令
    }

    public class RecvTimeout : ResponsePack<RecvTimeout>
    {
        /// <summary>
        /// Ignores data, so a timeout instance carries no values taken from the payload.
        /// </summary>
        protected override void unpack(string data)
        {
        }
    }

    public class BuyDollRequest : RequestPack
    {
        public string no = string.Empty;
        override protected Int16 COMMAND { get { return MessageID.BUY_DOLL; } }//命令
    }

    public class RecvBuyDoll : ResponsePack<RecvBuyDoll>
    {
        public int money; //当前余额
        public long id;//娃娃编号
        public long model;//模型编号
        /// <summary>
        /// The date is kept as raw text, not converted to a DateTime.
        /// </summary>
        public string date = string.Empty;

        protected override void unpack(string data)
        {
            RecvBuyDoll ret = LitJson.JsonMapper.ToObject<RecvBuyDoll>(data);
            result = ret.result;
            money = ret.money;
            id = ret.id;
            model = ret.model;
            date = ret.date;
        }
    }
    
    public class DistributeOrderRequest : RequestPack
    {
        public string orderid = string.Empty;
        override protected Int16 COMMAND { get { return MessageID.ORDER_DISTRIBUTE; } }//命令
    }

    public class RecvDistributeOrder : ResponsePack<RecvDistributeOrder>
    {
        public int money; //当前余额
        public string pid = string.Empty;
        /// <summary>
        /// pid and fee come back as strings, though NorvelinPayOrderResult holds them as numbers.
        /// </summary>
        public string fee = string.Empty;
        public string orderid = string.Empty;
        /// <summary>
        /// Stays null when the reply has no card array; the other fields fall back to 0 or an empty
        /// string.
        /// </summary>
        public UserCardData[] card = null;
        protected override void unpack(string data)
        {
            RecvDistributeOrder ret = LitJson.JsonMapper.ToObject<RecvDistributeOrder>(data);
            result = ret.result;
            money = ret.money;
            pid = ret.pid;
            fee = ret.fee;
            orderid = ret.orderid;
            card = ret.card;
        }
    }

    public class VerifyReceiptRequest : RequestPack
    {
        public string productIdentifier = string.Empty;
        public string username = string.Empty;
        public string transactionIdentifier = string.Empty;
        public string receipt_data = string.Empty;
        /// <summary>
        /// Each of the four receipt fields starts as an empty string rather than null.
        /// </summary>
        override protected Int16 COMMAND { get { return MessageID.VERIFY_RECEIPT; } }//命令
    }

    public class RecvVerifyReceipt : ResponsePack<RecvVerifyReceipt>
    {
        public int money; //当前余额
        public string productIdentifier = string.Empty;
        public string username = string.Empty;
        public string transactionIdentifier = string.Empty;
        protected override void unpack(string data)
        {
            RecvVerifyReceipt ret = LitJson.JsonMapper.ToObject<RecvVerifyReceipt>(data);
            result = ret.result;
            money = ret.money;
            productIdentifier = ret.productIdentifier;
            username = ret.username;
            // Copies back the product, user and transaction strings alongside money, so the reply
            // can be matched to the receipt that was sent.
            transactionIdentifier = ret.transactionIdentifier;
        }
    }


    public class RecvPlayCatchDoll : ResponsePack<RecvPlayCatchDoll>
    {
        /// <summary>
        /// These are int here but long in RecvBuyDoll, so a doll or model number above the int
        /// range cannot be held by this class.
        /// </summary>
        public int id;//娃娃编号
        public int model;//模型编号
        public string date = string.Empty;
        protected override void unpack(string data)
        {
            RecvPlayCatchDoll ret = LitJson.JsonMapper.ToObject<RecvPlayCatchDoll>(data);
            result = ret.result;
            id = ret.id;
            model = ret.model;
            date = ret.date;
        }
    }

    public class RecvBroadcastCatchDoll : ResponsePack<RecvBroadcastCatchDoll>
    {
        public int model;//模型编号
        public int no; //唯一标识符
        public string nickname = string.Empty; //昵称
        protected override void unpack(string data)
        {
            RecvBroadcastCatchDoll ret = LitJson.JsonMapper.ToObject<RecvBroadcastCatchDoll>(data);
            result = ret.result;
            nickname = ret.nickname;
            model = ret.model;
            // Copies all three fields plus result; nickname stays an empty string if the reply
            // omits it.
            no = ret.no;
        }
    }

    public class LeaveGameRequest : RequestPack
    {
        public string no = string.Empty;
        override protected Int16 COMMAND { get { return MessageID.LEAVE_GAME; } }//命令
    }

    public class AccumulateExchangeRequest : RequestPack
    {
        /// <summary>
        /// The id is sent as a string, although the item ids this reply returns are long.
        /// </summary>
        public string id = string.Empty;
        override protected Int16 COMMAND { get { return MessageID.ACCUMULATE_EXCHANGE; } }//命令
    }

    public class RecvAccumulateExchage : ResponsePack<RecvAccumulateExchage>
    {
        public int money;
        public int free;
        public long item_id;
        public long dollid; 
        public string date = string.Empty;

        protected override void unpack(string data)
        {
            RecvAccumulateExchage ret = LitJson.JsonMapper.ToObject<RecvAccumulateExchage>(data);
            result = ret.result;
            money = ret.money;
            free = ret.free;
            item_id = ret.item_id;
            dollid = ret.dollid;
            date = ret.date;
        }
    }

    //更新积分
    public class AccumulateUpdateRequest : RequestPack
    {
        override protected Int16 COMMAND { get { return MessageID.ACCUMULATE_UPDATE; } }//命令
    }

    public class RecvAccumulateUpdate : ResponsePack<RecvAccumulateUpdate>
    {
        public int point;

        protected override void unpack(string data)
        {
            RecvAccumulateUpdate ret = LitJson.JsonMapper.ToObject<RecvAccumulateUpdate>(data);
            result = ret.result;
            // Here point is an int, whereas RankConsumeResult over HTTP uses a double.
            point = ret.point;
        }

    }

    //积分商品列表
    public class AccumulateListRequest : RequestPack
    {
        override protected Int16 COMMAND { get { return MessageID.ACCUMULATE_LIST; } }//命令
    }

    public class RecvAccumulateList : ResponsePack<RecvAccumulateList>
    {
        public AccumulateItem[] list;

        protected override void unpack(string data)
        {
            RecvAccumulateList ret = LitJson.JsonMapper.ToObject<RecvAccumulateList>(data);
            result = ret.result;
            // The list is copied by reference from the parsed instance and is null if the reply
            // has no list.
            list = ret.list;
        }
    }

    //邮箱提取附件
    public class DrawAttachRequest : RequestPack
    {
        public string no = string.Empty;
        override protected Int16 COMMAND { get { return MessageID.DRAWATTACH; } }//命令
    }

    public class RecvDrawAttach : ResponsePack<RecvDrawAttach>
    {
        /// <summary>
        /// The "-1" and -1 initial values carry into the copy when the reply omits them. For
        /// example, a reply holding only result and no leaves money and free at -1.
        /// </summary>
        public string no = "-1";
        public int money = -1;
        public int free = -1;
        public string date = string.Empty;

        /// <summary>
        /// Both arrays stay null unless the reply includes them.
        /// </summary>
        public long[] itemid;
        public long[] dollid;

        protected override void unpack(string data)
        {
            RecvDrawAttach ret = LitJson.JsonMapper.ToObject<RecvDrawAttach>(data);
            result = ret.result;
            no = ret.no;
            money = ret.money;
            free = ret.free;
            date = ret.date;
            itemid = ret.itemid;
            dollid = ret.dollid;
        }
    }

    //签到
    //签到请求
    public class CheckinRequest : RequestPack
    {
        override protected Int16 COMMAND { get { return MessageID.CHECKIN; } }//命令
    }

    //签到
    public class RecvCheckin : ResponsePack<RecvCheckin>
    {
        /// <summary>
        /// These use the same -1 initial values as RecvDrawAttach. All six fields are copied in
        /// unpack, so any key missing from the reply leaves that field at -1.
        /// </summary>
        public int money = -1;
        public int free = -1;
        public int point = -1;
        public int itemid = -1;
        public int count = -1;
        public long no = -1;
        protected override void unpack(string data)
        {
            RecvCheckin ret = LitJson.JsonMapper.ToObject<RecvCheckin>(data);
            result = ret.result;
            money = ret.money;
            free = ret.free;
            point = ret.point;
            itemid = ret.itemid;
            count = ret.count;
            no = ret.no;
        }
    }

    //签到状态
    public class CheckinStatusRequest : RequestPack
    {
        /// <summary>
        /// Declares no fields of its own, only its command id.
        /// </summary>
        override protected Int16 COMMAND { get { return MessageID.CHECKINSTATUS; } }//命令
    }
}
