/*
 * A Text that also sets its LayoutElement's preferred height to whichever is larger, the
 * orientation's configured height minus BounsHeight or the text's own preferred height. For
 * example, in landscape with 120, 20 and a text height of 80, the preferred height is 100.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class UIAutoSizeText : Text {
	private LayoutElement layout;

	[SerializeField] private int landScapeHeight;
	[SerializeField] private int portraitHeight;
	private int bounsHeight;

	public int BounsHeight{
		set{ bounsHeight = value; }
	}

	protected override void Awake ()
	{
		base.Awake ();
		// The LayoutElement is guaranteed by RequireComponent and is cached here for the layout
		// pass.
		layout = gameObject.GetComponent<LayoutElement>();
	}

	public override void CalculateLayoutInputVertical ()
	{
		base.CalculateLayoutInputVertical ();
		// Orientations other than the four listed leave the preferred height as it was.
		switch (ScreenMonitor.Orientation) {
		case ScreenOrientation.LandscapeLeft:
		case ScreenOrientation.LandscapeRight:
			layout.preferredHeight = System.Math.Max (landScapeHeight-bounsHeight, preferredHeight);
			break;
		case ScreenOrientation.Portrait:
		case ScreenOrientation.PortraitUpsideDown:
			layout.preferredHeight = System.Math.Max (portraitHeight-bounsHeight, preferredHeight);
			break;
		}
	}
}
