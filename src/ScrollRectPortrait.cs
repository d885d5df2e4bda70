/*
 * Applies the inspector-set scroll directions whenever the screen monitor reports a rotation to
 * portrait, and once at wake if already in either portrait orientation.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectPortrait : ScrollRectLayout
{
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
