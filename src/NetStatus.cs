/*
 * Shows a warning icon when the connection looks poor. Two sources set it, and whichever wrote
 * last wins. PingConnect pings the current server's host and shows the icon if there is no reply
 * within 1000 ms or the reply takes over 50 ms; it then waits 5 s and repeats. onPing shows the
 * icon when a successful RecvPing's now minus its echoed timestamp exceeds 1500000, in whatever
 * units the server uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TcpMessage;
using UnityEngine;
using UnityEngine.UI;

public class NetStatus : UIView
{
    [SerializeField]
    private Image sprite = null;

	protected override void onCreate()
	{
		ResponsePack<RecvPing>.callBack += onPing;
		sprite.enabled = false;
		base.onCreate ();
        StartCoroutine(PingConnect());
	}

	protected override void onDestroy()
	{
		ResponsePack<RecvPing>.callBack -= onPing;
		base.onDestroy ();
	}

	private void onPing(RecvPing result)
	{
		if (result.result == (int)ERROR.SUCC)
		{
			long sendTime = Int64.Parse (result.timestamp);
			long recvTime = result.now;
			long delay = recvTime - sendTime;
			sprite.enabled = delay > 1500000;
		}
	}

	private IEnumerator PingConnect()
	{
		var svr = SingletonBehaviour<ServerList>.getInstance().CurrentServer;
        Ping ping = new Ping(svr.Host);
        var startTime = System.DateTime.Now;
        yield return new WaitUntil(() => {
            if (ping.isDone) return true;
            // Stops waiting after one second, so an unanswered ping counts as slow instead of
            // blocking the loop.
            if ((System.DateTime.Now - startTime).TotalMilliseconds >= 1000) return true;
            return false;
        });
        sprite.enabled = ping.isDone == false || ping.time > 50;
        ping.DestroyPing();
        yield return new WaitForSeconds(5);
        // Each round starts a new coroutine; the chain runs until the object is destroyed or
        // disabled.
        StartCoroutine(PingConnect());
	}
}
