/*
 * Supplies a fixed, inspector-set size to the shared rect layout. It re-applies that layout on
 * each rotation to portrait, and once at wake if already in either portrait orientation.
 */
using UnityEngine;

public class RectTransformPortrait : RectTransformLayout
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

        SingletonBehaviour<ScreenMonitor>.getInstance().onRotateToPortrait += onOrientationChanged;

        if (ScreenMonitor.Orientation == ScreenOrientation.Portrait || ScreenMonitor.Orientation == ScreenOrientation.PortraitUpsideDown)
        {
            onOrientationChanged();
        }
    }

    /// <summary>
    /// Unhooks from the singleton so its event keeps no reference to this destroyed component.
    /// </summary>
    protected void OnDestroy()
    {
        SingletonBehaviour<ScreenMonitor>.getInstance().onRotateToPortrait -= onOrientationChanged;
    }
}
