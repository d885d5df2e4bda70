/*
 * Lets the player redeem a gift code. Confirm sends the code, and the reply arrives through the
 * static RecvExchange callback, which is subscribed for the dialog's lifetime. On success the
 * dialog closes and shows the rewards. On failure it shows the error text and stays open for
 * another try.
 */
using UnityEngine;
using System.Collections.Generic;
using TcpMessage;

public class ExchangeDialog : FadeDialog
{
	[SerializeField] private UnityEngine.UI.InputField edit;
	[SerializeField] private UnityEngine.UI.Text errorMsg;

	protected override void onCreate ()
	{
		ResponsePack<RecvExchange>.callBack += onRecvExchange;
		base.onCreate ();
	}

	protected override void onDestroy ()
	{
		ResponsePack<RecvExchange>.callBack -= onRecvExchange;
		base.onDestroy ();
	}

	public static void Show()
	{
		var dialog = FadeDialog.Show<ExchangeDialog> (null, "UI/U_ExchangeDialog");
		dialog.errorMsg.gameObject.SetActive (false);
	}

	/// <summary>
	/// Does not close the dialog; closing waits for a successful reply.
	/// </summary>
	protected override void OnConfirm ()
	{
		ExchangeRequest request = new ExchangeRequest () {
			giftcode = this.edit.text
		};
		TcpRequest.getInstance ().Send (request);
	}

	private void onRecvExchange(RecvExchange result)
	{
		if (result.result == 0)
		{
			base.OnConfirm ();
			Dictionary<long, int> bonus = new Dictionary<long, int>();
			if (result.money > 0)
			{
				// The gain is worked out before the account is updated, because reading it
				// afterwards would give zero. The difference is added to the list as is.
				int money = result.money - AccountManager.getInstance().Money;
				AccountManager.getInstance().UpdateMoney(result.money);
				bonus.Add(ItemManager.MONEY, money);
			}
			if (result.free > 0)
			{
				int free = result.free - AccountManager.getInstance().Ticket;
				AccountManager.getInstance().UpdateFreeTime(result.free);
				bonus.Add(ItemManager.TICKET, free);
			}
			// An item is listed with a count of 1 only when both itemid and dollid are nonzero.
			if (result.itemid != 0L && result.dollid != 0)
			{
				bonus.Add(result.itemid, 1);
			}
			if (bonus.Count > 0)
			{
				BonusDialog.Show("恭喜获得", bonus, new Color(0.4f, 0.4f, 0.4f, 0.4f), null);
			}
		}
		else
		{
			// Only the prebuilt error label is shown; the reply's error code is not displayed.
			errorMsg.gameObject.SetActive(true);
		}
	}
}
