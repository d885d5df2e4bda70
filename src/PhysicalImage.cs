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
            // Needs a Collider2D on the object and a camera; the screen point is turned into world
            // space before the test.
            return this.polygon.OverlapPoint(eventCamera.ScreenToWorldPoint(screenPoint));
        }

        return false;
    }
}
