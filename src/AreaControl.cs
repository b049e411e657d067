/*
 * Registers this object under its AreaNumber with the stage manager on start, and unregisters it
 * with the same number on destroy.
 */
using UnityEngine;

public class AreaControl : MonoBehaviour
{

    public int AreaNumber;

    void Start()
    {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.AddArea(AreaNumber, this.gameObject);
    }

    void OnDestroy()
    {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.RemoveArea(AreaNumber, this.gameObject);
    }



}
