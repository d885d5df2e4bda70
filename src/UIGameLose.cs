/*
 * Loss result panel. On enable it plays SHOW_RESULT, starts a Playing.WAIT_TIME countdown and
 * builds a discount prompt from NextSale for the current game and count. Its buttons hide the
 * panel and raise an event, except Play, which sends a UseGameDeviceRequest unless maintenance is
 * flagged. onWait is raised when the countdown finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameLose : MonoBehaviour {
	[SerializeField]
	private Text timeTxt;
	[SerializeField]
	private GameObject saleGroup;
	[SerializeField]
	private Text sale;
	private int count;

	public event System.Action onHome = delegate {};
	public event System.Action onBack = delegate {};
	public event System.Action onView = delegate {};
	public event System.Action onPlay = delegate {};
	public event System.Action onWait = delegate {};
	/// <summary>
	/// Must be set before the panel is enabled, because OnEnable reads count.
	/// </summary>
	public int Count {
		set {
			count = value;
		}
	}
	void OnEnable() {
		gameObject.GetComponent<Animation>().Play("SHOW_RESULT", PlayMode.StopAll);
		UICountdown.Countdown(gameObject, Playing.WAIT_TIME, onWaitTime);
		DrawRate rate = DrawBonusManager.getInstance().NextSale(GameManager.getInstance().CurrentGame, count);
		// Once count reaches rate.no the prompt refers to the next round; otherwise it gives the
		// rounds left, e.g. rate.no 5 and count 3 gives 2. rate.rate 0.85 prints as 8.5.
		if(count >= rate.no) {
			sale.text = string.Format("下一局{1:F1}折优惠", (rate.no - count), rate.rate * 10);
		} else {
			sale.text = string.Format("再玩{0}局{1:F1}折优惠", (rate.no - count), rate.rate * 10);
		}
		// Visible only for a real discount (rate below 1) when the account holds no tickets.
		saleGroup.gameObject.SetActive(rate.rate < 1 && AccountManager.getInstance().Ticket <= 0);
	}

	void OnDisable() {
		// Removes the countdown added in OnEnable so re-enabling does not add a second one; a
		// finished countdown has removed itself.
		UICountdown com = gameObject.GetComponent <UICountdown>();
		if (com != null) {
			Debug.LogWarning("Destroy Countdown: " + com.name);
			GameObject.Destroy(com);
		}
	}
	public void Home() {
		gameObject.SetActive(false);
		onHome();
	}
	public void Back() {
		gameObject.SetActive(false);
		onBack();
	}
	public void View() {
		gameObject.SetActive(false);
		onView();
	}
	public void Play() {
		gameObject.SetActive(false);
		if(NetworkManager.getInstance().IsMaintain) {
			MessageDialog.Show("友情提示", "系统即将进入维护状态，无法进行此操作。", new Color(0.4f, 0.4f, 0.4f, 0.4f), null, null, MessageDialog.DialogStyle.Confirm);
		} else {
			TcpMessage.UseGameDeviceRequest request = new TcpMessage.UseGameDeviceRequest(){no = SingletonBehaviour<GameManager>.getInstance().CurrentGame.ToString()};
			TcpRequest.getInstance().Send(request);
		}
	}
	void onWaitTime(float time, bool finish) {
		// Whole seconds plus one: 2.3 shows 3s and 0.4 shows 1s.
		timeTxt.text = ((int)time + 1).ToString() + 's';
		if(finish) {
			onWait();
		}
	}
}
