/*
 * Picks a portrait reference size for CanvasLayout to scale the canvas by: 1080 wide, with one of
 * three heights chosen by the screen's shape. Awake hooks ScreenMonitor's portrait event and
 * applies the scale at once if the device is already Portrait or PortraitUpsideDown, and OnDestroy
 * unhooks it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasPortrait : CanvasLayout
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

    protected override Vector2 Size
    {
        get
        {
            // This is the screen height rescaled to the reference width. A 1200x1920 screen gives
            // 1080 / 1200 * 1920 = 1728.
            var aspect = width / ScreenMonitor.Width * ScreenMonitor.Height;
            // Heights are checked from the tallest down, and each threshold is a midpoint. A
            // 1125x2436 screen gives about 2339, past 2044, so it gets 1080x2168. A 1080x1920
            // screen gives 1920, past 1824, so it gets 1080x1920. 1728 passes neither and gets
            // 1080x1728.
            if (aspect >= (heightT + heightH) / 2f)
            {
                return new Vector2(width, heightT);
            }

            if (aspect >= (heightH + heightW) / 2f)
            {
                return new Vector2(width, heightH);
            }

            return new Vector2(width, heightW);
        }
    }

    #endregion Properties

    #region Monobehaviour

    protected override void Awake()
    {
        base.Awake();

        // オリエンテーション変更のイベント登録
        ScreenMonitor.getInstance().onRotateToPortrait += onOrientationChanged;

        //　端末初期状態のオリエンテーションチェックと実行
        if ((ScreenMonitor.Orientation == ScreenOrientation.Portrait) ||
            (ScreenMonitor.Orientation == ScreenOrientation.PortraitUpsideDown))
        {
            onOrientationChanged();
        }
    }

    protected void OnDestroy()
    {
        // オリエンテーション変更イベント登録解除
        ScreenMonitor.getInstance().onRotateToPortrait -= onOrientationChanged;
    }

    #endregion Monobehaviour
}
