// Stand-in for Unity's UnityEngine.Physics (physics module): queries against collider world boxes
// (ray slab test, sphere sweeps as rays against boxes grown by the radius) and trigger messages
// (OnTriggerEnter/Stay/Exit) between overlapping boxes each frame step.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        /// <summary>
        /// Unlike Unity, which gives the transform of the attached Rigidbody when the hit collider
        /// has one, this always gives the collider's own transform.
        /// </summary>
        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>
        /// No body in these stubs reads gravity, so changing it moves nothing, unlike Unity, where
        /// non-kinematic bodies fall by it.
        /// </summary>
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            // The hit is computed and thrown away; a start already inside a grown box is not
            // reported, as in Unity's SphereCast.
            return PhysicsWorld.Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Each collider is tested by its world box, not its true shape, so a sphere near a box
            // corner or beside a capsule's rounded end can report an overlap where Unity would
            // not.
            foreach (Collider c in PhysicsWorld.Query(layerMask, queryTriggerInteraction))
            {
                Vector3 min;
                Vector3 max;
                c.GetWorldBox(out min, out max);
                Vector3 p = Vector3.Max(min, Vector3.Min(max, position));
                if ((p - position).sqrMagnitude <= radius * radius)
                {
                    return true;
                }
            }
            return false;
        }
    }

    internal static class PhysicsWorld
    {
        private struct Pair
        {
            public Collider A;
            public Collider B;
        }

        // Current trigger overlaps, keyed by the two instance ids (smaller first).
        private static Dictionary<long, Pair> s_Touching = new Dictionary<long, Pair>();

        internal static bool IsLive(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        internal static List<Collider> Live()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (IsLive(c))
                {
                    list.Add(c);
                }
            }
            return list;
        }

        internal static List<Collider> Query(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && Physics.queriesHitTriggers);
            List<Collider> list = Live();
            list.RemoveAll(c => (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers));
            return list;
        }

        // Nearest hit of a ray (radius 0) or a swept sphere; shapes the start already touches are
        // not hit, as in the engine.
        internal static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask,
            QueryTriggerInteraction q, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (direction.sqrMagnitude < 1e-12f)
            {
                return false;
            }
            Vector3 dir = direction.normalized;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Query(layerMask, q))
            {
                Vector3 min;
                Vector3 max;
                c.GetWorldBox(out min, out max);
                // Growing the box by the radius on every axis leaves square corners, so a sphere
                // passing diagonally near an edge or corner can hit where Unity's rounded sweep
                // would miss.
                Vector3 grow = new Vector3(radius, radius, radius);
                min -= grow;
                max += grow;
                float t;
                Vector3 normal;
                if (Slab(origin, dir, min, max, out t, out normal) && t <= best)
                {
                    best = t;
                    found = true;
                    hit.collider = c;
                    hit.distance = t;
                    // The normal is always one of the six box axes, never the slanted or curved
                    // surface normal Unity reports for rotated boxes or capsules.
                    hit.normal = normal;
                    hit.point = origin + dir * t - normal * radius;
                }
            }
            return found;
        }

        // Entry distance of a ray into a box; false when it misses, points away or starts inside.
        private static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter, out Vector3 normal)
        {
            float[] os = { o.x, o.y, o.z };
            float[] ds = { d.x, d.y, d.z };
            float[] mins = { min.x, min.y, min.z };
            float[] maxs = { max.x, max.y, max.z };
            tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            int axis = -1;
            float side = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i])
                    {
                        normal = Vector3.zero;
                        return false;
                    }
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i];
                float t2 = (maxs[i] - os[i]) / ds[i];
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    axis = i;
                    side = sign;
                }
                if (t2 < tExit)
                {
                    tExit = t2;
                }
            }
            normal = new Vector3(axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f);
            return axis >= 0 && tEnter <= tExit && tEnter >= 0f;
        }

        private static bool Overlap(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
        {
            return minA.x <= maxB.x && maxA.x >= minB.x
                && minA.y <= maxB.y && maxA.y >= minB.y
                && minA.z <= maxB.z && maxA.z >= minB.z;
        }

        internal static void StepTriggers()
        {
            List<Collider> live = Live();
            int n = live.Count;
            Vector3[] mins = new Vector3[n];
            Vector3[] maxs = new Vector3[n];
            Rigidbody[] bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                live[i].GetWorldBox(out mins[i], out maxs[i]);
                bodies[i] = live[i].attachedRigidbody;
            }

            Dictionary<long, Pair> now = new Dictionary<long, Pair>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = live[i];
                    Collider b = live[j];
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        continue;
                    }
                    // Parts of one object or one body do not trigger each other, nor do two
                    // colliders without a body (static triggers).
                    if (a.gameObject == b.gameObject || bodies[i] == bodies[j])
                    {
                        continue;
                    }
                    if (!Overlap(mins[i], maxs[i], mins[j], maxs[j]))
                    {
                        continue;
                    }
                    if (a.GetInstanceID() > b.GetInstanceID())
                    {
                        Collider tmp = a;
                        a = b;
                        b = tmp;
                    }
                    now[Key(a, b)] = new Pair { A = a, B = b };
                }
            }

            List<Pair> exits = new List<Pair>();
            foreach (KeyValuePair<long, Pair> kv in s_Touching)
            {
                if (!now.ContainsKey(kv.Key))
                {
                    exits.Add(kv.Value);
                }
            }
            List<Pair> enters = new List<Pair>();
            List<Pair> stays = new List<Pair>();
            foreach (KeyValuePair<long, Pair> kv in now)
            {
                if (s_Touching.ContainsKey(kv.Key))
                {
                    stays.Add(kv.Value);
                }
                else
                {
                    enters.Add(kv.Value);
                }
            }
            s_Touching = now;

            foreach (Pair p in exits)
            {
                Send(p, "OnTriggerExit");
            }
            foreach (Pair p in enters)
            {
                Send(p, "OnTriggerEnter");
            }
            foreach (Pair p in stays)
            {
                Send(p, "OnTriggerStay");
            }
        }

        internal static void Clear()
        {
            s_Touching.Clear();
        }

        private static long Key(Collider a, Collider b)
        {
            return ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID();
        }

        private static void Send(Pair p, string message)
        {
            SendTo(p.A, p.B, message);
            SendTo(p.B, p.A, message);
        }

        // To the collider's object and, when different, to the object of the body it belongs to.
        private static void SendTo(Collider self, Collider other, string message)
        {
            if (self == null)
            {
                return;
            }
            GameObject go = self.gameObject;
            if (go == null || !go.activeInHierarchy)
            {
                return;
            }
            go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy)
            {
                body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
