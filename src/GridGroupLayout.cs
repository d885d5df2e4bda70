/*
 * Holds one set of GridLayoutGroup settings and writes padding, cell size, spacing, constraint and
 * constraint count into the required GridLayoutGroup whenever onOrientationChanged runs. Awake
 * must have cached the group first, and the Landscape and Portrait subclasses decide when the
 * handler runs.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class GridGroupLayout : MonoBehaviour
{
    GridLayoutGroup group;

    #region SerializeFields

    [SerializeField]
    GridLayoutGroup.Constraint constraint;

    /// <summary>
    /// The grid uses this only when constraint fixes the column or row count. It is written
    /// unchanged, including the default of 0.
    /// </summary>
    [SerializeField]
    int constraintCount = 0;

    [SerializeField]
    RectOffset padding;

    [SerializeField]
    Vector2 cellSize = Vector2.zero;

    [SerializeField]
    Vector2 spacing = Vector2.zero;

    #endregion SerializeFields

    /// <summary>
    /// 修飾を持たないメンバのため、MonoBehaviour.Awake()の実行保証はできない
    /// 継承クラスにおいて必要に応じて実装してください
    /// </summary>
    protected virtual void Awake()
    {
        this.group = gameObject.GetComponent<GridLayoutGroup>();
    }

    /// <summary>
    /// 端末の縦横表示に変更があった時の処理
    /// </summary>
    protected void onOrientationChanged()
    {
        // 参照エラーの確認
        if (this.group == null)
        {
            // Without the cached group nothing is written, and only this warning is logged.
            Debug.LogWarning("Grid Group not found");
            return;
        }

        this.group.padding = this.padding;
        this.group.cellSize = this.cellSize;
        this.group.spacing = this.spacing;
        this.group.constraint = this.constraint;
        this.group.constraintCount = this.constraintCount;
    }
}
