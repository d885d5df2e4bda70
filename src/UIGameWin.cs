/*
 * Win result panel. On enable it plays SHOW_RESULT, finds the current game's shop entry and its
 * model item, shows the item's name, loads its icon and plays the win sound. Back and View hide
 * the panel and raise their events. Share opens the invite dialog when the SDK reports WxSupport.
 * Play sends a UseGameDeviceRequest without hiding the panel unless maintenance is flagged.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameWin : MonoBehaviour {
	[SerializeField]
	private Text timeTxt;
	[SerializeField]
	private Text itemName;
	[SerializeField]
	private Image itemIcon;
	[SerializeField]
	private GameObject loading;

	public event System.Action onBack = delegate {};
	public event System.Action onView = delegate {};
	public event System.Action onPlay = delegate {};
	public event System.Action onWait = delegate {};
	void OnEnable() {
		gameObject.GetComponent<Animation>().Play("SHOW_RESULT", PlayMode.StopAll);
		long gameID = GameManager.getInstance().CurrentGame;
		ShopInfo shop = ShopManager.getInstance()[gameID];
		// With no shop entry, the name is left unchanged and the loading object stays active; an
		// unknown item only removes the loading object.
		if(shop != null) {
			ItemInfo item = ItemManager.getInstance()[shop.modelid];
			if(item != null) {
				itemName.text = item.name;
				// The loaded texture is fitted inside the icon rect without enlarging it, e.g. a
				// 256x128 texture in a 128x128 rect gives scale 0.5 and 128x64.
				FileManager.getInstance().LoadTexture(item.id, item.icon, true, (long id, Texture2D texture)=>{
					Destroy(loading);
					if(texture != null) {
						itemIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
						itemIcon.type = Image.Type.Simple;
						Vector2 size = itemIcon.rectTransform.rect.size;
						float scale = Mathf.Min(Mathf.Clamp01(size.x / texture.width), Mathf.Clamp01(size.y / texture.height));
						itemIcon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width * scale); 
						itemIcon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height * scale); 
					}
				});
			} else {
				Destroy(loading);
			}
		}
		AudioManager.getInstance().GameWin();
	}
	void OnDisable() {
	}
	public void Back() {
		gameObject.SetActive(false);
		onBack();
	}
	public void View() {
		gameObject.SetActive(false);
		onView();
	}
	public void Share() {
		if(NorvelinSDK.getInstance().WxSupport) {
			// Shares whichever sprite the icon holds at that moment, the downloaded one or the
			// prefab's own.
			InviteDialog.Show(string.Empty, itemIcon.sprite.texture, new Color(0.4f, 0.4f, 0.4f, 0.4f));
		}
	}
	public void Play() {
		if(NetworkManager.getInstance().IsMaintain) {
			MessageDialog.Show("友情提示", "系统即将进入维护状态，无法进行此操作。", new Color(0.4f, 0.4f, 0.4f, 0.4f), null, null, MessageDialog.DialogStyle.Confirm);
		} else {
			TcpMessage.UseGameDeviceRequest request = new TcpMessage.UseGameDeviceRequest(){no = SingletonBehaviour<GameManager>.getInstance().CurrentGame.ToString()};
			TcpRequest.getInstance().Send(request);
		}
	}
}
