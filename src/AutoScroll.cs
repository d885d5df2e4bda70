/*
 * Slides this RectTransform horizontally inside viewPort toward target at speed units per second.
 * ScrollTo and Scroll set a clamped target and re-enable the component, and Update disables it
 * once the target is reached.
 */
using UnityEngine;

public class AutoScroll : MonoBehaviour
{
	[SerializeField]
	RectTransform viewPort = null;

	[SerializeField]
	float target = 0;

	RectTransform self;

	[SerializeField]
	GameObject leftControl = null;

	[SerializeField]
	GameObject rightControl = null;

	[SerializeField]
	float speed = 100;

	void Start()
	{
		self = transform as RectTransform;
		target = self.anchoredPosition.x;
	}

	// Update is called once per frame
	void Update()
	{
		if (leftControl != null)
		{
			// A negative target means content is hidden past the left edge.
			leftControl.SetActive(target < 0);
		}

		if (rightControl != null)
		{
			rightControl.SetActive(target > viewPort.rect.width - self.rect.width);
		}

		var pos = self.anchoredPosition;
		var dist = target - pos.x;
		// Caps the step per frame so the movement is frame-rate independent.
		float maxDist = speed * Time.deltaTime;

		if (Mathf.Abs(dist) <= maxDist)
		{
			pos.x = target;
			enabled = false;
		}
		else
		{
			pos.x += dist > 0 ? maxDist : -maxDist;
		}

		self.anchoredPosition = pos;
	}

	public void ScrollTo(RectTransform trans)
	{
		if (self.rect.width <= viewPort.rect.width)
		{
			return;
		}

		//只能往自己的子rect上滚动
		if (!trans.IsChildOf(self))
		{
			return;
		}

		var minVal = 0;
		// The offset range runs from negative to zero, so maxVal is passed as the clamp minimum.
		// For example, with viewport 400 and content 1000 the range is -600..0.
		var maxVal = viewPort.rect.width - self.rect.width;
		var x = trans.anchoredPosition.x;
		// Centers the child in the viewport. A child at x=700 gives 200-700=-500.
		target = Mathf.Clamp(viewPort.rect.width / 2 - x, maxVal, minVal);
		enabled = true;
	}

	public void Scroll(float dist)
	{
		if (self.rect.width <= viewPort.rect.width)
		{
			return;
		}

		var minVal = 0;
		var maxVal = viewPort.rect.width - self.rect.width;
		target = Mathf.Clamp(target + dist, maxVal, minVal);
		enabled = true;
	}
}
