/*
 * Caches the item manager from the shared event manager when the component wakes.
 */
using UnityEngine;

public class ArmsControlUI : MonoBehaviour
{
    private MyGameItemManager m_MyGameItemManager;
    private void Awake()
    {
        m_MyGameItemManager = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager;
    }
}
