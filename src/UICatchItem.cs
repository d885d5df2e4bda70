/*
 * Fills one list row for a catch record taken from either a DeviceCatchData or a UserCatchData,
 * and keeps the record in the single CatchData field that the click handlers read later. Each
 * SetInfo builds the label from titleFormat and timeFormat, looks up the record's dolls ID in
 * ItemManager and starts an async texture load. The callback onTextureLoaded then sizes the icon.
 * The view, download and favourite buttons are interactable only when the item exists and the
 * record has a file. Whether the optional navigator is assigned decides whether the icon fits
 * inside its area or covers it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICatchItem : UIView {
	[SerializeField]
	private ExtButton navigator;
	[SerializeField]
	private Image icon;
	[SerializeField]
	private GameObject loading;
	[SerializeField]
	private Text label;
	[SerializeField]
	private string titleFormat = "{0}";
	[SerializeField]
	private string timeFormat = "{0}";
	[SerializeField]
	private ExtButton view;
	[SerializeField]
	private ExtButton download;
	[SerializeField]
	private ExtButton favourite;

	private CatchData data;
	/// <summary>
	/// Icon rect size taken once in onCreate, before any texture resizes the icon, so every later
	/// scale uses the prefab size and repeated loads do not shrink or grow the icon step by step.
	/// </summary>
	private Vector2 initSize = Vector2.zero;
	/// <summary>
	/// Passed on to MoviePlayer.Open; only the UserCatchData overload can set it to true.
	/// </summary>
	private bool bSelf;

	protected override void onCreate() {
		base.onCreate();
		// The navigator may be left unassigned, so it is null-checked here and everywhere else;
		// the other buttons and the icon are used without checks.
		if (navigator != null) {
			navigator.onClick.AddListener(onNavigator);
		}
		view.onClick.AddListener(onView);
		download.onClick.AddListener(onDownload);
		favourite.onClick.AddListener(onFavourite);
		initSize = icon.rectTransform.rect.size;
	}
	protected override void onDestroy() {
		base.onDestroy();
	}
	/// <summary>
	/// Device records: the label shows nickname plus an optional date, and canPlay controls both
	/// the navigator and whether the view button is visible. The icon comes from headurl and is
	/// keyed by data.no.
	/// </summary>
	public void SetInfo(DeviceCatchData data, bool canPlay) {
		bSelf = false;
		if (navigator != null) {
			navigator.interactable = canPlay;
		}
		this.data = data;
		label.text = string.Format(titleFormat, data.nickname);
		if(!string.IsNullOrEmpty(data.date)) {
			label.text += "\n" + string.Format(timeFormat, data.date);
		}
		ItemInfo item = ItemManager.getInstance()[data.dolls];
		if(item != null) {
			if(!string.IsNullOrEmpty(data.headurl)) {
				// The loading indicator stays active until onTextureLoaded accepts a texture.
				FileManager.getInstance().LoadTexture(data.no, data.headurl, true, onTextureLoaded);
			} else {
				loading.SetActive(false);
			}
			view.interactable = !string.IsNullOrEmpty(data.file);
			download.interactable = !string.IsNullOrEmpty(data.file);
			favourite.interactable = !string.IsNullOrEmpty(data.file);
		} else {
			loading.SetActive(false);
			view.interactable = false;
			download.interactable = false;
			favourite.interactable = false;
		}
		// Visibility ignores the item lookup, so a record with a file but an unknown item shows a
		// view button that stays non-interactable.
		view.gameObject.SetActive(!string.IsNullOrEmpty(data.file) && canPlay);
	}
	/// <summary>
	/// User records: the navigator is always disabled, and the label shows the item name, or the
	/// record number when the item is unknown.
	/// </summary>
	public void SetInfo(UserCatchData data, bool bSelf) {
		this.bSelf = bSelf;
		if (navigator != null) {
			navigator.interactable = false;
		}
		this.data = data;
		ItemInfo item = ItemManager.getInstance()[data.dolls];
		if(item != null) {
			label.text = string.Format(titleFormat, item.name);
			FileManager.getInstance().LoadTexture(data.no, item.icon, true, onTextureLoaded);
			view.interactable = !string.IsNullOrEmpty(data.file);
			view.gameObject.SetActive(view.interactable);
			download.interactable = !string.IsNullOrEmpty(data.file);
			favourite.interactable = !string.IsNullOrEmpty(data.file);
		} else {
			label.text = string.Format(titleFormat, data.no);
			loading.SetActive(false);
			view.interactable = false;
			download.interactable = false;
			favourite.interactable = false;
		}
		if(!string.IsNullOrEmpty(data.date)) {
			label.text += "\n" + string.Format(timeFormat, data.date);
		}
		// Overrides the visibility set above using the file alone, the same way the device
		// overload does.
		view.gameObject.SetActive(!string.IsNullOrEmpty(data.file));
	}
	/// <summary>
	/// A callback whose id no longer matches data.no is ignored, and so is a null texture, which
	/// leaves the loading indicator on. Example with initSize 200x100 and a 400x100 texture:
	/// without a navigator, scale = min(0.5, 1) = 0.5 and the icon is 200x50, fitting inside; with
	/// one, scale = max(0.5, 1) = 1 and the icon is 400x100, covering the area.
	/// </summary>
	void onTextureLoaded(long id, Texture2D texture) {
		if (texture != null && this.data.no == id) {
			loading.SetActive(false);
			icon.sprite = Sprite.Create(texture, new Rect(0,0,texture.width, texture.height), new Vector2(0.5f, 0.5f));
			icon.type = Image.Type.Simple;
			icon.color = Color.white;
			Vector2 size = initSize;
			if (navigator == null) {
				// Clamp01 caps each ratio at 1, so a texture smaller than the area is never
				// enlarged in this layout.
				float scale = Mathf.Min(Mathf.Clamp01(size.x / texture.width), Mathf.Clamp01(size.y / texture.height));
				icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * scale); 
				icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * scale); 
			} else {
				float scale = Mathf.Max(size.x / texture.width , size.y / texture.height);
				icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * scale); 
				icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * scale); 
			}
		}
	}
	/// <summary>
	/// Only device records react; the log view is given the record's guestno and moved from a start
	/// offset of the screen width to zero.
	/// </summary>
	void onNavigator() {
		DeviceCatchData deviceData = data as DeviceCatchData;
		if(deviceData != null) {
			CatchLog log = UIRoot.Root.AddView<CatchLog>("UI/U_CatchLog", Vector3.zero, Vector3.one, Quaternion.identity);
			log.Move(new Vector2(ScreenMonitor.Width, 0), Vector2.zero, null);
			log.SetInfo(deviceData.guestno);
		}
	}
	/// <summary>
	/// Looks for an existing U_MoviePlayer child of the UI root and adds one from the prefab only
	/// when none is found.
	/// </summary>
	void onView() {
		if (!string.IsNullOrEmpty(data.file)) {
			MoviePlayer player = null;
			Transform trans = UIRoot.Root.transform.FindChild("U_MoviePlayer");
			if(trans != null) {
				player = trans.GetComponent<MoviePlayer>();
			}
			if(player == null) {
				player = UIRoot.Root.AddView<MoviePlayer>("UI/U_MoviePlayer", Vector3.zero, Vector3.one, Quaternion.identity);
			}
			player.Open(data.file, bSelf);
		}
	}
	void onDownload() {

	}
	void onFavourite() {

	}
}
