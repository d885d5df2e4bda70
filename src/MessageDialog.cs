/*
 * Fills one shared dialog prefab with a title, text, back colour and button labels. It keeps the
 * caller's confirm and cancel actions, and each runs after the base class has handled its button.
 * The style sets only the two labels and whether cancel shows; it changes no behaviour.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with a title over a coloured back, and the buttons its style names.
/// </summary>
public class MessageDialog : FadeDialog
{
    public enum DialogStyle
    {
        Confirm,
        ConfirmCancel,
        RetryCancel,
        OfficialCancel
    }

    [SerializeField]
    private Text content;
    [SerializeField]
    private Text confirmLabel;
    [SerializeField]
    private Text cancelLabel;

    private Action onConfirm;
    private Action onCancel;

    public static void Show(string title, string content, Color back, Action confirm = null, Action cancel = null, DialogStyle style = DialogStyle.Confirm)
    {
        MessageDialog dialog = FadeDialog.Show<MessageDialog>(null, "UI/U_MessageDialog");
        dialog.background.color = back;
        dialog.title.text = title;
        dialog.content.text = content;
        dialog.onConfirm = confirm;
        dialog.onCancel = cancel;
        // Only the Confirm style hides the cancel button; every other style shows both buttons.
        dialog.cancel.gameObject.SetActive(style != DialogStyle.Confirm);
        // ConfirmCancel has no case of its own and takes the default labels, the same as Confirm.
        switch (style)
        {
            case DialogStyle.RetryCancel:
                dialog.confirmLabel.text = "重试";
                dialog.cancelLabel.text = "取消";
                break;
            case DialogStyle.OfficialCancel:
                dialog.confirmLabel.text = "前往官网";
                dialog.cancelLabel.text = "立即更新";
                break;
            default:
                dialog.confirmLabel.text = "确定";
                dialog.cancelLabel.text = "取消";
                break;
        }
    }

    protected override void OnConfirm()
    {
        // The base handler runs first and the caller's action after it; both actions are optional.
        base.OnConfirm();
        if (onConfirm != null)
            onConfirm();
    }

    protected override void OnCancel()
    {
        base.OnCancel();
        // Cancel works the same way as confirm, with the base handler running before the optional
        // action.
        if (onCancel != null)
            onCancel();
    }
}
