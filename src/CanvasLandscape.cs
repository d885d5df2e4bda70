/*
 * Picks a landscape reference size for CanvasLayout to scale the canvas by: 1920 wide, with one of
 * three heights chosen by the screen's shape. Awake hooks ScreenMonitor's landscape event and
 * applies the scale at once if the device is already sideways, and OnDestroy unhooks it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasLandscape : CanvasLayout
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

    protected override Vector2 Size
    {
        get
        {
            // This is the screen height rescaled to the reference width. A 2560x1600 screen gives
            // 1920 / 2560 * 1600 = 1200.
            var aspect = width / ScreenMonitor.Width * ScreenMonitor.Height;
            // Each threshold is the midpoint of two neighbouring heights. 1200 passes 1140 and
            // gets 1920x1200, and 1080 passes 1018 and gets 1920x1080. A 2436x1125 screen gives
            // about 887, so it falls through to 1920x956.
            if (aspect >= (heightW + heightH) / 2f)
            {
                return new Vector2(width, heightW);
            }

            if (aspect >= (heightH + heightT) / 2f)
            {
                return new Vector2(width, heightH);
            }

            return new Vector2(width, heightT);
        }
    }

    #endregion Properties

    #region Monobehaviour

    protected override void Awake()
    {
        base.Awake();

        // オリエンテーション変更のイベント登録
        ScreenMonitor.getInstance().onRotateToLandscape += onOrientationChanged;

        // 端末初期状態のオリエンテーションチェックと実行
        if ((ScreenMonitor.Orientation == ScreenOrientation.LandscapeLeft) ||
            (ScreenMonitor.Orientation == ScreenOrientation.LandscapeRight))
        {
            onOrientationChanged();
        }
    }

    protected void OnDestroy()
    {
        // オリエンテーション変更イベント登録解除
        ScreenMonitor.getInstance().onRotateToLandscape -= onOrientationChanged;
    }

    #endregion Monobehaviour
}
