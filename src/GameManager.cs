using UnityEngine;

/// <summary>
/// The game's settings from the inspector (ids, app keys, countdowns) and the machine the player
/// is in; sends the claw commands for that machine.
/// </summary>
public class GameManager : SingletonBehaviour<GameManager>
{
    [SerializeField]
    private int gameId;
    [SerializeField]
    private string wxAppId = string.Empty;
    [SerializeField]
    private string wxAppSecret = string.Empty;
    [SerializeField]
    private int countdownTime = 3;
    [SerializeField]
    private int gameTime = 30;

    private long currentGame;
    private GameController.ControlType lastMove = GameController.ControlType.Stop;

    public int GameId { get { return gameId; } }
    public string WxAppId { get { return wxAppId; } }
    public string WxAppSecret { get { return wxAppSecret; } }
    public int CountdownTime { get { return countdownTime; } }
    public int GameTime { get { return gameTime; } }

    /// <summary>
    /// 0 when the player is in no machine.
    /// </summary>
    public long CurrentGame { get { return currentGame; } }

    public void EnterShop(long shopid)
    {
        currentGame = shopid;
    }

    /// <summary>
    /// Catch sends 1007, Stop sends 1006 for the last move, and every other command starts a move
    /// (1005).
    /// </summary>
    public void SendCommand(GameController.ControlType cmd)
    {
        string no = currentGame.ToString();
        if (cmd == GameController.ControlType.Catch)
        {
            TcpRequest.getInstance().Send(new TcpMessage.CatchDollRequest { no = no });
        }
        else if (cmd == GameController.ControlType.Stop)
        {
            TcpRequest.getInstance().Send(new TcpMessage.StopMoveRequest { no = no, cmd = lastMove.ToString() });
        }
        else
        {
            lastMove = cmd;
            TcpRequest.getInstance().Send(new TcpMessage.StartMoveRequest { no = no, cmd = cmd.ToString() });
        }
    }
}
