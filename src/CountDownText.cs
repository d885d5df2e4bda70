using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class  CountDownText : MonoBehaviour {
	[SerializeField] private Text label;
	private float second = 0f;
	private bool started = false;

	public event Action onFinish = delegate() { };

	/// <summary>
	/// Placeholders take hours, minutes and seconds, each padded to two digits.
	/// </summary>
	[SerializeField] public string text = "将于{0:D2}:{1:D2}:{2:D2}后开启";

	public string Text {
		get { return this.label.text; }
		set { label.text = value; }
	}

	private void Awake() {
		label = gameObject.GetComponent<Text>();
		Debug.LogWarning(label);
		// Update waits for StartCount, which may come before this, so no countdown ends before
		// one starts.
		this.enabled = started;
	}

	/// <summary>
	/// Enables Update; a zero or negative value ends on the next frame.
	/// </summary>
	public void StartCount(long seconds) {
		this.second = seconds;
		this.started = true;
		this.enabled = true;
	}

	private void Update() {
		// Disabling first makes onFinish fire once per countdown, not every frame.
		if(second <= 0) {
			Text = string.Empty;
			this.enabled = false;
			this.onFinish();
		} else {
			second -= Time.deltaTime;
			// Example: 3725.4 seconds rounds to 3725, giving 1 hour, 2 minutes, 5 seconds.
			int roundSec = Mathf.RoundToInt(second);
			int hours = roundSec / 3600;
			int minute = (roundSec % 3600) / 60;
			int sec = roundSec % 60;

			Text = string.Format(text, hours, minute, sec);
		}
	}
}
