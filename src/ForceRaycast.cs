/*
 * Detects taps on a UI element through its own rectangle test, with no EventSystem involved;
 * ExtButton's OnTouchBegin and OnTouchEnd receive its messages. Only the first touch counts. A
 * press and a release are each tested where they happen, so a drag that ends outside the element
 * sends no OnTouchEnd.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hit-tests the Graphic's rectangle against the pointer each frame and sends
/// OnTouchBegin/OnTouchEnd to this GameObject. The mouse is read only while no finger touches, as
/// a phone reports a touch as the mouse too.
/// </summary>
public class ForceRaycast : MonoBehaviour {
	private Graphic graphic;

	private void Awake() {
		this.graphic = gameObject.GetComponent<Graphic>();
	}
	
	private void Update() {
		if(Input.touchCount == 0 && Input.GetMouseButtonDown(0)) {
			Vector3 vec = Input.mousePosition;
			if(this.isHit(vec.x, vec.y)) {
				gameObject.SendMessage("OnTouchBegin", SendMessageOptions.DontRequireReceiver);
			}
		} else if(Input.touchCount == 0 && Input.GetMouseButtonUp(0)) {
			Vector3 vec = Input.mousePosition;
			if(this.isHit(vec.x, vec.y)) {
				gameObject.SendMessage("OnTouchEnd", SendMessageOptions.DontRequireReceiver);
			}
		}

		if(Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);
			Vector2 vec = touch.position;
			if(this.isHit(vec.x, vec.y)) {
				if(touch.phase == TouchPhase.Began) {
					gameObject.SendMessage("OnTouchBegin", SendMessageOptions.DontRequireReceiver);
				} else if(touch.phase == TouchPhase.Ended) {
					gameObject.SendMessage("OnTouchEnd", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	/// <summary>
	/// The point and the corners are both shifted by half the canvas pixel size and divided by
	/// scaleFactor. The result is the same as testing the raw position against corners 0
	/// (bottom-left) and 2 (top-right) read as screen pixels. Edges count as hits, and without a
	/// Graphic nothing hits.
	/// </summary>
	private bool isHit(float x, float y) {
		if(this.graphic == null) {
			return false;
		}

		float factor = this.graphic.canvas.scaleFactor;

		Vector2 point = new Vector2((x - this.graphic.canvas.pixelRect.width * 0.5f) / factor, 
		                            (y - this.graphic.canvas.pixelRect.height * 0.5f) / factor);

		Vector3[] vec = new Vector3[4];
		this.graphic.rectTransform.GetWorldCorners(vec);

		float left = (vec[0].x - this.graphic.canvas.pixelRect.width * 0.5f) / factor;
		float bottom = (vec[0].y - this.graphic.canvas.pixelRect.height * 0.5f) / factor;
		float right = (vec[2].x - this.graphic.canvas.pixelRect.width * 0.5f) / factor;
		float top = (vec[2].y - this.graphic.canvas.pixelRect.height * 0.5f) / factor;

		return (point.x >= left && point.x <= right && point.y >= bottom && point.y <= top);
	}
}
