/*
 * Sends the player's advice from a fading dialog: blank text is refused on the spot, a server
 * error shows its message and keeps the dialog open, and success thanks the player and fades it
 * out.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sends the player's advice (/insertadvice.php); an empty text is not sent.
/// </summary>
public class FeedbackDialog : FadeDialog
{
    [SerializeField]
    private InputField edit;
    [SerializeField]
    private Text errorMsg;

    public static void Show()
    {
        FeedbackDialog dialog = FadeDialog.Show<FeedbackDialog>(null, "UI/U_FeedbackDialog");
        dialog.errorMsg.gameObject.SetActive(false);
    }

    protected override void OnConfirm()
    {
        // Text of only spaces counts as empty here, but the text is sent untrimmed.
        if (string.IsNullOrEmpty(edit.text.Trim()))
        {
            errorMsg.text = "请输入您的意见或建议。";
            errorMsg.gameObject.SetActive(true);
            return;
        }
        HttpMessage.FeedbackRequest req = new HttpMessage.FeedbackRequest();
        req.advice = edit.text;
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.FeedbackResult>(req, (result) =>
        {
            if (result.errcode == 0)
            {
                MessageDialog.Show("友情提示", "感谢您的反馈！", new Color(0.4f, 0.4f, 0.4f, 0.4f));
                // The fade-out runs only after the server accepts, so a failed send keeps the
                // typed text for another try.
                base.OnConfirm();
            }
            else
            {
                errorMsg.text = ErrorMessage.GetContext(result.errcode);
                errorMsg.gameObject.SetActive(true);
            }
        });
    }
}
