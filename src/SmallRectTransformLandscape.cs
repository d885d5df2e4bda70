using UnityEngine;

/// <summary>
/// Landscape layout that only takes effect at the SMALL landscape level; the fixed size is used
/// on axes whose anchors are collapsed.
/// </summary>
[RequireComponent(typeof(LodLandscape))]
public class SmallRectTransformLandscape : RectTransformLayout
{
    private LodLandscape lod;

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

        lod = gameObject.GetComponent<LodLandscape>();

        SingletonBehaviour<ScreenMonitor>.getInstance().onRotateToLandscape += onOrientationChanged;

        if (ScreenMonitor.Orientation == ScreenOrientation.LandscapeLeft || ScreenMonitor.Orientation == ScreenOrientation.LandscapeRight)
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
        SingletonBehaviour<ScreenMonitor>.getInstance().onRotateToLandscape -= onOrientationChanged;
    }
}
