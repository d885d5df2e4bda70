/// <summary>
/// The level the Small* landscape variants of the RectTransform family apply at.
/// </summary>
public static class ElvoLiaLandscape
{
    public static readonly LodLayout.LOD DefaultLevel = LodLayout.LOD.SMALL;
}

/// <summary>
/// The level the Small* portrait variants apply at.
/// </summary>
public static class ElvoLiaPortrait
{
    public static readonly LodLayout.LOD DefaultLevel = LodLayout.LOD.SMALL;
}
