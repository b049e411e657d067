// Stand-in for Unity's UnityEngine.Collider family (physics module): shapes give axis-aligned world
// bounds from the transform (position, rotation, lossyScale) for triggers and queries.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        private bool m_Enabled = true;

        public bool isTrigger;

        protected Collider()
        {
            ModuleClock.Hook();
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        internal Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        // World axis-aligned box of the shape.
        internal abstract void GetWorldBox(out Vector3 min, out Vector3 max);

        // World box of a local box (center, size) under this transform.
        internal void LocalBoxToWorld(Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Quaternion rot = t.rotation;
            Vector3 c = t.position + rot * Vector3.Scale(center, scale);
            float hx = Mathf.Abs(size.x * scale.x) * 0.5f;
            float hy = Mathf.Abs(size.y * scale.y) * 0.5f;
            float hz = Mathf.Abs(size.z * scale.z) * 0.5f;
            Vector3 ax = rot * Vector3.right;
            Vector3 ay = rot * Vector3.up;
            Vector3 az = rot * Vector3.forward;
            Vector3 e = new Vector3(
                Mathf.Abs(ax.x) * hx + Mathf.Abs(ay.x) * hy + Mathf.Abs(az.x) * hz,
                Mathf.Abs(ax.y) * hx + Mathf.Abs(ay.y) * hy + Mathf.Abs(az.y) * hz,
                Mathf.Abs(ax.z) * hx + Mathf.Abs(ay.z) * hy + Mathf.Abs(az.z) * hz);
            min = c - e;
            max = c + e;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public BoxCollider()
        {
        }

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            LocalBoxToWorld(center, size, out min, out max);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        // 0 = X, 1 = Y, 2 = Z axis.
        public int direction = 1;

        public CapsuleCollider()
        {
        }

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float axisScale;
            float sideScale;
            Vector3 axis;
            if (direction == 0)
            {
                axisScale = Mathf.Abs(s.x);
                sideScale = Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z));
                axis = Vector3.right;
            }
            else if (direction == 2)
            {
                axisScale = Mathf.Abs(s.z);
                sideScale = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
                axis = Vector3.forward;
            }
            else
            {
                axisScale = Mathf.Abs(s.y);
                sideScale = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
                axis = Vector3.up;
            }
            float r = radius * sideScale;
            float half = Mathf.Max(height * axisScale * 0.5f - r, 0f);
            Vector3 c = t.position + t.rotation * Vector3.Scale(center, s);
            Vector3 d = t.rotation * axis * half;
            Vector3 p1 = c + d;
            Vector3 p2 = c - d;
            Vector3 e = new Vector3(r, r, r);
            min = Vector3.Min(p1, p2) - e;
            max = Vector3.Max(p1, p2) + e;
        }
    }

    /// <summary>
    /// Unlike Unity's MeshCollider, this stub has no sharedMesh or convex member, so the size of an
    /// assigned model never reaches the bounds used for triggers and queries.
    /// </summary>
    public class MeshCollider : Collider
    {
        public MeshCollider()
        {
        }

        // No mesh data here: a unit box under the transform.
        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            LocalBoxToWorld(Vector3.zero, Vector3.one, out min, out max);
        }
    }
}
