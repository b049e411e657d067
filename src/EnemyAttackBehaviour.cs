/*
 * Triggers an enemy attack once per visit to an animator state, when normalized time passes
 * DelayTimer. It picks a normal attack or a skill by the layer the state is on. The EnemyControl
 * comes from EnemyMecanimControl on first entry and is cached. On exit the one-shot flag resets
 * and the enemy is told the animation finished.
 */
using UnityEngine;

public class EnemyAttackBehaviour : StateMachineBehaviour {

	EnemyControl m_enemy;
	bool m_IsTrigger;
	[Range(0,1)]
	public float DelayTimer = 0.4f;

	public animType TheAnimType;

	//OnStateExit是離開動畫時會參見此程式
	// 這邊是用來切換回Idle狀態而已
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// For Skill02 with isSpContinueSkill, the SP animation starts before OnAnimFinished runs.
		if(m_enemy.EnemyStatus.fightAbi.isSpContinueSkill && m_enemy.m_MecAnimator.GetNowAnimName == animType.Skill02)
		{
			m_enemy.m_MecAnimator.AnimStartSP();
		}
		m_enemy.OnAnimFinished();
		m_IsTrigger = false;
	}

	// OnStateEnter為進入動畫時會呼叫此程式
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(m_enemy == null)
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
		if(stateInfo.normalizedTime > DelayTimer && !m_IsTrigger)
		{

			m_IsTrigger = true;
			if(layerIndex == animator.GetLayerIndex("Attack Layer")){
				m_enemy.OnNmlAttack();
			}else if(layerIndex == animator.GetLayerIndex("Skill Layer")){
				m_enemy.OnSkillAttack(TheAnimType);
			}
		}	
	}

	void SetMasterEnemy(Animator animator)
	{
		m_enemy = animator.gameObject.GetComponent<EnemyMecanimControl>().m_Enemy;
	}
}
