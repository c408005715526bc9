// Stand-in for Unity's UI: graphics, controls, canvases and layout components; nothing is drawn (only what src/ uses).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))] public class Canvas : Behaviour { public Camera worldCamera; }
    public class CanvasGroup : Behaviour { public float alpha = 1; public bool interactable = true, blocksRaycasts = true; }
    [Serializable] public class RectOffset { public int left, right, top, bottom; }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored here, and the local point is just the screen point minus the
        /// rect's position, without its rotation or scale; the result is always true. Unity casts
        /// the point through the camera onto the rectangle's plane and returns false when that
        /// plane is not hit.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }

    public static partial class Engine
    {
        /// <summary>Clicks a UI object as a pointer would: pointer down, up and click (a Button's onClick, a Toggle's flip), bubbling to parents; false if nothing took it.</summary>
        public static bool Click(GameObject go)
        {
            if (!UiPointable(go) || go.GetComponent<Selectable>() is Selectable s && !s.IsInteractable()) return false;
            var e = new PointerEventData(null) { position = go.transform.position, eligibleForClick = true };
            bool down = ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler);
            bool up = ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerUpHandler);
            return ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerClickHandler) || down || up;
        }

        /// <summary>Drags on a UI object from one screen point to another over the given frames (a drag event each frame): pointer down, begin drag, drag, pointer up, end drag; false if nothing took it.</summary>
        public static bool Drag(GameObject go, Vector2 from, Vector2 to, int frames = 1)
        {
            if (!UiPointable(go)) return false;
            var e = new PointerEventData(null) { position = from, eligibleForClick = true, pointerDrag = go };
            bool took = ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler);
            e.eligibleForClick = false;
            took |= ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.beginDragHandler);
            for (int i = 1; i <= frames; i++)
            {
                e.position = Vector2.Lerp(from, to, i / (float)frames);
                took |= ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.dragHandler);
                if (i < frames) Step();
            }
            took |= ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerUpHandler);
            return ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.endDragHandler) | took;
        }

        /// <summary>Sets an interactable InputField's text, Slider's value or Toggle's isOn from a typed value; false if the object has none of them.</summary>
        public static bool SetValue(GameObject go, string value)
        {
            if (!UiPointable(go)) return false;
            var s = go.GetComponent<Selectable>();
            if (s == null || !s.isActiveAndEnabled || !s.IsInteractable()) return false;
            if (s is InputField f) f.text = value;
            else if (s is Slider sl) sl.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (s is Toggle t) t.isOn = value == "1" || value.ToLowerInvariant() == "true";
            else return false;
            return true;
        }

        static bool UiPointable(GameObject go)
        {
            if (go == null || !go.IsLive || !go.activeInHierarchy) return false;
            if (LiveComponents(typeof(EventSystem), true).Any() && !LiveComponents(typeof(EventSystem), false).Any(c => ((Behaviour)c).enabled)) return false;
            return UiGroupsAllow(go.transform, g => g.blocksRaycasts);
        }

        internal static bool UiGroupsAllow(Transform t, Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
                if (t.GetComponents<CanvasGroup>().Any(g => g.enabled && !allows(g))) return false;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        internal bool IsInteractable() => interactable && Engine.UiGroupsAllow(transform, g => g.interactable);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Any pointer button invokes onClick here while the button is interactable, whereas Unity
        /// reacts only to the left button and only while the component is active.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        public ToggleGroup group;
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value || (!value && group != null && group.isActiveAndEnabled)) return;
                m_IsOn = value;
                if (value && group != null && group.isActiveAndEnabled)
                    foreach (var other in FindObjectsOfType<Toggle>().Where(t => t != this && t.group == group)) { other.m_IsOn = false; other.onValueChanged.Invoke(false); }
                onValueChanged.Invoke(value);
            }
        }
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
    }

    /// <summary>Keeps one of its toggles on: turning one on turns the others off first.</summary>
    public class ToggleGroup : UIBehaviour { }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Plain fields here, so changing a bound leaves the current value as it was, whereas
        /// Unity's minValue and maxValue setters clamp the value again and may raise
        /// onValueChanged.
        /// </summary>
        public float minValue, maxValue = 1;
        public bool wholeNumbers;
        [SerializeField] float m_Value;
        public float value
        {
            get => wholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>
    /// A plain field in this stub, so setting it raises no event, whereas Unity's InputField.text
    /// setter raises onValueChanged when the text changes.
    /// </summary>
    public class InputField : Selectable { public string text = ""; }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        [NonSerialized] Vector2 last;
        public void OnBeginDrag(PointerEventData e) => last = e.position;
        // Scrolls vertically with the pointer; when the drag ends the content settles where it is, and says so once more.
        public void OnDrag(PointerEventData e) { content.anchoredPosition += new Vector2(0, e.position.y - last.y); last = e.position; onValueChanged.Invoke(content.anchoredPosition); }
        public void OnEndDrag(PointerEventData e) => onValueChanged.Invoke(content.anchoredPosition);
    }
    [RequireComponent(typeof(Canvas))] public class CanvasScaler : UIBehaviour { public float matchWidthOrHeight; }
    /// <summary>
    /// Nothing is laid out in this stub, so padding and spacing move no child, whereas Unity's
    /// VerticalLayoutGroup stacks its children using them.
    /// </summary>
    [RequireComponent(typeof(RectTransform))] public class VerticalLayoutGroup : UIBehaviour { public RectOffset padding = new RectOffset(); public float spacing; }
    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, HeightControlsWidth }
        public AspectMode aspectMode;
    }
}
