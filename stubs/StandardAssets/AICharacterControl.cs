// Stand-in for Unity Standard Assets' UnityStandardAssets.Characters.ThirdPerson.AICharacterControl,
// as customised by the game (SetTarget with a stop distance): each frame it steers the NavMeshAgent
// on the same GameObject toward the target and stops within the stop distance.
using UnityEngine;
using UnityEngine.AI;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class AICharacterControl : MonoBehaviour
    {
        public Transform target;
        public float stopDistance;

        private NavMeshAgent m_Agent;

        // Fetched from this GameObject (again after a copy, so a clone never drives the original's agent).
        public NavMeshAgent agent
        {
            get
            {
                if (m_Agent == null || m_Agent.gameObject != gameObject)
                {
                    m_Agent = GetComponent<NavMeshAgent>();
                }
                return m_Agent;
            }
        }

        void Update()
        {
            NavMeshAgent navAgent = agent;
            if (target == null || navAgent == null || !navAgent.enabled)
            {
                return;
            }
            // The agent walks toward the destination and halts at its stopping distance.
            navAgent.stoppingDistance = stopDistance;
            navAgent.SetDestination(target.position);
        }

        public void SetTarget(Transform target, float stopDistance)
        {
            this.target = target;
            this.stopDistance = stopDistance;
        }
    }
}
