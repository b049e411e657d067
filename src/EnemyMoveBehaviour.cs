/*
 * Lets an animation state turn an enemy's walking on or off at set points of its playback. It
 * either enables walking once after DelayTimer, or runs a list of steps that repeats on every loop
 * of the clip. The enemy is found through the EnemyMecanimControl on the Animator's object on
 * first entry. OnStateExit clears the counters so the next entry starts at the first step.
 */
using UnityEngine;

/// <summary>
/// 控制怪物行走(必須註銷掉原本怪物在設定狀態時直接開啟的walkable)
/// </summary>
public class EnemyMoveBehaviour : StateMachineBehaviour
{
    [Range(0f, 1f)]
    public float DelayTimer = 0.3f;
    private EnemyControl m_enemy;
    private bool m_IsTrigger;
    private int m_Count;
    public EnemyMoveBehaviourParameter[] Paramater;

    private int m_repeatCount; //重複次數

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //設怪物
        if (m_enemy == null)
        {
            SetMasterEnemy(animator);
        }

        //清除動畫中帶有的參數
        var param = animator.parameters;
        // Only parameters the controller declares are zeroed, so controllers without these
        // integers are left untouched.
        for (int i = 0; i < param.Length; i++)
        {
            if (param[i].name == "WalkInt")
            {
                animator.SetInteger("WalkInt", 0);
            }
            else if (param[i].name == "RunInt")
            {
                animator.SetInteger("RunInt", 0);
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_IsTrigger)
        {
            return;
        }

        // Steps use the progress within the current loop, normalizedTime % 1. At 2.4 that is 0.4,
        // so a step with DelayTimer 0.3 applies. The index stops at the last step, which then
        // reapplies every frame until the loop ends.
        if (Paramater.Length > 0)
        {
            //一回合timer
            if (stateInfo.normalizedTime % 1f > Paramater[m_Count].DelayTimer)
            {
                //設定移動還是停止
                if (Paramater[m_Count].Iswalkable)
                {
                    m_enemy.OnEnableWalkable();
                }
                else
                {
                    m_enemy.OnDisableWalkable();
                }

                //改變設定次數
                if (m_Count + 1 < Paramater.Length)
                {
                    m_Count += 1;
                }
            }

            //判斷是否為下一回合以便歸零counter
            if ((int)(stateInfo.normalizedTime / 1f) > m_repeatCount)
            {
                // When the whole-loop count rises, e.g. from 1 to 2 as normalizedTime passes 2.0,
                // the steps restart for the new loop.
                m_Count = 0;
                m_repeatCount = (int)(stateInfo.normalizedTime / 1f);
            }
        }
        else
        {
            // Without steps, walking is enabled once after DelayTimer of total normalized time,
            // not per loop.
            if (stateInfo.normalizedTime > DelayTimer && !m_IsTrigger)
            {
                EnableWalk();
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_IsTrigger = false;
        m_Count = 0;
        m_repeatCount = 0;
    }

    /// <summary>
    /// 開啟行走
    /// 開啟部份可執行自行函式
    /// </summary>
    private void EnableWalk()
    {
        if (m_enemy != null)
        {
            m_enemy.OnEnableWalkable();
            m_IsTrigger = true;
        }
    }

    /// <summary>
    /// 設定怪物
    /// </summary>
    /// <param name="animator"></param>
    private void SetMasterEnemy(Animator animator)
    {
        m_enemy = animator.gameObject.GetComponent<EnemyMecanimControl>().m_Enemy;
    }
}

[System.Serializable]
public class EnemyMoveBehaviourParameter
{
    [Range(0f, 1f)]
    public float DelayTimer;
    public bool Iswalkable;
}
