/*
 * Watches the first touch and the left mouse button for horizontal swipes over the stage
 * rectangle. Once enough swipes build up, it fires onGesture with the last press-to-release
 * vector. A swipe counts when it is released inside the stage after moving more than a third of
 * UICanvas.Width horizontally. The count drains at 0.33 per second, so swipes must come close
 * together.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class GestureEvent : UnityEvent<Vector2> {}

public class Gesture : MonoBehaviour {
	[SerializeField] private RectTransform stage;
	[SerializeField] private GestureEvent onGesture;

	/// <summary>
	/// Number of swipes needed within the drain window before onGesture fires.
	/// </summary>
	[SerializeField] private int raiseCount = 1;
	private float moveCount = 0;
	private Vector2 dir = Vector2.zero;

	private Vector2 startPos = Vector2.zero;

	private bool active;

	private void Start () {
		this.active = false;
	}
	
	private void Update () {
		if(this.moveCount > 0.0f) {
			this.moveCount -= Time.deltaTime * 0.33f;
		}

		if(Input.touchCount >= 1) {
			Touch touch = Input.GetTouch(0);
			if(touch.phase == TouchPhase.Began) {
				float factor = UICanvas.scaleFactor;

				this.startPos = touch.position;

				Vector3[] vecs = new Vector3[] {Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero};	
				this.stage.GetWorldCorners(vecs);
				Rect rect = Rect.MinMaxRect(vecs[0].x, vecs[0].y, vecs[2].x, vecs[2].y);

				// Only a touch that begins inside the stage is tracked to its end.
				this.active = rect.Contains(this.startPos);
			} else if(touch.phase == TouchPhase.Ended && this.active) {
				float factor = UICanvas.scaleFactor;

				Vector2 pos = touch.position;

				Vector3[] vecs = new Vector3[] {Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero};	
				this.stage.GetWorldCorners(vecs);
				Rect rect = Rect.MinMaxRect(vecs[0].x, vecs[0].y, vecs[2].x, vecs[2].y);

				bool bIsIn = rect.Contains(pos);
				if(bIsIn && Mathf.Abs(pos.x - this.startPos.x) > UICanvas.Width * 0.33f) {
					// Taking the ceiling after adding one makes any leftover count worth a full
					// swipe. With raiseCount 2, a first swipe sets 1, which drains to about 0.7
					// after a second; a second swipe then gives ceil(1.7) = 2 and fires.
					this.moveCount = Mathf.CeilToInt(this.moveCount + 1.0f);	
				}

				this.dir = pos - this.startPos;
				this.startPos = pos;

				this.active = false;
			}
		}

		if(Input.GetMouseButtonDown(0)) {
			float factor = UICanvas.scaleFactor;

			this.startPos = (Vector2)Input.mousePosition;

			Vector3[] vecs = new Vector3[] {Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero};	
			this.stage.GetWorldCorners(vecs);
			Rect rect = Rect.MinMaxRect(vecs[0].x, vecs[0].y, vecs[2].x, vecs[2].y);

			this.active = rect.Contains(this.startPos);

		} else if(Input.GetMouseButtonUp(0)) {
			float factor = UICanvas.scaleFactor;

			Vector2 pos = (Vector2)Input.mousePosition;

			Vector3[] vecs = new Vector3[] {Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero};	
			this.stage.GetWorldCorners(vecs);
			Rect rect = Rect.MinMaxRect(vecs[0].x, vecs[0].y, vecs[2].x, vecs[2].y);

			bool bIsIn = rect.Contains(pos);
			if(bIsIn && Mathf.Abs(pos.x - this.startPos.x) > UICanvas.Width * 0.33f) {
				this.moveCount = Mathf.CeilToInt(this.moveCount + 1.0f);	
			}

			// dir and startPos update on every release, whether or not it qualifies as a swipe.
			this.dir = pos - this.startPos;
			this.startPos = pos;

			this.active = false;
		}

		if(this.moveCount >= this.raiseCount) {
			this.moveCount = 0.0f;

			if(this.onGesture != null) {
				this.onGesture.Invoke(this.dir);
			}
		}
	}
}
