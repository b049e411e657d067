/*
 * Handles Shiya's animation-side behaviour: a three-hit normal attack chain, a backward hop for
 * skill04, hit and death reactions, and weapon swapping. OnSkillAnimEvent sets the hop's
 * destination through RunForward. While skill04 plays, OnSkillMoveEvent steps the Rigidbody toward
 * forwardDestination, and each step is guarded by a sphere cast against the Wall layer.
 */
using UnityEngine;

/// <summary>
/// 頌雅動畫。
/// </summary>
public class ShiyaAnimControl : GameChracterAnim
{
    /// <summary>
    /// 技能移動跳躍測試
    /// </summary>
    public Ray m_SkillMoveRay = new Ray();

    #region Attack Event Start
    /// <summary>
    /// 普通攻擊連擊判斷。
    /// </summary>
    public override void OnAnimAttack()
    {
        // Starts attack 1 when no attack is playing and the combo count is 0.
        if (!isAttackState && curComboCount == 0)
        {
            //連1 
            animComboAttack(1);
            return;
        }

        // Each follow-up needs the clip past 65% and a matching count. A press at 0.7 of attack1
        // with count 1 starts attack 2.
        if (AtkLayer.IsName("attack1") && AtkLayer.normalizedTime > 0.65f && curComboCount == 1)
        {
            animComboAttack(2);
            return;
        }

        // There is no branch for count 3, so presses during attack3 do nothing and the chain ends
        // at three hits.
        if (AtkLayer.IsName("attack2") && AtkLayer.normalizedTime > 0.65f && curComboCount == 2)
        {
            animComboAttack(3);
        }
    }
    #endregion

    #region Set Skill Anim
    /// <summary>
    /// 連招技能判斷，頌雅沒有連招。
    /// </summary>
    /// <param name="animID"></param>
    /// <returns></returns>
    public override bool IsCombo(animType animID)
    {
        // Always false, so no skill request is treated as a combo.
        return false;
    }
    /// <summary>
    /// 技能移動。
    /// </summary>
    public override void OnSkillMoveEvent()
    {
        if (SkillLayer.IsName("skill04"))
        {
            Vector3 jump_dir = forwardDestination - transform.position;
            // The step is the remaining offset × frame time × (1 − SlowPercent / 100). With 2
            // units left, deltaTime 0.02 and no slow, the step is 0.04 units.
            jump_dir = jump_dir * Time.deltaTime * (1 - m_Character.m_BuffContinue.SlowPercent * .01f);
            // Full steps run between 30% and 70% of the clip. From 70% to 85% the body stays where
            // it is.
            if (SkillLayer.normalizedTime > 0.3f && SkillLayer.normalizedTime < 0.7f)
            {
                m_SkillMoveRay.direction = jump_dir;
                m_SkillMoveRay.origin = this.transform.position + (Vector3.up * m_Character.fModelHigh / 2);
                if (!Physics.SphereCast(m_SkillMoveRay, m_Character.fModelRadius, m_Character.fModelRadius + 0.25f, LayerMask.GetMask("Wall")))
                {
                    playerRigidbody.MovePosition(transform.position + jump_dir);
                }
            }
            else if (SkillLayer.normalizedTime >= 0.85f)
            {
                // The last phase tapers the step by 1 − 0.75t, giving 0.325 of a full step at t =
                // 0.9 and 0.25 at t = 1.
                jump_dir = jump_dir - jump_dir * SkillLayer.normalizedTime * 0.75f;
                m_SkillMoveRay.direction = jump_dir;
                m_SkillMoveRay.origin = this.transform.position + (Vector3.up * m_Character.fModelHigh / 2);
                if (!Physics.SphereCast(m_SkillMoveRay, m_Character.fModelRadius, m_Character.fModelRadius + 0.25f, LayerMask.GetMask("Wall")))
                {
                    playerRigidbody.MovePosition(transform.position + jump_dir);
                }
            }
        }
    }
    /// <summary>
    /// 技能動畫事件。
    /// </summary>
    /// <param name="animID"></param>
    public override void OnSkillAnimEvent(animType animID)
    {
        switch (animID)
        {
            case animType.Skill01:
                break;
            case animType.Skill02:
                break;
            case animType.Skill03:
                break;
            case animType.Skill04:
                // The destination lies 1.75 × speed behind the character along −forward, which
                // makes skill04 a backward hop.
                RunForward(transform.position - transform.forward * speed * 1.75f);
                Debug.Log("往後跳");
                break;
            case animType.Skill05:
                break;

            default:
                break;
        }
    }
    #endregion

    #region Animation
    /// <summary>
    /// 動畫受傷。
    /// </summary>
    public override void animHit()
    {
        // The Hit trigger fires only when the FSM's animHit flag is set, but the hurt sound always
        // plays.
        if (m_Character.FsmCharacter.FsmVariables.FindFsmBool("animHit").Value)
            anim.SetTrigger("Hit");
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio015);
    }
    /// <summary>
    /// 動畫死亡。
    /// </summary>
    public override void animDie()
    {
        // Skipping the trigger while DeadFall plays keeps a repeated death call from restarting
        // it. The combo count is reset either way.
        if (!BasicLayer.IsName("DeadFall"))
            anim.SetTrigger("Die");
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio022);
        OnStopComboCount();
    }
    #endregion
    public override void OnChangeEquipment(int id)
    {
        GameObject weapon = null;
        try
        {
            // IDs 90007, 90008, 90009, 90041 and 90042 map in order to slots 0 to 4. Any other ID
            // leaves weapon null, which hides every weapon.
            switch (id)
            {
                case 90007:
                    weapon = m_Equipments[0];
                    break;
                case 90008:
                    weapon = m_Equipments[1];
                    break;
                case 90009:
                    weapon = m_Equipments[2];
                    break;
                case 90041:
                    weapon = m_Equipments[3];
                    break;
                case 90042:
                    weapon = m_Equipments[4];
                    break;
                default:
                    break;
            }
        }
        catch (System.ArgumentOutOfRangeException)
        {
            // If a slot lookup throws ArgumentOutOfRangeException, the method returns before
            // hiding anything or firing the trigger.
            return;
        }
        // All weapons are hidden first, so at most one is visible afterward.
        foreach (GameObject item in m_Equipments)
        {
            item.SetActive(false);
        }
        if (weapon != null)
        {
            // Only visibility changes here; no weapon effect anchor is assigned.
            weapon.SetActive(true);
        }
        // GetWeapon fires even when no ID matched.
        anim.SetTrigger("GetWeapon");
    }
}
