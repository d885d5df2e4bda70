/*
 * Landscape scene root whose layout height snaps to one of three inspector heights based on the
 * screen's aspect. It re-applies on each rotation to landscape, and once at wake if already
 * landscape.
 */
using UnityEngine;

public class SceneLandscape : RectTransformLayout
{
    [SerializeField]
    private float width = 1920f;

    [SerializeField]
    [Tooltip("Screen Size @16:10.")]
    private float heightW = 1200f;

    [SerializeField]
    [Tooltip("Screen Size @16:9.")]
    private float heightH = 1080f;

    [SerializeField]
    [Tooltip("Screen Size @18.4:9, like iPhoneX.")]
    private float heightT = 956f;

    protected override Vector2 Size
    {
        get
        {
            // Scales the screen to the fixed width and picks the nearest preset height, using
            // midpoints as thresholds. With the defaults on a 2560x1440 screen: 1920/2560*1440 =
            // 1080, which is below the 1140 midpoint but at least 1018, so 1080 is used.
            float actualHeight = width / ScreenMonitor.Width * ScreenMonitor.Height;

            //16:10
            if (actualHeight >= (heightW + heightH) / 2f)
            {
                return new Vector2(width, heightW);
            }

            //16:9
            if (actualHeight >= (heightH + heightT) / 2f)
            {
                return new Vector2(width, heightH);
            }

            //18.4:9
            return new Vector2(width, heightT);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        SingletonBehaviour<ScreenMonitor>.getInstance().onRotateToLandscape += onOrientationChanged;

        if (ScreenMonitor.Orientation == ScreenOrientation.LandscapeLeft || ScreenMonitor.Orientation == ScreenOrientation.LandscapeRight)
        {
            onOrientationChanged();
        }
    }

    protected void OnDestroy()
    {
        SingletonBehaviour<ScreenMonitor>.getInstance().onRotateToLandscape -= onOrientationChanged;
    }
}
