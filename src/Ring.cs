/*
 * A UIView that destroys its own GameObject when AnimationEnd is called.
 */
using UnityEngine;

public class Ring : UIView {
	public void AnimationEnd() {
		GameObject.Destroy(gameObject);
	}
}
