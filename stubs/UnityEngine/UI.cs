// Stand-in for Unity's uGUI (UnityEngine.UI, Canvas): components that hold their state; a touch or drag reaches them through the host.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Concrete here, so that GetComponent&lt;Graphic&gt;() gives one where the unwritten prefab held an Image.</summary>
    public class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;
        private bool m_RaycastTarget = true;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
    }

    public class MaskableGraphic : Graphic { }

    /// <summary>Holds its sprite (the host's show command prints its name) and fill amount.</summary>
    public class Image : MaskableGraphic
    {
        private Sprite m_Sprite;
        private float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    /// <summary>Holds its text (the host's show command prints it).</summary>
    public class Text : MaskableGraphic
    {
        private string m_Text = "";
        private int m_FontSize = 14;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }

    public class Selectable : UIBehaviour { }

    /// <summary>A touch on an active, enabled button calls onClick's listeners.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive()) m_OnClick.Invoke();
        }
    }

    /// <summary>Setting text calls onValueChanged; the host types by setting text, then calling onEndEdit.</summary>
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        private string m_Text = "";
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private SubmitEvent m_OnEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>
    /// A drag moves the content (by default the child "Panel", as the game's scroll views hold it)
    /// by the drag's delta and calls onValueChanged with the normalized position of the content
    /// against the scroll view's own rectangle. No inertia runs.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private RectTransform m_Content;

        public RectTransform content
        {
            get
            {
                if (m_Content == null) m_Content = (RectTransform)transform.Find("Panel");
                return m_Content;
            }
            set { m_Content = value; }
        }

        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public void StopMovement() { }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive()) return;
            RectTransform c = content;
            Vector3 p = c.localPosition;
            c.localPosition = new Vector3(p.x + eventData.delta.x, p.y + eventData.delta.y, p.z);
            m_OnValueChanged.Invoke(NormalizedPosition());
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        private Vector2 NormalizedPosition()
        {
            RectTransform view = (RectTransform)transform, c = content;
            return new Vector2(
                Normalized(-view.pivot.x * view.sizeDelta.x, view.sizeDelta.x, c.localPosition.x - c.pivot.x * c.sizeDelta.x, c.sizeDelta.x),
                Normalized(-view.pivot.y * view.sizeDelta.y, view.sizeDelta.y, c.localPosition.y - c.pivot.y * c.sizeDelta.y, c.sizeDelta.y));
        }

        private static float Normalized(float viewMin, float viewSize, float contentMin, float contentSize)
        {
            if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
