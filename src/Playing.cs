/*
 * Runs one play session on a game device. On creation it subscribes to five static server response
 * callbacks, fills in the shop figures and the device's catch log, and Start then begins the first
 * play and opens the video stream. Each play runs a start countdown and then a game countdown, and
 * the five control buttons are enabled only during the game countdown. A RecvPlayCatchDoll message
 * shows the win panel and a timeout shows the lose panel, and both stop the countdown and the
 * coroutines. From those panels the player can play again, watch, open the cart or return to the
 * shop; the last three send a leave request and replace this view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Playing : UIView
{
	[SerializeField]
	private ExtButton back;
	[SerializeField]
	private ExtButton recharge;
	[SerializeField]
	private ExtButton play;
	[SerializeField]
	private MultiStatusImage image;
	[SerializeField]
	private Sprite noBuy;
	[SerializeField]
	private List<Sprite> startSprites = new List<Sprite>();
	[SerializeField]
	private GameObject startBar;
	[SerializeField]
	private Image startTimeImage;
	[SerializeField]
	private GameObject clock;
	[SerializeField]
	private Text gameTimeTxt;
	[SerializeField]
	private UIGameLose lose;
	[SerializeField]
	private UIGameWin win;
	[SerializeField]
	private Text queue, watch, cost;
	[SerializeField]
	private CameraSelector video;
	[SerializeField]
	private GameObject waitResult;
	[SerializeField]
	private GameObject maintain;
	/// <summary>
	/// Player control buttons, addressed by index 0 to 4 throughout, so the list must hold at least
	/// five.
	/// </summary>
	[SerializeField]
	private List<Button> ctrlList = new List<Button>();
	[SerializeField]
	private GameObject controlPanel;
	[SerializeField]
	private GameObject infoPanel;
	[SerializeField]
	private UIView content;
	/// <summary>
	/// Incremented by each PlayGame call, so it counts the plays made while this view lives; the
	/// lose panel shows it.
	/// </summary>
	private int playCount = 0;
	/// <summary>
	/// Seconds threshold: once the shown game time drops below it, the timer text flashes.
	/// </summary>
	private static readonly int EMERGENCY = 10;
	public static readonly int WAIT_TIME = 10;

	/// <summary>
	/// The callbacks are static events, so a handler added here stays attached beyond this object
	/// unless onDestroy removes it; the two lists must match.
	/// </summary>
	protected override void onCreate()
	{
		//打开相关相应
		ResponsePack<TcpMessage.RecvPlayCatchDoll>.callBack += onPlayCatchDoll;
		ResponsePack<TcpMessage.RecvTimeout>.callBack += onGameTimeout;
		ResponsePack<TcpMessage.RecvUseGameDevice>.callBack += OnRecvUseGameDevice;
		ResponsePack<TcpMessage.RecvBuyDoll>.callBack += OnRecvBuyDoll;
		ResponsePack<TcpMessage.RecvBroadcastDeviceMaintain>.callBack += OnRecvMaintain;

		base.onCreate();

		waitResult.SetActive(false);

		win.gameObject.SetActive(false);
		// Both result panels send their wait choice to ExitGame, the same as going back.
		win.onBack += ExitGame;
		win.onView += ViewCart;
		win.onPlay += PlayGame;
		win.onWait += ExitGame;

		lose.gameObject.SetActive(false);
		lose.onHome += ExitGame;
		lose.onBack += WatchGame;
		lose.onView += ViewCart;
		lose.onPlay += PlayGame;
		lose.onWait += ExitGame;

		startBar.SetActive(false);

		// Queue, viewer and cost figures come from the shop entry of the current game, and
		// maintain follows its Repair flag until a maintenance broadcast changes it.
		ShopInfo info = SingletonBehaviour<ShopManager>.getInstance()[SingletonBehaviour<GameManager>.getInstance().CurrentGame];
		queue.text = string.Format("{0}人", info.wait);
		watch.text = string.Format("{0}人", info.watch);
		cost.text = string.Format("{0}／次", info.cost);
		maintain.SetActive(info.Repair);

		back.onClick.AddListener(ExitGame);
		back.gameObject.SetActive(false);
		clock.SetActive(false);
		// Back stays hidden while a play starts and only reappears when a result arrives or the
		// game timer ends.
		play.interactable = false;
		image.SetStatus(MultiStatusImage.Status.PLAYING);
		recharge.onClick.AddListener(onRecharge);

		// The catch log of the current device, in CatchLogManager.DESCEND order, which updateView
		// renders as rows.
		List<CatchData> loglist = SingletonBehaviour<CatchLogManager>.getInstance().getDeviceLog(SingletonBehaviour<GameManager>.getInstance().CurrentGame, CatchLogManager.DESCEND);

		updateView(loglist);
	}

	/// <summary>
	/// Loads the row prefab once and adds one UICatchItem per entry in list order; an entry that is
	/// not a DeviceCatchData reaches SetInfo as null because of the as cast, and an empty list adds
	/// no rows.
	/// </summary>
	private void updateView(List<CatchData> logList)
	{
		GameObject template = SingletonBehaviour<PrefabsManager>.getInstance().Load("UI/U_CatchLine");
		for (int i = 0; i < logList.Count; i++)
        {
            UICatchItem item = content.AddView<UICatchItem>(template, Vector3.zero, Vector3.one, Quaternion.identity);
            item.SetInfo(logList[i] as DeviceCatchData, false);
			item.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Begins the first play as soon as the view starts, without sending a device request here, and
	/// opens the video stream.
	/// </summary>
	void Start()
	{
		PlayGame();
		video.Open(CameraSelector.StreamType.VIDEO);
	}

	protected override void onDestroy()
	{
		//关闭相关相应
		ResponsePack<TcpMessage.RecvPlayCatchDoll>.callBack -= onPlayCatchDoll;
		ResponsePack<TcpMessage.RecvTimeout>.callBack -= onGameTimeout;
		ResponsePack<TcpMessage.RecvUseGameDevice>.callBack -= OnRecvUseGameDevice;
		ResponsePack<TcpMessage.RecvBuyDoll>.callBack -= OnRecvBuyDoll;
		ResponsePack<TcpMessage.RecvBroadcastDeviceMaintain>.callBack -= OnRecvMaintain;

		base.onDestroy();

		// Returns audio to lobby mode only if the AudioManager instance exists.
		AudioManager manager = SingletonBehaviour<AudioManager>.getInstance();
		if (manager != null)
		{
			manager.EnterLobby();
		}
	}

	private void StartGame()
	{
		UICountdown countdown = base.gameObject.GetComponent<UICountdown>();
		Debug.LogWarning("Destroy Countdown: " + countdown.name);
		Destroy(countdown);
		if (SingletonBehaviour<NetworkManager>.getInstance().IsMaintain)
		{
			MessageDialog.Show("友情提示", "系统即将进入维护状态，无法进行此操作。", new Color(.4f, .4f, .4f, .4f), null, null, MessageDialog.DialogStyle.Confirm);
		}
		else
		{
			TcpMessage.UseGameDeviceRequest req = new TcpMessage.UseGameDeviceRequest
			{
				no = SingletonBehaviour<GameManager>.getInstance().CurrentGame.ToString(),
			};
			SingletonBehaviour<TcpRequest>.getInstance().Send(req);
		}
	}

	/// <summary>
	/// On success (0), stores the server's free-play count and money, then begins a session. A
	/// result of IN_PLAY leads to watching instead, and any other code exits to the shop.
	/// </summary>
	private void OnRecvUseGameDevice(TcpMessage.RecvUseGameDevice result)
	{
		if (result.result == 0)
		{
			SingletonBehaviour<AccountManager>.getInstance().UpdateFreeTime(result.free);
			SingletonBehaviour<AccountManager>.getInstance().UpdateMoney(result.money);
			// PlayGame restarts the start countdown and counts another play.
			PlayGame();
		}
		else if (result.result == (int)HttpCode.IN_PLAY)
		{
			//金币和免费次数都没有时可观看视频
			MessageDialog.Show("友情提示", ErrorMessage.GetContext(result.result), new Color(.4f, .4f, .4f, .4f), () =>
			{
				WatchGame();
			}, null, MessageDialog.DialogStyle.Confirm);
		}
		else
		{
			MessageDialog.Show("友情提示", ErrorMessage.GetContext(result.result), new Color(.4f, .4f, .4f, .4f), () =>
			{
				ExitGame();
			}, null, MessageDialog.DialogStyle.Confirm);
		}
	}

	private void OnRecvBuyDoll(TcpMessage.RecvBuyDoll result)
	{
		if (result.result == 0)
		{
			// The bonus dialog receives one unit of the model from the response, keyed by its id.
			Dictionary<long, int> bonus = new Dictionary<long, int>();
			bonus.Add(result.model, 1);
			BonusDialog.Show("恭喜获得", bonus, new Color(.4f, .4f, .4f, .4f));
			SingletonBehaviour<AccountManager>.getInstance().UpdateMoney(result.money);
		}
		else
		{
			MessageDialog.Show("友情提示", ErrorMessage.GetContext(result.result), new Color(.4f, .4f, .4f, .4f), null, null, MessageDialog.DialogStyle.Confirm);
		}
	}

	private void OnRecvMaintain(TcpMessage.RecvBroadcastDeviceMaintain result)
	{
		// The broadcast is filtered to the current game, so only messages for this device with a
		// zero result toggle the maintain banner.
		if (result.result == 0 && result.no == SingletonBehaviour<GameManager>.getInstance().CurrentGame)
		{
			maintain.gameObject.SetActive(result.is_maintaining == 1);
		}
	}

	/// <summary>
	/// Ends a play as a loss. Removing the UICountdown component stops the onGameTime ticks, and
	/// StopAllCoroutines cancels any pending AutoCmd and showWait, so waitResult cannot reappear
	/// after being hidden. The controls then give way to the info panel, with the play count on the
	/// lose panel.
	/// </summary>
	private void onGameTimeout(TcpMessage.RecvTimeout result)
	{
		UICountdown countdown = base.gameObject.GetComponent<UICountdown>();
		Destroy(countdown);
		lose.Count = playCount;
		lose.gameObject.SetActive(true);
		controlPanel.SetActive(false);
		infoPanel.SetActive(true);
		ctrlList[0].interactable = false;
        ctrlList[1].interactable = false;
        ctrlList[2].interactable = false;
        ctrlList[3].interactable = false;
        ctrlList[4].interactable = false;
        back.gameObject.SetActive(true);
		clock.SetActive(false);
		// Unlike the win path, the status image switches to START.
		image.SetStatus(MultiStatusImage.Status.START);
		StopAllCoroutines();
		waitResult.SetActive(false);
	}

	private void onPlay()
	{
		ShopInfo info = SingletonBehaviour<ShopManager>.getInstance()[SingletonBehaviour<GameManager>.getInstance().CurrentGame];
		if (info == null)
		{
			return;
		}
		if (info.cost > SingletonBehaviour<AccountManager>.getInstance().Money && SingletonBehaviour<AccountManager>.getInstance().Ticket <= 0)
		{
			MessageDialog.Show("友情提示", "当前小游币不足，是否前往充值？", new Color(.4f, .4f, .4f, .4f), () =>
			{
				PayDialog.Show();
			}, null, MessageDialog.DialogStyle.ConfirmCancel);
		}
		else if (SingletonBehaviour<NetworkManager>.getInstance().IsMaintain)
		{
			MessageDialog.Show("友情提示", "系统即将进入维护状态，无法进行此操作。", new Color(.4f, .4f, .4f, .4f), null, null, MessageDialog.DialogStyle.Confirm);
		}
		else
		{
			TcpMessage.UseGameDeviceRequest req = new TcpMessage.UseGameDeviceRequest
			{
				no = SingletonBehaviour<GameManager>.getInstance().CurrentGame.ToString(),
			};
			SingletonBehaviour<TcpRequest>.getInstance().Send(req);
		}
	}

	/// <summary>
	/// Ends a play as a win with the same teardown as onGameTimeout, but it leaves controlPanel
	/// shown and the status image on PLAYING; the message's content is not read.
	/// </summary>
	private void onPlayCatchDoll(TcpMessage.RecvPlayCatchDoll result)
	{
		UICountdown countdown = base.gameObject.GetComponent<UICountdown>();
		Destroy(countdown);
		win.gameObject.SetActive(true);
		ctrlList[0].interactable = false;
		ctrlList[1].interactable = false;
		ctrlList[2].interactable = false;
		ctrlList[3].interactable = false;
		ctrlList[4].interactable = false;
		back.gameObject.SetActive(true);
		clock.SetActive(false);
		image.SetStatus(MultiStatusImage.Status.PLAYING);
		StopAllCoroutines();
		waitResult.SetActive(false);
	}

	/// <summary>
	/// Resets the view for a new play and starts the start countdown; the controls are enabled
	/// later in onStartTime, when that countdown finishes. It is called from Start, from a
	/// successful OnRecvUseGameDevice and from the play choice of both result panels.
	/// </summary>
	private void PlayGame()
	{

		SingletonBehaviour<AudioManager>.getInstance().EnterGame();

		playCount++;
		controlPanel.SetActive(true);
		infoPanel.SetActive(false);
		win.gameObject.SetActive(false);
		lose.gameObject.SetActive(false);
		back.gameObject.SetActive(false);
		clock.SetActive(true);
		image.SetStatus(MultiStatusImage.Status.PLAYING);
		startBar.SetActive(true);
		// Clearing the sprite makes the first countdown tick count as a change in onStartTime, so
		// its animation plays.
		startTimeImage.sprite = null;
		UICountdown.Countdown(base.gameObject, SingletonBehaviour<GameManager>.getInstance().CountdownTime, onStartTime);
		gameTimeTxt.text = SingletonBehaviour<GameManager>.getInstance().GameTime + "s";
		gameTimeTxt.color = Color.white;

		// Two commands go out automatically at 2.0 s and 2.1 s, so ButtonNumtri is sent first; a
		// result that arrives before then cancels them through StopAllCoroutines.
		StartCoroutine(AutoCmd(GameController.ControlType.ButtonNumtri, 2.0f));
		StartCoroutine(AutoCmd(GameController.ControlType.ButtonDev, 2.1f));
	}

	/// <summary>
	/// Waits delay seconds of scaled time, then sends cmd once through GameManager.
	/// </summary>
	private IEnumerator AutoCmd(GameController.ControlType cmd, float delay)
	{
		yield return new WaitForSeconds(delay);
		SingletonBehaviour<GameManager>.getInstance().SendCommand(cmd);
	}

	/// <summary>
	/// Tells the server the player leaves the current device, resets the video binding and shop to
	/// 0, closes the stream and replaces this view with the shop; ViewCart does the same but opens
	/// the cart.
	/// </summary>
	private void ExitGame()
	{
		TcpMessage.LeaveGameRequest req = new TcpMessage.LeaveGameRequest
		{
			no = string.Format("{0}", SingletonBehaviour<GameManager>.getInstance().CurrentGame),
		};
		SingletonBehaviour<TcpRequest>.getInstance().Send(req);
		SingletonBehaviour<WebVideoManager>.getInstance().BindShop(0);
		SingletonBehaviour<GameManager>.getInstance().EnterShop(0);
		video.Close();
		UIRoot.Root.AddView("UI/U_Shop", Vector3.zero, Vector3.one, Quaternion.identity);
		RemoveView();
	}

	/// <summary>
	/// Leaves the device and opens the watching view, but unlike ExitGame it makes no BindShop(0)
	/// or EnterShop(0) call.
	/// </summary>
	private void WatchGame()
	{
		TcpMessage.LeaveGameRequest req = new TcpMessage.LeaveGameRequest
		{
			no = string.Format("{0}", SingletonBehaviour<GameManager>.getInstance().CurrentGame),
		};
		SingletonBehaviour<TcpRequest>.getInstance().Send(req);
		video.Close();
		UIRoot.Root.AddView("UI/U_Watching", Vector3.zero, Vector3.one, Quaternion.identity);
		RemoveView();

	}

	private void ViewCart()
	{
		TcpMessage.LeaveGameRequest req = new TcpMessage.LeaveGameRequest
		{
			no = string.Format("{0}", SingletonBehaviour<GameManager>.getInstance().CurrentGame),
		};
		SingletonBehaviour<TcpRequest>.getInstance().Send(req);
		SingletonBehaviour<WebVideoManager>.getInstance().BindShop(0);
		SingletonBehaviour<GameManager>.getInstance().EnterShop(0);
		video.Close();
		UIRoot.Root.AddView("UI/U_Cart", Vector3.zero, Vector3.one, Quaternion.identity);
		RemoveView();
	}

	void Update()
	{
	}

	/// <summary>
	/// Callback of the start countdown. On finish it starts the game countdown, hides the start bar
	/// and enables the five controls. Otherwise the whole seconds pick the sprite, so time 2.7 uses
	/// startSprites[2], and the animation restarts only when that sprite changes.
	/// </summary>
	private void onStartTime(float time, bool finish)
	{
		if (finish)
		{
			UICountdown.Countdown(base.gameObject, SingletonBehaviour<GameManager>.getInstance().GameTime, onGameTime);
			startBar.SetActive(false);
			Debug.LogWarning("OnStartGame");
			ctrlList[0].interactable = true;
			ctrlList[1].interactable = true;
			ctrlList[2].interactable = true;
			ctrlList[3].interactable = true;
			ctrlList[4].interactable = true;
		}
		else
		{
			Sprite sprite = startSprites[(int)time];
			if (sprite != startTimeImage.sprite)
			{
				startTimeImage.sprite = sprite;
				Animation anim = startTimeImage.GetComponent<Animation>();
				anim.Stop();
				anim.Play();
			}
		}
	}

	/// <summary>
	/// Shows the remaining time plus one whole second, so time 4.3 shows 5s. Below EMERGENCY the
	/// colour alternates with each shown second: 9s is red, 8s is white and 7s is red.
	/// </summary>
	private void onGameTime(float time, bool finish)
	{
		int cur = (int)time + 1;
		gameTimeTxt.text = cur.ToString() + 's';
		if (cur < EMERGENCY)
		{
			gameTimeTxt.color = (cur % 2 == 0) ? Color.white : Color.red;
		}
		// On finish the controls lock, the text is forced to 0s and showWait starts, so the
		// overlay appears if no result message arrives within five seconds.
		if (finish)
		{
			Debug.LogWarning("OnFinishGame");
			ctrlList[0].interactable = false;
			ctrlList[1].interactable = false;
			ctrlList[2].interactable = false;
            ctrlList[3].interactable = false;
            ctrlList[4].interactable = false;
            gameTimeTxt.text = "0s";
			back.gameObject.SetActive(true);
			clock.SetActive(false);
			image.SetStatus(MultiStatusImage.Status.PLAYING);
			StartCoroutine(showWait());

		}
	}

	private void onSetting()
	{
		Debug.Log("//TODO onSetting. Not implemented!");
	}

	private void onRecharge()
	{
		PayDialog.Show();
	}

	private void onBuy()
	{
		ShopInfo info = SingletonBehaviour<ShopManager>.getInstance()[SingletonBehaviour<GameManager>.getInstance().CurrentGame];
		if (info == null)
		{
			return;
		}
		ItemInfo item = SingletonBehaviour<ItemManager>.getInstance()[info.modelid];
		if (item == null)
		{
			return;
		}
		if (item.pricegold > SingletonBehaviour<AccountManager>.getInstance().Money)
		{
			MessageDialog.Show("友情提示", "当前小游币不足，是否前往充值？", new Color(.4f, .4f, .4f, .4f), () =>
			{
				PayDialog.Show();
			}, null, MessageDialog.DialogStyle.ConfirmCancel);
		}
		else
		{
			MessageDialog.Show("友情提示", string.Format("您将要花费{0}小游币购买{1}。", item.pricegold, item.name), new Color(.4f, .4f, .4f, .4f), () =>
			{
				var req = new TcpMessage.BuyDollRequest();
				req.no = info.shopid.ToString();
				SingletonBehaviour<TcpRequest>.getInstance().Send(req);
			}, null, MessageDialog.DialogStyle.ConfirmCancel);
		}
	}

	/// <summary>
	/// Only logs the pressed direction; dir must be 0 to 3, for Up, Left, Right and Down, or the
	/// array access throws.
	/// </summary>
	public void onArrow(int dir)
	{
		string[] Arrows = { "Up", "Left", "Right", "Down" };
		Debug.Log("OnArrow: " + Arrows[dir] + " Button down!");
	}

	/// <summary>
	/// Each call starts another showWait, so repeated presses queue several of them;
	/// StopAllCoroutines in the result handlers cancels them all.
	/// </summary>
	public void onCatch()
	{
		StartCoroutine(showWait());
	}

	/// <summary>
	/// waitResult is hidden again by the result handlers, which also stop a pending one.
	/// </summary>
	private IEnumerator showWait()
	{
		yield return new WaitForSeconds(5.0f);
		waitResult.SetActive(true);
	}
}
