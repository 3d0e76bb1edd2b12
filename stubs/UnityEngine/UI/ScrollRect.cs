// Part of the Unity engine stand-in: a scroll view holding its content and normalized scroll position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] Vector2 normalized = new Vector2(0f, 1f);
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public float scrollSensitivity = 1f;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        /// <summary>
        /// Only stored here, without clamping or moving content; Unity derives it from the content
        /// and viewport bounds and moves content when it is set.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get => normalized;
            set
            {
                if (normalized == value)
                    return;
                normalized = value;
                onValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition { get => normalized.x; set => normalizedPosition = new Vector2(value, normalized.y); }
        public float verticalNormalizedPosition { get => normalized.y; set => normalizedPosition = new Vector2(normalized.x, value); }

        public void StopMovement() => velocity = Vector2.zero;
    }
}
