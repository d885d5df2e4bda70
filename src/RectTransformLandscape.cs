/*
 * Supplies a fixed, inspector-set size to the shared rect layout. It re-applies that layout
 * whenever the screen monitor reports a rotation to landscape.
 */
using UnityEngine;

public class RectTransformLandscape : RectTransformLayout
{
    [SerializeField]
    protected Vector2 size = Vector2.zero;
    protected override Vector2 Size
    {
        get
        {
            return size;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        SingletonBehaviour<ScreenMonitor>.getInstance().onRotateToLandscape += onOrientationChanged;

        // Applies the layout immediately when woken in either landscape orientation; otherwise it
        // waits for the rotation event.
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
