/*
 * Defines TCP request and response messages. Request types choose their command id from MessageID
 * and may add public fields. Each response's unpack parses the payload into a fresh instance of
 * its own type, then copies selected fields onto the current object, so the object unpack is
 * called on ends up holding the decoded values. Fields missing from the JSON take the defaults
 * from the fresh instance's initializers or constructor.
 */
using UnityEngine;
using LitJson;

namespace TcpMessage
{
    public class RecvCheckinStatus : ResponsePack<RecvCheckinStatus>
    {
        public int s1;
        public int s2;
        public int s3;
        public int s4;
        public int s5;
        public int s6;
        public int s0;
        /// <summary>
        /// A fresh instance keeps this default when the JSON has no sigdate, and unpack copies it
        /// over.
        /// </summary>
        public string sigdate = "19700101";
        public RecvCheckinStatus() { }

        protected override void unpack(string data)
        {
            // Parsing into a separate instance and then copying lets unpack fill this object.
            // Every field here, s0 through s6 included, is copied.
            RecvCheckinStatus ret = JsonMapper.ToObject<RecvCheckinStatus>(data);
            this.result = ret.result;
            this.sigdate = ret.sigdate;
            this.s1 = ret.s1;
            this.s2 = ret.s2;
            this.s3 = ret.s3;
            this.s4 = ret.s4;
            this.s5 = ret.s5;
            this.s6 = ret.s6;
            this.s0 = ret.s0;
        }
    }

    public class CheckinBonusRequest : RequestPack
    {
        public CheckinBonusRequest() { }

        protected override short COMMAND { get { return MessageID.CHECKINBONUS; } }
    }

    public class RecvCheckinBonus : ResponsePack<RecvCheckinBonus>
    {
        /// <summary>
        /// Stays null when the JSON has no list, since a fresh instance starts with a null array.
        /// </summary>
        public CheckinBonus[] list;
        public RecvCheckinBonus() { }
        protected override void unpack(string data)
        {
            RecvCheckinBonus ret = JsonMapper.ToObject<RecvCheckinBonus>(data);
            this.result = ret.result;
            this.list = ret.list;
        }
    }

    public class PingRequest : RequestPack
    {
        public string timestamp = string.Empty;
        public PingRequest() { }

        protected override short COMMAND { get { return MessageID.PING; } }
    }

    public class RecvPing : ResponsePack<RecvPing>
    {
        public long now;
        public string timestamp = string.Empty;
        public RecvPing() { }

        protected override void unpack(string data)
        {
            RecvPing ret = JsonMapper.ToObject<RecvPing>(data);
            this.result = ret.result;
            this.timestamp = ret.timestamp;
            // now is the local clock in ticks (100-nanosecond units) at unpack time, not a value
            // from the payload. Any now in the JSON is ignored.
            this.now = System.DateTime.Now.Ticks;
        }
    }

    public class RecvKickOff : ResponsePack<RecvKickOff>
    {
        public RecvKickOff() { }

        protected override void unpack(string data)
        {
            // Parses with the RecvPing shape. Only result is copied, so other payload fields are
            // discarded.
            RecvPing ret = JsonMapper.ToObject<RecvPing>(data);
            result = ret.result;
        }
    }

    public class ExchangeRequest : RequestPack
    {
        public string giftcode = string.Empty;
        public ExchangeRequest() { }

        protected override short COMMAND { get { return MessageID.EXCHANGE; } }
    }

    public class RecvExchange : ResponsePack<RecvExchange>
    {
        public int money;
        public int free;
        public System.Int64 itemid;
        public int dollid;
        public RecvExchange() { }

        protected override void unpack(string data)
        {
            // itemid is a long, so values above the int range come through intact.
            RecvExchange ret = JsonMapper.ToObject<RecvExchange>(data);
            this.result = ret.result;
            this.money = ret.money;
            this.free = ret.free;
            this.itemid = ret.itemid;
            this.dollid = ret.dollid;
        }
    }

    public class RecvPlayerCounter : ResponsePack<RecvPlayerCounter>
    {
        public int no;
        public int monitor_num;
        public int wait_num;
        public RecvPlayerCounter() { }

        protected override void unpack(string data)
        {
            RecvPlayerCounter ret = JsonMapper.ToObject<RecvPlayerCounter>(data);
            this.result = ret.result;
            this.no = ret.no;
            this.monitor_num = ret.monitor_num;
            this.wait_num = ret.wait_num;
        }
    }

    public class SyncOrderRequest : RequestPack
    {
        public SyncOrderRequest() { }

        protected override short COMMAND { get { return MessageID.SYNC_ORDER; } }
    }

    public class RecvSyncOrder : ResponsePack<RecvSyncOrder>
    {
        public int money;
        /// <summary>
        /// Stays null when the JSON carries no card array.
        /// </summary>
        public UserCardData[] card;
        public RecvSyncOrder() { }
        protected override void unpack(string data)
        {
            RecvSyncOrder ret = JsonMapper.ToObject<RecvSyncOrder>(data);
            this.result = ret.result;
            this.money = ret.money;
            this.card = ret.card;
        }
    }

    public class RecvBroadcastMaintain : ResponsePack<RecvBroadcastMaintain>
    {
        public RecvBroadcastMaintain() { }
        /// <summary>
        /// Reads nothing from the payload, so result and all other state stay as they were.
        /// </summary>
        protected override void unpack(string data)
        {
        }
    }

    public class RecvBroadcastDeviceStatus : ResponsePack<RecvBroadcastDeviceStatus>
    {
        public long no;
        public int is_play;
        public RecvBroadcastDeviceStatus() { }
        protected override void unpack(string data)
        {
            RecvBroadcastDeviceStatus ret = JsonMapper.ToObject<RecvBroadcastDeviceStatus>(data);
            this.result = ret.result;
            this.no = ret.no;
            this.is_play = ret.is_play;
        }
    }

    public class DeviceAndStorageRequest : RequestPack
    {
        public DeviceAndStorageRequest() { }

        protected override short COMMAND { get { return MessageID.DECIVE_AND_STORAGE; } }
    }

    public class RecvDeviceAndStorage : ResponsePack<RecvDeviceAndStorage>
    {
        public RecvDeviceAndStorage.Device[] devices;
        public RecvDeviceAndStorage.Stock[] stocks;
        public RecvDeviceAndStorage() { }
        protected override void unpack(string data)
        {
            // devices and stocks stay null when their arrays are absent from the JSON.
            RecvDeviceAndStorage ret = JsonMapper.ToObject<RecvDeviceAndStorage>(data);
            this.result = ret.result;
            this.devices = ret.devices;
            this.stocks = ret.stocks;
        }
        public class Device
        {
            public System.Int64 index;
            public int busy;
            public int flag;
            public int waits;
            public int monitor;
            public Device() { }
        }
        public class Stock
        {
            /// <summary>
            /// Starts point, buy and drop at -1 so fields missing from the JSON keep -1, which can
            /// be told apart from a 0 sent by the server.
            /// </summary>
            public Stock()
            {
                point = -1;
                buy = -1;
                drop = -1;
            }
            public System.Int64 id;
            public int point;
            public int buy;
            public int drop;
        }
    }

    public class RecvBroadcastDeviceMaintain : ResponsePack<RecvBroadcastDeviceMaintain>
    {
        public int is_maintaining;
        public int no;
        public RecvBroadcastDeviceMaintain() { }
        protected override void unpack(string data)
        {
            // is_maintaining and no are copied together with result.
            RecvBroadcastDeviceMaintain ret = JsonMapper.ToObject<RecvBroadcastDeviceMaintain>(data);
            this.result = ret.result;
            this.is_maintaining = ret.is_maintaining;
            this.no = ret.no;
        }
    }

    public class ChatMessageRequest : RequestPack
    {
        public System.Int64 roomid;
        public string chat_context = string.Empty;
        public ChatMessageRequest() { }

        protected override short COMMAND { get { return MessageID.CHAT_MESSAGE; } }
    }

    public class RecvChatMessage : ResponsePack<RecvChatMessage>
    {
        public System.Int64 roomid;
        public string chat_context = string.Empty;
        public string nickname = string.Empty;
        public RecvChatMessage() { }
        protected override void unpack(string data)
        {
            // nickname is only in the response. The request sends roomid and chat_context.
            RecvChatMessage ret = JsonMapper.ToObject<RecvChatMessage>(data);
            this.result = ret.result;
            this.roomid = ret.roomid;
            this.chat_context = ret.chat_context;
            this.nickname = ret.nickname;
        }
    }

}
