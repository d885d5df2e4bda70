/*
 * Tests the client's network layer against bare loopback listeners instead of the game server: TCP
 * framing and dispatch, socket-error reporting, HTTP routing by method, unparsable replies, and
 * SDK payload encryption. Frame and Read encode the wire format both ways. A frame is a 2-byte
 * length counting the command plus the body, a 2-byte command, then UTF-8 JSON, all in
 * BitConverter's host byte order. Connected makes a TCP listener the current server; Http and
 * Answer serve exactly one HTTP request on a background thread. Handlers added to static
 * ResponsePack events are removed in finally blocks so they never fire in later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    /// <summary>
    /// Example: body "{}" is 2 bytes, so the length field is 4 (body plus the 2-byte command) and
    /// the frame is 6 bytes long.
    /// </summary>
    static byte[] Frame(short cmd, string json)
    {
        byte[] body = Encoding.UTF8.GetBytes(json);
        byte[] frame = new byte[body.Length + 4];
        BitConverter.GetBytes((ushort)(body.Length + 2)).CopyTo(frame, 0);
        BitConverter.GetBytes(cmd).CopyTo(frame, 2);
        body.CopyTo(frame, 4);
        return frame;
    }

    static byte[] Read(NetworkStream s, int n)
    {
        byte[] b = new byte[n];
        // NetworkStream.Read may return fewer bytes than asked, so this loops until all n bytes
        // have arrived.
        for (int got = 0; got < n;) got += s.Read(b, got, n - got);
        return b;
    }

    /// <summary>A loopback listener as the current server, with NetworkManager connected to it.</summary>
    static TcpListener Connected()
    {
        Stage.Fresh();
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // The listener's port is the TCP server. The HTTP port, 1, is not contacted in the TCP
        // tests.
        Stage.Servers(((IPEndPoint)listener.LocalEndpoint).Port, 1, "GET");
        bool ready = false;
        // The connect callback runs on an engine step, so the test steps the engine until it
        // reports success.
        NetworkManager.getInstance().Connect(ok => ready = ok);
        Assert.True(Engine.RunUntil(() => ready));
        return listener;
    }

    [Fact]
    public void QueuedRequestsReachTheServerAsFramesAndRepliesAreDispatchedWholeAndInOrder()
    {
        TcpListener listener = Connected();
        NetworkStream server = listener.AcceptTcpClient().GetStream();

        TcpRequest.getInstance().Send(new TcpMessage.AccumulateExchangeRequest { id = "7" });
        // Sending only queues the request; an engine step writes it to the socket.
        Engine.Step(0.05f);
        byte[] head = Read(server, 4);
        // The body length is the length field minus the 2 bytes of the command. 1020 is the
        // command the exchange request goes out on.
        byte[] body = Read(server, BitConverter.ToUInt16(head, 0) - 2);
        Assert.Equal(1020, BitConverter.ToInt16(head, 2));
        Assert.Equal("7", (string)JsonMapper.ToObject(Encoding.UTF8.GetString(body))["id"]);

        List<int> points = new List<int>();
        Action<TcpMessage.RecvAccumulateUpdate> heard = r => points.Add(r.point);
        ResponsePack<TcpMessage.RecvAccumulateUpdate>.callBack += heard;
        try
        {
            byte[] first = Frame(1021, "{\"result\":0,\"point\":5}");
            // Only 3 of the 4 header bytes are sent. The sleep lets them arrive, and one engine
            // step must then dispatch nothing from a partial frame.
            server.Write(first, 0, 3);
            server.Flush();
            Thread.Sleep(50);
            Engine.Step(0.05f);
            Assert.Empty(points);
            server.Write(first, 3, first.Length - 3);
            List<byte> two = new List<byte>(Frame(1021, "{\"result\":0,\"point\":6}"));
            two.AddRange(Frame(1021, "{\"result\":0,\"point\":7}"));
            // The rest of the first frame and two whole frames arrive in one write. The client
            // must split them and dispatch 5, 6 and 7 in that order.
            server.Write(two.ToArray(), 0, two.Count);
            Assert.True(Engine.RunUntil(() => points.Count == 3));
            Assert.Equal(new[] { 5, 6, 7 }, points);
        }
        finally
        {
            ResponsePack<TcpMessage.RecvAccumulateUpdate>.callBack -= heard;
            NetworkManager.getInstance().Close();
            listener.Stop();
        }
    }

    [Fact]
    public void ADroppedConnectionIsReportedAsASocketError()
    {
        TcpListener listener = Connected();
        int errors = 0;
        Action<TcpMessage.RaiseSocketError> heard = r => errors++;
        ResponsePack<TcpMessage.RaiseSocketError>.callBack += heard;
        try
        {
            listener.AcceptTcpClient().Close();
            // Closing the accepted socket must be reported as a socket error, and the test waits
            // for exactly one report.
            Assert.True(Engine.RunUntil(() => errors == 1));
        }
        finally
        {
            ResponsePack<TcpMessage.RaiseSocketError>.callBack -= heard;
            listener.Stop();
        }
    }

    /// <summary>Answers one HTTP request with the given body; hands back what was asked.</summary>
    static Thread Answer(HttpListener http, string reply, List<string> asked)
    {
        Thread t = new Thread(() =>
        {
            HttpListenerContext c = http.GetContext();
            string body = new StreamReader(c.Request.InputStream).ReadToEnd();
            // Records "METHOD path body". A GET has an empty body, so its record ends in a space,
            // while a POST carries type=1 in the body; the two InlineData strings follow from
            // this.
            asked.Add(c.Request.HttpMethod + " " + c.Request.Url.PathAndQuery + " " + body);
            byte[] b = Encoding.UTF8.GetBytes(reply);
            c.Response.OutputStream.Write(b, 0, b.Length);
            c.Response.Close();
        });
        t.Start();
        return t;
    }

    static HttpListener Http(out int port)
    {
        // Binding to port 0 and then stopping yields a free port number for HttpListener, which
        // cannot bind to port 0 itself.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener http = new HttpListener();
        http.Prefixes.Add("http://127.0.0.1:" + port + "/");
        http.Start();
        return http;
    }

    [Theory]
    [InlineData("GET", "GET /config.php?type=1 ")]
    [InlineData("POST", "POST /config.php type=1")]
    public void GameRequestsGoToTheCurrentServerWithItsMethod(string method, string expected)
    {
        Stage.Fresh();
        int port;
        HttpListener http = Http(out port);
        // The HTTP port is the listener's, and the method given here decides whether the client
        // sends GET or POST.
        Stage.Servers(1, port, method);
        List<string> asked = new List<string>();
        Answer(http, "{\"errcode\":0,\"yifan\":1}", asked);
        HttpMessage.ConfigResult got = null;
        HttpRequest.getInstance().Request(new ConfigRequest { type = 1 }, (HttpMessage.ConfigResult r) => got = r);
        Assert.True(Engine.RunUntil(() => got != null));
        http.Stop();
        Assert.Equal(expected, asked[0]);
        Assert.Equal(0, got.errcode);
        Assert.Equal(1, got.yifan);
    }

    [Fact]
    public void AReplyThatDoesNotParseStillCallsBackOnceWith502()
    {
        Stage.Fresh();
        int port;
        HttpListener http = Http(out port);
        Stage.Servers(1, port, "GET");
        Answer(http, "<html>busy</html>", new List<string>());
        int calls = 0;
        int errcode = 0;
        HttpRequest.getInstance().Request(new HttpMessage.RedirectRequest(), (HttpMessage.RedirectResult r) => { calls++; errcode = r.errcode; });
        Assert.True(Engine.RunUntil(() => calls > 0));
        // Half a second more gives any second callback time to arrive before the single call is
        // asserted.
        Engine.Run(0.5f);
        http.Stop();
        Assert.Equal(1, calls);
        Assert.Equal(502, errcode);
    }

    [Fact]
    public void SdkPayloadsAreEncryptedWithTheSdkKeyBothWays()
    {
        Stage.Fresh();
        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        // Prefab.SetField sets the private fields the SDK request reads: the game id and the SDK
        // key.
        Prefab.SetField(game, "gameId", 12);
        NorvelinSDK sdk = new GameObject("NorvelinSDK").AddComponent<NorvelinSDK>();
        Prefab.SetField(sdk, "key", "0123456789abcdef-test");

        ElnoNor.NorvelinLogonRequest req = new ElnoNor.NorvelinLogonRequest();
        req.data.mobilephone = 13800000000;
        req.data.userpwd = "pw";
        Dictionary<string, object> sent = req.Parameters;
        Assert.Equal(12, sent["gameid"]);
        // The data field decrypts with the first 16 characters of the configured key, which shows
        // only those characters form the AES key.
        Assert.Equal(JsonMapper.ToJson(req.data), AESCoder.AESDecrypt((string)sent["data"], "0123456789abcdef"));

        string data = AESCoder.AESEncrypt("{\"userid\":\"u1\",\"token\":\"t1\"}", "0123456789abcdef");
        // The reply's data field is decrypted with the same key and mapped into response.
        ElnoNor.LogonResult result = SDKResponsePack.FromJson<ElnoNor.LogonResult>("{\"result\":\"SUCCESS\",\"errcode\":0,\"data\":\"" + data + "\"}");
        Assert.Equal("u1", result.response.userid);
        Assert.Equal("t1", result.response.token);
    }
}
