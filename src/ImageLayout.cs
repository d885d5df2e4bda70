/*
 * Holds one look for the required Image, made of its visibility, sprite and tint, and copies it in
 * whenever onOrientationChanged runs. The handler is virtual so that subclasses can gate it, as
 * the level-of-detail variants do. Without the cached Image it logs the object name and changes
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageLayout : MonoBehaviour
{
    #region Serialize Fields

    Image image;

    [SerializeField]
    Sprite sourceImage = null;

    [SerializeField]
    bool visible = true;

    [SerializeField]
    Color color = Color.white;

    #endregion Serialize Fields

    /// <summary>
    /// 修飾を持たないメンバのため、MonoBehaviour.Awake()の実行保証はできない
    /// 継承クラスにおいて必要に応じて実装してください
    /// </summary>
    protected virtual void Awake()
    {
        this.image = gameObject.GetComponent<Image>();
    }

    /// <summary>
    /// 端末の縦横表示に変更があった時の処理
    /// </summary>
    protected virtual void onOrientationChanged()
    {
        // 参照エラーの確認
        if (this.image == null)
        {
            Debug.LogWarning("image not found: " + this.gameObject.name);
            return;
        }

        // UpdateImage
        this.image.enabled = visible;
        this.image.sprite = sourceImage;
        this.image.color = color;
    }
}
