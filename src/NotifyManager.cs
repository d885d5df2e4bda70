/*
 * Keeps a queue of broadcast texts to be shown in turn. Each catch broadcast from the socket adds
 * a message built from the catcher's nickname and the item name. NextMessage takes messages from
 * the front and falls back to defaultMsg when the queue is empty.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class NotifyManager : SingletonBehaviour<NotifyManager>
{
    [SerializeField] private List<string> msgQueue = new List<string>();
    [SerializeField] private string defaultMsg = string.Empty;
    public string NextMessage
    {
        get
        {
            string msg = string.Empty;
            if (msgQueue.Count > 0)
            {
                msg = msgQueue[0];
                msgQueue.RemoveAt(0);
            }
            else{
                msg = defaultMsg;
            }
            return msg;
        }
    }

    protected override void Awake()
    {
        ResponsePack<TcpMessage.RecvBroadcastCatchDoll>.callBack += OnPlayerCatchDoll;
        base.Awake();
    }

    private void OnPlayerCatchDoll(TcpMessage.RecvBroadcastCatchDoll result)
    {
        ItemInfo info = ItemManager.getInstance()[result.model];
        // An unknown model gives an empty item name rather than failing.
        string msg = String.Format("恭喜玩家{0}获得{1}玩偶！", result.nickname, info != null ? info.name : String.Empty);
        if (AccountManager.getInstance().NickName.Equals(result.nickname))
        {
            // The local player's own catch goes ahead of queued messages about other players.
            msgQueue.Insert(0, msg);
        }
        else
        {
            msgQueue.Add(msg);
        }
    }
}
