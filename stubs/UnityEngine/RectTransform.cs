// Part of the Unity engine stand-in: the UI transform; its rect comes from sizeDelta and the parent's rect.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 sizeDeltaValue;

        public Vector2 anchorMin { get => anchorMinValue; set => anchorMinValue = value; }
        public Vector2 anchorMax { get => anchorMaxValue; set => anchorMaxValue = value; }
        public Vector2 pivot { get => pivotValue; set => pivotValue = value; }
        public Vector2 sizeDelta { get => sizeDeltaValue; set => sizeDeltaValue = value; }

        // The anchored position is kept as the local position: the anchors' reference point is the parent's pivot.
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }

        public Rect rect
        {
            get
            {
                var size = sizeDelta;
                if (parent is RectTransform p)
                    size += Vector2.Scale(p.rect.size, anchorMax - anchorMin);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var max = offsetMax;
                sizeDelta = max - value;
                anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var min = offsetMin;
                sizeDelta = value - min;
                anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var s = sizeDelta;
            float parentSize = parent is RectTransform p ? (axis == Axis.Horizontal ? p.rect.width : p.rect.height) : 0f;
            int i = (int)axis;
            s[i] = size - parentSize * (anchorMax[i] - anchorMin[i]);
            sizeDelta = s;
        }

        // Bottom-left, top-left, top-right, bottom-right.
        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin);
            corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax);
            corners[3] = new Vector3(r.xMax, r.yMin);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++)
                corners[i] = TransformPoint(corners[i]);
        }

        /// <summary>
        /// Empty here because rect is worked out from sizeDelta and the parent on each read; in
        /// Unity this call recomputes the stored rect data.
        /// </summary>
        public void ForceUpdateRectTransforms() { }

        internal override void CopyValues(Transform other)
        {
            base.CopyValues(other);
            if (other is RectTransform rt)
            {
                anchorMinValue = rt.anchorMinValue;
                anchorMaxValue = rt.anchorMaxValue;
                pivotValue = rt.pivotValue;
                sizeDeltaValue = rt.sizeDeltaValue;
            }
        }
    }
}
