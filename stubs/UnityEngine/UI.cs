// Stand-in for UnityEngine.UI (uGUI) components and the UnityEngine Canvas types, as plain state: nothing is drawn.
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { MiddleCenter = 4 }
    public enum RenderMode { WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Sliced = 1 }
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;

        /// <summary>Estimate: the longest line at half the font size per character.</summary>
        public float preferredWidth { get { return m_Text.Split('\n').Max(l => l.Length) * fontSize * 0.5f; } }

        /// <summary>Estimate: lines (wrapped at the rect's width) at 1.2 times the font size.</summary>
        public float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0) return 0f;
                float width = rectTransform == null ? 0f : rectTransform.sizeDelta.x;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                    lines += width > 0f ? Mathf.Max(1, Mathf.CeilToInt(line.Length * fontSize * 0.5f / width)) : 1;
                return lines * fontSize * 1.2f;
            }
        }
    }

    public class Selectable : MonoBehaviour, IPointerDownHandler
    {
        public bool interactable { get; set; } = true;

        /// <summary>interactable, and no CanvasGroup above forbids it.</summary>
        public bool IsInteractable()
        {
            // Every ancestor's CanvasGroup counts here because this stub has no
            // ignoreParentGroups, unlike Unity, where a group with that flag set ends the walk up
            // the hierarchy.
            for (Transform t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return false;
            }
            return interactable;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable()) EventSystem.Select(gameObject, eventData);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here, unlike Unity's Button, which ignores every button
            // but the left.
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button toggles here, unlike Unity's Toggle, which reacts only to the
            // left button.
            if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public RectTransform handleRect { get; set; }
        float m_Value;

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        string m_Text = "";
        bool m_Focused;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        /// <summary>Selects the field (OnSelect to the object's handlers) and takes keyboard input.</summary>
        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            EventSystem.Select(gameObject, null);
            m_Focused = true;
        }

        /// <summary>Stops taking input and ends the edit (onEndEdit), as Enter or losing focus does.</summary>
        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            onEndEdit.Invoke(m_Text);
        }

        public virtual void OnSelect(BaseEventData eventData) { m_Focused = true; }
        public virtual void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
    }

    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content { get; set; }
        public float scrollSensitivity { get; set; } = 1f;

        protected virtual void Awake() { }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData)
        {
            // Moves content by the raw drag delta with no bounds, elasticity or inertia, unlike
            // Unity's ScrollRect, which limits or springs the content according to its movement
            // type.
            if (content != null) content.anchoredPosition += eventData.delta;
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class LayoutElement : MonoBehaviour { }

    public class GridLayoutGroup : MonoBehaviour
    {
        public enum Constraint { FixedColumnCount = 1 }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
        public TextAnchor childAlignment { get; set; }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float dynamicPixelsPerUnit { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
    }

    public class GraphicRaycaster : MonoBehaviour { }
}
