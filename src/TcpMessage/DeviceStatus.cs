/*
 * Pairs a device-status request, keyed by MessageID.DEVICE_STATUS, with a response that reads a
 * result and one StatusData entry per machine from JSON.
 */
namespace TcpMessage
{
    public class DeviceStatusRequest : RequestPack
    {
        protected override short COMMAND
        {
            get
            {
                return MessageID.DEVICE_STATUS;
            }
        }
    }

    public class RecvDeviceStatus : ResponsePack<RecvDeviceStatus>
    {
        public StatusData[] device;

        protected override void unpack(string data)
        {
            // JsonMapper fills a new object rather than this one, so the parsed result and device
            // array are copied across afterwards.
            RecvDeviceStatus pack = LitJson.JsonMapper.ToObject<RecvDeviceStatus>(data);
            this.result = pack.result;
            this.device = pack.device;
        }

        /// <summary>
        /// Element type of the device array, which JsonMapper fills from JSON keys matching the
        /// field names; all five fields are ints.
        /// </summary>
        public class StatusData
        {
            /// <summary>
            /// 机台编号
            /// </summary>
            public int index;
            /// <summary>
            /// 是否有人使用
            /// </summary>
            public int busy;

            /// <summary>
            /// 打开/关闭
            /// </summary>
            public int flag;

            /// <summary>
            /// 等待
            /// </summary>
            public int waits;

            /// <summary>
            /// 监播
            /// </summary>
            public int monitor;

        }

    }
}
