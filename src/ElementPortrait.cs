/*
 * Applies ElementLayout's LayoutElement values for portrait. Awake hooks ScreenMonitor's portrait
 * event and applies them at once when the device is already Portrait or PortraitUpsideDown, and
 * OnDestroy unhooks the handler.
 */
using UnityEngine;

public class ElementPortrait : ElementLayout
{
    #region Monobehaviour

    protected override void Awake()
    {
        // This caches the LayoutElement, so it has to come before the handler call below.
        base.Awake();

        // オリエンテーション変更のイベント登録
        ScreenMonitor.getInstance().onRotateToPortrait += onOrientationChanged;

        // 端末初期状態のオリエンテーションチェックと実行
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
