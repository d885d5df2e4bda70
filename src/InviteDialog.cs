using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shares a picture (a won doll, a reward, the invite) or the invite link to the chat app, as a
/// message or on the timeline.
/// </summary>
public class InviteDialog : FadeDialog
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text code;
    [SerializeField]
    private ExtButton shareMsg;
    [SerializeField]
    private ExtButton shareTimeline;

    private Texture2D image;

    public static void Show(string code, Texture2D image, Color back)
    {
        InviteDialog dialog = FadeDialog.Show<InviteDialog>(null, "UI/U_InviteDialog");
        dialog.background.color = back;
        dialog.code.text = code;
        dialog.image = image;
        if (image != null)
            dialog.icon.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Without a picture the dialog shares the invite link.
    /// </summary>
    public static void ShowShare()
    {
        Show(string.Empty, null, new Color(0.4f, 0.4f, 0.4f, 0.4f));
    }

    protected override void onCreate()
    {
        base.onCreate();
        shareMsg.onClick.AddListener(() => Share(NorvelinSDK.WxShareScene.MESSAGE));
        shareTimeline.onClick.AddListener(() => Share(NorvelinSDK.WxShareScene.TIMELINE));
    }

    private void Share(NorvelinSDK.WxShareScene scene)
    {
        NorvelinSDK sdk = SingletonBehaviour<NorvelinSDK>.getInstance();
        if (image != null)
        {
            sdk.WxShareImage(image, title.text, null, scene);
        }
        else
        {
            string url = string.Format("{0}?zlmId={1}", SingletonBehaviour<MixDataManager>.getInstance().InviteUrl, SingletonBehaviour<AccountManager>.getInstance().AccountID);
            sdk.WxShareWebpage(url, title.text, code.text, null, scene);
        }
        OnClose();
    }
}
