/*
 * Remembers the bound shop and camera index; OpenCamera returns the video URL and the capture URL,
 * left as empty strings when the shop is unknown.
 */
using UnityEngine;

public class WebVideoManager : SingletonBehaviour<WebVideoManager> {

	int shopid = 0, index = 0;

	#region PublicProperty

	public int ConnectionID { 
		get {
			return index;
		}
	}
	#endregion

	public string[] OpenCamera(int index, CameraSelector.CameraSRC type) {
		string[] urls = new string[2] {string.Empty, string.Empty};
		this.index = index;
		var shop = ShopManager.getInstance()[shopid];
		if (shop != null) {
			urls[0] = shop.GetVideoUrl(index, type);
			urls[1] = shop.GetVideoCapture(index);
		}
		return urls;
	}
	
	public void BindShop(int shopid) {
		this.shopid = shopid;
		this.index = 0;
	}
}
