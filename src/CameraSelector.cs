/*
 * A view that plays a camera stream through GstUnityBridgeTexture and mirrors its state in the UI.
 * Open starts it from WebVideoManager's current connection, the button toggles between connection
 * 0 and 1, and Close stops playback. Each sprite the bridge delivers is shown in webCamera and
 * forwarded through onSpriteUpdate, and its flag toggles the loading and error overlays.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CameraSelector : UIView {
	[Serializable]
	public enum CameraSRC {
		DIRECT, CDN
	}

	public enum StreamType {
		CLOSE,VIDEO, CAPTURE,
	}

	[SerializeField] private ExtButton button;
	[SerializeField] private Image sprite;
	[SerializeField] private Image webCamera;
	[SerializeField] private GameObject loading;
	[SerializeField] private GameObject error;

	[SerializeField] private CameraSRC srcType = CameraSRC.DIRECT;
	[SerializeField] private CameraEvent onSpriteUpdate;
	[SerializeField] private List<Sprite> camSprites = new List<Sprite>();

	/// <summary>
	/// Stays -1 until Open; the toggle maps -1 to 0, then alternates between 0 and 1.
	/// </summary>
	private int index = -1;

	private StreamType streamType;

	protected override void onCreate() {
		SingletonBehaviour<GstUnityBridgeTexture>.getInstance().onSpriteChanged += this.onSpriteChanged;

		base.onCreate();

		this.button.onClick.AddListener(this.OnCameraSelected);
	}

	protected override void onDestroy() {
		SingletonBehaviour<GstUnityBridgeTexture>.getInstance().onSpriteChanged -= this.onSpriteChanged;

		base.onDestroy();
	}

	public void OnCameraSelected() {
		// Changes index even while closed, but selectCamera then returns without playing anything.
		this.index = (this.index + 1) % 2;
		this.selectCamera();
	}

	/// <summary>
	/// Flag 1 shows loading, 2 shows error, and -1 and 0 hide both; any other value leaves the
	/// overlays as they were.
	/// </summary>
	private void onSpriteChanged(Sprite sprite, int flag) {
		this.webCamera.sprite = sprite;
		this.webCamera.type = Image.Type.Simple;

		if(this.onSpriteUpdate != null) {
			this.onSpriteUpdate.Invoke(sprite.texture.width, sprite.texture.height, flag);
		}

		switch(flag) {
			case -1:
				if(this.loading != null) {
					this.loading.SetActive(false);
				}

				if(this.error != null) {
					this.error.SetActive(false);
				}

				break;
			case 0: 
				if(this.loading != null) {
					this.loading.SetActive(false);
				}
				
				if(this.error != null) {
					this.error.SetActive(false);
				}

				break;
			case 1: 
				if(this.loading != null) {
					this.loading.SetActive(true);
				}
				
				if(this.error != null) {
					this.error.SetActive(false);
				}

				break;
			case 2:
				if(this.loading != null) {
					this.loading.SetActive(false);
				}
				
				if(this.error != null) {
					this.error.SetActive(true);
				}

				break;
		}
	}

	private bool running = false;
	private void selectCamera() {
		if(this.running == false) {
			return;
		}

		// camSprites needs an entry for each index, so at least two; OpenCamera's result supplies
		// the two strings passed to Play.
		this.sprite.sprite = this.camSprites[this.index];

		string[] source = SingletonBehaviour<WebVideoManager>.getInstance().OpenCamera(this.index, this.srcType);
		SingletonBehaviour<GstUnityBridgeTexture>.getInstance().Play(source[0], source[1], streamType);
	}

	public void Open(StreamType streamType) {
		Debug.Log("Open Camera: " + this.running);

		// A second Open while running is ignored, so its stream type is not applied until after
		// Close.
		if(this.running == false) {
			this.streamType = streamType;
			this.running = true;
			this.index = SingletonBehaviour<WebVideoManager>.getInstance().ConnectionID;
			this.selectCamera();
		}
	}

	public void Close() {
		Debug.Log("Close Camera: " + this.running);

		if(this.running) {
			streamType = StreamType.CLOSE;
			SingletonBehaviour<GstUnityBridgeTexture>.getInstance().Close();
			this.running = false;
		}
	}
}
