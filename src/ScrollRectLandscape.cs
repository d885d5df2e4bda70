/*
 * Applies the inspector-set scroll directions whenever the screen monitor reports a rotation to
 * landscape, and once at wake if already in either landscape orientation.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectLandscape : ScrollRectLayout
{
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
