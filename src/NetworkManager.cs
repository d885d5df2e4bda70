/*
 * Keeps one TCP connection at a time. The connect task and the reader thread reach the fields only
 * through Post, and Update runs those queued actions on the main thread. Close bumps a session
 * counter, and each queued action checks the session it was made for, so late results from a
 * closed socket do nothing. Once a stream exists, Update sends a ping at each interval and then
 * writes whatever TcpRequest has buffered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// The game's TCP connection to the current server: a send pump that drains TcpRequest, a receive
/// thread that feeds TcpResponse on the main loop, the ping heartbeat, and the maintenance flag
/// from the server's broadcast. Socket failures reach the scripts through
/// TcpResponse.RaiseSocketError.
/// </summary>
public class NetworkManager : SingletonBehaviour<NetworkManager>
{
    [SerializeField]
    private float pingInterval = 5f;

    private TcpClient client;
    private NetworkStream stream;
    private int session;
    private float nextPing;
    private bool isMaintain;
    /// <summary>
    /// Reused on every drain, and Update writes only the byte count that getBuffer returns.
    /// </summary>
    private readonly byte[] sendBuffer = new byte[70000];
    /// <summary>
    /// Every use of the queue locks it, because the connect continuation and the reader thread
    /// enqueue while Update dequeues.
    /// </summary>
    private readonly Queue<Action> mainLoop = new Queue<Action>();

    public bool IsMaintain
    {
        get { return isMaintain; }
    }

    protected override void Awake()
    {
        ResponsePack<TcpMessage.RecvBroadcastMaintain>.callBack += onMaintain;
        base.Awake();
    }

    void onMaintain(TcpMessage.RecvBroadcastMaintain result)
    {
        // The broadcast carries no body; receiving it is the notice.
        isMaintain = true;
    }

    public void Connect(Action<bool> onReady)
    {
        // Closing first bumps the session, so anything still queued for the old socket is dropped.
        Close();
        ServerList.ServerInfo server = SingletonBehaviour<ServerList>.getInstance().CurrentServer;
        TcpClient tcp = new TcpClient();
        client = tcp;
        // The session this attempt belongs to; if Close or another Connect runs first, the result
        // is dropped and onReady is not called.
        int current = session;
        tcp.ConnectAsync(server.Host, server.Port).ContinueWith(task =>
        {
            // The continuation runs off the main thread, so it only works out the outcome and
            // posts the rest.
            bool ready = !task.IsFaulted && !task.IsCanceled && tcp.Connected;
            Post(() =>
            {
                if (current != session)
                    return;
                if (ready)
                {
                    stream = tcp.GetStream();
                    nextPing = Time.time + pingInterval;
                    // The reader blocks on Read, so it gets its own background thread, which does
                    // not keep the process alive; it also keeps its session number for its posts.
                    Thread reader = new Thread(() => Receive(tcp.GetStream(), current));
                    reader.IsBackground = true;
                    reader.Start();
                }
                else
                {
                    client = null;
                }
                if (onReady != null)
                    onReady(ready);
            });
        });
    }

    public void Close()
    {
        // Bumping the session cancels every pending connect, read and failure from the old socket.
        session++;
        if (client != null)
        {
            client.Close();
        }
        client = null;
        stream = null;
        lock (mainLoop)
        {
            mainLoop.Clear();
        }
        // Queued outgoing frames and any partly received data go away with the socket.
        TcpRequest.getInstance().Clear();
        TcpResponse.getInstance().Clear();
    }

    public void ForceSend(byte[] data)
    {
        if (stream == null)
            return;
        // Writes at once, ahead of anything waiting in TcpRequest.
        Write(data, data.Length);
    }

    private void Write(byte[] data, int length)
    {
        try
        {
            stream.Write(data, 0, length);
        }
        catch (Exception ex)
        {
            Fail(ex, session);
        }
    }

    private void Receive(NetworkStream input, int current)
    {
        byte[] buffer = new byte[8192];
        try
        {
            int n;
            while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                // The bytes are copied because the next Read reuses buffer before the queued
                // action runs.
                byte[] data = new byte[n];
                Buffer.BlockCopy(buffer, 0, data, 0, n);
                Post(() =>
                {
                    if (current == session)
                        TcpResponse.getInstance().recvBuffer(data, 0, data.Length);
                });
            }
            // A Read that returns 0 means the server closed the connection, and it is reported
            // like any other failure.
            Fail(new IOException("The server closed the connection."), current);
        }
        catch (Exception ex)
        {
            Fail(ex, current);
        }
    }

    private void Fail(Exception ex, int current)
    {
        Post(() =>
        {
            // Only the first failure of a session acts, because the Close it calls bumps the
            // session and later failures are then ignored.
            if (current != session)
                return;
            Close();
            TcpResponse.getInstance().RaiseSocketError(ex);
        });
    }

    private void Post(Action action)
    {
        lock (mainLoop)
        {
            mainLoop.Enqueue(action);
        }
    }

    void Update()
    {
        // The lock is held only while dequeuing, so the action runs without blocking the other
        // threads' Post.
        while (true)
        {
            Action action;
            lock (mainLoop)
            {
                if (mainLoop.Count == 0)
                    break;
                action = mainLoop.Dequeue();
            }
            action();
        }
        // stream is set only after a connect succeeds, so no ping or request goes out before that
        // or after Close.
        if (stream == null)
            return;
        if (Time.time >= nextPing)
        {
            nextPing = Time.time + pingInterval;
            TcpRequest.getInstance().Send(new TcpMessage.PingRequest { timestamp = DateTime.Now.Ticks.ToString() });
        }
        int end;
        // Sends batch after batch until getBuffer reports nothing left or the stream has gone.
        while (stream != null && (end = TcpRequest.getInstance().getBuffer(sendBuffer, 0)) > 0)
        {
            Write(sendBuffer, end);
        }
    }
}
