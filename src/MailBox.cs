/*
 * Opens a list of cached mail heads in MailManager.DESCEND order, one UIMailItem per head.
 * Clicking an item asks MailManager to read that mail, and its callback opens a Mail view on the
 * UI root.
 */
using System.Collections.Generic;
using HttpMessage;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MailBox : FadeDialog
{
	[SerializeField]
	private UIView content = null;
	private static System.Action<MailDataResult> vs;

	public static void Show()
	{
		FadeDialog.Show(null, "UI/U_MailBox");
	}

	protected override void onCreate()
	{
		base.onCreate();
		List<MailHead> items = SingletonBehaviour<MailManager>.getInstance().GetItems(MailManager.DESCEND);
		foreach (MailHead mailHead in items)
		{
			UIMailItem view = content.AddView<UIMailItem>("UI/U_MailItem", Vector3.zero, Vector3.one, Quaternion.identity);
			view.SetInfo(mailHead);
			view.onClick += OpenMail;
		}
	}

	private void OpenMail(long mailid)
	{
		SingletonBehaviour<MailManager>.getInstance().ReadMail(mailid, delegate(MailDataResult result)
		{
			Mail view = UIRoot.Root.AddView<Mail>("UI/U_Mail", Vector3.zero, Vector3.one, Quaternion.identity);
			// The Mail view is added before errcode is checked, so with a nonzero code it opens
			// without SetInfo being called.
			if (result.errcode == 0)
			{
				view.SetInfo(result.msg);
			}
		}
		);
	}
}
