/*
 * Runs the base landscape rect-transform handler first. It then keeps the object active only if
 * activeSelf is true and provider.Invoke() returns true.
 */
using UnityEngine;

public class DataProviderLandscape : RectTransformLandscape
{
    #region Serialize Fields

    [SerializeField]
    DataProvider provider = new DataProvider();

    /// <summary>
    /// When this is false, &amp;&amp; skips provider.Invoke() and the object is deactivated on
    /// every landscape handling.
    /// </summary>
    [SerializeField]
    bool activeSelf = true;

    #endregion Serialize Fields

    #region Layout Methods

    /// <summary>
    /// 端末の縦横表示に変更があった時の処理
    /// </summary>
    protected override void onOrientationChanged()
    {
        // 親クラスの処理呼び出し
        base.onOrientationChanged();

        // 描画設定
        base.gameObject.SetActive(activeSelf && provider.Invoke());
    }

    #endregion Layout Methods
}
