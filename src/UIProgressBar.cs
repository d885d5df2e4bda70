/*
 * Shows the progress of counted tasks as an image fill that catches up smoothly, with a highlight
 * marker riding at the fill's edge. FinishTask sets the target fraction, Update moves the fill
 * toward it, and onFinish fires once the fill is full.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProgressBar : MonoBehaviour {

	[SerializeField] private Image foreground;
	[SerializeField] private RectTransform highLight;

	public OnFinish onFinish = delegate () {};

	private float progress;
	[SerializeField] private float taskCount = 1f;
	[SerializeField] private float finishCount = 1f;

	void Awake()
	{
		// Starts at 1 percent instead of 0 so that a sliver is visible.
		foreground.fillAmount = 0.01f;
		highLight.anchoredPosition = new Vector2(((RectTransform)foreground.transform).rect.width * foreground.fillAmount, highLight.anchoredPosition.y);
	}

	// Update is called once per frame
	void Update () {
		// Fills at 0.2 per second and never goes beyond the current target.
		if (foreground.fillAmount < progress) foreground.fillAmount = Mathf.Clamp(foreground.fillAmount + Time.deltaTime * 0.2f, 0f, progress);
		if (foreground.fillAmount >= 1.0f)
		{
			// Called on every frame while the fill stays at or above 1.
			onFinish();
		}
		highLight.anchoredPosition = new Vector2 (((RectTransform)foreground.transform).rect.width * foreground.fillAmount, highLight.anchoredPosition.y);
	}

	public void AddTask()
	{
		taskCount += 1.0f;
	}

	public void FinishTask()
	{
		finishCount += 1.0f;
		// Both counts start at 1 by default. For example, three AddTask calls make taskCount 4,
		// and two FinishTask calls then make progress 3/4 = 0.75.
		progress = finishCount / taskCount;
	}
}
