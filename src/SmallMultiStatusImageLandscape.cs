/*
 * Hands LodMultiStatusImage's four sprites to MultiStatusImage in landscape, but only while the
 * required LodLandscape reports SMALL. Awake hooks ScreenMonitor's landscape event and runs the
 * gated handler at once when the device is already sideways, and OnDestroy unhooks it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LodLandscape))]
public class SmallMultiStatusImageLandscape : LodMultiStatusImage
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
        if (lod.Level != LodLayout.LOD.SMALL)
        {
            // At any other level SetSprites is skipped, so the sprites set earlier stay.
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
