/*
 * Lets a panel be dragged vertically inside its parent; only OnDrag does work, moving the panel by
 * the pointer's vertical delta.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIMovieView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
        float parentHeight = (transform.parent as RectTransform).rect.height;
        RectTransform trans = (transform as RectTransform);

        Vector2 pos = trans.anchoredPosition + new Vector2(0, eventData.delta.y);

        // Keeps a 50-unit margin: a 1000-high parent and a 400-high panel give a range of -250 to
        // 250.
        pos.y = Mathf.Clamp(pos.y, (-parentHeight + trans.rect.height) * 0.5f + 50, (parentHeight - trans.rect.height) * 0.5f - 50);

        trans.anchoredPosition = pos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }
}
