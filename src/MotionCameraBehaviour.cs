/*
 * Shakes the stage camera several times during an animator state, one shake per
 * CameraShakeBehaviourParameter with its own amount and duration. Each shake fires once normalized
 * time passes that entry's DelayTimer. The counter and stop flag work as in EnemyAudioBehaviour
 * and reset on state exit.
 */
using UnityEngine;

[System.Serializable]
public class CameraShakeBehaviourParameter
{
	[Header("晃動的大小")]
	public Vector3 Amount;
	[Header("晃動的時間")]
	public float time;
	[Header("延遲時間")]
	[Range(0,1)]
	public float DelayTimer;
}

public class EnemyCameraShakeBehaviour : StateMachineBehaviour {

	public CameraShakeBehaviourParameter[] ShakeParameter;

	bool m_IsTrigger;
	int m_Count;
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		m_IsTrigger = false;
		m_Count = 0;
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(m_IsTrigger)
			return;
		if(stateInfo.normalizedTime > ShakeParameter[m_Count].DelayTimer)
		{
			MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.m_camera.OnShakeCamera(ShakeParameter[m_Count].Amount,ShakeParameter[m_Count].time);
			m_Count++;
			if(m_Count >= ShakeParameter.Length)
				m_IsTrigger = true;
		}
	}

}
