/*
 * Plays a sequence of effect sounds during an animator state, one per AudioBehaviourParameter
 * entry, each once normalized time passes its DelayTimer. m_Count walks the array, and m_IsTrigger
 * stops playback after the last entry until state exit resets both.
 */
using UnityEngine;

[System.Serializable]
public class AudioBehaviourParameter
{
	[Header("音效的延遲時間")]
	[Range(0,1)]
	public float DelayTimer;
	[Header("父物件是否設定成動畫物件")]
	public bool IsParent;
	[Header("音效的名稱")]
	public string AudioName = "Audio";
}

public class EnemyAudioBehaviour : StateMachineBehaviour {

	public AudioBehaviourParameter[] AudioParameter;
	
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
		// At most one entry fires per update, in array order, so delays should ascend; for
		// example, delays of 0.2 and 0.5 fire at 20% and 50%.
		if(stateInfo.normalizedTime > AudioParameter[m_Count].DelayTimer)
		{
			if(AudioParameter[m_Count].IsParent){
				// IsParent attaches the sound to the animator and zeroes its local position, so it
				// follows the model.
				AudioSource tempAudio = MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(AudioParameter[m_Count].AudioName.ToEnum(MyEffectSound.None),animator.transform);
				if(tempAudio != null){
					tempAudio.transform.localPosition = Vector3.zero;
				}
			}else{
				MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(AudioParameter[m_Count].AudioName.ToEnum(MyEffectSound.None));
			}
			m_Count++;
			if(m_Count >= AudioParameter.Length)
				m_IsTrigger = true;
		}
	}
	
}
