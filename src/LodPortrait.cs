/*
 * Sorts a portrait screen into SMALL, MIDDLE or LARGE for the level-gated components to check. It
 * uses the same default width and heights as CanvasPortrait, rescaling the screen height to the
 * 1080 width.
 */
using UnityEngine;

public class LodPortrait : LodLayout
{
    #region Serialize Fields

    [SerializeField]
    float width = 1080f;

    [SerializeField]
    [Tooltip("Screen Size @16:10.")]
    float heightW = 1728f;

    [SerializeField]
    [Tooltip("Screen Size @16:9.")]
    float heightH = 1920f;

    [SerializeField]
    [Tooltip("Screen Size @18.4:9, like iPhoneX.")]
    float heightT = 2168f;

    #endregion Serialize Fields

    #region Properties

    public override LOD Level
    {
        get
        {
            var aspect = width / ScreenMonitor.Width * ScreenMonitor.Height;
            // Here the shorter rescaled heights give the smaller levels. A 1200x1920 screen gives
            // 1728 and SMALL. A 1080x1920 screen gives 1920, which is not below 1824 but is below
            // 2044, so MIDDLE. A 1125x2436 screen gives about 2339 and LARGE.
            if (aspect < (heightW + heightH) / 2f)
            {
                return LOD.SMALL;
            }

            if (aspect < (heightH + heightT) / 2f)
            {
                return LOD.MIDDLE;
            }

            return LOD.LARGE;
        }
    }

    #endregion Properties
}
