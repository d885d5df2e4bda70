using UnityEngine;

/// <summary>
/// Streams one camera feed at a time into a shared texture.
/// </summary>
public class WebCameraManager : SingletonBehaviour<WebCameraManager> {

	WebCamTextureBuffer.Texture frameBuffer = null;
	/// <summary>
	/// shopid and index are set by BindShop. index is the camera id, and ConnectionID reports it
	/// only while a connection is open or opening.
	/// </summary>
	int shopid = 0, index = 0;

	[SerializeField] int width = 640, height = 480;
	[SerializeField] Texture2D texture = null;
	WebCamConnection connection = null;

	#region PublicProperty

	public Texture2D Texture { get { return texture; } }
	public int ConnectionID { 
		get {
			if (connection == null)
				return 0;
			return index;
		}
	}
	#endregion

	protected override void Awake () {
		base.Awake();
		// The initial size is a placeholder; LoadImage resizes the texture to match each decoded
		// frame.
		texture = new Texture2D(width, height);
		texture.wrapMode = TextureWrapMode.Clamp;
		texture.filterMode = FilterMode.Bilinear;
		texture.anisoLevel = 3;
	}

	void Update () {
		if (frameBuffer != null) {
			texture.LoadImage(frameBuffer.data, false);
			texture.Apply();
			frameBuffer = null;
		}
	}

	/// <summary>
	/// Only the newest frame is kept, and frames arriving between Updates are dropped. The texture
	/// is touched only in Update, on the main thread.
	/// </summary>
	void onTextureReady(WebCamTextureBuffer.Texture texture) {
		frameBuffer = texture;
	}

	void onConnected(WebCamConnection conn) {
		Debug.Log("Connection Created @ " + conn.Path);
		connection = conn;
	}

	void onDisconnected(WebCamConnection conn) {
		Debug.Log("Connection Closed @ " + conn.Path);
		// Only clears the field when the closed connection is the current one, so a late close of
		// an old stream keeps the newer one.
		if (conn == connection) {
			connection = null;
		}
	}

	public void ConnectWebCam(string url) {
		CloseWebCam();
		connection = WebCamConnection.Connect(url, onConnected, onDisconnected, onTextureReady);
	}

	/// <summary>
	/// Requires BindShop with a known machine first; the shop lookup returns null otherwise.
	/// </summary>
	public void ConnectWebCam(int camid) {
		ShopInfo shop = ShopManager.getInstance()[shopid];
		string url = shop.GetCameraUrl(camid);
		index = camid;
		ConnectWebCam(url);
	}

	public void CloseWebCam() {
		// A local copy: the stream's thread may clear the field while this runs.
		WebCamConnection conn = connection;
		Debug.Log("CloseWebCam: " + conn);
		if (conn != null) {
			conn.Close();
			connection = null;
		}
	}
	
	void OnDestroy() {
		CloseWebCam();
	}

	public void BindShop(int shopid) {
		this.shopid = shopid;
		this.index = 0;
	}
}
