/*
 * Caches the scene manager control from the global event manager on Awake.
 */
using UnityEngine;

public class StageMapControlUI : MonoBehaviour {

    SceneManagerControl m_SceneManagerControl;

	void Awake () {
        m_SceneManagerControl = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl;
    }
	
}
