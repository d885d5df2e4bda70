using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image that only takes raycast hits inside its 2D collider, so clicks follow its shape rather
/// than its rectangle.
/// </summary>
public class PhysicalImage : Image {
    private Collider2D polygon;

    protected override void Awake() {
        this.polygon = base.GetComponent<Collider2D>();

        Debug.LogWarning("polygon: " + this.polygon);
    }

    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) {
        Debug.LogWarning("eventCamera: " + eventCamera);

        if(this.raycastTarget) {
            // Needs a Collider2D on the object. The screen point is turned into the world point on
            // the image's plane, with no camera for an overlay canvas.
            Vector3 world;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(this.rectTransform, screenPoint, eventCamera, out world);
            return this.polygon.OverlapPoint(world);
        }

        return false;
    }
}
