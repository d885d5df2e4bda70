/*
 * Each frame rotates this object to match WebVideoManager's connection: 0 upright, 1 turned -90°
 * about z; any other ID leaves it as it is.
 */
using UnityEngine;

public class CameraMonitor : MonoBehaviour {
	private void Update() {
		switch(SingletonBehaviour<WebVideoManager>.getInstance().ConnectionID) {
			case 0:
				transform.localRotation = Quaternion.Euler(0, 0, 0);
				break;
			case 1:
				transform.localRotation = Quaternion.Euler(0, 0, -90);
				break;
		}
	}
}
