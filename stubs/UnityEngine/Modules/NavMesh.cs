// Stand-in for Unity's UnityEngine.AI navigation (NavMesh, NavMeshHit, NavMeshAgent): the whole world
// is one open walkable surface at any height; an agent walks straight to its destination each frame
// step at its speed and stops within its stopping distance.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Every point is on the surface: the nearest point is the source itself.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
        }

        // The surface has no edges: nothing blocks the line, the trace reaches the target.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit
            {
                position = targetPosition,
                normal = Vector3.zero,
                distance = Vector3.Distance(sourcePosition, targetPosition),
                mask = 1,
                hit = false
            };
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        private Vector3 m_Destination;
        private bool m_HasPath;

        public float speed = 3.5f;
        public float angularSpeed = 120f;
        /// <summary>
        /// acceleration, radius and height are stored but never read here: Advance moves at full
        /// speed from the first step, where Unity's agent speeds up by acceleration.
        /// </summary>
        public float acceleration = 8f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public float height = 2f;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public bool isStopped;
        public Vector3 velocity;

        public NavMeshAgent()
        {
            ModuleClock.Hook();
        }

        public Vector3 destination
        {
            get { return m_HasPath ? m_Destination : transform.position; }
            set { SetDestination(value); }
        }

        public bool hasPath
        {
            get { return m_HasPath; }
        }

        public bool pathPending
        {
            // Paths are ready at once in this stub; in Unity pathPending can be true for a while
            // after SetDestination.
            get { return false; }
        }

        public NavMeshPathStatus pathStatus
        {
            get { return NavMeshPathStatus.PathComplete; }
        }

        public bool isOnNavMesh
        {
            // Follows only whether the component is active and enabled, where Unity also needs the
            // agent to have been placed on a surface.
            get { return isActiveAndEnabled; }
        }

        // Straight distance to the destination; 0 without a path.
        public float remainingDistance
        {
            get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; }
        }

        // The velocity the agent wants this step (towards the destination at speed, zero when there).
        public Vector3 desiredVelocity
        {
            get
            {
                if (!m_HasPath || isStopped)
                {
                    return Vector3.zero;
                }
                Vector3 to = m_Destination - transform.position;
                float dist = to.magnitude;
                if (dist <= Mathf.Max(stoppingDistance, 1e-4f))
                {
                    return Vector3.zero;
                }
                return to / dist * speed;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public void ResetPath()
        {
            m_HasPath = false;
            velocity = Vector3.zero;
        }

        public void Stop()
        {
            isStopped = true;
            velocity = Vector3.zero;
        }

        public void Resume()
        {
            isStopped = false;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_HasPath = false;
            velocity = Vector3.zero;
            return true;
        }

        private void Advance(float deltaTime)
        {
            Vector3 want = desiredVelocity;
            if (want == Vector3.zero)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 pos = transform.position;
            float dist = Vector3.Distance(pos, m_Destination);
            float step = speed * deltaTime;
            // Stop just inside the stopping distance (so remainingDistance <= stoppingDistance holds),
            // never past the destination.
            float room = Mathf.Min(Mathf.Max(dist - stoppingDistance + 1e-3f, 0f), dist);
            if (step > room)
            {
                step = room;
            }
            Vector3 dir = want / speed;
            // velocity jumps straight to the desired velocity, with no acceleration limit as in
            // Unity, and is zeroed as soon as the destination is within stoppingDistance.
            velocity = want;
            if (updatePosition)
            {
                transform.position = pos + dir * step;
            }
            if (updateRotation)
            {
                Vector3 flat = new Vector3(dir.x, 0f, dir.z);
                if (flat.sqrMagnitude > 1e-8f)
                {
                    Quaternion look = Quaternion.LookRotation(flat);
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, look, angularSpeed * deltaTime);
                }
            }
        }

        internal static void StepAll(float deltaTime)
        {
            List<NavMeshAgent> agents = new List<NavMeshAgent>(Object.FindObjectsOfType<NavMeshAgent>());
            foreach (NavMeshAgent agent in agents)
            {
                if (agent != null && agent.isActiveAndEnabled)
                {
                    agent.Advance(deltaTime);
                }
            }
        }
    }
}
