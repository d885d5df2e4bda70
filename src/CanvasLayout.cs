/*
 * Scales the required Canvas so that a reference size fits the screen. Awake caches the Canvas,
 * and onOrientationChanged, which the Landscape and Portrait subclasses call, sets scaleFactor
 * from their Size. The base Size throws NotImplementedException, so each subclass must override
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class CanvasLayout : MonoBehaviour
{
    Canvas canvas;

    protected virtual Vector2 Size
    {
        get
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 修飾を持たないメンバのため、MonoBehaviour.Awake()の実行保証はできない
    /// 継承クラスにおいて必要に応じて実装してください
    /// </summary>
    protected virtual void Awake()
    {
        this.canvas = gameObject.GetComponent<Canvas>();
    }

    /// <summary>
    /// 端末の縦横表示に変更があった時の処理
    /// </summary>
    protected void onOrientationChanged()
    {
        // 参照エラーの確認
        if (this.canvas == null)
        {
            Debug.LogWarning("canvas not found: " + this.gameObject.name);
            return;
        }

        // アスペクトを修正
        Vector2 size = this.Size;
        // The smaller ratio keeps the whole reference size on screen. A 1920x1200 screen against
        // 1920x1080 gives min(1, 1.111) = 1.
        this.canvas.scaleFactor = Mathf.Min(ScreenMonitor.Width / size.x, ScreenMonitor.Height / size.y);
    }
}
