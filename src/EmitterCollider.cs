/*
 * Forwards trigger entries on this object's collider to the MonsterEmitter found on its parent
 * transform.
 */
using UnityEngine;

public class EmitterCollider : MonoBehaviour
{
    private MonsterEmitter m_Master;



    void Awake()
    {
        m_Master = this.transform.parent.GetComponent<MonsterEmitter>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (m_Master != null)
        {
            m_Master.OnTriggerEnter(other);
        }
    }
}
