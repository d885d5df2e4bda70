/*
 * Pairs a storage-check request, keyed by MessageID.CHECKSTORAGE, with a response type that reads
 * a result and a StorageData list from JSON.
 */
namespace TcpMessage
{
    public class CheckStorageRequest : RequestPack
    {
        protected override short COMMAND
        {
            get
            {
                return MessageID.CHECKSTORAGE;
            }
        }
    }

    public class RecvCheckStorage : ResponsePack<RecvCheckStorage>
    {
        public StorageData[] list;

        protected override void unpack(string data)
        {
            // LitJson builds a separate instance, so its fields are copied onto this one
            // afterwards.
            RecvCheckStorage recvPack = LitJson.JsonMapper.ToObject<RecvCheckStorage>(data);
            this.result = recvPack.result;
            this.list = recvPack.list;
        }
    }
}
