/*
 * Keeps a ticker of at least two scrolling notices running. Each new notice is spawned after the
 * last one and is removed and destroyed once it scrolls out of view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIScrollLightRoot : UIView
{
	[SerializeField] private float width = 0f;

	private List<UIScrollLight> lights = new List<UIScrollLight>();

	private void AppendNotification(string text)
	{
		var view = this.AddView("UI/U_ScrollLight", Vector3.zero, Vector3.one, Quaternion.identity);
		var light = view.GetComponent<UIScrollLight> ();
		if (this.lights.Count > 0)
		{
			var prev = this.lights [this.lights.Count - 1];
			var anchor = prev.Anchor;
			// A new notice starts after the previous one or at the right edge width, whichever is
			// further right. For example, an anchor of 900 stays 900 when width is 800.
			anchor.x = Mathf.Max (anchor.x, this.width);
			light.transform.localPosition = anchor;
		}
		else
		{
			light.transform.localPosition = new Vector3 (this.width, 0f, 0f);
		}
		light.onLightLeave += this.onLightLeave;
		light.Content = text;

		this.lights.Add (light);
	}

	private void onLightLeave(UIScrollLight light)
	{
		light.onLightLeave -= this.onLightLeave;
		this.lights.Remove (light);
		Destroy (light.gameObject);
	}

	void Update()
	{
		if (this.lights.Count < 2)
		{
			// Removing a notice that has left drops the count, and a new one is appended on the
			// next frame.
			this.AppendNotification (NotifyManager.getInstance().NextMessage);
		}
	}
}
