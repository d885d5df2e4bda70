/*
 * Applies ImageLayout's look in portrait, but only while the required LodPortrait reports SMALL.
 * Awake hooks ScreenMonitor's portrait event and runs the gated handler at once when the device is
 * already Portrait or PortraitUpsideDown, and OnDestroy unhooks it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LodPortrait))]
public class SmallImagePortrait : ImageLayout
{
    LodPortrait lod;

    #region Monobehaviour

    protected override void Awake()
    {
        base.Awake();

        // This is assigned before the handler can run, because the override reads lod.Level.
        lod = gameObject.GetComponent<LodPortrait>();

        // オリエンテーション変更のイベント登録
        ScreenMonitor.getInstance().onRotateToPortrait += onOrientationChanged;

        // 端末初期状態のオリエンテーションチェックと実行
        if ((ScreenMonitor.Orientation == ScreenOrientation.Portrait) ||
            (ScreenMonitor.Orientation == ScreenOrientation.PortraitUpsideDown))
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
            // At any other level the Image is left untouched and keeps whatever was set before.
            return;
        }

        base.onOrientationChanged();
    }

    protected void OnDestroy()
    {
        // オリエンテーション変更イベント登録解除
        ScreenMonitor.getInstance().onRotateToPortrait -= onOrientationChanged;
    }

    #endregion Monobehaviour
}
