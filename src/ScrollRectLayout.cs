/*
 * Stores per-orientation scroll directions and copies them onto the required ScrollRect when a
 * subclass calls onOrientationChanged after Awake has cached the component.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectLayout : MonoBehaviour
{
    private ScrollRect scroll;

    [SerializeField]
    private bool horizontal;

    [SerializeField]
    private bool vertical;

    protected virtual void Awake()
    {
        scroll = gameObject.GetComponent<ScrollRect>();
    }

    protected void onOrientationChanged()
    {
        // Without the cached ScrollRect it only logs and leaves the scroll settings unchanged.
        if (scroll == null)
        {
            Debug.LogWarning("scroll rect not found");
            return;
        }

        scroll.horizontal = horizontal;
        scroll.vertical = vertical;
    }
}
