/*
 * Draws a full-color overlay with a rectangular hole cut where a separate hole image sits, and
 * keeps that hole following a target RectTransform. Each frame, Update moves the hole image onto
 * the target and, when expand is set, resizes it. DoUpdate then asks the two Polygon trackers
 * whether the overlay rect or the hole rect changed, and marks vertices dirty only in that case.
 * OnPopulateMesh reads the cached bounds of both Polygons and builds either a plain quad or an
 * eight-triangle frame around the hole. Raycasts are split so the hole and the rest of the overlay
 * can decide input separately.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
[ExecuteInEditMode]
public class HighlightMask : Image, ICanvasRaycastFilter
{
    /// <summary>
    /// Caches the canvas-space bounds of one RectTransform and recomputes them only when its rect,
    /// its anchored position or the canvas scale factor differs from the last recorded value.
    /// </summary>
    public class Polygon
    {
        private RectTransform rt = null;
        private float lastScaleFactor;
        private Vector2 lastPos = Vector2.zero;
        private Rect lastRc = new Rect();
        private Vector2 min = Vector2.zero;
        private Vector2 max = Vector2.zero;

        public Polygon(RectTransform transform)
        {
            this.rt = transform;
            // With a null canvas getRect returns at once, so the bounds stay zero until the first
            // call with a real canvas.
            this.getRect(null);
        }

        public bool isAvalible { get { return rt != null; } }
        public void SetTransform(RectTransform transform)
        {
            this.rt = transform;
        }
        /// <summary>
        /// Returns true only when the bounds were recomputed, and false for a missing transform or
        /// canvas or when nothing changed. Each corner is shifted by half the canvas pixel width or
        /// height and then divided by the scale factor: a corner at x 1060 on a 1920-wide canvas
        /// with scale 2 gives (1060 - 960) / 2 = 50.
        /// </summary>
        public bool getRect(Canvas canvas)
        {
            if (rt == null || canvas == null)
            {
                return false;
            }

            Rect rc = rt.rect;
            Vector2 pos = rt.anchoredPosition;
            bool isChange = !rc.Equals(this.lastRc) || pos != lastPos || lastScaleFactor != canvas.scaleFactor;
            if (isChange)
            {
                this.lastRc = rc;
                this.lastPos = pos;
                this.lastScaleFactor = canvas.scaleFactor;

                Vector3[] corners = new Vector3[4];
                // GetWorldCorners lists corners clockwise from bottom-left, so index 0 gives the
                // min bounds and index 2 the max bounds.
                rt.GetWorldCorners(corners);

                min.x = (corners[0].x - canvas.pixelRect.width * 0.5f) / canvas.scaleFactor;
                min.y = (corners[0].y - canvas.pixelRect.height * 0.5f) / canvas.scaleFactor;
                max.x = (corners[2].x - canvas.pixelRect.width * 0.5f) / canvas.scaleFactor;
                max.y = (corners[2].y - canvas.pixelRect.height * 0.5f) / canvas.scaleFactor;
            }
            return isChange;
        }
        /// <summary>
        /// Clamps the argument's bounds into this polygon's bounds and changes the argument in
        /// place. A polygon lying fully outside collapses onto an edge of this one.
        /// </summary>
        public void Clip(Polygon polygon)
        {
            polygon.min.x = Mathf.Clamp(polygon.min.x, this.min.x, this.max.x);
            polygon.max.x = Mathf.Clamp(polygon.max.x, this.min.x, this.max.x);
            polygon.min.y = Mathf.Clamp(polygon.min.y, this.min.y, this.max.y);
            polygon.max.y = Mathf.Clamp(polygon.max.y, this.min.y, this.max.y);
        }

        public float xMin { get { return this.min.x; } }
        public float yMin { get { return this.min.y; } }
        public float xMax { get { return this.max.x; } }
        public float yMax { get { return this.max.y; } }

    }

    [SerializeField] private Image mask = null; //주변 영역
    [SerializeField] private RectTransform maskTarget = null; //중앙 영역
    /// <summary>
    /// When true, Update resizes the hole image every frame to the target's size plus deltaSize.
    /// </summary>
    [SerializeField] private bool expand = false;
    [SerializeField] private Vector3 offset = Vector3.zero;
    [SerializeField] private Vector2 deltaSize = Vector2.zero;

    /// <summary>
    /// region tracks this overlay's own rect and clip tracks the hole image's rect. Both start
    /// without a transform until Awake or SetMask assigns one.
    /// </summary>
    private Polygon region = new Polygon(null);
    private Polygon clip = new Polygon(null);
    protected override void Awake()
    {
        base.Awake();
        this.region.SetTransform(this.rectTransform);
        if (this.mask != null)
        {
            this.clip.SetTransform(mask.rectTransform);
            this.material = mask.material;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }
    bool updateSize()
    {
        bool ret = false;
        // Uses |= rather than || so the clip rect is still refreshed when the region has already
        // reported a change.
        ret |= this.region.getRect(this.canvas);
        ret |= this.clip.getRect(this.canvas);
        // The hole is clamped on every call, changed or not, which keeps its edges within the
        // overlay's edges.
        this.region.Clip(this.clip);
        return ret;

    }

    public void DoUpdate()
    {
        // Rebuilding only on a reported change avoids regenerating the mesh every frame.
        if( this.updateSize() )
        {
            this.SetVerticesDirty();
        }
    }

    /// <summary>
    /// Inside the hole, the hole image's raycastTarget decides the hit; everywhere else, and when
    /// there is no hole, the overlay's own setting does.
    /// </summary>
    public override bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        if (this.mask != null && RectTransformUtility.RectangleContainsScreenPoint(this.mask.rectTransform, sp, eventCamera))
            return mask.raycastTarget;
        return this.raycastTarget;
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Vertices 0 to 3 are the overlay corners, clockwise from bottom-left. Vertices 4 to 7 are
        // the hole corners in the same order, so index i pairs with index i + 4.
        vh.Clear();
        //외부 라인
        vh.AddVert(new Vector2(this.region.xMin, this.region.yMin), this.color, new Vector2(0, 0));
        vh.AddVert(new Vector2(this.region.xMin, this.region.yMax), this.color, new Vector2(0, 1));
        vh.AddVert(new Vector2(this.region.xMax, this.region.yMax), this.color, new Vector2(1, 1));
        vh.AddVert(new Vector2(this.region.xMax, this.region.yMin), this.color, new Vector2(1, 0));

        //내부 라인
        if (this.clip.isAvalible)
        {
            vh.AddVert(new Vector2(this.clip.xMin, this.clip.yMin), this.color, new Vector2(0.001f, 0.001f));
            vh.AddVert(new Vector2(this.clip.xMin, this.clip.yMax), this.color, new Vector2(0.001f, 0.999f));
            vh.AddVert(new Vector2(this.clip.xMax, this.clip.yMax), this.color, new Vector2(0.999f, 0.999f));
            vh.AddVert(new Vector2(this.clip.xMax, this.clip.yMin), this.color, new Vector2(0.999f, 0.001f));
        }
        if (this.clip.isAvalible)
        {
            // Each pair of triangles fills one side of the frame between an outer edge and the
            // matching inner edge, which leaves the hole uncovered.
            vh.AddTriangle(0, 1, 4);
            vh.AddTriangle(1, 5, 4);
            vh.AddTriangle(1, 2, 5);
            vh.AddTriangle(2, 6, 5);
            vh.AddTriangle(2, 3, 6);
            vh.AddTriangle(3, 7, 6);
            vh.AddTriangle(3, 0, 7);
            vh.AddTriangle(0, 4, 7);
        }
        else
        {
            // Without a hole, two triangles cover the whole overlay quad.
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(0, 2, 3);
        }
    }

    /// <summary>
    /// Highlight Mask 길이 정의.
    /// </summary>
    void SetMask(Image mask, bool expand, Vector2 deltaSize)
    {
        // Passing null clears both the hole and the sprite, so the next rebuild falls back to a
        // single quad.
        if(mask != null )
        {
            this.mask = mask;
            this.clip.SetTransform(mask.rectTransform);
            this.sprite = mask.sprite;
        }
        else
        {
            this.mask = null;
            this.clip.SetTransform(null);
            this.sprite = null;
        }
        this.expand = expand;
        this.deltaSize = deltaSize;
        this.SetAllDirty();
    }

    /// <summary>
    /// Highlight Mask 타겟 정의.
    /// </summary>
    public void SetTarget(RectTransform target, Vector3 offset)
    {
        // The target is used only in Update to place the hole. The mesh follows through DoUpdate
        // once the hole has moved.
        this.maskTarget = target;
        this.offset = offset;
        this.SetVerticesDirty();
    }

    public void SetMask( Image mask, RectTransform target, Vector3 offset, bool expand, Vector2 deltaSize)
    {
        SetMask(mask, expand, deltaSize);
        SetTarget(target, offset);
    }

    void Update()
    {
        // Repositioning needs both a target and a hole image. DoUpdate still runs without them, so
        // changes to the overlay's size still rebuild the mesh.
        if(this.maskTarget != null && this.mask != null)
        {
            // The offset is multiplied by the canvas scale factor before being added to the
            // target's world position: an offset of (10, 0, 0) at scale factor 2 places the hole
            // 20 world units right of the target.
            this.mask.transform.position = this.maskTarget.position + this.offset * this.canvas.scaleFactor;
            if (this.expand)
            {
                this.mask.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maskTarget.rect.width + deltaSize.x);
                this.mask.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maskTarget.rect.height + deltaSize.y);
            }

        }
        DoUpdate();
    }










}
