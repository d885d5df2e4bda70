using UnityEngine;

/// <summary>
/// Applies the base status image only at the SMALL portrait level, so other detail
/// levels keep their own look.
/// </summary>
[RequireComponent(typeof(LodPortrait))]
public class SmallMultiStatusImagePortrait : LodMultiStatusImage
{
    private LodPortrait lod;

    /// <summary>
    /// Subscribes before the initial check so later rotations are caught; runs once now if already
    /// portrait, since no rotation event will fire for the current state.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        lod = gameObject.GetComponent<LodPortrait>();

        SingletonBehaviour<ScreenMonitor>.getInstance().onRotateToPortrait += onOrientationChanged;

        if (ScreenMonitor.Orientation == ScreenOrientation.Portrait || ScreenMonitor.Orientation == ScreenOrientation.PortraitUpsideDown)
        {
            onOrientationChanged();
        }
    }

    protected override void onOrientationChanged()
    {
        // Skips the re-layout at any other level; the subscription stays active so a later
        // rotation can still apply it.
        if (lod.Level == LodLayout.LOD.SMALL)
        {
            base.onOrientationChanged();
        }
    }

    protected void OnDestroy()
    {
        SingletonBehaviour<ScreenMonitor>.getInstance().onRotateToPortrait -= onOrientationChanged;
    }
}
