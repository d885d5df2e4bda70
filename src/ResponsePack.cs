/*
 * Turns framed TCP bytes into typed response objects and delivers them to listeners. Each frame
 * has a four-byte head: bytes 0–1 hold a little-endian length and bytes 2–3 a little-endian
 * command id, followed by UTF-8 JSON. TcpResponse reassembles frames from incoming chunks with
 * RevPacket, has CreatePack build the subclass mapped to the command, and queues it. Its Update
 * then calls dispatch, which raises that subclass type's static callBack event. TcpRequest queues
 * outgoing packs for the network side to pull, and ServerList loads server entries from a JSON
 * file in streaming assets.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using LitJson;
using System.Text;
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Response pack.
/// </summary>
public abstract class ResponsePack
{
	/// <summary>
	/// The head. 4 bytes
	/// </summary>
	protected byte[] head;
	/// <summary>
	/// The data. JSON pack
	/// </summary>
	protected object data;

	/// <summary>
	/// The length. short type
	/// </summary>
	protected short length;
	/// <summary>
	/// The cmd, enumeration MessageID type
	/// </summary>
	protected short cmd;

	/// <summary>
	/// The reflect map. match cmd -> subclass type
	/// </summary>
	private static readonly Dictionary<short, System.Type> reflectMap;
	static ResponsePack ()
	{
		// A command id missing from this table makes CreatePack return null, so frames with that
		// id are dropped.
		reflectMap = new Dictionary<short, System.Type> {
			{ TcpMessage.MessageID.LOGIN_SERVER, typeof(TcpMessage.RecvLogin) },
			{ TcpMessage.MessageID.ORDER_DEVICE, typeof(TcpMessage.RecvOrderDevice) },
			{ TcpMessage.MessageID.GET_DEVICE_INFO, typeof(TcpMessage.RecvGameDeviceInfo) },
			{ TcpMessage.MessageID.SELECT_DEVICE, typeof(TcpMessage.RecvUseGameDevice) },
			{ TcpMessage.MessageID.DEVICE_READY, typeof(TcpMessage.RecvGameDeviceReady) },
			{ TcpMessage.MessageID.PLAY_TIMEOUT, typeof(TcpMessage.RecvTimeout) },
			{ TcpMessage.MessageID.BUY_DOLL, typeof(TcpMessage.RecvBuyDoll) },
			{ TcpMessage.MessageID.ORDER_DISTRIBUTE, typeof(TcpMessage.RecvDistributeOrder) },
			{ TcpMessage.MessageID.VERIFY_RECEIPT, typeof(TcpMessage.RecvVerifyReceipt) },
			{ TcpMessage.MessageID.PLAY_CATCH_DOLL, typeof(TcpMessage.RecvPlayCatchDoll) },
			{ TcpMessage.MessageID.BROADCAST_CATCH_DOLL, typeof(TcpMessage.RecvBroadcastCatchDoll) },
			{ TcpMessage.MessageID.ACCUMULATE_EXCHANGE, typeof(TcpMessage.RecvAccumulateExchage) },
			{ TcpMessage.MessageID.ACCUMULATE_UPDATE, typeof(TcpMessage.RecvAccumulateUpdate) },
			{ TcpMessage.MessageID.ACCUMULATE_LIST, typeof(TcpMessage.RecvAccumulateList) },
			{ TcpMessage.MessageID.DRAWATTACH, typeof(TcpMessage.RecvDrawAttach) },
			{ TcpMessage.MessageID.CHECKIN, typeof(TcpMessage.RecvCheckin) },
			{ TcpMessage.MessageID.CHECKINSTATUS, typeof(TcpMessage.RecvCheckinStatus) },
			{ TcpMessage.MessageID.CHECKINBONUS, typeof(TcpMessage.RecvCheckinBonus) },
			{ TcpMessage.MessageID.PING, typeof(TcpMessage.RecvPing) },
			{ TcpMessage.MessageID.KICK_OFF, typeof(TcpMessage.RecvKickOff) },
			{ TcpMessage.MessageID.EXCHANGE, typeof(TcpMessage.RecvExchange) },
            { TcpMessage.MessageID.PLAYER_COUNTER, typeof(TcpMessage.RecvPlayerCounter) },
            { TcpMessage.MessageID.SYNC_ORDER, typeof(TcpMessage.RecvSyncOrder) },
			{ TcpMessage.MessageID.BROADCAST_MAINTAIN, typeof(TcpMessage.RecvBroadcastMaintain) },
			{ TcpMessage.MessageID.BRORDCAST_DEVICE_STATUS, typeof(TcpMessage.RecvBroadcastDeviceStatus) },
			{ TcpMessage.MessageID.DECIVE_AND_STORAGE, typeof(TcpMessage.RecvDeviceAndStorage) },
			{ TcpMessage.MessageID.BROADCAST_DEVICE_MAINTAIN, typeof(TcpMessage.RecvBroadcastDeviceMaintain) },
            { TcpMessage.MessageID.CHAT_MESSAGE, typeof(TcpMessage.RecvChatMessage) }
        };
	}

	/// <summary>
	/// Create the specified head and data.
	/// </summary>
	/// <param name="head">Head, 4 bytes</param>
	/// <param name="data">Data, JSON format</param>
	public static ResponsePack CreatePack(byte[] head, byte[] data)
	{
		if (null == data || data.Length < 4) {
			return null;
		}
		// Example: head {0x0C, 0x00, 0x05, 0x00} gives command id (0x00 << 8) + 0x05 = 5; the
		// length bytes are not read here.
		short cmdid = (short)((head [3] << 8) + head [2]);
		// The data array begins with a copy of the head, so the JSON starts at offset 4.
		string json = Encoding.UTF8.GetString (data, 4, data.Length - 4);
		Type classType = null;
		if (reflectMap.TryGetValue (cmdid, out classType)) {
			// Every mapped type needs a public parameterless constructor, because GetConstructor
			// with an empty type array looks only for that one.
			var pack = (ResponsePack)classType.GetConstructor (new Type[0]).Invoke (new object[0]);
			pack.createPack (head, json);
            Debug.Log (string.Format ("Unpack json to type {0}, value: {1}", cmdid, json));
			return pack;
		}
		return null;
	}

	/// <summary>
	/// Create the pack.
	/// </summary>
	public static ResponsePack CreatePack(byte[] head, string data)
	{
		// Unlike the byte overload, this string is taken as the whole JSON body, with no head
		// bytes to skip.
		short cmdid = (short)((head [3] << 8) + head [2]);
		Type classType = null;
		if (reflectMap.TryGetValue (cmdid, out classType)) {
			var pack = (ResponsePack)classType.GetConstructor (new Type[0]).Invoke (new object[0]);
			pack.createPack (head, data);
            Debug.Log (string.Format ("Unpack json to type {0}, value: {1}", cmdid, data));
			return pack;
		}
		return null;
	}

	protected void createPack(byte[] head, byte[] data)
	{
		// Same head layout as CreatePack: bytes 0–1 hold the length, low byte first.
		var length = (short)((head [1] << 8) + head [0]);
		var cmd = (short)((head [3] << 8) + head [2]);

		this.length = length;
		this.cmd = cmd;
		this.head = head;
		this.data = data;
		// The fields are set before unpack runs, so subclass parsing can already read cmd, length
		// and head.
		this.unpack (data);
	}

	/// <summary>
	/// Creates the pack.
	/// </summary>
	protected void createPack(byte[] head, string data)
	{
		var length = (short)((head [1] << 8) + head [0]);
		var cmd = (short)((head [3] << 8) + head [2]);

		this.length = length;
		this.cmd = cmd;
		this.head = head;
		this.data = data;
		this.unpack (data);
	}

	private void unpack(byte[] data)
	{
		// Data no longer than the head carries no JSON, so the subclass receives an empty string
		// instead.
		if (null == data || data.Length < 4) {
			unpack (string.Empty);
			return;
		}
		string json = Encoding.UTF8.GetString (data, 4, data.Length - 4);
		unpack (json);
	}

	/// <summary>
	/// Unpack the specified json.
	/// </summary>
	/// <param name="json">JSON.</param>
	protected abstract void unpack (string json);
	/// <summary>
	/// Dispatch this instance.
	/// </summary>
	public abstract void dispatch ();
}

/// <summary>
/// Response pack.
/// </summary>
public abstract class ResponsePack<T> : ResponsePack where T : ResponsePack<T>
{
	/// <summary>
	/// Holds 404 until something assigns another result.
	/// </summary>
	public int result = 404;
	/// <summary>
	/// The call back.
	/// </summary>
	public static event Action<T> callBack;


	/// <summary>
	/// Dispatch
	/// </summary>
	public override void dispatch ()
	{
		// callBack is static in the generic class, so each closed type T has its own event;
		// handlers added for one response type see only packs of that type. The cast succeeds
		// because T is constrained to be the deriving class.
		if (null != callBack) {
			callBack (this as T);
		} else {
			Debug.Log ("Callback Not Found @class " + typeof(T));
		}
	}
}

/// <summary>
/// Holds the servers read from the serverlist config. Every index is range-checked on read, so an
/// empty list or a bad index yields the shared DEFAULT entry.
/// </summary>
public class ServerList : SingletonBehaviour<ServerList>
{
    private List<ServerInfo> svrs = new List<ServerInfo>();

	/// <summary>
	/// An empty server, given for an index out of range.
	/// </summary>
    private static readonly ServerInfo DEFAULT = new ServerInfo();

    /// <summary>
    /// The index of the current server in svrs.
    /// </summary>
    int currentSvrId = 0;

	/// <summary>
	/// Gets the current server.
	/// </summary>
	/// <value>The current server.</value>
    public ServerInfo CurrentServer
    {
        get { return (currentSvrId >= 0 && svrs.Count > currentSvrId) ? svrs[currentSvrId] : DEFAULT; }
    }

    /// <summary>
    /// Gets the total count.
    /// </summary>
    /// <value>The total count.</value>
    public int TotalCount 
    { 
        get { return svrs.Count; }
    }

    /// <summary>
    /// Gets the <see cref="ServerList.ServerInfo"/> with the specified index.
    /// </summary>
    /// <param name="index">Index.</param>
    public ServerInfo this [int index]
    {
        get { return (index >= 0 && svrs.Count > index) ? svrs[index] : DEFAULT; }
    }

    public void Load(Action callback)
    {
        StartCoroutine(LoadConfig(callback));
    }

    IEnumerator LoadConfig(Action callback)
    {
		//local config resource path
		var filePath = System.IO.Path.Combine(Application.streamingAssetsPath, "serverlist");
        string json;
		
        // Clearing first makes a reload replace the list instead of appending to it.
        svrs.Clear();

		// A path that contains a scheme is fetched with WWW; a plain file path is read directly
		// from disk.
		if (filePath.Contains ("://")) {
			var www = new WWW(filePath);
			yield return www;
            json = www.text;
		} else {
            json = File.ReadAllText(filePath);
		}

        JsonData jsonData = JsonMapper.ToObject(json);
        if (jsonData.IsArray)
        {
			for (int i = 0; i < jsonData.Count; i++) {
                JsonData t = jsonData[i];
                if (t.IsObject)
                {
                    // Each entry must contain every key read below. Disabled entries are skipped
                    // and take no index.
                    bool enable = (bool)t["enable"];
                    if (!enable)
                    {
                        continue;
                    }
                    string name = (string)t["name"];
                    string host = (string)t["host"];
                    // The JSON number is read as int and then narrowed without a check, so 70000
                    // wraps to 4464.
                    ushort port = (ushort)(int)t["port"];
                    string protocol = (string)t["protocol"];
                    string domain = (string)t["domain"];
                    // Any method other than GET, compared case-insensitively, becomes POST.
                    HttpRequest.RequestType method = ((string)t["method"]).ToUpper().Equals("GET") ? HttpRequest.RequestType.GET : HttpRequest.RequestType.POST;
                    string notifyUrl = (string)t["notifyUrl"];
                    string readUrl = (string)t["readUrl"];

                    ServerInfo svrInfo = new ServerInfo(name, host, port, protocol, domain, method, notifyUrl, readUrl);
					svrs.Add(svrInfo);
                }
            }
        }
		// After every reload the selection returns to the first loaded server. The callback runs
		// even when the list ends up empty.
		currentSvrId = 0; 
		callback();
    }

    public void SelectServer(int svrid)
    {
        // An out-of-range id leaves the current selection unchanged.
        if (svrid >= 0 && svrid < svrs.Count)
        {
            currentSvrId = svrid;
        }
    }

    /// <summary>
    /// The field initialisers become the values of a parameterless instance, which is how DEFAULT
    /// is built.
    /// </summary>
    [Serializable]
    public class ServerInfo
    {
        [SerializeField]
        private string name = string.Empty;
        [SerializeField]
        private string host = "127.0.0.1";
        [SerializeField]
        private ushort port = 65535;
        [Tooltip("HTTP REQUEST PROTOCAL, http(s)")]
        [SerializeField]
        private string protocol = "http";
        [SerializeField]
        private string domain = "127.0.0.1";
        [SerializeField]
        private HttpRequest.RequestType method = HttpRequest.RequestType.GET;
        [SerializeField]
        private string notifyUrl = "about:blank";
        [SerializeField]
        private string readUrl = "about:blank";

        public ServerInfo(string name, string host, ushort port, string protocol, string domain, HttpRequest.RequestType method, string notifyUrl, string readUrl)
        {
            this.name = name;
            this.host = host;
            this.port = port;
            this.protocol = protocol;
            this.domain = domain;
            this.method = method;
            this.notifyUrl = notifyUrl;
            this.readUrl = readUrl;
        }

        public ServerInfo() { }

        public string Name { get { return name; } }
        public string Host { get { return host; } }
        public ushort Port { get { return port; } }
        public string Protocol { get { return protocol; } }
        public string Domain { get { return domain; } }
        public HttpRequest.RequestType METHOD { get { return method; } }
        public string NotifyURL { get { return notifyUrl; } }
        public string ReadURL { get { return readUrl; } }
    }
}

/// <summary>
/// Tcp request.
/// </summary>
public class TcpRequest : SingletonBehaviour<TcpRequest>
{
	/// <summary>
	/// The request queue.
	/// </summary>
	private Queue<RequestPack> reqQueue = new Queue<RequestPack> ();

	/// <summary>
	/// Gets the buffer, PULL MODE:
	/// takes the next queued request and copies its packed bytes into the buffer.
	/// </summary>
	/// <returns>The buffer.</returns>
	/// <param name="buffer">Buffer.</param>
	public int getBuffer (byte[] buffer, int start)
	{
		// At most one request is taken per call, and the returned value is the new write position.
		// Example: with a buffer length of 1024 and start 1000, 24 bytes remain, so a 24-byte pack
		// does not fit because the check is strict. A pack that does not fit has already been
		// dequeued, so it is logged and dropped.
		int size = buffer.Length;
		if (reqQueue.Count > 0) {
			RequestPack reqPack = reqQueue.Dequeue ();
			byte[] sendData = reqPack.pack ();
			if (sendData.Length < size - start) {
				Buffer.BlockCopy (sendData, 0, buffer, start, sendData.Length);
				start += sendData.Length;
			} else {
				Debug.LogWarning (string.Format ("Package size overflow: {0}={1}", reqPack.GetType (), sendData.Length));
			}
		}
		return start;
	}

	/// <summary>
	/// Send request.
	/// </summary>
	public void Send (RequestPack req)
	{
		// Nothing is sent here; the request waits until the network side pulls it through
		// getBuffer.
		reqQueue.Enqueue (req);
	}

	public void ForceSend (RequestPack req)
	{
		// Skips the queue and hands the packed bytes straight to NetworkManager.
		byte[] sendData = req.pack ();
        NetworkManager.getInstance().ForceSend(sendData);
	}

	/// <summary>
	/// Clear all the request on buffer.
	/// </summary>
	public void Clear ()
	{
		reqQueue.Clear ();
	}
}

/// <summary>
/// Request dispather.
/// </summary>
public class TcpResponse : SingletonBehaviour<TcpResponse>
{
	/// <summary>
	/// The recv pack.
	/// </summary>
	private RevPacket recvPack;

	/// <summary>
	/// The pack queue.
	/// </summary>
	private Queue<ResponsePack> respPack = new Queue<ResponsePack>();

	protected override void Awake ()
	{
		base.Awake ();
		// One RevPacket lives for the component's whole life and is reset with Create after each
		// finished frame.
		recvPack = new RevPacket ();
		recvPack.Create ();
	}

	/// <summary>
	/// Receives raw bytes and queues every complete response pack.
	/// </summary>
	/// <param name="buffer">Buffer.</param>
	/// <param name="start">Start.</param>
	/// <param name="length">Length.</param>
	public void recvBuffer (byte[] buffer, int start, int length)
	{
		int offset = start;
		// Add returns the offset just past the bytes it consumed, and each pass consumes at least
		// one byte while any remain, so the loop ends at start + length. A single chunk may
		// complete several frames or only part of one.
		while (offset < start + length) {
			offset = recvPack.Add (buffer, offset, start + length);
			if (recvPack.isFull ()) {
				// Frames whose command has no mapped type come back null and are discarded.
				ResponsePack response = ResponsePack.CreatePack (recvPack.head, recvPack.buffer);
				if (null != response) {
					respPack.Enqueue (response);
				}
				recvPack.Create ();
			}
		}
	}

	public void RaiseSocketError (Exception ex)
	{
		// Socket errors travel through the same queue, so listeners receive them in Update
		// alongside ordinary responses.
		TcpMessage.RaiseSocketError raise = new TcpMessage.RaiseSocketError ();
		raise.ex = ex;
		respPack.Enqueue (raise);
	}

	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear ()
	{
		recvPack.Create ();
		respPack.Clear ();
	}

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        // Packs are dispatched in arrival order, and every pack queued before this Update is
        // handled in it.
        while (respPack.Count > 0)
        {
            ResponsePack pack = respPack.Dequeue();
            pack.dispatch();
        }
    }

	/// <summary>
	/// Rev packet.
	/// </summary>
	private class RevPacket
	{
		/// <summary>
		/// buffer holds the whole frame, including its four head bytes; cursor counts the bytes
		/// filled so far across Add calls.
		/// </summary>
		internal byte[] buffer;
		internal int length;
		internal int cursor;
		internal byte[] head = new byte[4];

		internal void Create ()
		{
			length = 0;
			cursor = 0;
			buffer = null;
			head [0] = head [1] = head [2] = head [3] = 0;
		}

		internal int Add (byte[] data, int offset, int size)
		{
			while (cursor < 4 && size > offset) {
				head [cursor++] = data [offset++];	
				if (cursor == 4) {
					// The length field excludes its own two bytes. Example: head bytes 0x0A, 0x00
					// give 10 + 2 = 12, so the frame is the 4 head bytes plus 8 bytes of JSON. A
					// value below 4 is raised to 4 so the head always fits.
					length = Math.Max ((head [1] << 8) + head [0] + 2, 4);
					buffer = new byte[length];
					Buffer.BlockCopy (head, 0, buffer, 0, 4);
				}
			}
			int remain = size - offset;
			if (remain > 0) {
				// Only the bytes this frame still lacks are taken; anything after them is left for
				// the next frame.
				if (remain >= length - cursor) {
					Buffer.BlockCopy (data, offset, buffer, cursor, length - cursor);
					offset += (length - cursor);
					cursor = length;
				} else {
					Buffer.BlockCopy (data, offset, buffer, cursor, remain);
					cursor += remain;
					offset += remain;
				}
			}
			return offset;
		}

		internal bool isFull ()
		{
			return cursor == length && length >= 2;
		}
	}
}
