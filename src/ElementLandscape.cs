/*
 * Applies ElementLayout's LayoutElement values for landscape. Awake hooks ScreenMonitor's
 * landscape event and applies them at once when the device is already LandscapeLeft or
 * LandscapeRight, and OnDestroy unhooks the handler.
 */
using UnityEngine;

public class ElementLandscape : ElementLayout
{
    #region Monobehaviour

    protected override void Awake()
    {
        // This caches the LayoutElement, so it has to come before the handler call below.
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
