/*
 * A text that moves left at speed pixels per second and raises onLightLeave while it is entirely
 * left of x = 0. Anchor gives the position where the following text should start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Text))]
public class UIScrollLight : UIView
{
	public event Action<UIScrollLight> onLightLeave = delegate(UIScrollLight light) {};

	private Text content;

	[SerializeField] private float speed = 100f;

	public Vector3 Anchor
	{
		get{
			// The right end of the text plus a 200-pixel gap.
			return this.content.transform.localPosition + new Vector3(this.content.preferredWidth + 200f, 0f, 0f);
		}
	}

	public string Content
	{
		set{ this.content.text = value; }
		get{ return this.content.text; }
	}

	protected override void onCreate ()
	{
		base.onCreate ();
		// Content and Anchor rely on this lookup, so they can be used only after onCreate.
		this.content = this.gameObject.GetComponent<Text> ();
	}

	void Update()
	{
		RectTransform rtrans = transform as RectTransform;
		rtrans.anchoredPosition3D += new Vector3 (-this.speed * Time.deltaTime, 0f, 0f);

		// This stays true after the text has left, so the event repeats each frame until a
		// listener removes the light.
		if (rtrans.anchoredPosition3D.x + this.content.preferredWidth < 0f)
		{
			this.onLightLeave (this);
		}
	}
}
