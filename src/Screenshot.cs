/*
 * Captures the rendered screen into a new RGB texture in a coroutine and hands it to an optional
 * callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class Screenshot : SingletonBehaviour<Screenshot> {

	[SerializeField] Texture frame;

	/// <summary>
	/// 取当前帧数据
	/// </summary>
	public void GetFrame(Action<Texture2D> callback) {
		StartCoroutine(SaveFrame(callback));
	}
	
	IEnumerator SaveFrame(Action<Texture2D> callback) {
		// Waiting for the end of the frame lets ReadPixels read the finished image.
		yield return new WaitForEndOfFrame();
		Rect rc = new Rect(0f, 0f, Screen.width, Screen.height);
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		texture.ReadPixels(rc, 0, 0);
		texture.Apply();
		frame = texture;

		if (callback != null) {
			callback(texture);
		}
	}
}
