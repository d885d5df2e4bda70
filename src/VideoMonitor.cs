/*
 * Resizes its rect to the aspect ratio of a reported video size, through a LayoutElement if one is
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoMonitor : MonoBehaviour {

	[SerializeField] private LayoutElement layout;

	public void onVideoUpdate(float width, float height, int flag)
	{
		// A nonzero flag or a dimension below 1 is ignored.
		if (flag != 0 || width < 1f || height < 1f) return;
		
		Vector2 size = (transform as RectTransform).rect.size;
		// Keeps the current width. For example, a 720-wide rect showing 1280x720 video becomes 405
		// high.
		size.y = size.x * height / width;
		if (layout != null)
		{
			layout.minHeight = size.y;
			layout.preferredHeight = size.y;
		}
		else
		{
			(transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);		
		}
	}
}
