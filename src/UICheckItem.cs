/*
 * Shows one day of a check-in reward grid: the reward text, a signed mark, a highlight for the
 * current day, and an icon that starts as the passed sprite and may be replaced by a downloaded
 * item texture. Both SetInfo overloads drop alpha to 0.5 for signed days and make the button
 * non-interactable for days that are neither signed nor current. They also wire the button to
 * raise onCheckin. While the highlight is on, Update spins it and pulses the background.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ExtButton))]
public class UICheckItem : UIView {
	[SerializeField]
	private Image background;
	[SerializeField]
	private ExtButton btn;
	[SerializeField]
	private Image day;
	[SerializeField]
	private Text gain;
	[SerializeField]
	private Image icon;
	[SerializeField]
	private Image sign;
	[SerializeField]
	private Image highlight;
	[SerializeField]
	private GameObject loading;
	/// <summary>
	/// Decreases without bound while highlighted and drives both the rotation and the pulse.
	/// </summary>
	private float time = 0;
	/// <summary>
	/// Starts as an empty delegate so Invoke works with no subscribers.
	/// </summary>
	public event System.Action onCheckin = delegate {};
	protected override void onCreate() {
		base.onCreate();
	}
	protected override void onDestroy() {
		base.onDestroy();
	}
	/// <summary>
	/// Meant to be called once per item: every call adds another CheckinClick listener.
	/// </summary>
	public void SetInfo(CheckinBonus bonus, bool signed, bool current, Sprite sprite) {
		gain.text = ItemManager.getInstance().getItemName(bonus.item_id) + " X " + string.Format("{0}", bonus.count);
		sign.enabled = signed;
		highlight.enabled = current;
		icon.sprite = sprite;
		Vector2 size = icon.rectTransform.rect.size;
		// Fits the placeholder to the rect's height without enlarging it: a height of 80 and a
		// 160x160 texture give scale 0.5 and an 80x80 icon. The sprite must be non-null.
		float scale = Mathf.Clamp01(size.y / sprite.texture.height);
		icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.texture.width * scale); 
		icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.texture.height * scale); 
		if(signed) {
			// Signed days disable the whole button component, while other non-current days only
			// lose interactability.
			GetComponent<ExtButton>().enabled = false;
			background.color = new Color(1,1,1,0.5f);
			day.color = new Color(0.8862745f, 0.25882354f, 0.25882354f, 0.5f);
			icon.color = new Color(1,1,1,0.5f);
			gain.color = new Color(1, 1, 1, 0.5f);
		} else if(current) {
			background.color = new Color(1,1,1,1);
			day.color = new Color(0.8862745f, 0.25882354f, 0.25882354f, 1f);
			icon.color = new Color(1,1,1,1);
			gain.color = new Color(1,1,1,1);
		} else {
			GetComponent<ExtButton>().interactable = false;
			background.color = new Color(1,1,1,1);
			day.color = new Color(0.8862745f, 0.25882354f, 0.25882354f, 1f);
			icon.color = new Color(1f,1f,1f,1);
			gain.color = new Color(1,1,1,1);
		}
		btn.onClick.AddListener(CheckinClick);
		long itemid = bonus.item_id;
		// Money, ticket and point rewards keep the passed sprite, and only the loading object is
		// removed.
		if(itemid == ItemManager.MONEY) {
			Destroy(loading);
		} else if(itemid == ItemManager.TICKET) {
			Destroy(loading);
		} else if(itemid == ItemManager.POINT) {
			Destroy(loading);
		} else {
			ItemInfo item = ItemManager.getInstance()[itemid];
			if(item != null) {
				// The loading object is destroyed whether or not a texture arrives; a texture
				// replaces the placeholder and is fitted inside the current rect without enlarging
				// it.
				FileManager.getInstance().LoadTexture(item.id, item.icon, true, (long id, Texture2D texture)=>{
					Destroy(loading);
					if(texture != null) {
						icon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
						icon.type = Image.Type.Simple;
						Vector2 size = icon.rectTransform.rect.size;
						float scale = Mathf.Min(Mathf.Clamp01(size.x / texture.width), Mathf.Clamp01(size.y / texture.height));
						icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * scale); 
						icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * scale); 
					}
				});
			} else {
				icon.color = Color.cyan;
				Destroy(loading);
			}
		}
	}

	/// <summary>
	/// Same layout for a plain reward string, with no item lookup, download or loading handling.
	/// </summary>
	public void SetInfo(string reward, bool signed, bool current, Sprite sprite) {
		gain.text = reward;
		sign.enabled = signed;
		highlight.enabled = current;
		icon.sprite = sprite;
		Vector2 size = icon.rectTransform.rect.size;
		float scale = Mathf.Clamp01(size.y / sprite.texture.height);
		icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.texture.width * scale); 
		icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.texture.height * scale); 
		if(signed) {
			GetComponent<ExtButton>().enabled = false;
			background.color = new Color(1,1,1,0.5f);
			day.color = new Color(0.8862745f, 0.25882354f, 0.25882354f, 0.5f);
			icon.color = new Color(1,1,1,0.5f);
			gain.color = new Color(1, 1, 1, 0.5f);
		} else if(current) {
			background.color = new Color(1,1,1,1);
			day.color = new Color(0.8862745f, 0.25882354f, 0.25882354f, 1f);
			icon.color = new Color(1,1,1,1);
			gain.color = new Color(1,1,1,1);
		} else {
			GetComponent<ExtButton>().interactable = false;
			background.color = new Color(1,1,1,1);
			day.color = new Color(0.8862745f, 0.25882354f, 0.25882354f, 1f);
			icon.color = new Color(1f,1f,1f,1);
			gain.color = new Color(1,1,1,1);
		}
		btn.onClick.AddListener(CheckinClick);
	}
	void CheckinClick() {
		onCheckin.Invoke();
	}
	void Update() {
		if(highlight.enabled) {
			time -= Time.deltaTime;
			// Rotation turns at -120 degrees per second. PingPong keeps the offset in 0..0.1 even
			// for negative time, so the scale swings between 0.95 and 1.05 about every two
			// seconds.
			highlight.transform.localRotation = Quaternion.Euler(0, 0, time * 120);
			background.transform.localScale = Vector3.one * (Mathf.PingPong(time * 0.1f, 0.1f) + 0.95f);
		}
	}
}
