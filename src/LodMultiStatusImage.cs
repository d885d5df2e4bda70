/*
 * Holds four sprites and passes them in a fixed order to the required MultiStatusImage whenever
 * onOrientationChanged runs; Awake must have cached that component first. The handler is virtual
 * so that the level-gated subclasses can decide when it applies.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MultiStatusImage))]
public class LodMultiStatusImage : MonoBehaviour
{
    MultiStatusImage image;

    #region Serialize Fields

    [SerializeField]
    Sprite start = null;

    [SerializeField]
    Sprite book = null;

    [SerializeField]
    Sprite reservation = null;

    [SerializeField]
    Sprite playing = null;

    #endregion Serialize Fields

    /// <summary>
    /// 修飾を持たないメンバのため、MonoBehaviour.Awake()の実行保証はできない
    /// 継承クラスにおいて必要に応じて実装してください
    /// </summary>
    protected virtual void Awake()
    {
        this.image = gameObject.GetComponent<MultiStatusImage>();
    }

    /// <summary>
    /// 端末の縦横表示に変更があった時の処理
    /// </summary>
    protected virtual void onOrientationChanged()
    {
        image.SetSprites(start, book, reservation, playing);
    }
}
