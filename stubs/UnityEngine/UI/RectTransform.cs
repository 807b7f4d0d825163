// Stand-in for Unity's UnityEngine.RectTransform: anchors, pivot, size and anchored position, with Unity's rect math; no layout pass.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        // Unity's defaults for a new RectTransform.
        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        public Vector2 anchorMin { get { return anchorMinValue; } set { Change(() => anchorMinValue = value); } }
        public Vector2 anchorMax { get { return anchorMaxValue; } set { Change(() => anchorMaxValue = value); } }
        public Vector2 pivot { get { return pivotValue; } set { Change(() => pivotValue = value); } }
        public Vector2 sizeDelta { get { return sizeDeltaValue; } set { Change(() => sizeDeltaValue = value); } }

        /// <summary>The pivot's position relative to the anchor reference point (kept in localPosition, as in Unity).</summary>
        public Vector2 anchoredPosition
        {
            get { var p = localPosition; return new Vector2(p.x, p.y) - AnchorReference(); }
            set { var r = AnchorReference(); localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
        }

        /// <summary>The rectangle in local space: its size is the anchors' span of the parent's rect plus sizeDelta, placed around the pivot.</summary>
        public Rect rect
        {
            get
            {
                var size = Size();
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var parentSize = ParentRect().size;
            var delta = sizeDelta;
            if (axis == Axis.Horizontal) delta.x = size - parentSize.x * (anchorMaxValue.x - anchorMinValue.x);
            else delta.y = size - parentSize.y * (anchorMaxValue.y - anchorMinValue.y);
            sizeDelta = delta;
        }

        Vector2 Size()
        {
            var parentSize = ParentRect().size;
            return new Vector2(sizeDeltaValue.x + parentSize.x * (anchorMaxValue.x - anchorMinValue.x),
                               sizeDeltaValue.y + parentSize.y * (anchorMaxValue.y - anchorMinValue.y));
        }

        Rect ParentRect()
        {
            var parentRect = parentTransform as RectTransform;
            return parentRect != null ? parentRect.rect : new Rect(0, 0, 0, 0);
        }

        /// <summary>The point between the anchors (interpolated by the pivot) in the parent's rect.</summary>
        Vector2 AnchorReference()
        {
            var parentRect = ParentRect();
            float ax = anchorMinValue.x + (anchorMaxValue.x - anchorMinValue.x) * pivotValue.x;
            float ay = anchorMinValue.y + (anchorMaxValue.y - anchorMinValue.y) * pivotValue.y;
            return new Vector2(parentRect.x + parentRect.width * ax, parentRect.y + parentRect.height * ay);
        }

        /// <summary>Unity keeps each anchoredPosition when anchors, pivot or sizes change: this one's and its descendants'.</summary>
        void Change(Action change)
        {
            var kept = new List<KeyValuePair<RectTransform, Vector2>>();
            Collect(this, kept);
            change();
            foreach (var pair in kept) pair.Key.anchoredPosition = pair.Value;
        }

        static void Collect(Transform t, List<KeyValuePair<RectTransform, Vector2>> into)
        {
            var rt = t as RectTransform;
            if (rt != null) into.Add(new KeyValuePair<RectTransform, Vector2>(rt, rt.anchoredPosition));
            foreach (var child in t.children) Collect(child, into);
        }

        /// <summary>The game object's RectTransform, put in place of its plain Transform if it has none,
        /// as Unity does for the UI components that require one.</summary>
        internal static RectTransform Of(GameObject go)
        {
            return go.transform as RectTransform ?? (RectTransform)go.AddComponent(typeof(RectTransform));
        }
    }
}
