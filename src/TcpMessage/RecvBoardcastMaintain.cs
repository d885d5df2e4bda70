/*
 * A response type whose unpack ignores the payload string and sets no fields.
 */
namespace TcpMessage
{
    public class RecvBoardcastMaintain : ResponsePack<RecvBoardcastMaintain>
    {
        protected override void unpack(string data)
        {
        }
    }
}
