/*
 * Fires a sequence of attack events at set points of an attack or skill state, with the enemy
 * found through EnemyMecanimControl on first entry. Each Parameter entry becomes due when
 * normalizedTime passes its TriggerTimer and is handled once, in array order. After the last entry
 * is used, updates stop until the state exits. The layer the state sits on, "Attack Layer" or
 * "Skill Layer", decides whether the enemy's normal-attack or skill calls are made. On exit the
 * enemy is told the animation finished.
 */
using UnityEngine;

/// <summary>
/// 多個攻擊
/// </summary>
public class EnemyMultiAttackBehaviour : StateMachineBehaviour
{
    private EnemyControl m_enemy;
    private bool m_IsTrigger;
    private int m_Count;

    public MultiAttackBehaviourParameter[] Parameter;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Skill02 stops the continuous special effect in EnemyMecanimControl, so that effect is
        // restarted here when the state ends.
        if (m_enemy.EnemyStatus.fightAbi.isSpContinueSkill && m_enemy.m_MecAnimator.GetNowAnimName == animType.Skill02)
        {
            m_enemy.m_MecAnimator.AnimStartSP();
        }

        m_enemy.OnAnimFinished();
        m_IsTrigger = false;
        m_Count = 0;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_enemy == null)
        {
            SetMasterEnemy(animator);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_IsTrigger)
        {
            return;
        }

        // Only the current entry is checked, so at most one entry fires per frame. An entry whose
        // TriggerTimer is smaller than its predecessor's fires on the frame after it.
        if (stateInfo.normalizedTime > Parameter[m_Count].TriggerTimer)
        {
            // NormalStart sets the attack state and creates the weapon. WeaponStart calls the
            // multi-attack method for the layer and can let the enemy turn. Facing only turns, and
            // UnFacing only sets the attack state.
            if (Parameter[m_Count].Type == MultiAttackTriggerType.NormalStart)
            {
                if (layerIndex == animator.GetLayerIndex("Attack Layer"))
                {
                    m_enemy.SetAttackState(AIstate.NmlAttack);
                    m_enemy.OnNmlAttackCreateWeapon();
                }
                else if (layerIndex == animator.GetLayerIndex("Skill Layer"))
                {
                    m_enemy.SetAttackState(AIstate.SkillAttack);
                    m_enemy.OnSkillCreateWeapon(Parameter[m_Count].TheAnimType);
                }
            }
            else if (Parameter[m_Count].Type == MultiAttackTriggerType.WeaponStart)
            {
                if (layerIndex == animator.GetLayerIndex("Attack Layer"))
                {
                    m_enemy.OnMultiNmlAttack();
                }
                else if (layerIndex == animator.GetLayerIndex("Skill Layer"))
                {
                    m_enemy.OnMultiSkillAttack(Parameter[m_Count].TheAnimType);
                }

                if (Parameter[m_Count].IsFacing)
                {
                    // A FacingSpeed of 0 counts as unset and falls back to 7.5.
                    float facingSpeed = 7.5f;
                    if (Parameter[m_Count].FacingSpeed != 0f)
                    {
                        facingSpeed = Parameter[m_Count].FacingSpeed;
                    }
                    m_enemy.SetFacingState(facingSpeed);
                }
            }
            else if (Parameter[m_Count].Type == MultiAttackTriggerType.Facing)
            {
                if (Parameter[m_Count].IsFacing)
                {
                    float facingSpeed = 7.5f;
                    if (Parameter[m_Count].FacingSpeed != 0f)
                    {
                        facingSpeed = Parameter[m_Count].FacingSpeed;
                    }
                    m_enemy.SetFacingState(facingSpeed);
                }
            }
            else if (Parameter[m_Count].Type == MultiAttackTriggerType.UnFacing)
            {
                if (layerIndex == animator.GetLayerIndex("Attack Layer"))
                {
                    m_enemy.SetAttackState(AIstate.NmlAttack);
                }
                else if (layerIndex == animator.GetLayerIndex("Skill Layer"))
                {
                    m_enemy.SetAttackState(AIstate.SkillAttack);
                }
            }

            // The entry is used up even when the layer matched neither name.
            m_Count += 1;
            if (m_Count >= Parameter.Length)
            {
                m_IsTrigger = true;
            }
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
public class MultiAttackBehaviourParameter
{
    [Header("這個狀態控制的動畫")]
    public animType TheAnimType;
    [Header("觸發顛類型")]
    public MultiAttackTriggerType Type;
    [Range(0f, 1f)]
    [Header("觸發時間")]
    public float TriggerTimer;
    [Header("到下一個觸發點前怪物是否可以轉向")]
    public bool IsFacing;
    [Header("轉向速度(讓怪物轉向時才有效)")]
    public float FacingSpeed;
}
