/*
 * Counts down a given number of seconds on a GameObject by adding itself as a component. It calls
 * back every frame with the time left and whether it has ended. After the final call it clears the
 * callback and destroys itself.
 */
using System;
using UnityEngine;

public class UICountdown : MonoBehaviour
{
	public Action<float, bool> onTimeTick;

	private float lifeTime;

	public static void Countdown(GameObject go, float time, Action<float, bool> onTimeTick)
	{
		UICountdown countdown = go.AddComponent<UICountdown> ();
		countdown.lifeTime = time;
		countdown.onTimeTick += onTimeTick;
	}

	void Update()
	{
		lifeTime -= Time.deltaTime;
		// The remaining time can drop below zero on the last frame. For example, 2 s at 0.5 s per
		// frame ticks 1.5, 1, 0.5 and then 0 with end set to true.
		bool end = lifeTime <= 0f;
		if (onTimeTick != null) onTimeTick (lifeTime, end);
		if (end)
		{
			onTimeTick = null;
			Destroy(this);
		}
	}
}
