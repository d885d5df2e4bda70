/*
 * Reads a broadcast catch-doll message from JSON, copying the result, nickname, model and no
 * fields from a LitJson-built instance onto this one.
 */
namespace TcpMessage
{
    public class RecvBoardcastCatchDoll : ResponsePack<RecvBoardcastCatchDoll>
    {
        /// <summary>
        /// Starts as an empty string rather than null until unpack runs.
        /// </summary>
        public string nickname = string.Empty;
        public int model;
        public int no;

        protected override void unpack(string data)
        {
            RecvBoardcastCatchDoll recvPack = LitJson.JsonMapper.ToObject<RecvBoardcastCatchDoll>(data);
            this.result = recvPack.result;
            this.nickname = recvPack.nickname;
            this.model = recvPack.model;
            this.no = recvPack.no;
        }
    }
}
