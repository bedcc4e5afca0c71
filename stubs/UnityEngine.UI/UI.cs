// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems: widget state and
// listeners, nothing is drawn. A press or a value change that a caller makes calls the listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listCalls = new List<UnityAction>();
        public void AddListener(UnityAction call) { listCalls.Add(call); }
        public void Invoke() { foreach (UnityAction a in listCalls.ToArray()) a(); }
    }
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listCalls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listCalls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listCalls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
}

// The game imports these two namespaces without using a type from them; a namespace needs a type.
namespace UnityEngine.UIElements { public class VisualElement { } }
namespace UnityEngine.U2D { public class SpriteAtlas : Object { } }

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class UIBehaviour : MonoBehaviour { }

    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        /// <summary>A player's press: the listeners run when the button is live and interactable.</summary>
        public void Press() { if (isActiveAndEnabled && interactable) onClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool bIsOn;
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();
        public bool isOn
        {
            get { return bIsOn; }
            set { if (bIsOn == value) return; bIsOn = value; onValueChanged.Invoke(value); }
        }
        public void SetIsOnWithoutNotify(bool value) { bIsOn = value; }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float fValue;
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; } = new SliderEvent();
        public float value
        {
            get { return fValue; }
            set { float v = Mathf.Clamp(value, minValue, maxValue); if (v == fValue) return; fValue = v; onValueChanged.Invoke(v); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        Vector2 v2Position;
        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();
        public Vector2 normalizedPosition
        {
            get { return v2Position; }
            // Every assignment fires onValueChanged at once, even when the value is unchanged,
            // whereas Unity's ScrollRect raises it from LateUpdate only when the content has
            // moved.
            set { v2Position = value; onValueChanged.Invoke(value); }
        }
        public float horizontalNormalizedPosition { get { return v2Position.x; } set { normalizedPosition = new Vector2(value, v2Position.y); } }
    }
}
