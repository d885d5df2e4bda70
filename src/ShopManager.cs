/*
 * Keeps the client's table of machines keyed by id, fed by the TCP login reply, device-and-storage
 * lists and status broadcasts. An HTTP request supplies the hot machine list. Events tell
 * listeners when a machine's status or queue counts change. LoadData runs the start callbacks at
 * once and the end callbacks when the next device list arrives.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class ShopManager : SingletonBehaviour<ShopManager>, IDataManager {
	
	#region PublicEvents

	/// <summary>
	/// Both hold callbacks that run only once: each is reset to an empty delegate after it fires.
	/// </summary>
	public event Action loadStart = delegate {};
	public event Action loadEnd = delegate {};

	public event Action onWaitUpdate = delegate {};
	public event Action onWatchUpdate = delegate {};
	public event Action<long> onStatusUpdate = delegate {};

	#endregion

	#region PublicProperties

	Dictionary<long, ShopInfo> shops = new Dictionary<long, ShopInfo>();
	List<long> hotList = new List<long>();

	/// <summary>
	/// Returns null for an unknown id instead of throwing.
	/// </summary>
	public ShopInfo this[long idx 
	] {
		get {
			ShopInfo v = null;
			shops.TryGetValue(idx, out v);
			return v;
		}
	}

	/// <summary>
	/// Returns the live list, which LoadHotMachine clears and refills in place.
	/// </summary>
	public List<long> HotItems { get { return hotList; } }

	#endregion

	#region DataBinder

	/// <summary>
	/// Nulls sort first, then by shopid ascending; shopid equals the dictionary key, so non-null
	/// entries never tie.
	/// </summary>
	public static Comparison<ShopInfo> ASCEND = (v1, v2) => {
		if (v1 == null) {
			if (v2 == null) return 0;
			return -1;
		}
		if (v2 == null) return 1;

		if (v1.shopid > v2.shopid) return 1;
		else if (v1.shopid == v2.shopid) return 0;
		return -1;
	};

	/// <summary>
	/// Orders by sortid, then by shopid to break ties.
	/// </summary>
	public static Comparison<ShopInfo> ASCENDEX = (v1, v2) => {
		if (v1 == null) {
			if (v2 == null) return 0;
			return -1;
		}
		if (v2 == null) return 1;

		if (v1.sortid > v2.sortid) return 1;
		else if (v1.sortid < v2.sortid) return -1;
		if (v1.shopid > v2.shopid) return 1;
		else if (v1.shopid == v2.shopid) return 0;
		return -1;
	};

	/// <summary>
	/// The reverse of ASCEND: nulls last and larger shopid first.
	/// </summary>
	public static Comparison<ShopInfo> DESCEND = (v1, v2) => {
		if (v1 == null) {
			if (v2 == null) return 0;
			return 1;
		}
		if (v2 == null) return -1;

		if (v1.shopid > v2.shopid) return -1;
		else if (v1.shopid == v2.shopid) return 0;
		return 1;
	};

	public static Comparison<ShopInfo> DESCENDEX = (v1, v2) => {
		if (v1 == null) {
			if (v2 == null) return 0;
			return 1;
		}
		if (v2 == null) return -1;

		if (v1.sortid > v2.sortid) return -1;
		else if (v1.sortid < v2.sortid) return 1;
		if (v1.shopid > v2.shopid) return -1;
		else if (v1.shopid == v2.shopid) return 0;
		return 1;
	};

	/// <summary>
	/// Copies the values into a new list, so sorting it leaves the dictionary alone; the ShopInfo
	/// objects themselves are shared.
	/// </summary>
	public List<ShopInfo> GetShops(Comparison<ShopInfo> comparison) {
		List<ShopInfo> shops = new List<ShopInfo>();
		foreach(var item in this.shops) {
			shops.Add(item.Value);
		}
		shops.Sort(comparison);
		return shops;
	}

	#endregion

	protected override void Awake () {
		ResponsePack<TcpMessage.RecvLogin>.callBack += onServerLogin;
		Login.onLogin += LoadData;

		ResponsePack<TcpMessage.RecvDeviceAndStorage>.callBack += onDeviceStatus;
		ResponsePack<TcpMessage.RecvBroadcastDeviceStatus>.callBack += onDeviceStatus;
		ResponsePack<TcpMessage.RecvBroadcastCatchDoll>.callBack += onCatchDoll;
		ResponsePack<TcpMessage.RecvPlayerCounter>.callBack += onPlayerCounter;
		ResponsePack<TcpMessage.RecvBroadcastDeviceMaintain>.callBack += onDeviceMaintain;

		base.Awake ();
	}

	/// <summary>
	/// Gives each shop a distinct sortid from 0 to Count-1 in random order, e.g. three shops get 0,
	/// 1 and 2 shuffled. The seed is the current millisecond, so two calls within the same
	/// millisecond produce the same order.
	/// </summary>
	public void ReSort() {
		List<long> ids = new List<long>();
		for (int i = 0; i < shops.Count; i++) {
			ids.Add(i);
		}

		System.Random r = new System.Random(System.DateTime.Now.Millisecond);
		foreach(var item in shops) {
			var idx = r.Next(0, ids.Count);
			item.Value.sortid = ids[idx];
			ids.RemoveAt(idx);
		}
	}

	void onServerLogin(TcpMessage.RecvLogin result) {
		if (result.result == 0 && result.device != null) {

			for (int i = 0; i < result.device.Length; i++) {
				AddShop(result.device[i]);
			}

			// Only the login path reshuffles; shops first added from a later device list keep the
			// sortid a new ShopInfo has.
			ReSort();
		}
	}

	public void LoadData(Action loadStart = null, Action loadEnd = null) {
		this.loadStart += loadStart;
		this.loadEnd += loadEnd;
		// Fired and then reset, so each start callback runs once per LoadData call.
		this.loadStart();
		this.loadStart = delegate {};

		UpdateShops();
		// The device list arrives asynchronously; loadEnd waits for it in onDeviceStatus.
		LoadHotMachine();
	}

	void LoadHotMachine() {
		HttpRequest.getInstance().Request<HttpMessage.HotMachineListResult>(new HttpMessage.HotMachineListRequest(), (result) => {
			// On failure the previous hot list is kept.
			if (result.errcode == (int)HttpCode.SUCCESS) {
				hotList.Clear();
				hotList.AddRange(result.msg);
			}
		});
	}

	void UpdateShops() {
		var msg = new TcpMessage.DeviceAndStorageRequest();
		TcpRequest.getInstance().Send(msg);
	}

	void onDeviceStatus(TcpMessage.RecvBroadcastDeviceStatus result) {
		if (result.result == 0 && shops.ContainsKey(result.no)) {
			shops[result.no].busy = result.is_play;
			onStatusUpdate(result.no);
		}
	}

	void onDeviceMaintain(TcpMessage.RecvBroadcastDeviceMaintain result) {
		if (result.result == 0 && shops.ContainsKey(result.no)) {
			shops[result.no].maintain = result.is_maintaining;
			onStatusUpdate(result.no);
		}
	}

	void onDeviceStatus(TcpMessage.RecvDeviceAndStorage result) {
		if (result.result == 0 && result.devices != null) {
			for (int i = 0; i < result.devices.Length; i++) {
				AddShop(result.devices[i]);
			}
		}
		// Reset after firing so that a later device list does not call earlier loaders again; a
		// failed list ends the load too.
		loadEnd();
		loadEnd = delegate {};
	}

	void onCatchDoll(TcpMessage.RecvBroadcastCatchDoll result) {
		if (result.result == 0 && shops.ContainsKey(result.no)) {
			// A catch broadcast marks the machine under repair.
			shops[result.no].maintain = 1;
			onStatusUpdate(result.no);
		}
	}

	/// <summary>
	/// A single counter update raises both the wait and the watch events.
	/// </summary>
	void onPlayerCounter(TcpMessage.RecvPlayerCounter result) {
		if (result.result == 0) {
			ShopInfo shop = null;
			if (shops.TryGetValue(result.no, out shop)) {
				shop.wait = result.wait_num;
				shop.watch = result.monitor_num;
				onWaitUpdate();
				onWatchUpdate();
			}
		}
	}

	/// <summary>
	/// Login records set model, cost and maintenance state, and leave busy, wait and watch as they
	/// were.
	/// </summary>
	void AddShop(TcpMessage.RecvLogin.ShopData data) {
		if (!shops.ContainsKey(data.index)) {
			var shop = new ShopInfo() {
				shopid = data.index,
				modelid = data.modelid,
				cost = data.fee,
				maintain = data.flag
			};
			shops.Add(shop.shopid, shop);
		} else {
			ShopInfo shop = shops[data.index];
			shop.modelid = data.modelid;
			shop.cost = data.fee;
			shop.maintain = data.flag;
		}
	}

	/// <summary>
	/// Device lists set busy, maintenance and counts, and never touch model or cost, so a shop
	/// first seen here lacks them until a login record arrives.
	/// </summary>
	void AddShop(TcpMessage.RecvDeviceAndStorage.Device data) {
		if (!shops.ContainsKey(data.index)) {
			var shop = new ShopInfo() {
				shopid = data.index,
				busy = data.busy,
				maintain = data.flag,
				wait = data.waits,
				watch = data.monitor
			};
			shops.Add(shop.shopid, shop);
		} else {
			ShopInfo shop = shops[data.index];
			shop.busy = data.busy;
			shop.maintain = data.flag;
			shop.wait = data.waits;
			shop.watch = data.monitor;
		}
	}
}
