/*
 * Lists the offers once when the dialog is created. It keeps an optional callback that runs when
 * the close button shuts the dialog, so a caller can refresh afterwards, as the card list does
 * with its Refresh.
 */
using System;
using UnityEngine;

/// <summary>
/// The top-up list: one UIPayItem row for each offer of PayItemManager, cheapest first.
/// </summary>
public class PayDialog : UIView
{
    [SerializeField]
    private UIView content;
    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private ExtButton close;

    private Action onFinish;

    public static void Show(Action onFinish = null)
    {
        PayDialog dialog = UIRoot.Root.AddView<PayDialog>("UI/U_PayDialog");
        dialog.onFinish = onFinish;
    }

    protected override void onCreate()
    {
        base.onCreate();
        close.onClick.AddListener(OnClose);
        // Rows are built only here, so the list does not change while the dialog is open.
        foreach (PayItem item in SingletonBehaviour<PayItemManager>.getInstance().GetItems(PayItemManager.ASCEND))
        {
            UIPayItem row = content.AddView<UIPayItem>(itemPrefab, Vector3.zero, Vector3.one, Quaternion.identity);
            row.SetInfo(item);
        }
    }

    private void OnClose()
    {
        // The view is removed before the callback runs, so a caller that redraws itself does so
        // with this dialog already gone.
        RemoveView();
        if (onFinish != null)
            onFinish();
    }
}
