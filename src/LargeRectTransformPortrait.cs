/*
 * Gives RectTransformLayout a fixed Size set in the inspector. Its handler runs in portrait only
 * while the required LodPortrait reports LARGE. Awake hooks ScreenMonitor's portrait event and
 * runs the gated handler at once when the device is already Portrait or PortraitUpsideDown, and
 * OnDestroy unhooks it.
 */
using UnityEngine;

[RequireComponent(typeof(LodPortrait))]
public class LargeRectTransformPortrait : RectTransformLayout
{
    LodPortrait lod;

    #region Serialized Fields

    /// <summary>
    /// Size returns this value unchanged on every screen, unlike the canvas classes that compute
    /// theirs. It stays zero until set in the inspector.
    /// </summary>
    [SerializeField]
    protected Vector2 size = Vector2.zero;

    #endregion Serialized Fields

    protected override Vector2 Size
    {
        get
        {
            return this.size;
        }
    }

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
        if (lod.Level != LodLayout.LOD.LARGE)
        {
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
