/*
 * Shows the cart with its delivery address, the cart items and a count of selected items. The
 * layout depends on whether AddressManager has a current address. Items are built one at a time
 * through a LoadingTask. Check changes go to CartManager.SelectItem, which returns the new
 * selected count for the badge. Address management and ordering need a platform account; a guest
 * gets a dialog offering to bind, and a successful bind retries the action. A distribution reply
 * removes the matching item views and refreshes the count and the empty label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Option;

public class Cart : UIView
{
	[SerializeField]
	ExtButton showOrder;
   
	[SerializeField]
	ExtButton close;

	[SerializeField]
	RectTransform contentArea;

	[SerializeField]
	GameObject emptyLabel;

	[SerializeField]
	UIView contentGroup;

	[SerializeField]
	RectTransform bottomBar;

	[SerializeField]
	Transform addressBar;

	[SerializeField]
	ExtButton order;
	
	[SerializeField]
	ExtButton selAddr;

	[SerializeField]
	ExtButton changeAddr;

	[SerializeField]
	Text username;

	[SerializeField]
	Text tel;

	[SerializeField]
	Text addr;

	[SerializeField]
	Text selCount;
	
	[SerializeField] 
	ExtButton help;

	/// <summary>
	/// Handed to each UICartItem so their check options report to OnChecked.
	/// </summary>
	[SerializeField]
	private int checkGroup = -1;

	protected override void onCreate()
	{
		// Registered before base.onCreate and removed in onDestroy.
		CheckGroupManager.getInstance().AddCheckChangedListener(checkGroup, OnChecked);

		base.onCreate ();

		showOrder.onClick.AddListener(ShowOrder);
		close.onClick.AddListener(CloseView);
		selAddr.onClick.AddListener(SelectAddress);
		changeAddr.onClick.AddListener(SelectAddress);
		order.onClick.AddListener(DistributeOrder);
		help.onClick.AddListener(onHelp);

		AddressData address = SingletonBehaviour<AddressManager>.getInstance().CurrentAddress;
		if(address != null)
		{
			// With an address, the content area's lower edge goes to 374 and the bottom bar's top
			// to 373 to make room for the address bar; without one, both use 189.
			contentArea.offsetMin = new Vector2(0, 374);
			bottomBar.offsetMax = new Vector2(0, 373);
			selAddr.gameObject.SetActive(false);
			order.gameObject.SetActive(true);
			addressBar.gameObject.SetActive(true);
			username.text = address.name;
			tel.text = address.phone;
			addr.text = address.address;
		}
		else
		{
			contentArea.offsetMin = new Vector2(0, 189);
			bottomBar.offsetMax = new Vector2(0, 189);
			selAddr.gameObject.SetActive(true);
			order.gameObject.SetActive(false);
			addressBar.gameObject.SetActive(false);
			username.text = string.Empty;
			tel.text = string.Empty;
			addr.text = string.Empty;
		}

		GameObject prefab = SingletonBehaviour<PrefabsManager>.getInstance().Load("UI/U_CartItem");
		List<CartData> itemList = SingletonBehaviour<CartManager>.getInstance().GetItems(CartManager.DESCEND);
		
		List<object> requestList = new List<object>();
		foreach(CartData item in itemList)
		{
			object request = new object[]{prefab, item};
			requestList.Add(request);
		}
		
		LoadingTask loadingtask = transform.GetComponent<LoadingTask>();
		if(loadingtask != null)
		{
			// The prefab is loaded once and shared by every request.
			loadingtask.RunTask(requestList, onCreateCart, 6);
		}
			
		// The badge's parent is hidden while nothing is selected.
		var count = SingletonBehaviour<CartManager>.getInstance().SelectCount;
		selCount.transform.parent.gameObject.SetActive(count > 0);
		selCount.text = string.Format("{0}", count);

		// Based on the whole cart list, not the selection, and set before the LoadingTask has
		// built the item views.
		emptyLabel.SetActive(itemList.Count == 0);
	}
	
	bool onCreateCart(object data)
	{
		object[] request = data as object[];
		GameObject prefab = request[0] as GameObject;
		CartData item = request[1] as CartData;
			
		var view = contentGroup.AddView<UICartItem>(prefab, Vector3.zero, Vector3.one, Quaternion.identity);
		view.SetInfo(item, checkGroup);
		return true;
	}

	protected override void onDestroy()
	{
		CheckGroupManager.getInstance().RemoveCheckChangedListener(checkGroup, OnChecked);

		base.onDestroy ();
	}

	void ShowOrder()
	{
		UIRoot.Root.AddView("UI/U_OrderView");
		
		RemoveView();
	}

	void CloseView()
	{
		UIView view = UIRoot.Root.AddView("UI/U_Shop");
		view.Move(new Vector2(-ScreenMonitor.Width, 0), Vector2.zero);
		
		Move(Vector2.zero, new Vector2(ScreenMonitor.Width, 0), RemoveView);
	}
	
	/// <summary>
	/// Both a check and an action: it opens the address view only for a platform account and
	/// returns false otherwise without doing anything.
	/// </summary>
	bool ManageAddress()
	{
		if(AccountManager.getInstance().isPlatformAccount)
		{
			UIView view = UIRoot.Root.AddView("UI/U_Address");
			view.Move(new Vector2(ScreenMonitor.Width, 0), Vector2.zero);
			
			Move(Vector2.zero, new Vector2(-ScreenMonitor.Width, 0), RemoveView);
			
			return true;
		}
		
		return false;
	}
	
	void SelectAddress()
	{
		// Confirming starts BindPlatform; errcode 0 retries ManageAddress, any other code shows
		// its error text. Cancelling does nothing.
		if(!ManageAddress())
		{
			MessageDialog.Show(
				"友情提示",
				"游客帐号不支持地址管理功能，请前往绑定帐号。",
				new Color(0.4f,0.4f,0.4f,0.4f),
				delegate{
					AccountManager.getInstance().BindPlatform(
						delegate(int errcode){
							if(errcode == 0)
							{
								ManageAddress();
							}
							else
							{
								MessageDialog.Show(
									"友情提示",
									ErrorMessage.GetContext(errcode),
									new Color(0.4f, 0.4f, 0.4f, 0.4f),
									null,
									null,
									MessageDialog.DialogStyle.Confirm
								);
							}
						});
				},
				null,
				MessageDialog.DialogStyle.ConfirmCancel);
		}
	}

	/// <summary>
	/// Starts distribution only for a platform account, reporting through OnDistributeResult;
	/// returns false otherwise.
	/// </summary>
	bool ManagerOrder()
	{
		if(AccountManager.getInstance().isPlatformAccount)
		{
			SingletonBehaviour<CartManager>.getInstance().DistributeDolls(OnDistributeResult);
			
			return true;
		}
		
		return false;
	}
	
	void DistributeOrder()
	{
		if(!ManagerOrder())
		{
			MessageDialog.Show(
				"友情提示",
				"游客帐号不支持订单管理功能，请前往绑定帐号。",
				new Color(0.4f,0.4f,0.4f,0.4f),
				delegate{
					AccountManager.getInstance().BindPlatform(
						delegate(int errcode){
							if(errcode == 0)
							{
								ManagerOrder();
							}
							else
							{
								MessageDialog.Show(
									"友情提示",
									ErrorMessage.GetContext(errcode),
									new Color(0.4f, 0.4f, 0.4f, 0.4f),
									null,
									null,
									MessageDialog.DialogStyle.Confirm
								);
							}
						});
				},
				null,
				MessageDialog.DialogStyle.ConfirmCancel);
		}
	}
	
	void OnDistributeResult(HttpMessage.DistributionResult result)
	{
		if(result.errcode == 0)
		{
			// The views are collected once before any removal. A matched entry is set to null so
			// later dolls skip it. For example, dolls numbered 5 and 8 against views with CartID
			// 5, 7 and 8 remove 5 and 8 and keep 7.
			var views = contentGroup.GetComponentsInChildren<UICartItem>();
			foreach(var doll in result.dolls)
			{
				for(int i = 0; i < views.Length; i++)
				{
					if(views[i] != null && doll.no.Equals(views[i].CartID))
					{
						views[i].RemoveView();
						views[i] = null;
					}
				}
			}

			// Re-read after the removals so the badge reflects the manager's new count.
			var count = SingletonBehaviour<CartManager>.getInstance().SelectCount;
			selCount.transform.parent.gameObject.SetActive(count > 0);
			selCount.text = string.Format("{0}", count);
			
			List<CartData> itemList = SingletonBehaviour<CartManager>.getInstance().GetItems(CartManager.ASCEND);
			// Only the count matters here, so the ascending order has no effect.
			emptyLabel.SetActive(itemList.Count == 0);
		}
	}
	
	void OnChecked(string option, bool selected)
	{
		// The option must be a numeric cart id; long.Parse throws otherwise.
		var id = long.Parse(option);
		var count = SingletonBehaviour<CartManager>.getInstance().SelectItem(id, selected);
		selCount.transform.parent.gameObject.SetActive(count > 0);
		selCount.text = string.Format("{0}", count);
	}
	
	void onHelp()
	{
		UIRoot.Root.AddView("UI/U_CartRule");
	}
}
