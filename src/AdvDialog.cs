/*
 * Shows a dialog of promoted shop items and then leads into the daily check-in dialog. Show goes
 * straight to check-in when there are no hot items. Otherwise onCreate builds one ad tile per hot
 * item, and closing the dialog opens check-in next.
 */
using UnityEngine;

public class AdvDialog : FadeDialog
{
	[SerializeField] private UIView content;

	public static void Show()
	{
		if (ShopManager.getInstance().HotItems.Count > 0)
		{
			FadeDialog.Show(null, "UI/U_AdvDialog");
		}
		else
		{
			CheckinDialog.Show();
		}
	}

	protected override void onCreate()
	{
		base.onCreate();
		var hotItems = ShopManager.getInstance().HotItems;
		GameObject prefab = PrefabsManager.getInstance().Load("UI/U_AdItem");
		// A hot shop id is skipped when it has no shop entry, or when its model has no item entry,
		// so there can be fewer tiles than hot items.
		foreach (long shopid in hotItems)
		{
			ShopInfo shopInfo = ShopManager.getInstance()[shopid];
			if (shopInfo == null) continue;
			
			ItemInfo itemInfo = ItemManager.getInstance()[shopInfo.modelid];
			if (itemInfo == null) continue;
			
			var item = content.AddView<UIAdItem>(prefab, Vector3.zero, Vector3.one, Quaternion.identity);
			item.SetInfo(shopInfo.shopid, itemInfo.icon);
			item.onQuickStart += this.QuickStart;
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
		CheckinDialog.Show();
	}

	private void QuickStart(long shopid)
	{
		UIRoot.Root.BroadcastMessage("QuickEnterShop", shopid);
		// This removes the view directly instead of going through OnClose, so choosing an item
		// does not chain into the check-in dialog.
		this.RemoveView();
	}
}
