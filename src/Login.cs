/*
 * Runs the start-up login chain one step after another. A network check leads to loading the
 * server list and picking the first server. One second later, a config request runs, then platform
 * login. One second after that, the notification and game connections open, and a server login
 * follows. The TCP login reply either fails into a dialog or shows the progress bar and raises
 * onLogin, whose subscribers, along with AccountManager's load events, add and finish tasks on the
 * bar. When the bar reports finish, LoadingOK opens the shop and one promotional dialog and
 * removes this view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class Login : UIView
{
    [SerializeField]
    private UIProgressBar loading;
    [SerializeField]
    private Text version;

    [SerializeField]
    private RectTransform background;

    /// <summary>
    /// Starts as an empty lambda so it can be raised with no null check. Handlers get loadStart and
    /// loadEnd to count their own loading work on the bar.
    /// </summary>
    public static event Action<Action, Action> onLogin = (loadStart, loadEnd) => { };
    protected override void onCreate()
    {
        // These static subscriptions are undone in onDestroy, so a destroyed login view stops
        // getting login replies and load events.
        ResponsePack<TcpMessage.RecvLogin>.callBack += onServerLogin;
        AccountManager.onLoadStart += loadStart;
        AccountManager.onLoadEnd += loadEnd;

        base.onCreate();
        loading.gameObject.SetActive(false);
        version.text = string.Format("Build {0}.{1} ", SingletonBehaviour<NorvelinSDK>.getInstance().VersionName, SingletonBehaviour<NorvelinSDK>.getInstance().VersionCode);
        CheckNetwork();
    }

    private void CheckNetwork()
    {
        switch(Application.internetReachability)
        {
            // Retry runs the whole check again; cancel quits the application.
            case NetworkReachability.NotReachable:
                MessageDialog.Show(
                    "友情提示",
                    "当前网络不可用，请检查您的网络设置",
                    new Color(0.4f, 0.4f, 0.4f, 0.4f),
                    () => CheckNetwork(),
                    () => Application.Quit(),
                    MessageDialog.DialogStyle.RetryCancel
                );
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                // Carrier and LAN connections are treated alike, and both go on to load the server
                // list.
                SingletonBehaviour<ServerList>.getInstance().Load(() => onServerLoaded());
                break;
        }
    }

    private void onServerLoaded()
    {
        SingletonBehaviour<ServerList>.getInstance().SelectServer(0);
        // LoadingOK runs once the progress bar reports that all added tasks are finished.
        loading.onFinish += LoadingOK;
        StartCoroutine(BackLogin());
    }

    protected override void onDestroy()
    {
        ResponsePack<TcpMessage.RecvLogin>.callBack -= onServerLogin;
        AccountManager.onLoadStart -= loadStart;
        AccountManager.onLoadEnd -= loadEnd;

        base.onDestroy();
    }

    /// <summary>
    /// On failure, the redirect request supplies the dialog text when its errcode is 0; otherwise a
    /// fixed failure text is used. Retry closes the connection, logs out and reloads the Start
    /// scene instead of reconnecting in place.
    /// </summary>
    private void onNetworkReady(bool ready)
    {
        Debug.Log("onNetworkReady " + ready);
        if (ready)
        {
            SingletonBehaviour<AccountManager>.getInstance().LoginServer();
        }
        else
        {
            SingletonBehaviour<HttpRequest>.getInstance().Request(new HttpMessage.RedirectRequest(), (HttpMessage.RedirectResult result) =>
            {
                string context = result.errcode == 0 ? result.txt : "网络连接失败。";
                MessageDialog.Show(
                    "友情提示",
                    context,
                    new Color(0.4f, 0.4f, 0.4f, 0.4f),
                    () => {
                        SingletonBehaviour<NetworkManager>.getInstance().Close();
                        SingletonBehaviour<AccountManager>.getInstance().Logout();
                        SceneManager.LoadScene("Start");
                    },
                    () => Application.Quit(),
                    MessageDialog.DialogStyle.RetryCancel
                );
            });
        }
    }

    /// <summary>
    /// Waits one second, then opens the notification connection and the game connection. The game
    /// connection's readiness goes to onNetworkReady.
    /// </summary>
    IEnumerator StartInternet()
    {
        yield return new WaitForSeconds(1);
        SingletonBehaviour<NotificationServices>.getInstance().Connect();
        SingletonBehaviour<NetworkManager>.getInstance().Connect((ready) => onNetworkReady(ready));
    }

    IEnumerator BackLogin()
    {
        yield return new WaitForSeconds(1);
        AutoLogin();
    }

    private void onLoginResult(int errcode)
    {
        // Any non-zero config, platform or server login code gives the same retry dialog. Confirm
        // runs the whole AutoLogin again, config request included.
        if (errcode != 0)
        {
            MessageDialog.Show(
                "友情提示",
                "登录失败，按确定重试。",
                new Color(0.4f, 0.4f, 0.4f, 0.4f),
                () => AutoLogin(),
                () => Application.Quit(),
                MessageDialog.DialogStyle.ConfirmCancel
            );
        }
        else
        {
            // Only a zero code moves on, to opening the connections after a one-second wait.
            StartCoroutine(StartInternet());
        }
    }

    public void AutoLogin()
    {
        ConfigRequest request = new ConfigRequest();
        request.type = 1;
        SingletonBehaviour<HttpRequest>.getInstance().Request(request, (HttpMessage.ConfigResult result) =>
        {
            // A failed config request gives the retry dialog.
            if (result.errcode == 0)
            {
                // The config result is stored on AccountManager before platform login starts.
                SingletonBehaviour<AccountManager>.getInstance().config = result;
                SingletonBehaviour<AccountManager>.getInstance().LoginPlatform(true, (errcode) => onLoginResult(errcode));
            }
            else
            {
                onLoginResult(result.errcode);
            }
        });
    }

    /// <summary>
    /// Handles the TCP login reply. Zero starts loading, maintenance shows a dialog that only
    /// quits, and a version-too-low reply offers a fixed web page or an upgrade using the reply's
    /// url. Any other code goes to the shared retry dialog.
    /// </summary>
    private void onServerLogin(TcpMessage.RecvLogin result)
    {
        if (result.result == 0)
        {
            loading.gameObject.SetActive(true);
            // The progress bar becomes visible first, so tasks added by onLogin handlers show on
            // it.
            onLogin(loadStart, loadEnd);
        }
        else if (result.result == (int)HttpCode.IN_MAINTENANCE)
        {
            MessageDialog.Show(
                "友情提示",
                ErrorMessage.GetContext(result.result),
                new Color(0.4f, 0.4f, 0.4f, 0.4f),
                () =>
                {
                    Application.Quit();
                },
                null,
                MessageDialog.DialogStyle.Confirm
            );
        }
        else if (result.result == (int)HttpCode.VERSION_EXCEED)
        {
            MessageDialog.Show(
                "APP版本过低",
                ErrorMessage.GetContext(result.result),
                new Color(0.4f, 0.4f, 0.4f, 0.4f),
                () => Application.OpenURL("http://www.clawgame.example/catchDoll/newIndex.html?tdsourcetag=s_pcqq_aiomsg"),
                () => SingletonBehaviour<NorvelinSDK>.getInstance().Upgrade(result.url),
                MessageDialog.DialogStyle.OfficialCancel
            );
        }
        else
        {
            onLoginResult(result.result);
        }
    }

    /// <summary>
    /// Each loadStart adds one task to the bar, and each loadEnd finishes one; the bar's onFinish
    /// then triggers LoadingOK.
    /// </summary>
    void loadStart()
    {
        loading.AddTask();
    }

    void loadEnd()
    {
        loading.FinishTask();
    }

    /// <summary>
    /// Exactly one dialog follows entry to the lobby: the week card if one was received today, else
    /// the limited purchase if it can be bought and is not owned, else the advertisement.
    /// </summary>
    void LoadingOK()
    {
        SingletonBehaviour<AudioManager>.getInstance().EnterLobby();
        UIRoot.Root.AddView("UI/U_Shop", Vector3.zero, Vector3.one, Quaternion.identity);
        if (SingletonBehaviour<CardManager>.getInstance().TodayGetNewbieWeekCard != null)
        {
            NewbieWeekCardDialog.Show();
        }
        else if (SingletonBehaviour<CardManager>.getInstance().CanBuyNewbieWeekCard && !SingletonBehaviour<CardManager>.getInstance().HasNewbieWeekCard)
        {
            NewbieLimitBuyDialog.Show();
        }
        else
        {
            AdvDialog.Show();
        }

        RemoveView();
    }
}
