/*
 * Shows a help picture loaded from a URL, with a loading indicator until it arrives, and an
 * optional invite button that copies a personal invite link and closes the panel. onCreate wires
 * the buttons, and the opener then calls SetInfo to choose the picture and the button's
 * visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class Help : UIView
{
    [SerializeField]
    private ExtButton close;
    [SerializeField]
    private ExtButton invite;
    [SerializeField]
    private GameObject loading;
    [SerializeField]
    private Image picture;

    protected override void onCreate()
    {
        base.onCreate();
        close.onClick.AddListener(RemoveView);
        invite.onClick.AddListener(onInvite);
    }

    public void SetInfo(string url, BannerItem.Status status = BannerItem.Status.HIDE)
    {
        loading.SetActive(true);
        // Only INVITE shows the invite button; the default HIDE keeps it hidden.
        invite.gameObject.SetActive(status == BannerItem.Status.INVITE);
        SingletonBehaviour<FileManager>.getInstance().LoadTexture(0, url, true,
            delegate(long id, Texture2D tex)
            {
                // A null texture leaves the loading indicator on and the picture unchanged.
                if (tex != null)
                {
                    loading.SetActive(false);
                    picture.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    picture.color = Color.white;
                    picture.type = Image.Type.Simple;
                    // Height follows the texture's aspect at the current width: a 600-wide rect
                    // with a 1200x800 texture becomes 400 high.
                    picture.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, picture.rectTransform.rect.width / tex.width * tex.height);
                }
            }
        );
    }

    private void onInvite()
    {
        // The account id is appended to the invite address as the zlmId query parameter.
        string code = string.Format("{0}?zlmId={1}", SingletonBehaviour<MixDataManager>.getInstance().InviteUrl, SingletonBehaviour<AccountManager>.getInstance().AccountID);
        UniClipboard.SetText(code);
        UniClipboard.GetText();
        MessageDialog.Show(
            "友情提示",
            "邀请地址已经复制到剪贴板。",
            new Color(0.4f, 0.4f, 0.4f, 0.4f),
            () => RemoveView(),
            null,
            MessageDialog.DialogStyle.Confirm
        );
    }
}
