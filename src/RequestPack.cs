using System;
using System.Text;
using LitJson;

/// <summary>
/// Base of every TCP request. pack() writes one frame: 2-byte little-endian length of cmd and
/// body, 2-byte little-endian cmd, then the UTF-8 JSON of the request's public fields.
/// </summary>
public abstract class RequestPack
{
    protected abstract Int16 COMMAND { get; }

    public byte[] pack()
    {
        byte[] body = Encoding.UTF8.GetBytes(JsonMapper.ToJson(this));
        int length = body.Length + 2;
        byte[] frame = new byte[length + 2];
        frame[0] = (byte)(length & 0xFF);
        frame[1] = (byte)((length >> 8) & 0xFF);
        frame[2] = (byte)(COMMAND & 0xFF);
        frame[3] = (byte)((COMMAND >> 8) & 0xFF);
        Buffer.BlockCopy(body, 0, frame, 4, body.Length);
        return frame;
    }
}
