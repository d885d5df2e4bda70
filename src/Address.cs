/*
 * Lists the saved addresses as radio options and lets the user add, delete or use one. selectedid
 * starts as AddressManager's current id and then follows the radio group through OnSelected.
 * Delete and use act on whatever selectedid holds at that moment. Each navigation adds the next
 * view sliding in and slides this one out, removing it when the move ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Option;

public class Address : UIView
{
	[SerializeField]
	ExtButton close;
	
	[SerializeField]
	UIView contentGroup;
	
	[SerializeField]
	ExtButton addAddr;
	
	[SerializeField]
	ExtButton delAddr;
	
	[SerializeField]
	ExtButton selAddr;

	/// <summary>
	/// The same group id is handed to every UIAddressItem, which ties their options to the
	/// OnSelected listener.
	/// </summary>
	[SerializeField]
	private int radioGroup = -1;
	
	/// <summary>
	/// -1 stands for no selection and is passed as is to RemoveAddress and SelectAddress.
	/// </summary>
	long selectedid = -1;
	
	protected override void onCreate()
	{
		RadioGroupManager.getInstance().AddSelectChangedListener(radioGroup, OnSelected);

		base.onCreate ();
		
		selectedid = SingletonBehaviour<AddressManager>.getInstance().CurrentID;

		close.onClick.AddListener(CloseView);
		
		GameObject prefab = SingletonBehaviour<PrefabsManager>.getInstance().Load("UI/U_AddressItem");
		List<AddressData> itemList = SingletonBehaviour<AddressManager>.getInstance().GetItems(AddressManager.DESCEND);
		foreach(AddressData item in itemList)
		{
			UIView view = contentGroup.AddView(prefab);
			var addreItem = view.GetComponent<UIAddressItem>();
			addreItem.SetData(item, radioGroup);
		}

		// Added after all address items so the add entry sits last; its button replaces the
		// serialized addAddr before the listener is attached.
		UIView addreView = contentGroup.AddView("UI/U_Add_Addr");
		addAddr = addreView.GetComponent<ExtButton>();

		addAddr.onClick.AddListener(AddNewAddress);
		delAddr.onClick.AddListener(DeleteAddress);
		selAddr.onClick.AddListener(UseAddress);
	}
	
	protected override void onDestroy()
	{
		RadioGroupManager.getInstance().RemoveSelectChangedListener(radioGroup, OnSelected);

		base.onDestroy ();
	}
	
	void CloseView()
	{
		UIView view = UIRoot.Root.AddView("UI/U_Shop");
		view.Move(new Vector2(-ScreenMonitor.Width, 0), Vector2.zero);
		
		Move(Vector2.zero, new Vector2(ScreenMonitor.Width, 0), RemoveView);
	}

	void OnSelected(string id)
	{
		// A null or empty id clears the selection; any other id must be numeric, or long.Parse
		// throws.
		if(!string.IsNullOrEmpty(id))
			selectedid = long.Parse(id);
		else
			selectedid = -1;
	}

	void AddNewAddress()
	{
		UIView view = UIRoot.Root.AddView("UI/U_NewAddress");
		view.Move(new Vector2(ScreenMonitor.Width, 0), Vector2.zero);
		
		// Moves the opposite way to closing: the new view comes in from the right and this one
		// leaves to the left.
		Move(Vector2.zero, new Vector2(-ScreenMonitor.Width, 0), RemoveView);
	}
	
	void DeleteAddress()
	{
		SingletonBehaviour<AddressManager>.getInstance().RemoveAddress(
			selectedid, OnAddressRemoved
		);
	}
	
	void UseAddress()
	{
		SingletonBehaviour<AddressManager>.getInstance().SelectAddress(selectedid);

		UIView view = UIRoot.Root.AddView("UI/U_Cart");
		view.Move(new Vector2(-ScreenMonitor.Width, 0), Vector2.zero);

		Move(Vector2.zero, new Vector2(ScreenMonitor.Width, 0), RemoveView);
	}

	void OnAddressRemoved(HttpMessage.RemoveAddressResult result)
	{
		// A refused removal leaves the list and the selection as they are.
		if (result.errcode != 0) return;
		// After a removal the selection moves to the manager's current id. The radio group is told
		// first, then every item is given the removed number, and selectedid is kept in step last.
		var addressid = SingletonBehaviour<AddressManager>.getInstance().CurrentID;
		RadioGroupManager.getInstance().SelectOption(radioGroup, string.Format("{0}", addressid));
		var components = contentGroup.GetComponentsInChildren<UIAddressItem>();
		foreach(var component in components)
		{
			component.OnAddressRemoved(result.no);
		}

		selectedid = addressid;
	}
}
