/*
 * Holds a HorizontalLayoutGroup reference plus separate v and h padding and spacing values. Its
 * lifecycle overrides only pass through to UIView.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHorizontalLayoutGroup : UIView {

	[SerializeField] private HorizontalLayoutGroup group;
	[SerializeField] private RectOffset vPadding;
	[SerializeField] private float vSpacing;
	[SerializeField] private RectOffset hPadding;
	[SerializeField] private float hSpacing;

	protected override void onCreate ()
	{
		base.onCreate ();
	}

	protected override void onDestroy ()
	{
		base.onDestroy ();
	}
}
