/// <summary>
/// 敵人的動畫事件紀錄
/// </summary>
using UnityEngine;

/// <summary>
/// Animator state hook. On the first state entry it finds the EnemyControl through
/// EnemyMecanimControl; on each state exit it reports the finished animation so the AI returns to
/// Idle.
/// </summary>
public class EnemyHitBehaviour : StateMachineBehaviour {

    private EnemyControl  m_enemy;

    //Idle狀態一完成的時候
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Relies on OnStateEnter having run first.
        m_enemy.OnAnimFinished();
    }

    //在這些狀態一開始時判斷如果搜到的object是setting的object
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_enemy == null)
        {
            SetMasterEnemy(animator);
        }
    }
    //從gameobject裏面抓到enemycontrol(抓說明書)
    private void SetMasterEnemy(Animator animator)
    {
        m_enemy = animator.gameObject.GetComponent<EnemyMecanimControl>().m_Enemy;
    }

}
