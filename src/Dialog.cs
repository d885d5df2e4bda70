/*
 * Abstract base for dialogs. onCreate connects whichever of the close, cancel and confirm buttons
 * are assigned to virtual handlers, and each handler removes the view by default.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class Dialog : UIView {

	[SerializeField] protected Image background;
	[SerializeField] protected Text title;
	[SerializeField] protected ExtButton close;
	[SerializeField] protected ExtButton cancel;
	[SerializeField] protected ExtButton confirm;

	protected override void onCreate()
	{
		base.onCreate();
		if (close != null)
		{
			close.onClick.AddListener(this.OnClose);
		}
		if (cancel != null)
		{
			cancel.onClick.AddListener(this.OnCancel);
		}
		if (confirm != null)
		{
			confirm.onClick.AddListener(this.OnConfirm);
		}
	}

	protected virtual void OnClose()
	{
		this.RemoveView ();
	}

	protected virtual void OnCancel()
	{
		this.RemoveView ();
	}

	/// <summary>
	/// Subclasses that override a handler without calling base, as the check-in and exchange
	/// dialogs do for confirm, keep the dialog open.
	/// </summary>
	protected virtual void OnConfirm()
	{
		this.RemoveView ();
	}
}
