/*
 * Portrait scene root whose layout height snaps to one of three inspector heights based on the
 * screen's aspect. It re-applies on each rotation to portrait, and once at wake if already
 * portrait.
 */
using UnityEngine;

public class ScenePortrait : RectTransformLayout
{
    [SerializeField]
    private float width = 1080f;

    [SerializeField]
    [Tooltip("Screen Size @16:10.")]
    private float heightW = 1728f;

    [SerializeField]
    [Tooltip("Screen Size @16:9.")]
    private float heightH = 1920f;

    [SerializeField]
    [Tooltip("Screen Size @18.4:9, like iPhoneX.")]
    private float heightT = 2168f;

    protected override Vector2 Size
    {
        get
        {
            // Scales the screen to the fixed width and takes the closest preset, tallest first.
            // With the defaults on a 1125x2436 screen: 1080/1125*2436 ≈ 2338.6, which is at least
            // the 2044 midpoint, so 2168 is used; below 1824 falls to 1728.
            float actualHeight = width / ScreenMonitor.Width * ScreenMonitor.Height;

            //18.4:9, like iPhone X.
            if (actualHeight >= (heightT + heightH) / 2f)
            {
                return new Vector2(width, heightT);
            }

            //16:9.
            if (actualHeight >= (heightH + heightW) / 2f)
            {
                return new Vector2(width, heightH);
            }

            //16:10.
            return new Vector2(width, heightW);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        SingletonBehaviour<ScreenMonitor>.getInstance().onRotateToPortrait += onOrientationChanged;

        if (ScreenMonitor.Orientation == ScreenOrientation.Portrait || ScreenMonitor.Orientation == ScreenOrientation.PortraitUpsideDown)
        {
            onOrientationChanged();
        }
    }

    protected void OnDestroy()
    {
        SingletonBehaviour<ScreenMonitor>.getInstance().onRotateToPortrait -= onOrientationChanged;
    }
}
