/*
 * Sorts a landscape screen into SMALL, MIDDLE or LARGE for the level-gated components to check. It
 * uses the same default width and heights as CanvasLandscape, rescaling the screen height to the
 * 1920 width.
 */
using UnityEngine;

public class LodLandscape : LodLayout
{
    #region Serialize Fields

    [SerializeField]
    float width = 1920f;

    [SerializeField]
    [Tooltip("Screen Size @16:10.")]
    float heightW = 1200f;

    [SerializeField]
    [Tooltip("Screen Size @16:9.")]
    float heightH = 1080f;

    [SerializeField]
    [Tooltip("Screen Size @18.4:9, like iPhoneX.")]
    float heightT = 956f;

    #endregion Serialize Fields

    #region Properties

    public override LOD Level
    {
        get
        {
            var aspect = width / ScreenMonitor.Width * ScreenMonitor.Height;
            // A 1920x1200 screen gives 1200 and SMALL. A 1920x1080 screen gives 1080, which is
            // under 1140 but past 1018, so MIDDLE. A 2436x1125 screen gives about 887 and LARGE.
            if (aspect >= (heightW + heightH) / 2f)
            {
                return LOD.SMALL;
            }

            if (aspect >= (heightH + heightT) / 2f)
            {
                return LOD.MIDDLE;
            }

            return LOD.LARGE;
        }
    }

    #endregion Properties
}
