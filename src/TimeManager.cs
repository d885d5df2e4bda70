/*
 * Holds a clock that is set from the server's login date and advanced by frame time; getDelta
 * returns a timestamp minus that clock.
 */
using UnityEngine;
using System;

public class TimeManager : SingletonBehaviour<TimeManager> {

	DateTime current = DateTime.Now;

	protected override void Awake () {
		ResponsePack<TcpMessage.RecvLogin>.callBack += onLogin;
		base.Awake ();
	}

	void Update () {
		current = current.AddSeconds(Time.deltaTime);
	}

	void onLogin(TcpMessage.RecvLogin result) {
		if (result.result == 0)
			current = DateTime.Parse(result.date);
	}

	public TimeSpan getDelta(DateTime stamp) {
		return stamp - current;
	}
}
