/*
 * Asks the user for a line of text and reports the result through callbacks. Show fills in the
 * title, the text and the placeholder. Confirm passes the field's text to its callback, and cancel
 * runs the cancel callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EditDialog : FadeDialog
{
	[SerializeField] private InputField edit;

	protected event Action onCancel = delegate () {};
	protected event Action<string> onConfirm = delegate(string text) {};

	public static void Show(string title, string placeHolder, string text, Color backColor, Action<string> confirmCallback, Action cancelCallback = null)
	{
		var dialog = FadeDialog.Show<EditDialog> (null, "UI/U_EditDialog");
		dialog.background.color = backColor;
		dialog.title.text = title;
		dialog.edit.text = text;
		(dialog.edit.placeholder as Text).text = placeHolder;
		dialog.onConfirm += confirmCallback;
		dialog.onCancel += cancelCallback;
	}

	protected override void OnConfirm ()
	{
		base.OnConfirm ();
		// The text is read after the view is removed and is then passed to the confirm callback.
		this.onConfirm (this.edit.text);
	}

	protected override void OnCancel ()
	{
		base.OnCancel ();
		this.onCancel ();
	}
}
