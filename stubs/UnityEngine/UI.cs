// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Events as the scripts use
// them: graphics keep their colour, text and fill; selectables keep which one is selected; events
// call their listeners. Nothing is drawn: the host prints the active texts.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class AbstractEventData { }
    public class BaseEventData : AbstractEventData { }
    public class PointerEventData : BaseEventData { }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Select = 9, Deselect = 10 }

    // The editor's event trigger: calls the methods wired to an event of its object (here select
    // and deselect, which the event system sends when the selection moves).
    public class EventTrigger : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData> { }
        public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
        public System.Collections.Generic.List<Entry> triggers = new System.Collections.Generic.List<Entry>();

        void Send(EventTriggerType id, BaseEventData data) { foreach (var e in triggers) if (e.eventID == id) e.callback.Invoke(data); }
        /// <summary>
        /// Only select and deselect ever reach the triggers in this stub; Unity's EventTrigger also
        /// forwards pointer, drag, scroll, submit and cancel events to the matching entries.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData) { Send(EventTriggerType.Select, eventData); }
        public virtual void OnDeselect(BaseEventData eventData) { Send(EventTriggerType.Deselect, eventData); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool preserveAspect { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        // The selectable that has the focus, as the event system keeps it.
        public static Selectable current { get; private set; }
        public bool interactable { get; set; } = true;

        public virtual void Select()
        {
            if (ReferenceEquals(current, this)) return;
            Selectable previous = current;
            current = this;
            if (previous != null) foreach (var h in previous.GetComponents<IDeselectHandler>()) h.OnDeselect(new BaseEventData());
            foreach (var h in GetComponents<ISelectHandler>()) h.OnSelect(new BaseEventData());
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        /// <summary>
        /// Nothing in this stub ever invokes onClick by itself; Unity's Button invokes it on a
        /// pointer click or a submit while it is active and interactable.
        /// </summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        float valueField;
        /// <summary>
        /// Setting minValue, maxValue or wholeNumbers here leaves the stored value as it was;
        /// Unity's Slider re-clamps the value when these change, which can fire onValueChanged.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float value
        {
            get { return valueField; }
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
                if (v == valueField) return;
                valueField = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        bool isOnField;
        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public bool isOn
        {
            get { return isOnField; }
            set
            {
                if (value == isOnField) return;
                isOnField = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
