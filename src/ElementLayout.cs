/*
 * Holds one set of LayoutElement settings and copies all seven into the required LayoutElement
 * whenever onOrientationChanged runs; Awake must have cached that component first. The Landscape
 * and Portrait subclasses write into the same LayoutElement, so the handler that ran last decides
 * its values.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class ElementLayout : MonoBehaviour
{
    LayoutElement layout;

    #region Serialize Fields

    [SerializeField]
    bool ignoreLayout = false;

    /// <summary>
    /// Like the other size fields, this defaults to -1, which LayoutElement treats as unset, so an
    /// untouched field overrides nothing.
    /// </summary>
    [SerializeField]
    float minWidth = -1f;

    [SerializeField]
    float minHeight = -1f;

    [SerializeField]
    float preferredWidth = -1f;

    [SerializeField]
    float preferredHeight = -1f;

    [SerializeField]
    float flexibleWidth = -1f;

    [SerializeField]
    float flexibleHeight = -1f;

    #endregion Serialize Fields

    /// <summary>
    /// 修飾を持たないメンバのため、MonoBehaviour.Awake()の実行保証はできない
    /// 継承クラスにおいて必要に応じて実装してください
    /// </summary>
    protected virtual void Awake()
    {
        this.layout = gameObject.GetComponent<LayoutElement>();
    }

    /// <summary>
    /// 端末の縦横表示に変更があった時の処理
    /// </summary>
    protected void onOrientationChanged()
    {
        // 参照エラーの確認
        if (this.layout == null)
        {
            // Without the cached LayoutElement nothing is written, and only the object's name is
            // logged.
            Debug.LogWarning("layout not found: " + this.gameObject.name);
            return;
        }

        // UpdateLayout
        this.layout.ignoreLayout = ignoreLayout;
        this.layout.minWidth = minWidth;
        this.layout.minHeight = minHeight;
        this.layout.preferredWidth = preferredWidth;
        this.layout.preferredHeight = preferredHeight;
        this.layout.flexibleWidth = flexibleWidth;
        this.layout.flexibleHeight = flexibleHeight;
    }
}
