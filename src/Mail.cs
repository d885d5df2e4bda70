/*
 * Shows one mail and lets the player claim its attachments. SetInfo fills the text fields and up
 * to three attachment tiles from a MailBody. It then gives the action button one of three states,
 * based on whether the mail has attachments and whether the cached MailHead says they were already
 * drawn. Drawing sends a DrawAttachRequest over TCP, and the reply comes back through the static
 * RecvDrawAttach callback. That callback is hooked in onCreate and unhooked in onDestroy.
 * OnDrawAttach turns the reply's new totals into balance updates and a bonus dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TcpMessage;

public class Mail : UIView
{
	[SerializeField]
	private ExtButton close = null;
	[SerializeField]
	private ExtButton read = null;
	[SerializeField]
	private Sprite confirm = null;
	[SerializeField]
	private Sprite open = null;
	[SerializeField]
	private Sprite opened = null;
	[SerializeField]
	private Text from = null;
	[SerializeField]
	private Text title = null;
	[SerializeField]
	private UIAutoSizeText content = null;
	[SerializeField]
	private UIView bouns = null;
	[SerializeField]
	private Text sender = null;
	[SerializeField]
	private Text time = null;

	/// <summary>
	/// Mail number copied from the MailBody in SetInfo so OnRead can send it; it stays 0 until
	/// SetInfo runs.
	/// </summary>
	private long no = 0;

	protected override void onCreate()
	{
		ResponsePack<RecvDrawAttach>.callBack += OnDrawAttach;
		base.onCreate();
		close.onClick.AddListener(OnClose);
	}

	protected override void onDestroy()
	{
		ResponsePack<RecvDrawAttach>.callBack -= OnDrawAttach;
		base.onDestroy();
	}

	public void SetInfo(MailBody data)
	{
		no = data.no;
		bool hasAttach = false;
		from.text = string.Empty;
		title.text = data.title;
		content.text = data.body;
		// A slot counts only when both its item id and its count are positive, and any one valid
		// slot makes hasAttach true.
		if (data.attach1_itemid > 0 && data.attach1_count > 0)
		{
			AddBonus(data.attach1_itemid, data.attach1_count);
			hasAttach = true;
		}
		if (data.attach2_itemid > 0 && data.attach2_count > 0)
		{
			AddBonus(data.attach2_itemid, data.attach2_count);
			hasAttach = true;
		}
		if (data.attach3_itemid > 0 && data.attach3_count > 0)
		{
			AddBonus(data.attach3_itemid, data.attach3_count);
			hasAttach = true;
		}
		sender.text = "——" + data.source;
		// ParseExact throws FormatException unless sendtime matches this exact pattern; only the
		// date part is displayed.
		System.DateTime dt = System.DateTime.ParseExact(data.sendtime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		time.text = dt.ToString("yyyy-MM-dd");
		if (hasAttach)
		{
			// Reserves extra height in the body text for the attachment row; mails without
			// attachments keep the default.
			content.BounsHeight = 148;
		}
		// The MailManager indexer may return null. An attachment mail with no cached head then
		// falls through to the draw branch.
		MailHead mailHead = SingletonBehaviour<MailManager>.getInstance()[data.no];
		// Three button states: no attachments means the button just closes; a head with attach ==
		// 0 means already drawn, so the button is disabled; otherwise it draws the attachments.
		if (!hasAttach)
		{
			read.image.sprite = confirm;
			read.onClick.AddListener(OnClose);
		}
		else if (mailHead != null && mailHead.attach == 0)
		{
			read.image.sprite = opened;
			read.enabled = false;
		}
		else
		{
			read.image.sprite = open;
			read.onClick.AddListener(OnRead);
		}
	}

	private void OnClose()
	{
		// Removal waits half a second through a coroutine instead of happening on the click.
		StartCoroutine(DelayClose(0.5f));
	}

	private IEnumerator DelayClose(float delay)
	{
		yield return new WaitForSeconds(delay);
		RemoveView();
	}

	private void OnRead()
	{
		DrawAttachRequest req = new DrawAttachRequest();
		// The server takes the mail number as a string.
		req.no = string.Format("{0}", no);
		SingletonBehaviour<TcpRequest>.getInstance().Send(req);
	}

	private void OnDrawAttach(RecvDrawAttach result)
	{
		if (result.result == (int)ERROR.SUCC)
		{
			Dictionary<long, int> bonus = new Dictionary<long, int>();
			read.image.sprite = opened;
			read.enabled = false;
			// money and free are new totals rather than gains, and a negative value means the
			// field is absent. The gain is the total minus the current balance: a total of 1500
			// over a balance of 1200 adds 300 to the bonus. The balance is then set to the total
			// either way.
			if (result.money >= 0)
			{
				int money = result.money - SingletonBehaviour<AccountManager>.getInstance().Money;
				if (money > 0)
				{
					bonus.Add(ItemManager.MONEY, money);
					Umeng.GA.Bonus(money, Umeng.GA.BonusSource.邮件);
				}
				SingletonBehaviour<AccountManager>.getInstance().UpdateMoney(result.money);
			}
			if (result.free >= 0)
			{
				int free = result.free - SingletonBehaviour<AccountManager>.getInstance().Ticket;
				if (free > 0)
				{
					bonus.Add(ItemManager.TICKET, free);
					Umeng.GA.Bonus(ItemManager.TICKET.ToString(), free, 0.0, Umeng.GA.BonusSource.邮件);
				}
				SingletonBehaviour<AccountManager>.getInstance().UpdateFreeTime(result.free);
			}
			// Unlike money and tickets, item ids arrive as a list.
			if (result.itemid != null)
			{
				// Each listed item id is one unit; duplicates in the list add up in the
				// bonus.
				foreach (long itemid in result.itemid)
				{
					if (bonus.ContainsKey(itemid))
					{
						bonus[itemid]++;
					}
					else
					{
						bonus.Add(itemid, 1);
					}
					Umeng.GA.Bonus(itemid.ToString(), 1, 0.0, Umeng.GA.BonusSource.邮件);
				}
			}
			// The dialog opens only if at least one positive gain or item was collected.
			if (bonus.Count > 0)
			{
				BonusDialog.Show("恭喜获得", bonus, new Color(0.4f, 0.4f, 0.4f, 0.4f), null);
			}
		}
	}

	private void AddBonus(long itemid, int num)
	{
		// Ids of zero or below add no tile, matching the slot checks in SetInfo.
		if (itemid <= 0L)
		{
			return;
		}
		UIMailAttach view = bouns.AddView<UIMailAttach>("UI/U_MailAttach", Vector3.zero, Vector3.one, Quaternion.identity);
		view.SetInfo(itemid, num);
	}
}
