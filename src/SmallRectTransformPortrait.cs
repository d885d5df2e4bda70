using UnityEngine;

/// <summary>
/// Portrait layout that only takes effect at the SMALL portrait level; the fixed size is used on
/// axes whose anchors are collapsed.
/// </summary>
[RequireComponent(typeof(LodPortrait))]
public class SmallRectTransformPortrait : RectTransformLayout
{
    private LodPortrait lod;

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

        lod = gameObject.GetComponent<LodPortrait>();

        SingletonBehaviour<ScreenMonitor>.getInstance().onRotateToPortrait += onOrientationChanged;

        if (ScreenMonitor.Orientation == ScreenOrientation.Portrait || ScreenMonitor.Orientation == ScreenOrientation.PortraitUpsideDown)
        {
            onOrientationChanged();
        }
    }

    protected override void onOrientationChanged()
    {
        // Other levels leave the rect untouched, keeping whatever layout that level set.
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
