/// <summary>
/// Keeps the event forecast that the server login carries.
/// </summary>
public class EventManager : SingletonBehaviour<EventManager>
{
    private string foreShow = string.Empty;

    public string ForeShow { get { return foreShow; } }

    protected override void Awake()
    {
        ResponsePack<TcpMessage.RecvLogin>.callBack += onLogin;
        base.Awake();
    }

    void onLogin(TcpMessage.RecvLogin result)
    {
        if (result.result == 0)
            foreShow = result.foreshow;
    }
}
