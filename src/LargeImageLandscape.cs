/*
 * Applies ImageLayout's look in landscape, but only while the required LodLandscape reports LARGE.
 * Awake hooks ScreenMonitor's landscape event and runs the gated handler at once when the device
 * is already sideways, and OnDestroy unhooks it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LodLandscape))]
public class LargeImageLandscape : ImageLayout
{
    LodLandscape lod;

    #region Monobehaviour

    protected override void Awake()
    {
        base.Awake();

        // This is assigned before the handler can run, because the override reads lod.Level.
        lod = gameObject.GetComponent<LodLandscape>();

        // オリエンテーション変更のイベント登録
        ScreenMonitor.getInstance().onRotateToLandscape += onOrientationChanged;

        // 端末初期状態のオリエンテーションチェックと実行
        if ((ScreenMonitor.Orientation == ScreenOrientation.LandscapeLeft) ||
            (ScreenMonitor.Orientation == ScreenOrientation.LandscapeRight))
        {
            onOrientationChanged();
        }
    }

    /// <summary>
    /// 端末の縦横表示に変更があった時の処理
    /// </summary>
    protected override void onOrientationChanged()
    {
        // LODのレベルが該当しなければ処理しない
        if (lod.Level != LodLayout.LOD.LARGE)
        {
            // At any other level the Image is left untouched and keeps whatever was set before.
            return;
        }

        base.onOrientationChanged();
    }

    protected void OnDestroy()
    {
        // オリエンテーション変更イベント登録解除
        ScreenMonitor.getInstance().onRotateToLandscape -= onOrientationChanged;
    }

    #endregion Monobehaviour
}
