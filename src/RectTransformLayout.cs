/*
 * Holds an inspector-set RectTransform layout and writes it onto this object's rect when a
 * subclass calls onOrientationChanged. Awake caches the rect, so applying depends on Awake having
 * run first. On each axis, stretched anchors take the stored offsets, while collapsed anchors take
 * the width or height from Size, which subclasses override and which is zero here.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class RectTransformLayout : MonoBehaviour
{
    private RectTransform target;

    [SerializeField]
    private Vector2 anchorPosition = Vector2.zero;

    [SerializeField]
    private Vector2 offsetMin = Vector2.zero;

    [SerializeField]
    private Vector2 offsetMax = Vector2.zero;

    [SerializeField]
    private Vector2 anchorMin = Vector2.one * 0.5f;

    [SerializeField]
    private Vector2 anchorMax = Vector2.one * 0.5f;

    [SerializeField]
    private Vector2 pivot = Vector2.one * 0.5f;

    [SerializeField]
    private Vector3 euler = Vector3.zero;

    [SerializeField]
    private Vector3 localScale = Vector3.one;

    protected virtual Vector2 Size
    {
        get
        {
            return Vector2.zero;
        }
    }

    protected virtual void Awake()
    {
        target = transform as RectTransform;
    }

    protected virtual void onOrientationChanged()
    {
        // A missing rect only logs a warning and skips the whole apply, leaving the rect as it
        // was.
        if (target == null)
        {
            Debug.LogWarning("rect transform not found: " + gameObject.name);
            return;
        }

        target.anchorMin = anchorMin;
        target.anchorMax = anchorMax;
        target.pivot = pivot;
        target.anchoredPosition = anchorPosition;

        target.localRotation = Quaternion.Euler(euler);
        target.localScale = localScale;

        // Read once so that the subclass getter, which may do per-screen math, runs a single time
        // per apply.
        Vector2 size = Size;

        // Differing x anchors stretch the rect, so width comes from the edge offsets; equal
        // anchors make width a plain size taken from Size.x. Only the x parts of the offsets are
        // written here, keeping y for the next branch.
        if (anchorMax.x != anchorMin.x)
        {
            target.offsetMin = new Vector2(offsetMin.x, target.offsetMin.y);
            target.offsetMax = new Vector2(offsetMax.x, target.offsetMax.y);
        }
        else
        {
            target.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        }

        if (anchorMax.y != anchorMin.y)
        {
            target.offsetMin = new Vector2(target.offsetMin.x, offsetMin.y);
            target.offsetMax = new Vector2(target.offsetMax.x, offsetMax.y);
        }
        else
        {
            target.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }
    }
}
