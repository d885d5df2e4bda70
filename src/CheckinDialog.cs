/*
 * Runs the daily check-in: Show opens the dialog only when check-in is available, and onCreate
 * fills the day slots from the per-day bonuses. Pressing a slot or confirming sends a
 * CheckinRequest. The server reply arrives through the static RecvCheckin callback, which shows
 * the rewards or an error and then closes the dialog. The dialog subscribes in onCreate and
 * unsubscribes in onDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using TcpMessage;

public class CheckinDialog : FadeDialog
{
	[SerializeField] private RectTransform board;
	[SerializeField] private List<UICheckItem> items = new List<UICheckItem>();
	[SerializeField] private List<Sprite> sprites = new List<Sprite>();

	public static void Show()
	{
		// Needs a platform account, check-in switched on, no check-in yet today and fewer than 7
		// days collected; otherwise nothing opens.
		if (AccountManager.getInstance().isPlatformAccount
			&& MixDataManager.getInstance().IsCheckinOpen
			&& !CheckinManager.getInstance().isCheckedToday
		    && CheckinManager.getInstance().TotalChecked < 7)
		{
			FadeDialog.Show (null, "UI/U_CheckinDialog");
		}
	}

	protected override void onCreate()
	{
		// Subscribes before anything else so the reply handler is registered for the whole life of
		// the dialog.
		ResponsePack<RecvCheckin>.callBack += OnCheckin;

		base.onCreate();
		int n = CheckinManager.getInstance().TotalChecked;
		bool checkedToday = CheckinManager.getInstance ().isCheckedToday;
		// Slot i shows the bonus for day i+1. For example, with n = 3 and no check-in today, slots
		// 0 to 2 are marked done and slot 3 is the one that can be claimed.
		for (int i = 0; i < this.items.Count; i++)
		{
			CheckinBonus bonus = CheckinManager.getInstance().getBonus(i+1);
			if (bonus != null)
			{
				long itemid = bonus.item_id;
				if (itemid >= ItemManager.MONEY && itemid <= ItemManager.POINT)
				{
					// Cases 0, 1 and 2 match item ids 1, 2 and 3 (coins, free time, points). Free
					// time uses sprites[1] for a count of 1 and sprites[3] for any other count.
					switch (itemid - 1L) {
					case 0:	{ // 金币
						items[i].SetInfo(bonus, i < n, i == n && !checkedToday, sprites [0]);
					} break;
					case 1: { // 免费时间
						if (bonus.count == 1) {
							items [i].SetInfo (bonus, i < n, i == n && !checkedToday, sprites [1]);
						} else {
							items [i].SetInfo (bonus, i < n, i == n && !checkedToday, sprites [3]);
						}
					} break;
					case 2: { // 积分
						items[i].SetInfo(bonus, i < n, i == n && !checkedToday, sprites [2]);
					} break;
					}
				}
				else
				{
					items[i].SetInfo(bonus, i < n, i == n && !checkedToday, sprites [2]);
				}
				// Each slot that has a bonus triggers the same request as the confirm button.
				items[i].onCheckin += this.OnConfirm;
			}
			else {
				// Days without a configured bonus get no slot.
				Destroy(items[i].gameObject);
			}
		}
	}

	protected override void onDestroy()
	{
		ResponsePack<RecvCheckin>.callBack -= OnCheckin;
		base.onDestroy();
	}

	/// <summary>
	/// Only sends the request and keeps the dialog open; the dialog closes when the reply is
	/// handled.
	/// </summary>
	protected override void OnConfirm()
	{
		TcpRequest.getInstance().Send(new CheckinRequest());
	}

	private void OnCheckin(RecvCheckin result)
	{
		if (result.result == 0)
		{
			Dictionary<long, int> bonus = new Dictionary<long, int>();
			// A negative value means the field is absent. The gain is the new total minus the
			// current account value, for example 1500 - 1200 = 300 coins. It is read before the
			// account is updated, and only a positive gain is shown and reported to Umeng
			// analytics.
			if (result.money >= 0)
			{
				int money = result.money - AccountManager.getInstance().Money;
				if (money > 0)
				{
					bonus.Add(ItemManager.MONEY, money);
					Umeng.GA.Bonus(money, Umeng.GA.BonusSource.签到);
				}
				AccountManager.getInstance().UpdateMoney(result.money);
			}
			if (result.free >= 0)
			{
				int free = result.free - AccountManager.getInstance().Ticket;
				if (free > 0)
				{
					bonus.Add(ItemManager.TICKET, free);
					Umeng.GA.Bonus(ItemManager.TICKET.ToString(), free, 0.0, Umeng.GA.BonusSource.签到);
				}
				AccountManager.getInstance().UpdateFreeTime(result.free);
			}
			if (result.point >= 0)
			{
				int point = result.point - AccountManager.getInstance().Accumulate;
				if (point > 0)
				{
					bonus.Add(ItemManager.POINT, point);
					Umeng.GA.Bonus(ItemManager.POINT.ToString(), point, 0.0, Umeng.GA.BonusSource.签到);
				}
				AccountManager.getInstance().UpdateAccumulate(result.point);
			}
			// An item reward adds its count to the bonus list and to the cart under the returned
			// number.
			if (result.itemid > 0)
			{
				bonus.Add(result.itemid, result.count);
				CartManager.getInstance().AddItem(result.no, result.itemid, result.count);
			}
			if (bonus.Count > 0)
			{
				BonusDialog.Show("恭喜获得", bonus, new Color(0.4f, 0.4f, 0.4f, 0.4f), null);
			}
		} 
		else 
		{
			MessageDialog.Show("友情提示", ErrorMessage.GetContext(result.result), new Color(0.4f, 0.4f, 0.4f, 0.4f), null, null, MessageDialog.DialogStyle.Confirm);
		}
		// Runs for success and failure alike, so the dialog always closes after a reply.
		base.OnConfirm ();
	}
}
