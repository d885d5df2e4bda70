/*
 * Downloads a video from a URL, writes it to one temp file in persistent storage, and plays it
 * through a UniversalMediaPlayer. The view has play/pause, a seek bar, an elapsed/remaining time
 * label and Wx share buttons. Open resets the overlays and starts DownloadFile. ShowProgress then
 * polls the download every 0.1 s, showing progress on the same bar playback later uses. When the
 * download finishes, the bytes are saved and the player is prepared muted. onMoviePrepare starts
 * playback and resizes the panel. After that, player events drive the button sprite, the bar, the
 * time text and the last-frame overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class MoviePlayer : UIView
{
	[SerializeField]
	private RectTransform content = null;
	[SerializeField]
	private RawImage movieRenderer = null;
	[SerializeField]
	private UniversalMediaPlayer player = null;
	[SerializeField]
	private Sprite playSprite = null;
	[SerializeField]
	private Sprite pauseSprite = null;
	[SerializeField]
	private ExtButton play = null;
	[SerializeField]
	private MovieProgress progress = null;
	[SerializeField]
	private ExtButton share = null;
	[SerializeField]
	private Texture2D shareThumb = null;
	[SerializeField]
	private Text time = null;
	[SerializeField]
	private Button timeStyle = null;
	[SerializeField]
	private ExtButton close = null;
	[SerializeField]
	private ExtButton shareMsg = null;
	[SerializeField]
	private ExtButton shareTimeline = null;
	[SerializeField]
	private ExtButton cancel = null;
	[SerializeField]
	private Animation contextMenu = null;
	[SerializeField]
	private GameObject loading = null;
	[SerializeField]
	private GameObject lastFrame = null;
	[SerializeField]
	private GameObject mask = null;
	private bool canShare = false;
	[SerializeField]
	private Texture2D shareBoard = null;
	[SerializeField]
	private Texture2D shareFont = null;
	[SerializeField]
	private Texture2D shareItem = null;
	[SerializeField]
	private Image icon = null;
	private int style = 1;
	private string url = string.Empty;
	private string tmp_file = string.Empty;
	[SerializeField]
	private List<Texture2D> fonts = new List<Texture2D>();
	
	// Awake is called when the script instance is being loaded.
	void Awake()
	{
		progress.value = 0;
		play.onClick.AddListener(onPlay);
		progress.onValueChanged.AddListener(onProgress);
		progress.onDrag.AddListener(onDrag);
		progress.onInitializePotentialDrag.AddListener(onInitializePotentialDrag);
		timeStyle.onClick.AddListener(onChangeTimeStyle);
		close.onClick.AddListener(onClose);
		cancel.onClick.AddListener(onCloseMenu);
		share.onClick.AddListener(onContextMenu);
		shareMsg.onClick.AddListener(onShareMsg);
		shareTimeline.onClick.AddListener(onShareTimeline);
		mask.SetActive(false);
		lastFrame.SetActive(false);
		loading.SetActive(true);
		player.AddOpeningEvent(onMovieOpening);
		player.AddBufferingEvent(onMovieBuffering);
		player.AddPreparedEvent(onMoviePrepare);
		player.AddPlayingEvent(onMoviePlaying);
		player.AddPausedEvent(onMoviePaused);
		player.AddStoppedEvent(onMovieStopped);
		player.AddEndReachedEvent(onMovieEndReached);
		player.AddEncounteredErrorEvent(onMovieError);
		player.AddTimeChangedEvent(onMovieTimeChanged);
		player.AddPositionChangedEvent(onMoviePositionChanged);
		player.AddSnapshotTakenEvent(onMovieSnapshot);
		// SetInfo ignores its code and color arguments here; it only builds and fits the icon
		// sprite from the serialized shareItem.
		SetInfo("000000", null, new Color(0.4f, 0.4f, 0.4f, 0.4f));
	}

	public void Open(string url, bool share)
	{
		// Stopping only when the player reports ready lets the view be reopened with a new URL
		// while something is loaded.
		if (player.IsReady)
		{
			player.Stop();
		}
		mask.SetActive(false);
		lastFrame.SetActive(false);
		loading.SetActive(true);
		gameObject.SetActive(true);
		this.url = url;
		// Cancels any earlier download's self-restarting ShowProgress chain, so only the newest
		// URL gets saved and played.
		StopAllCoroutines();
		StartCoroutine(DownloadFile(url));
		canShare = share;
		// The share button stays hidden until the download is saved; ShowProgress then shows it
		// only if share was requested and Wx is supported.
		this.share.gameObject.SetActive(false);
	}

	public void Close()
	{
		// 关闭窗体
		onClose();
	}

	private void onClose()
	{
		onStop();
		// onStop shows the last-frame overlay before the object is destroyed.
		Destroy(gameObject);
	}

	private void onPlay()
	{
		if (player.IsPlaying)
		{
			player.Pause();
		}
		else
		{
			player.Play();
		}
	}

	private void onStop()
	{
		if (player.IsReady)
		{
			player.Stop();
		}
		lastFrame.SetActive(true);
	}

	private void onSpeed(float inc)
	{
		// Keeps the rate between 0.5 and 5: a rate of 4.8 plus 0.5 gives 5.
		player.PlayRate = Mathf.Clamp(player.PlayRate + inc, 0.5f, 5f);
	}

	private void onDrag(PointerEventData eventData)
	{
		// Seeks by writing the bar value into Position, the same scale the position-changed event
		// writes back into the bar.
		player.Position = progress.value;
	}

	private void onInitializePotentialDrag(PointerEventData eventData)
	{
		player.Position = progress.value;
	}

	private void onProgress(float val)
	{
	}

	private void onSound()
	{
	}

	private void onMute()
	{
		player.Mute = !player.Mute;
	}

	private void onVolume(float val)
	{
		Debug.LogWarning ("onVolume: " + val);
	}

	private void onChangeTimeStyle()
	{
		// XOR with -2 flips every bit except the lowest, so style alternates between 1 and -1: 1 ^
		// -2 = -1 and -1 ^ -2 = 1. Positive means elapsed time, negative means remaining time.
		style ^= -2;
	}

	// movies related events
	public void onMovieOpening()
	{
		lastFrame.SetActive(false);
	}

	public void onMovieBuffering(float val)
	{
	}

	public void onMoviePrepare(Texture2D texture)
	{
		Debug.LogWarning(string.Format("Texture Size: {0}*{1}", texture.width, texture.height));
		player.Play();
		// canvas调整
		Vector2 v1 = content.rect.size;
		Vector2 v2 = movieRenderer.rectTransform.rect.size;
		v1.y -= v2.y;
		v2.y = v2.x * texture.height / texture.width;
		v1.y += v2.y;
		content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, v1.y);
	}

	public void onMoviePlaying()
	{
		play.GetComponent<Image>().sprite = pauseSprite;
	}

	public void onMoviePaused()
	{
		play.GetComponent<Image>().sprite = playSprite;
	}

	public void onMovieStopped()
	{
		play.GetComponent<Image>().sprite = playSprite;
		progress.value = 1f;
		lastFrame.SetActive(true);
	}

	public void onMovieEndReached()
	{
		play.GetComponent<Image>().sprite = playSprite;
		progress.value = 1f;
		lastFrame.SetActive(true);
	}

	public void onMovieError()
	{
	}

	public void onMovieTimeChanged(long val)
	{
		// Player times are milliseconds: 3725000 ms gives 3725 s, which is 1 hour, 125 % 60...
		// that is 2 minutes and 5 seconds, shown as 01:02:05.
		long seconds = 0;
		if (style > 0)
		{
			seconds = player.Time / 1000;
		}
		else
		{
			seconds = (player.Length - player.Time) / 1000;
		}
		long hours = seconds / 3600;
		long minutes = (seconds % 3600) / 60;
		long secs = (seconds % 60);
		time.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, secs);
		// The last-frame overlay follows whether playback time has reached the length.
		lastFrame.SetActive(player.Time >= player.Length);
	}

	public void onMoviePositionChanged(float val)
	{
		progress.value = val;
	}

	public void onMovieSnapshot(string val)
	{
	}

	// Share related

	private void onShareMsg()
	{
		onCloseMenu();
		SingletonBehaviour<NorvelinSDK>.getInstance().WxShareVideo(url, "抓到娃娃啦，快来看看我的神操作", "抓乐么视频", shareThumb, NorvelinSDK.WxShareScene.MESSAGE);
	}

	private void onShareTimeline()
	{
		onCloseMenu();
		SingletonBehaviour<NorvelinSDK>.getInstance().WxShareVideo(url, "抓到娃娃啦，快来看看我的神操作", "抓乐么视频", shareThumb, NorvelinSDK.WxShareScene.TIMELINE);
	}

	private void onContextMenu()
	{
		contextMenu.Play("SHOW_MENU", PlayMode.StopAll);
	}

	private void onCloseMenu()
	{
		contextMenu.Play("HIDE_MENU", PlayMode.StopAll);
	}

	// 下载并保存
	private IEnumerator DownloadFile(string url)
	{
		// Waits one fixed update after starting the request, then hands polling to ShowProgress.
		WWW www = new WWW(url);
		yield return new WaitForFixedUpdate();
		StartCoroutine(ShowProgress(www));
	}

	private IEnumerator ShowProgress(WWW www)
	{
		yield return new WaitForSeconds(0.1f);
		// Shares the progress bar with playback: download progress 0..1 while loading.
		progress.value = www.progress;
		// If the request failed, SaveMP4File returns null and the view keeps its loading
		// indicator.
		if (www.progress >= 1f)
		{
			string file = SaveMP4File(www);
			www.Dispose();
			if (!string.IsNullOrEmpty(file))
			{
				player.Path = file;
                player.Mute = true;
				player.Prepare();
				loading.SetActive(false);
				share.gameObject.SetActive(canShare && SingletonBehaviour<NorvelinSDK>.getInstance().WxSupport);
			}
		}
		else
		{
			// Polls again by starting a fresh coroutine, which waits another 0.1 s.
			StartCoroutine(ShowProgress(www));
		}
	}

	private string SaveMP4File(WWW www)
	{
		if (www == null || !string.IsNullOrEmpty(www.error))
		{
			return null;
		}
		Uri uri = new Uri(www.url);
		string path = Application.persistentDataPath;
		DirectoryInfo dir = new DirectoryInfo(path);
		if (!dir.Exists)
		{
			dir.Create();
		}
		// Always the same file name; any previous file is deleted first, so each download replaces
		// the last one.
		FileInfo fi = new FileInfo(path + "/" + "tmp.mp4");
		if (fi.Exists)
		{
			fi.Delete();
		}
		BinaryWriter bw = new BinaryWriter(fi.Create());
		bw.Write(www.bytes);
		bw.Close();
		return fi.FullName;
	}

	private void SetInfo(string inviteCode, Texture2D texture, Color backColor)
	{
		if (texture != null)
		{
			shareItem = texture;
		}
		icon.sprite = Sprite.Create(shareItem, new Rect(0f, 0f, shareItem.width, shareItem.height), Vector2.zero);
		icon.type = Image.Type.Simple;
		Vector2 boardSize = icon.rectTransform.rect.size;
		// The scale fits the item inside the icon rect without enlarging it, since Clamp01 caps it
		// at 1. A 200x100 rect with a 400x400 item gives min(0.5, 0.25) = 0.25, so the icon
		// becomes 100x100.
		float rate = Mathf.Clamp01(Mathf.Min(boardSize.x/shareItem.width, boardSize.y/shareItem.height));
		icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, shareItem.width * rate);
		icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, shareItem.height * rate);
	}

	public void onLink()
	{
		// 转换成一张图片
		if (!SingletonBehaviour<NorvelinSDK>.getInstance().WxSupport)
		{
			MessageDialog.Show("友情提示", "本设备未安装微信客户端，无法使用微信分享功能。", new Color(0.4f, 0.4f, 0.4f, 0.4f), null, null, MessageDialog.DialogStyle.Confirm);
			return;
		}
		// BlitToTexture copies only the shareBoard pixels into a new texture; GetPixels needs
		// shareBoard to be readable.
		Texture2D tex = BlitToTexture();
		SingletonBehaviour<NorvelinSDK>.getInstance().WxShareImage(tex, "抓乐么", shareThumb, NorvelinSDK.WxShareScene.TIMELINE);
	}

	private Texture2D BlitToTexture()
	{
		Texture2D tex = new Texture2D(shareBoard.width, shareBoard.height, TextureFormat.ARGB32, false);
		tex.wrapMode = TextureWrapMode.Clamp;
		tex.filterMode = FilterMode.Bilinear;
		tex.SetPixels(shareBoard.GetPixels());
		tex.Apply();
		return tex;
	}

	private Texture2D TextToTexture(string text)
	{
		char v;
		int width = 0;
		int height = 0;
		// First pass measures the text: width sums the glyph widths and height takes the tallest
		// glyph. A digit uses fonts[digit] and any other character uses fonts[10], so "12a" uses
		// fonts[1], fonts[2] and fonts[10]. Null glyphs are skipped in both passes.
		for (int i = 0; i < text.Length; i++) {
			v = text[i];
			int val = -1;
			Texture2D tex = null;
			if (Int32.TryParse (v + string.Empty, out val))
			{
				tex = fonts[val % 10];
			}
			else
			{
				tex = fonts[10];
			}
			if (tex == null)
				continue;
			height = Mathf.Max (height, tex.height);
			width += tex.width;
		}

		Texture2D tex2d = new Texture2D(width, height, TextureFormat.ARGB32, false);
		tex2d.wrapMode = TextureWrapMode.Clamp;
		tex2d.filterMode = FilterMode.Bilinear;
		tex2d.Apply();

		int x = 0;
		// Second pass copies each glyph's pixels left to right along the bottom row, advancing x
		// by that glyph's width.
		for (int i = 0; i < text.Length; i++) {
			v = text[i];
			int val = -1;
			Texture2D tex = null;
			if (Int32.TryParse (v + string.Empty, out val))
			{
				tex = fonts[val % 10];
			}
			else
			{
				tex = fonts[10];
			}
			if (tex == null)
				continue;
			Color[] c = tex.GetPixels();
			tex2d.SetPixels (x, 0, tex.width, tex.height, c);
			x += tex.width;
		}
		tex2d.Apply();
		return tex2d;
	}
}
