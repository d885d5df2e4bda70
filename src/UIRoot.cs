/*
 * Acts as the root UI view, kept in a static instance that the constructor assigns. On creation it
 * subscribes to kick-off and socket-error messages and adds the login view, and it unsubscribes on
 * destruction. Each message opens a dialog that either quits or resets to the start scene.
 */
using UnityEngine;

public class UIRoot : UIView
{
    private UIRoot() { instance = this; }
    private static UIRoot instance = null;
    public static UIRoot Root
    {
        get { return instance; }
    }

    /// <summary>
    /// Returns the root transform's local scale as is.
    /// </summary>
    public Vector3 ScaleFactor
    {
        get { return transform.localScale; }
    }

    protected override void onCreate()
    {
        base.onCreate();
        // These are static callbacks, so onDestroy must remove the handlers to stop them from
        // reaching a destroyed view.
        ResponsePack<TcpMessage.RecvKickOff>.callBack += onKickOff;
        ResponsePack<TcpMessage.RaiseSocketError>.callBack += OnSocketError;
        AddView("UI/U_Login", Vector3.zero, Vector3.one, Quaternion.identity);
    }

    protected override void onDestroy()
    {
        base.onDestroy();
        ResponsePack<TcpMessage.RecvKickOff>.callBack -= onKickOff;
        ResponsePack<TcpMessage.RaiseSocketError>.callBack -= OnSocketError;
    }

    void OnSocketError(TcpMessage.RaiseSocketError result)
    {
        Debug.LogWarning(result.ex.Message + ": " + result.ex.GetType());
        // Retry closes the connection, logs out and reloads the Start scene; cancel quits the
        // application.
        MessageDialog.Show("友情提示",
            "网络连接异常。",
            new Color(0.4f, 0.4f, 0.4f, 0.4f),
            () =>
            {
                NetworkManager.getInstance().Close();
                AccountManager.getInstance().Logout();
                UnityEngine.SceneManagement.SceneManager.LoadScene("Start");
            }, () => { Application.Quit(); }, MessageDialog.DialogStyle.RetryCancel);
    }

    void onKickOff(TcpMessage.RecvKickOff result)
    {
        // The only button quits the application.
        MessageDialog.Show("友情提示",
            "账户在其他设备登录。",
            new Color(0.4f, 0.4f, 0.4f, 0.4f),
            () => { Application.Quit(); },
            null,
            MessageDialog.DialogStyle.Confirm);
    }
}
