/*
 * Disables its button for timeCount seconds after a click and shows the remaining whole seconds in
 * timeLabel; the component stays enabled only during that countdown.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CountDownButton : MonoBehaviour {
	private Button btn;
	[SerializeField] private Text timeLabel;
	private float time;

	[SerializeField] private float timeCount = 60.0f;

	private void Awake() {
		this.btn = gameObject.GetComponent<Button>();

		this.enabled = false;
		this.timeLabel.enabled = false;
	}

	public void OnButtonClick() {
		this.time = this.timeCount;

		this.enabled = true;
		this.btn.interactable = false;

		this.timeLabel.enabled = true;
		// Adding 0.999 before truncating rounds up, so 59.2 shows 60 and 59.0 shows 59.
		this.timeLabel.text = string.Format("{0:D2}", (int)(this.time + 0.999f));
	}

	private void Update() {
		this.time -= Time.deltaTime;

		if(this.time > 0.0f) {
			this.timeLabel.text = string.Format("{0:D2}", (int)(this.time + 0.999f));
		} else {
			this.timeLabel.enabled = false;
			this.btn.interactable = true;

			this.enabled = false;
		}
	}
}
