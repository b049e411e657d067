// Stand-in for Unity's UnityEngine.Camera (engine core, rendering): no drawing; Camera.main and plain
// perspective math between world, viewport and screen points using Screen.width/height.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float m_Aspect = -1f;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        public Camera()
        {
        }

        private static Camera s_Main;

        // An active, enabled camera tagged "MainCamera" (the last one found while it stays so); null when none.
        public static Camera main
        {
            get
            {
                if (IsMain(s_Main))
                {
                    return s_Main;
                }
                s_Main = null;
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (IsMain(c))
                    {
                        s_Main = c;
                        break;
                    }
                }
                return s_Main;
            }
        }

        private static bool IsMain(Camera c)
        {
            return c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera");
        }

        // Screen width over height unless set.
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f)
                {
                    return m_Aspect;
                }
                return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
            }
            set { m_Aspect = value; }
        }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
        }

        public void ResetReplacementShader()
        {
        }

        private float TanHalf()
        {
            return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        // x, y in 0..1 across the view, z = distance in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = TanHalf() * position.z;
            float halfW = halfH * aspect;
            Vector3 local = new Vector3((position.x * 2f - 1f) * halfW, (position.y * 2f - 1f) * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (Mathf.Abs(local.z) < 1e-6f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            float halfH = TanHalf() * local.z;
            float halfW = halfH * aspect;
            return new Vector3(local.x / halfW * 0.5f + 0.5f, local.y / halfH * 0.5f + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // From the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float vx = Screen.width > 0 ? position.x / Screen.width : 0.5f;
            float vy = Screen.height > 0 ? position.y / Screen.height : 0.5f;
            Vector3 near = ViewportToWorldPoint(new Vector3(vx, vy, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
    }
}
