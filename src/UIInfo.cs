/*
 * Drives an account info panel. Most of its buttons only raise onClick with a fixed command string
 * such as "ShowRanking", and the subscriber decides what happens next. Nickname editing, logout,
 * sharing and the obdavio link are handled here instead. Wiring and visibility are set once in
 * onCreate from the account, SDK and event singletons, and onAccountLogin can run again later to
 * refresh the login button. Show and Hide play the panel's clips and record the last one in
 * currentAnim, which Visible reads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class UIInfo : UIView
{
    [SerializeField]
    private Animation anim;
    [SerializeField]
    private ExtButton editBtn;
    [SerializeField]
    private ExtButton ranking;
    [SerializeField]
    private ExtButton history;
    [SerializeField]
    private ExtButton accumulate;
    [SerializeField]
    private ExtButton forecast;
    [SerializeField]
    private ExtButton feedback;
    [SerializeField]
    private ExtButton invite;
    [SerializeField]
    private ExtButton help;
    [SerializeField]
    private ExtButton contact;
    [SerializeField]
    private ExtButton exchange;
    [SerializeField]
    private ExtButton login;
    [SerializeField]
    private ExtButton myCard;
    [SerializeField]
    private ExtButton logout;
    [SerializeField]
    private ExtButton share;
    [SerializeField]
    private ExtButton obdavio;

    /// <summary>
    /// Starts with an empty delegate, so raising it needs no null check when nobody has subscribed.
    /// </summary>
    public event System.Action<string> onClick = delegate { };

    /// <summary>
    /// Holds the name of the last clip played; it starts empty, so Visible is false until Show
    /// runs.
    /// </summary>
    string currentAnim = string.Empty;
    public bool Visible
    {
        get { return currentAnim.Equals("SHOW_INFO"); }
    }

    protected override void onCreate()
    {
        base.onCreate();

        editBtn.onClick.AddListener(() => 
            {
                // Only platform accounts may rename: the edit dialog is seeded with the current
                // nickname and hands the entered text to editNickName, while other accounts get a
                // message dialog instead.
                if (SingletonBehaviour<AccountManager>.getInstance().isPlatformAccount)
                {
                    EditDialog.Show("新的名字", "输入新的名字", SingletonBehaviour<AccountManager>.getInstance().NickName, new Color(0.4f, 0.4f, 0.4f, 0.4f), editNickName);
                }
                else
                {
                    MessageDialog.Show("友情提示", "当前为游客账号，无法修改昵称，请前往绑定帐号。", new Color(0.4f, 0.4f, 0.4f, 0.4f));
                }
            });

        ranking.onClick.AddListener(() => onClick("ShowRanking"));
        history.onClick.AddListener(() => onClick("ShowHistory"));
        accumulate.onClick.AddListener(() => onClick("ShowAccumulate"));        
        // Decided once at creation: with no ForeShow text the forecast button is hidden and never
        // gets a listener.
        if (string.IsNullOrEmpty(SingletonBehaviour<EventManager>.getInstance().ForeShow))
        {
            forecast.gameObject.SetActive(false);
        }
        else
        {
            forecast.onClick.AddListener(() => onClick("ShowForecast"));
        }
        feedback.onClick.AddListener(() => onClick("ShowFeedback"));
        contact.onClick.AddListener(() => onClick("ShowContact"));
        invite.onClick.AddListener(() => onClick("ShowInvite"));
        // The invite listener is always added, but the button shows only when WxSupport is set.
        invite.gameObject.SetActive(SingletonBehaviour<NorvelinSDK>.getInstance().WxSupport);
        help.onClick.AddListener(() => onClick("ShowHelp"));
        exchange.onClick.AddListener(() => onClick("ShowExchange"));
        login.onClick.AddListener(() => onClick("ShowLogin"));
        myCard.onClick.AddListener(() => onClick("ShowMyCard"));
        logout.onClick.AddListener(onAccountLogout);
        share.onClick.AddListener(onShare);
        obdavio.onClick.AddListener(onObdavio);

        share.gameObject.SetActive(false);
        obdavio.gameObject.SetActive(SingletonBehaviour<AccountManager>.getInstance().config.yifan == 1);

        onAccountLogin();
    }

    private void onShare()
    {
        if (SingletonBehaviour<NorvelinSDK>.getInstance().WxSupport)
        {
            InviteDialog.ShowShare();
        }
        else
        {
            MessageDialog.Show("友情提示", "本设备未安装微信客户端，无法使用微信分享功能。", new Color(0.4f, 0.4f, 0.4f, 0.4f));
        }
    }

    private void onObdavio()
    {
        Application.OpenURL(SingletonBehaviour<MixDataManager>.getInstance().YifanUrl);
    }

    private void onAccountLogout()
    {
        SingletonBehaviour<NetworkManager>.getInstance().Close();
        // The logout and the Start scene load happen only inside the Connect callback, once the
        // fresh connection reports back; the same steps run whatever bReady holds.
        SingletonBehaviour<NetworkManager>.getInstance().Connect((bool bReady) =>
            {
                SingletonBehaviour<NorvelinSDK>.getInstance().ChangeAutoLogin(false);
                SingletonBehaviour<AccountManager>.getInstance().Logout();
                SceneManager.LoadScene("Start");
            });
    }
    public void onAccountLogin()
    {
        // The login button shows only for accounts that are not platform accounts, so this is
        // called again after the account changes.
        login.gameObject.SetActive(!SingletonBehaviour<AccountManager>.getInstance().isPlatformAccount);
    }

    public void Show()
    {
        // Skips the clip if it was the last one played, so repeated Show calls do not restart the
        // animation; Hide is guarded the same way.
        if (!currentAnim.Equals("SHOW_INFO"))
        {
            anim.clip = anim.GetClip("SHOW_INFO");
            anim.Play();
            currentAnim = "SHOW_INFO";
        }
    }

    public void Hide()
    {
        if (!currentAnim.Equals("HIDE_INFO"))
        {
            anim.clip = anim.GetClip("HIDE_INFO");
            anim.Play();
            currentAnim = "HIDE_INFO";
        }
    }

    private void editNickName(string text)
    {
        SingletonBehaviour<AccountManager>.getInstance().UpdateNickname(text, (HttpMessage.EditNickNameResult result) =>
            {
                // Only a non-zero errcode is reported, as a dialog with the text ErrorMessage
                // gives for it; success shows nothing here.
                if (result.errcode != 0)
                {
                    MessageDialog.Show("友情提示", ErrorMessage.GetContext(result.errcode), new Color(0.4f, 0.4f, 0.4f, 0.4f));
                }
            });
    }
}
