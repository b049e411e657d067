// Stand-in for Unity's UnityEngine.Rigidbody (physics module): plain motion, no gravity or contacts;
// a non-kinematic body moves by its velocity each frame step, slowed by drag.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private bool m_IsKinematic;

        public Vector3 velocity;
        public float drag;
        public float mass = 1f;

        public Rigidbody()
        {
            ModuleClock.Hook();
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set
            {
                m_IsKinematic = value;
                if (value)
                {
                    velocity = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// Unlike Unity there is no overload without a mode, so every call has to pass a ForceMode.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic)
            {
                return;
            }
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Impulse:
                    velocity += force / m;
                    break;
                case ForceMode.VelocityChange:
                    velocity += force;
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Time.fixedDeltaTime;
                    break;
                default:
                    velocity += force / m * Time.fixedDeltaTime;
                    break;
            }
        }

        public void MovePosition(Vector3 position)
        {
            // The transform moves at once, where Unity applies MovePosition during the next
            // physics step.
            transform.position = position;
        }

        public void MoveRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }

        internal static void StepAll(float deltaTime)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.m_IsKinematic || body.velocity == Vector3.zero)
                {
                    continue;
                }
                body.transform.position += body.velocity * deltaTime;
                if (body.drag > 0f)
                {
                    body.velocity *= Mathf.Clamp01(1f - body.drag * deltaTime);
                }
            }
        }
    }
}
