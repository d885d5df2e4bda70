/*
 * Screen where the player watches the current game device before playing. onCreate registers
 * handlers for TCP replies, TCP broadcasts and ShopManager update events, fills the labels from
 * the ShopManager entry for GameManager.CurrentGame, and sends a start-watch request. onDestroy
 * removes the same handlers. The play button follows a small state held in image.State: START or
 * RESERVATION sends a use request, BOOK sends a booking request, and the replies move the state
 * and the button's interactable flag. A successful use reply stops watching and swaps this view
 * for the playing view, while back stops watching, cancels the device and returns to the shop
 * view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Watching : UIView
{
    #region UIObject
    [SerializeField]
    private ExtButton		back	= null;
    [SerializeField]
    private ExtButton		play	= null;
    [SerializeField]
    private MultiStatusImage	image	= null;
    [SerializeField]
    private ExtButton		recharge	= null;
    [SerializeField]
    private ExtButton		desc	= null;
    [SerializeField]
    private UIView		content	= null;
    [SerializeField]
    private Text		queue	= null;
    [SerializeField]
    private Text		watch	= null;
    [SerializeField]
    private Text		cost	= null;
    [SerializeField]
    private CameraSelector	video	= null;
	[SerializeField]
	private UIGridLayoutGroup shopInfos = null;
	[SerializeField]
	private GameObject maintain = null;
	[SerializeField]
	private UIItemDetail detail = null;
	[SerializeField]
	private UIItemBigImage bigImg = null;

    #endregion

    /// <summary>
    /// Every handler added here is removed in onDestroy. The ResponsePack callbacks are reached
    /// through the type, so a handler added without a matching removal would keep calling into this
    /// view after it is destroyed.
    /// </summary>
    protected override void onCreate()
    {
		ResponsePack<TcpMessage.RecvGameDeviceReady>.callBack += OnRecvGameDeviceReady;
		ResponsePack<TcpMessage.RecvUseGameDevice>.callBack += OnRecvUseGameDevice;
		ResponsePack<TcpMessage.RecvBuyDoll>.callBack += OnRecvBuyDoll;
		ResponsePack<TcpMessage.RecvBroadcastCatchDoll>.callBack += OnCatchDoll;
		ResponsePack<TcpMessage.RecvOrderDevice>.callBack += OnOrderDevice;
		ResponsePack<TcpMessage.RecvBroadcastDeviceStatus>.callBack += OnDeviceStatus;
		ResponsePack<TcpMessage.RecvBroadcastDeviceMaintain>.callBack += OnRecvMaintain;
		SingletonBehaviour<ShopManager>.getInstance().onWaitUpdate += OnWaitUpdate;
		SingletonBehaviour<ShopManager>.getInstance().onWatchUpdate += OnWatchUpdate;

		base.onCreate();

		// Unlike onPlay, this lookup is used without a null check.
		var shopInfo = SingletonBehaviour<ShopManager>.getInstance()[SingletonBehaviour<GameManager>.getInstance().CurrentGame];

		video.Open (CameraSelector.StreamType.VIDEO);
		queue.text	= string.Format("{0}人", shopInfo.wait);
		// The first state comes from Busy. A busy device starts at BOOK, so play asks for a
		// booking, and a free one starts at START, so play asks to use the device.
		image.SetStatus (shopInfo.Busy ? MultiStatusImage.Status.BOOK : MultiStatusImage.Status.START);
		play.onClick.AddListener (onPlay);

		watch.text = string.Format("{0}人", shopInfo.watch);
		cost.text	= string.Format("{0}／次", shopInfo.cost);
		maintain.SetActive (shopInfo.Repair);

		desc.onClick.AddListener (onDetail);

		back.onClick.AddListener (onBack);
		recharge.onClick.AddListener (onRecharge);

        var item = SingletonBehaviour<ItemManager>.getInstance()[shopInfo.modelid];

        if (item != null)
        {
            // Icon_Inside is split on ';' and empty entries are dropped, so "a;;b;" gives two
            // watch items, a and b, each sharing the item's id, name and price.
            var infos = item.Icon_Inside.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);

            foreach (var icon in infos)
            {
                var view = content.AddView<UIWatchItem>("UI/U_WatchItem", Vector3.zero, Vector3.one, Quaternion.identity);

                view.SetInfo(item.id, item.name, item.pricegold, icon);

                view.onClick += onDetailClick;
            }
			// The detail panel gets data only when the item is found, but the lines below hide it
			// either way. It is shown later by onDetail.
			detail.SetInfo (item.Material, item.Length, item.Width, item.Notes);
        }

		detail.Hide ();
		bigImg.Hide ();

		// Paired with the StopWatchGameRequest sent by onBack or by a successful use reply.
		var request = new TcpMessage.StartWatchGameRequest ();
		request.no = SingletonBehaviour<GameManager>.getInstance().CurrentGame.ToString ();
		SingletonBehaviour<TcpRequest>.getInstance().Send (request);

		//获取娃娃机抓取记录
		SingletonBehaviour<CatchLogManager>.getInstance ().LoadDeviceLog (SingletonBehaviour<GameManager>.getInstance ().CurrentGame,  (HttpMessage.DeviceCatchListResult result) => {
			// The callback ignores its result argument and reads the stored log for the current
			// game from CatchLogManager, in DESCEND order.
			List<CatchData> logList = SingletonBehaviour<CatchLogManager>.getInstance ().getDeviceLog (SingletonBehaviour<GameManager>.getInstance().CurrentGame, CatchLogManager.DESCEND);
			updateView(logList);
		});
    }

	/// <summary>
	/// Loads the prefab once and appends one UICatchItem per log entry to the same content
	/// container as the watch items. The "as" cast passes null for an entry that is not a
	/// DeviceCatchData.
	/// </summary>
	private void updateView(List<CatchData> logList)
	{
		GameObject prefab = SingletonBehaviour<PrefabsManager>.getInstance().Load("UI/U_CatchLine");
		for (int i = 0; i < logList.Count; i++) {
			var view = content.AddView<UICatchItem>(prefab, Vector3.zero, Vector3.one, Quaternion.identity);
			view.SetInfo (logList [i] as DeviceCatchData,true);
			view.gameObject.SetActive (true);

		}
	}

	/// <summary>
	/// Receives the sprite raised by a watch item's onClick and hands it to the big image view.
	/// </summary>
	private void onDetailClick(Sprite sprite)
	{
		bigImg.SetInfo (sprite);
	}

    protected override void onDestroy()
    {
		ResponsePack<TcpMessage.RecvGameDeviceReady>.callBack -= OnRecvGameDeviceReady;
		ResponsePack<TcpMessage.RecvUseGameDevice>.callBack -= OnRecvUseGameDevice;
		ResponsePack<TcpMessage.RecvBuyDoll>.callBack -= OnRecvBuyDoll;
		ResponsePack<TcpMessage.RecvBroadcastCatchDoll>.callBack -= OnCatchDoll;
		ResponsePack<TcpMessage.RecvOrderDevice>.callBack -= OnOrderDevice;
		ResponsePack<TcpMessage.RecvBroadcastDeviceStatus>.callBack -= OnDeviceStatus;
		ResponsePack<TcpMessage.RecvBroadcastDeviceMaintain>.callBack -= OnRecvMaintain;
		SingletonBehaviour<ShopManager>.getInstance().onWaitUpdate -= OnWaitUpdate;
		SingletonBehaviour<ShopManager>.getInstance().onWatchUpdate -= OnWatchUpdate;
        base.onDestroy();

        // play中に閉じられた場合
        var player = UIRoot.Root.transform.FindChild("U_MoviePlayer");

        // A MoviePlayer child named U_MoviePlayer under UIRoot is closed here, so it does not
        // outlive this view.
        if (player != null)
        {
            var com = player.GetComponent<MoviePlayer>();

            if (com != null)
            {
                com.Close();
            }
        }
    }

    // 戻る
    private void onBack()
	{
		// Leaving sends stop-watch and cancel-device requests for the current game, then binds the
		// video and the game manager to shop 0. It closes the stream before putting the shop view
		// in place of this one.
		var request = new TcpMessage.StopWatchGameRequest();
		request.no = SingletonBehaviour<GameManager>.getInstance().CurrentGame.ToString ();
		SingletonBehaviour<TcpRequest>.getInstance().Send (request);
		SingletonBehaviour<TcpRequest>.getInstance().Send (new TcpMessage.CancelDeviceRequest () { no = SingletonBehaviour<GameManager>.getInstance().CurrentGame.ToString() });
		SingletonBehaviour<WebVideoManager>.getInstance().BindShop(0);
		SingletonBehaviour<GameManager>.getInstance ().EnterShop (0);
		video.Close ();
		UIRoot.Root.AddView("UI/U_Shop", Vector3.zero, Vector3.one, Quaternion.identity);
        RemoveView();
    }

	private void onPlay()
	{
		// Reads the shop entry fresh on each press and does nothing if there is none.
		var shopInfo	= SingletonBehaviour<ShopManager>.getInstance()[SingletonBehaviour<GameManager>.getInstance().CurrentGame];

		if(shopInfo == null)	return;

		// Play is blocked only when the cost exceeds Money and there are no tickets. For example,
		// cost 20, Money 10, Ticket 1 goes on; with Ticket 0 a dialog appears whose confirm opens
		// PayDialog.
		if (shopInfo.cost > SingletonBehaviour<AccountManager>.getInstance ().Money && SingletonBehaviour<AccountManager>.getInstance ().Ticket <= 0) {

			MessageDialog.Show ("友情提示", "当前小游币不足，是否前往充值？", new Color (0.4f, 0.4f, 0.4f, 0.4f), () => {
				PayDialog.Show ();
			}, null, MessageDialog.DialogStyle.ConfirmCancel);
		
			return;
		}

		// The maintenance check comes after the money check, so a player short of money sees the
		// recharge prompt first.
		if (SingletonBehaviour<NetworkManager>.getInstance ().IsMaintain) {
			MessageDialog.Show ("友情提示", "系统即将进入维护状态，无法进行此操作。", new Color (0.4f, 0.4f, 0.4f, 0.4f), null, null, MessageDialog.DialogStyle.Confirm);
			return;
		}

		// START and RESERVATION both start a game, and BOOK (a busy machine) asks for a booking.
		// The button stays disabled until a reply re-enables it or the view changes.
		if (image.State == MultiStatusImage.Status.RESERVATION || image.State == MultiStatusImage.Status.START) {
			
			var request	= new TcpMessage.UseGameDeviceRequest ();
			request.no	= SingletonBehaviour<GameManager>.getInstance().CurrentGame.ToString ();
			SingletonBehaviour<TcpRequest>.getInstance ().Send (request);

			// Disabling stops repeat sends while the use request is pending.
			play.interactable = false;
		
		} 
		
		else if(image.State == MultiStatusImage.Status.BOOK){
			
			var request = new TcpMessage.OrderDeviceRequest ();
			request.no = SingletonBehaviour<GameManager>.getInstance ().CurrentGame.ToString ();
			SingletonBehaviour<TcpRequest>.getInstance ().Send (request);

			play.interactable = false;

		}
	}

	private void OnDeviceStatus(TcpMessage.RecvBroadcastDeviceStatus result)
	{
		// Broadcasts are applied only for the current game and never while in RESERVATION, so a
		// granted booking is not overwritten. is_play 1 maps to BOOK and any other value maps to
		// START.
		if (result.result == 0 && result.no == SingletonBehaviour<GameManager>.getInstance ().CurrentGame && image.State != MultiStatusImage.Status.RESERVATION) {
			image.SetStatus (result.is_play == 1 ? MultiStatusImage.Status.BOOK : MultiStatusImage.Status.START);
		}
	}

	private void OnRecvMaintain(TcpMessage.RecvBroadcastDeviceMaintain result)
	{
		if (result.result == 0 && result.no == SingletonBehaviour<GameManager>.getInstance().CurrentGame) {
			// Toggles the maintenance overlay only for the current game.
			maintain.gameObject.SetActive (result.is_maintaining == 1);
		}
	}

	private void OnWaitUpdate()
	{
		var shopInfo = SingletonBehaviour<ShopManager>.getInstance()[SingletonBehaviour<GameManager>.getInstance().CurrentGame];
		// The count is read again from ShopManager because the event carries no data.
		queue.text = string.Format("{0}人", shopInfo.wait);
	}

	private void OnWatchUpdate()
	{
		var shopInfo = SingletonBehaviour<ShopManager>.getInstance()[SingletonBehaviour<GameManager>.getInstance().CurrentGame];
		watch.text = string.Format("{0}人", shopInfo.watch);
	}

	private void OnRecvUseGameDevice(TcpMessage.RecvUseGameDevice result)
	{
		// On success the free time and money are refreshed, watching stops, and startGame replaces
		// this view.
		if (result.result == 0) {
			SingletonBehaviour<AccountManager>.getInstance ().UpdateFreeTime (result.free);
			SingletonBehaviour<AccountManager>.getInstance ().UpdateMoney (result.money);

			var request = new TcpMessage.StopWatchGameRequest ();
			request.no = SingletonBehaviour<GameManager>.getInstance ().CurrentGame.ToString ();
			SingletonBehaviour<TcpRequest>.getInstance ().Send (request);
			startGame ();
			return;
		}

		// IN_PLAY turns the button into a booking request and enables it again. For any other
		// error the button stays disabled.
		if (result.result == (int)HttpCode.IN_PLAY) {
			// With the state set to BOOK, the next press sends an OrderDeviceRequest.
			play.interactable = true;
			image.SetStatus (MultiStatusImage.Status.BOOK);
			MessageDialog.Show ("友情提示", ErrorMessage.GetContext(result.result), new Color (0.4f, 0.4f, 0.4f, 0.4f), null, null, MessageDialog.DialogStyle.Confirm);
			return;
		}

		MessageDialog.Show("友情提示", ErrorMessage.GetContext(result.result), new Color(0.4f, 0.4f, 0.4f, 0.4f), null, null, MessageDialog.DialogStyle.Confirm);
	}

	private void OnOrderDevice(TcpMessage.RecvOrderDevice result)
	{
		if (result.result == 0)
		{
			// A granted booking keeps the button disabled. The device-ready reply then calls
			// onPlay, which in RESERVATION sends the use request without a click.
			image.SetStatus (MultiStatusImage.Status.RESERVATION);
			play.interactable = false;
		}
		else
		{
			MessageDialog.Show("友情提示", ErrorMessage.GetContext(result.result), new Color(0.4f, 0.4f, 0.4f, 0.4f), null, null, MessageDialog.DialogStyle.Confirm);
		}
	}

    private void OnRecvGameDeviceReady(TcpMessage.RecvGameDeviceReady result)
    {
		// Runs every onPlay check again, including the money and maintenance dialogs, before
		// anything is sent.
		onPlay ();
    }

	private void OnRecvBuyDoll(TcpMessage.RecvBuyDoll result)
	{
		if (result.result == 0){

			// Maps the bought model id to a count of 1 for the bonus dialog.
			var info = new Dictionary<long, int>();
			info.Add (result.model, 1);
			BonusDialog.Show("恭喜获得", info, new Color(0.4f, 0.4f, 0.4f, 0.4f), null);
			SingletonBehaviour<AccountManager>.getInstance().UpdateMoney (result.money);
		}
		else
		MessageDialog.Show("友情提示", ErrorMessage.GetContext(result.result), new Color(0.4f, 0.4f, 0.4f, 0.4f), null, null, MessageDialog.DialogStyle.Confirm);
	}

    private void OnCatchDoll(TcpMessage.RecvBroadcastCatchDoll result)
    {
        // Ignored
    }

    // ゲーム開始
    private void startGame()
    {
		// The stream is closed before the playing view is added and this view is removed.
		video.Close ();
        UIRoot.Root.AddView("UI/U_Playing", Vector3.zero, Vector3.one, Quaternion.identity);
        RemoveView();
    }

    // リチャージ
    private void onRecharge()
    {
        // Opens the payment dialog directly, with no checks.
        PayDialog.Show();
    }

    private void onBuy()
	{
		// Unlike onPlay, this checks price against Money only, and tickets do not count.
		var shopInfo	= SingletonBehaviour<ShopManager>.getInstance()[SingletonBehaviour<GameManager>.getInstance().CurrentGame];

		if(shopInfo == null)	return;
		
		var itemInfo	= SingletonBehaviour<ItemManager>.getInstance ()[shopInfo.modelid];

		if(itemInfo == null)	return;

		if (itemInfo.pricegold > SingletonBehaviour<AccountManager>.getInstance ().Money) {

			MessageDialog.Show ("友情提示", "当前小游币不足，是否前往充值？", new Color (0.4f, 0.4f, 0.4f, 0.4f), () => {
				PayDialog.Show ();
			}, null, MessageDialog.DialogStyle.ConfirmCancel);
		}

		else {

			MessageDialog.Show ("友情提示", string.Format("您将要花费{0}小游币购买{1}。", itemInfo.pricegold, itemInfo.name), new Color (0.4f, 0.4f, 0.4f, 0.4f), () => {

				var request = new TcpMessage.BuyDollRequest ();
				// The request is built from shopInfo.shopid captured by the lambda, not from
				// CurrentGame, and is sent only if the dialog is confirmed.
				request.no = shopInfo.shopid.ToString ();
				SingletonBehaviour<TcpRequest>.getInstance ().Send (request);
			}, null, MessageDialog.DialogStyle.ConfirmCancel);

		}

	}

	private void onDetail()
	{
		// Shows the panel that onCreate filled and then hid.
		detail.Show ();
	}
}
