// Stand-in for Unity's UnityEngine.UI Scrollbar and ScrollRect: positions kept as values; changes fire onValueChanged.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight = 0,
            RightToLeft = 1,
            BottomToTop = 2,
            TopToBottom = 3
        }

        public class ScrollEvent : UnityEvent<float>
        {
        }

        private float m_Value;
        private float m_Size = 0.2f;
        private int m_NumberOfSteps;
        private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public Direction direction { get; set; }

        public float value
        {
            get
            {
                float v = m_Value;
                if (m_NumberOfSteps > 1)
                {
                    v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                }
                return v;
            }
            set
            {
                float before = this.value;
                m_Value = Mathf.Clamp01(value);
                if (before != this.value && m_OnValueChanged != null)
                {
                    m_OnValueChanged.Invoke(this.value);
                }
            }
        }

        public float size
        {
            get { return m_Size; }
            // Unity's Scrollbar also moves its handle rect when size or value changes; this stub
            // only stores the number.
            set { m_Size = Mathf.Clamp01(value); }
        }

        public int numberOfSteps
        {
            get { return m_NumberOfSteps; }
            set { m_NumberOfSteps = value < 0 ? 0 : value; }
        }

        public ScrollEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                // Unlike Unity, which moves content and raises onValueChanged from LateUpdate,
                // this stub only stores the vector and invokes the event at once.
                if (value == m_NormalizedPosition)
                {
                    return;
                }
                m_NormalizedPosition = value;
                if (m_OnValueChanged != null)
                {
                    m_OnValueChanged.Invoke(m_NormalizedPosition);
                }
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        public virtual void StopMovement()
        {
            velocity = Vector2.zero;
        }
    }
}
