/*
 * Once per state visit, after DelayTimer of normalized time, finds a child named ParticleName
 * under the animator's parent object. It then destroys that child when IsClose is set, or
 * activates it otherwise. The parent object is cached on first entry, and the one-shot flag resets
 * on exit.
 */
using UnityEngine;

public class EnemyCloseParticleBehaviour : StateMachineBehaviour {

	GameObject m_Master;
	bool m_IsTrigger;
	[Range(0,1)]
	public float DelayTimer;
	public string ParticleName;
	public bool IsClose = true;


	//OnStateExit是離開動畫時會參見此程式
	// 這邊是用來切換回Idle狀態而已
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		m_IsTrigger = false;
	}

	// OnStateEnter為進入動畫時會呼叫此程式
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(m_Master == null)
		{
			SetMasterEnemy(animator);
		}
	}

	// OnStateUpdate就是如同Update一樣會一直偵測動畫進度
	// 或許有很多人會喜歡直接在此偵測動畫進度來做攻擊判定
	// 但我覺得這樣效能太差了，很多動畫都要做一次相同的判定
	// 所以我個人認為最好的方法是寫在Update裡及可
	// 但坊間還是有各種做法，就給大家自行參考
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(m_IsTrigger)
			return;
		
		if(stateInfo.normalizedTime > DelayTimer)
		{		
			m_IsTrigger = true;
			if(IsClose)
			{
				// MyGameTools.FindAllChild is tried first and transform.Find is the fallback; if
				// neither finds the child, nothing happens.
				Transform targetObj = MyGameTools.FindAllChild(m_Master,ParticleName);
				if(targetObj == null){
					targetObj = m_Master.transform.Find(ParticleName);
					if(targetObj != null)
						GameObject.Destroy (targetObj.gameObject);
				}else{
					GameObject.Destroy (targetObj.gameObject);
				}
			}else{
				Transform targetObj = MyGameTools.FindAllChild(m_Master,ParticleName);
				if(targetObj == null){
					targetObj = m_Master.transform.Find(ParticleName);
					if(targetObj != null)
						targetObj.gameObject.SetActive(true);
				}else{
					targetObj.gameObject.SetActive(true);
				}
			}
		}
	}
	
	void SetMasterEnemy(Animator animator)
	{
		// The master is the animator's parent, so the Animator is expected on a child of the
		// object that owns the particles.
		m_Master = animator.transform.parent.gameObject;
		
	}
		
}
