// Stand-in for the Unity engine (headless): the canvas and the UI components. They keep their
// state and raise their events; nothing is drawn (the player prints them instead).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the canvas and UI components headlessly: setters store values and raise their
    /// events at once, and nothing measures fonts, arranges children, masks or scales the canvas.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        float m_ScaleFactor = 1f;
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder;

        public float scaleFactor
        {
            get
            {
                Canvas root = rootCanvas;
                return root == this ? m_ScaleFactor : root.scaleFactor;
            }
            set { m_ScaleFactor = value; }
        }

        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }

        public Canvas rootCanvas
        {
            get
            {
                Canvas top = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) top = c;
                }
                return top;
            }
        }

        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Ignores cam and compares the world corners as screen pixels; Unity projects the point
        /// through the camera when one is given.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3[] c = new Vector3[4];
            rect.GetWorldCorners(c);
            return screenPoint.x >= c[0].x && screenPoint.x <= c[2].x && screenPoint.y >= c[0].y && screenPoint.y <= c[2].y;
        }

        /// <summary>The stand-in's world is in screen pixels, with or without a camera: the point on the rect's plane.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        /// <summary>
        /// These defaults differ from Unity's ConstantPixelSize and 800x600, and nothing here
        /// changes the canvas scaleFactor.
        /// </summary>
        public ScaleMode uiScaleMode = ScaleMode.ScaleWithScreenSize;
        public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        public Vector2 referenceResolution = new Vector2(1080, 1920);
        public float matchWidthOrHeight;
    }

    public class GraphicRaycaster : UIBehaviour { }

    public class VertexHelper
    {
        readonly List<Vector3> positions = new List<Vector3>();
        readonly List<int> indices = new List<int>();
        public int currentVertCount { get { return positions.Count; } }
        public int currentIndexCount { get { return indices.Count; } }
        public void Clear() { positions.Clear(); indices.Clear(); }
        /// <summary>
        /// Drops color and uv0, which Unity's VertexHelper keeps for the mesh.
        /// </summary>
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { positions.Add(position); }
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected bool m_RaycastTarget = true;
        [SerializeField] protected Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        /// <summary>
        /// Gives the topmost canvas; Unity's Graphic.canvas is the nearest enclosing one, so nested
        /// canvases differ.
        /// </summary>
        public Canvas canvas
        {
            get
            {
                Canvas c = GetComponentInParent<Canvas>();
                return c != null ? c.rootCanvas : null;
            }
        }

        public virtual void SetAllDirty() { SetVerticesDirty(); }

        /// <summary>The mesh is rebuilt at once, so OnPopulateMesh overrides run as they would.</summary>
        public virtual void SetVerticesDirty()
        {
            OnPopulateMesh(new VertexHelper());
        }

        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable = true;
        protected override void OnEnable() { base.OnEnable(); }
    }

    public class Image : MaskableGraphic, ICanvasRaycastFilter
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1f;
        public FillMethod fillMethod;
        public bool preserveAspect;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        /// <summary>
        /// Shares m_Sprite with sprite, so setting an override replaces the sprite; Unity keeps a
        /// separate override that falls back to sprite when null.
        /// </summary>
        public Sprite overrideSprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        /// <summary>
        /// Empty here; Unity resizes the rect to the sprite.
        /// </summary>
        public void SetNativeSize() { }

        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) { return true; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        public int fontSize = 14;
        public TextAnchor alignment;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }

        /// <summary>Half a font size a character, one line a font size and a bit.</summary>
        public virtual float preferredWidth
        {
            get
            {
                float widest = 0;
                foreach (string line in m_Text.Split('\n')) widest = Math.Max(widest, line.Length * fontSize * 0.5f);
                return widest;
            }
        }

        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform.rect.width;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                    lines += width > 0 ? Math.Max(1, (int)Math.Ceiling(line.Length * fontSize * 0.5f / width)) : 1;
                return lines * fontSize * 1.2f;
            }
        }

        public virtual void CalculateLayoutInputVertical() { }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image ?? GetComponent<Image>(); } set { m_TargetGraphic = value; } }
        public bool IsPressed { get; private set; }

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        /// <summary>
        /// Only the flag counts; Unity also returns false inside a non-interactable CanvasGroup.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }
        public virtual void OnPointerDown(PointerEventData eventData) { IsPressed = true; }
        public virtual void OnPointerUp(PointerEventData eventData) { IsPressed = false; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        public ToggleGroup group;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            // The group is never told and the graphic is switched with SetActive, so unlike Unity
            // a ToggleGroup turns no other toggle off.
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (graphic != null) graphic.gameObject.SetActive(value);
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any mouse button toggles here; Unity acts only on the left one.
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour { }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        /// <summary>
        /// Changing the range leaves the current value as it is, unlike Unity, which re-clamps it.
        /// </summary>
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public float normalizedValue
        {
            get { return m_MaxValue == m_MinValue ? 0 : (m_Value - m_MinValue) / (m_MaxValue - m_MinValue); }
            set { this.value = m_MinValue + (m_MaxValue - m_MinValue) * value; }
        }

        /// <summary>A drag sets the value from the pointer's x over the slider's rect.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector3[] c = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(c);
            float w = c[2].x - c[0].x;
            if (w > 0) normalizedValue = Mathf.Clamp01((eventData.position.x - c[0].x) / w);
        }

        /// <summary>
        /// Empty here; Unity turns off the drag threshold for the slider.
        /// </summary>
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private Text m_TextComponent;
        public ContentType contentType;
        public LineType lineType;
        public int characterLimit;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>What a user does: types the text and leaves the field.</summary>
        public void Type(string value)
        {
            text = value;
            onEndEdit.Invoke(m_Text);
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private int m_Value;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; } }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
                if (v == m_Value) return;
                m_Value = v;
                RefreshShownValue();
                m_OnValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts) m_Options.Add(new OptionData(t));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText != null) m_CaptionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : string.Empty;
        }

        /// <summary>
        /// Empty here; Unity opens the option list.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_ContentStartPosition = Vector2.zero;
        private Vector2 m_PrevPosition = Vector2.zero;
        private Vector2 m_Velocity;
        private bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition
        {
            get
            {
                if (m_Content == null) return Vector2.zero;
                Rect view = ((RectTransform)transform).rect, c = m_Content.rect;
                float hx = c.width - view.width, hy = c.height - view.height;
                return new Vector2(hx > 0 ? -m_Content.anchoredPosition.x / hx : 0, hy > 0 ? 1 - m_Content.anchoredPosition.y / hy : 0);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (m_Content == null) return;
            m_Dragging = true;
            m_Velocity = Vector2.zero;
            m_ContentStartPosition = m_Content.anchoredPosition;
        }

        /// <summary>The drag's delta moves the content on the allowed axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null) return;
            Vector2 d = eventData.delta;
            if (!m_Horizontal) d.x = 0;
            if (!m_Vertical) d.y = 0;
            // No movement type applies, so the content moves without bounds or spring-back, unlike
            // Unity's ScrollRect.
            m_Content.anchoredPosition = m_Content.anchoredPosition + d;
            if (Time.deltaTime > 0) m_Velocity = d / Time.deltaTime;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.deltaTime;
            if (!m_Dragging && m_Velocity != Vector2.zero && dt > 0)
            {
                if (m_Inertia)
                {
                    m_Content.anchoredPosition = m_Content.anchoredPosition + m_Velocity * dt;
                    m_Velocity *= Mathf.Pow(m_DecelerationRate, dt);
                    if (m_Velocity.magnitude < 1) m_Velocity = Vector2.zero;
                }
                else m_Velocity = Vector2.zero;
            }
            if (m_Content.anchoredPosition != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
                m_PrevPosition = m_Content.anchoredPosition;
            }
        }
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic = true;
        /// <summary>
        /// Returns the material unchanged where Unity returns a stencil material, so nothing is
        /// clipped.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) { return baseMaterial; }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
    }

    /// <summary>
    /// Children are never arranged here, unlike Unity, where layout groups position them.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment;
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] private Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;
        [SerializeField] private Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] private int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Math.Max(1, value); } }
    }
}
