// Stand-in for Unity's UnityEngine.UI.ScrollRect: its content's place in the view, read and set as a normalized position; no inertia or elasticity.
// onValueChanged is told the normalized position in LateUpdate when the content has moved, as in Unity.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;

        [System.Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        bool dragging;
        Vector2? previous;

        protected virtual void LateUpdate()
        {
            if (content == null) return;
            var position = normalizedPosition;
            if (previous == position) return;
            previous = position;
            onValueChanged.Invoke(position);
        }

        RectTransform View { get { return RectTransform.Of(gameObject); } }

        /// <summary>0 when the content's left/bottom edge shows, 1 when its right/top edge does (Unity's formula).</summary>
        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        /// <summary>The stand-in keeps no velocity: there is no movement to stop.</summary>
        public void StopMovement() { }

        public virtual void OnBeginDrag(PointerEventData eventData) { dragging = IsActive(); }

        /// <summary>Moves the content with the pointer while a drag that began here goes on.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || !IsActive() || content == null) return;
            content.anchoredPosition += eventData.delta;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }

        float GetNormalized(int axis)
        {
            if (content == null) return 0;
            Vector2 contentMin, contentSize;
            ContentBounds(out contentMin, out contentSize);
            var view = View.rect;
            float viewMin = axis == 0 ? view.x : view.y, viewSize = axis == 0 ? view.width : view.height;
            float min = axis == 0 ? contentMin.x : contentMin.y, size = axis == 0 ? contentSize.x : contentSize.y;
            if (size <= viewSize) return viewMin > min ? 1 : 0;
            return (viewMin - min) / (size - viewSize);
        }

        void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            Vector2 contentMin, contentSize;
            ContentBounds(out contentMin, out contentSize);
            var viewRect = View.rect;
            float viewMin = axis == 0 ? viewRect.x : viewRect.y, viewSize = axis == 0 ? viewRect.width : viewRect.height;
            float min = axis == 0 ? contentMin.x : contentMin.y, size = axis == 0 ? contentSize.x : contentSize.y;
            float hidden = size - viewSize;
            float shift = (viewMin - value * hidden) - min;
            if (Mathf.Abs(shift) <= 0.01f) return;
            // The shift is in the view's space: moved through world space, it holds whatever lies between view and content.
            var view = View;
            var d = axis == 0 ? new Vector3(shift, 0, 0) : new Vector3(0, shift, 0);
            content.position += view.TransformPoint(d) - view.TransformPoint(Vector3.zero);
        }

        /// <summary>The content's rect in the view's local space.</summary>
        void ContentBounds(out Vector2 min, out Vector2 size)
        {
            var view = View;
            var r = content.rect;
            var a = view.InverseTransformPoint(content.TransformPoint(new Vector3(r.x, r.y, 0)));
            var b = view.InverseTransformPoint(content.TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0)));
            min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            size = new Vector2(Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }
    }
}
