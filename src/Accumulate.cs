/*
 * Shows the accumulate reward items and handles the server's reply to an accumulate exchange.
 * onCreate subscribes to the exchange reply and wires the back, close and help buttons. It then
 * hands one prefab-and-item pair per item to a LoadingTask, which calls onCreateAccumulate to
 * build each UIAccuItem. onDestroy drops the subscription. Every close path slides the Shop in and
 * this view out. A successful reply is turned into gained amounts by comparing new totals with
 * AccountManager's current ones.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class Accumulate : UIView
{
	[SerializeField]
	ExtButton close;

	[SerializeField] 
	ExtButton back;

	[SerializeField]
	UIView content;

	[SerializeField]
	ExtButton help;
	
	protected override void onCreate()
	{
		// The handler is added to the shared ResponsePack callback, so onDestroy must remove it,
		// or replies would still reach this view after it is gone.
		ResponsePack<TcpMessage.RecvAccumulateExchage>.callBack += onRecvAccumulateExchange;

		base.onCreate ();

		back.onClick.AddListener(() => onClose(0));
		
		close.onClick.AddListener(() => onClose(1));
		
		help.onClick.AddListener(onHelp);

		GameObject prefab = SingletonBehaviour<PrefabsManager>.getInstance().Load("UI/U_AccuItem");
		List<AccumulateItem> itemList = SingletonBehaviour<AccumulateManager>.getInstance().GetItems(AccumulateManager.DESCEND);
		
		List<object> requestList = new List<object>();
		for(int i = 0; i < itemList.Count; ++i)
		{
			// The pair is read back by position in onCreateAccumulate: index 0 is the prefab,
			// index 1 the item.
			object request = new object[]{prefab, itemList[i]};
			requestList.Add(request);
		}
		
		LoadingTask loadingtask = transform.GetComponent<LoadingTask>();
		if(loadingtask != null)
		{
			// Without a LoadingTask component on this object no item views are built at all.
			loadingtask.RunTask(requestList, onCreateAccumulate, 0);
		}
	}
	
	/// <summary>
	/// Called by the LoadingTask once per queued request; it always reports success. Each item's
	/// onClose is wired to this view's onClose, so closing from an item also leaves the screen.
	/// </summary>
	bool onCreateAccumulate(object data)
	{
		object[] request = data as object[];
		GameObject prefab = request[0] as GameObject;
		AccumulateItem item = request[1] as AccumulateItem;
		
		UIAccuItem view = content.AddView<UIAccuItem>(prefab, Vector3.zero, Vector3.one, Quaternion.identity);
		view.onClose += onClose;
		view.SetInfo(item);
		return true;
	}
	
	protected override void onDestroy()
	{
		ResponsePack<TcpMessage.RecvAccumulateExchage>.callBack -= onRecvAccumulateExchange;

		base.onDestroy ();
	}

	/// <summary>
	/// The type argument is ignored, so back, close and item closes all behave the same.
	/// </summary>
	void onClose(int type)
	{
		var shop = UIRoot.Root.AddView<Shop>("UI/U_Shop");
		shop.ShowInfobar(false);
		shop.Move(new Vector2(-ScreenMonitor.Width, 0), Vector2.zero);

		Move(Vector2.zero, new Vector2(ScreenMonitor.Width, 0), RemoveView);
	}
	
	void onHelp()
	{
		UIRoot.Root.AddView("UI/U_AccuRule");
	}
	
	void onRecvAccumulateExchange(TcpMessage.RecvAccumulateExchage result)
	{
		if(result.result == 0)
		{
			Dictionary<long, int> itemList = new Dictionary<long, int>();
			if(result.item_id == ItemManager.MONEY)
			{
				// The gain must be taken before UpdateMoney, which would otherwise make it zero.
				// For example, a balance of 100 and a result of 150 shows 50; no gain shows
				// nothing, but the total is still stored.
				var money = result.money - SingletonBehaviour<AccountManager>.getInstance().Money;
				if(money > 0)
					itemList.Add(ItemManager.MONEY, money);
				SingletonBehaviour<AccountManager>.getInstance().UpdateMoney(result.money);
			}
			else if(result.item_id == ItemManager.TICKET)
			{
				var free = result.free - SingletonBehaviour<AccountManager>.getInstance().Ticket;
				if(free > 0)
					itemList.Add(ItemManager.TICKET, free);
				SingletonBehaviour<AccountManager>.getInstance().UpdateFreeTime(result.free);
			}
			else if(result.item_id > 0)
			{
				// Any other positive item id counts as one unit; an id of zero or below adds
				// nothing to the dialog.
				itemList.Add(result.item_id, 1);
			}
			
			// Refreshed on every success, even when no bonus dialog follows.
			SingletonBehaviour<AccountManager>.getInstance().UpdateAccumulate();
			if(itemList.Count > 0)
			{
				BonusDialog.Show("恭喜获得", itemList, new Color(0.4f, 0.4f, 0.4f, 0.4f));
			}
		}
		else
		{
			MessageDialog.Show(
				"友情提示",
				ErrorMessage.GetContext(result.result),
				new Color(0.4f, 0.4f, 0.4f, 0.4f),
				null,
				null,
				MessageDialog.DialogStyle.Confirm);
		}
	}
}
