using System;

/// <summary>
/// Platforms 4 to 6 (QQ, Weibo, Ali): the account SDK does not sign in with them, so no game
/// server path exists for them; their login and bind report the failed-authorization code.
/// </summary>
public partial class AccountManager
{
    private void QQLogin(String id, String token, Action<Int32> callback) { NotSupported(callback); }
    private void WeiboLogin(String id, String token, Action<Int32> callback) { NotSupported(callback); }
    private void AliLogin(String id, String token, Action<Int32> callback) { NotSupported(callback); }
    private void QQBind(String id, String token, Action<Int32> callback) { NotSupported(callback); }
    private void WeiboBind(String id, String token, Action<Int32> callback) { NotSupported(callback); }
    private void AliBind(String id, String token, Action<Int32> callback) { NotSupported(callback); }

    private void NotSupported(Action<Int32> callback)
    {
        if (callback != null)
        {
            callback(502);
        }
    }
}
