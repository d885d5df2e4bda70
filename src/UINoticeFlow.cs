/*
 * Scrolls a text once from the right edge of its parent until it is fully off the left edge, then
 * destroys the object.
 */
using UnityEngine;

public class UINoticeFlow : MonoBehaviour {

	private RectTransform rTrans;
	private UnityEngine.UI.Text comp;

	private float time ;

	// Use this for initialization
	void Awake () {
		this.rTrans = this.transform as RectTransform;
		this.comp = this.gameObject.GetComponent<UnityEngine.UI.Text> ();
		this.time = 0f;
	}
	
	// Update is called once per frame
	void Update () {
		// Progress advances 0.25 per second, so a full pass takes about 4 seconds. The object is
		// removed at 0.99, about 3.96 s in.
		this.time += Time.deltaTime * 0.25f;
		float x = Mathf.Lerp ((this.transform.parent as RectTransform).rect.width, -this.comp.preferredWidth, this.time);
		this.rTrans.anchoredPosition = new Vector2 (x, this.rTrans.anchoredPosition.y);
		if (this.time >= 0.99f) {
			Destroy (this.gameObject);
		}
	}
}
