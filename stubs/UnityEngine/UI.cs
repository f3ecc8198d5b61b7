// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray()) listener();
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToArray()) listener(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public sealed class RawImage : Graphic
    {
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public sealed class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => _onClick;
        public bool interactable { get; set; } = true;
    }

    public sealed class ScrollRect : MonoBehaviour
    {
        public RectTransform content;

        public Vector2 velocity { get; set; }

        public float horizontalNormalizedPosition
        {
            get
            {
                // Works from sizeDelta only, ignoring pivots, anchors and scale. Unity uses the
                // content's actual bounds. Example: content width 300 and viewport width 100 give
                // a range of 200, so an anchoredPosition.x of -50 reads as 0.25.
                float range = content.sizeDelta.x - GetComponent<RectTransform>().sizeDelta.x;
                return range <= 0 ? 0 : -content.anchoredPosition.x / range;
            }
            set
            {
                float range = Math.Max(0, content.sizeDelta.x - GetComponent<RectTransform>().sizeDelta.x);
                content.anchoredPosition = new Vector2(-value * range, content.anchoredPosition.y);
            }
        }

        public void StopMovement() => velocity = Vector2.zero;
    }
}
