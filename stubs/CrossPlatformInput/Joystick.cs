// Stand-in for Unity Standard Assets' UnityStandardAssets.CrossPlatformInput.Joystick, as customised
// by the game: dragging moves the knob within MovementRange and writes the horizontal/vertical
// virtual axes; GetImgDirection is the arrow image turned toward the drag; OnReset recentres it.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class Joystick : MonoBehaviour, IPointerUpHandler, IDragHandler
    {
        public int MovementRange = 100;
        public string horizontalAxisName = "Horizontal";
        public string verticalAxisName = "Vertical";
        public Image m_ImgDirection;

        private Vector3 m_StartPos;
        private bool m_HasStart;

        public Image GetImgDirection
        {
            get
            {
                if (m_ImgDirection == null)
                {
                    GameObject arrow = new GameObject("ImgDirection");
                    arrow.transform.SetParent(transform, false);
                    m_ImgDirection = arrow.AddComponent<Image>();
                    arrow.SetActive(false);
                }
                return m_ImgDirection;
            }
        }

        void Start()
        {
            EnsureStart();
        }

        private void EnsureStart()
        {
            if (!m_HasStart)
            {
                m_StartPos = transform.position;
                m_HasStart = true;
            }
        }

        public void OnDrag(PointerEventData data)
        {
            EnsureStart();
            Vector3 delta = new Vector3(data.position.x - m_StartPos.x, data.position.y - m_StartPos.y, 0f);
            float length = delta.magnitude;
            // The knob is held inside a circle of radius MovementRange, while the Standard Assets
            // Joystick clamps x and y each to ±MovementRange, a square. So a full diagonal drag
            // here gives about 0.71 on each axis rather than 1.
            if (length > MovementRange && length > 0f)
            {
                delta = delta * (MovementRange / length);
            }
            transform.position = m_StartPos + delta;

            float range = MovementRange > 0 ? MovementRange : 1f;
            CrossPlatformInputManager.SetAxis(horizontalAxisName, delta.x / range);
            CrossPlatformInputManager.SetAxis(verticalAxisName, delta.y / range);

            bool moved = delta.x != 0f || delta.y != 0f;
            if (moved)
            {
                GetImgDirection.transform.rotation = Quaternion.FromToRotation(new Vector3(0, -1, 0), delta);
            }
            GetImgDirection.gameObject.SetActive(moved);
        }

        public void OnPointerUp(PointerEventData data)
        {
            OnReset();
        }

        public void OnReset()
        {
            EnsureStart();
            transform.position = m_StartPos;
            CrossPlatformInputManager.SetAxisZero(horizontalAxisName);
            CrossPlatformInputManager.SetAxisZero(verticalAxisName);
            GetImgDirection.gameObject.SetActive(false);
        }
    }
}
