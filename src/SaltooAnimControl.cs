/*
 * Handles Saltoo's animation-side behaviour: chaining normal attack combos, moving the body during
 * skill animations, reacting to hits and death, and swapping the visible weapon. Skill movement
 * takes two steps. OnSkillAnimEvent picks a destination and passes it to JumpForward or
 * RunForward. OnSkillMoveEvent then steps the Rigidbody toward jumpDestination or
 * forwardDestination on each call. Each step is scaled by frame time, the slow debuff and the
 * skill layer's normalized time. Every step is first checked with a sphere cast against the Wall
 * layer and is skipped if it would hit.
 */
using UnityEngine;

/// <summary>
/// 薩爾圖動畫。
/// </summary>
public class SaltooAnimControl : GameChracterAnim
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
        // A fresh press, with no attack playing and a combo count of 0, starts attack 1.
        if (!isAttackState && curComboCount == 0)
        {
            //連1 
            animComboAttack(1);
            return;
        }

        // A follow-up is accepted only past 65% of the current clip, and only when the count
        // matches it. Pressing at 0.5 of attack1 does nothing; pressing at 0.7 moves on to attack
        // 2.
        if (AtkLayer.IsName("attack1") && AtkLayer.normalizedTime > 0.65f && curComboCount == 1)
        {
            animComboAttack(2);
            return;
        }

        if (AtkLayer.IsName("attack2") && AtkLayer.normalizedTime > 0.65f && curComboCount == 2)
        {
            animComboAttack(3);
            return;
        }

        // Attack 3 accepts input earlier, past 55%, and wraps back to attack 1, so the chain loops
        // 1, 2, 3, 1.
        if (AtkLayer.IsName("attack3") && AtkLayer.normalizedTime > 0.55f && curComboCount == 3)
        {
            //連1
            animComboAttack(1);
        }
    }
    #endregion

    #region Set Skill Anim
    /// <summary>
    /// 致命一劈連招技能。
    /// </summary>
    /// <param name="animID"></param>
    /// <returns></returns>
    public override bool IsCombo(animType animID)
    {
        // Returns true whenever skill01 is playing, whatever skill was requested. Only Skill04
        // also fires the ComboSkill trigger and marks the state as attacking.
        if (SkillLayer.IsName("skill01"))
        {
            if (animID == animType.Skill04)
            {
                anim.SetTrigger("ComboSkill");
                isAttack = true;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// 技能移動
    /// </summary>
    public override void OnSkillMoveEvent()
    {
        if (SkillLayer.IsName("skill01"))
        {
            Vector3 jump_dir = jumpDestination - transform.position;
            // Each call's step is the remaining offset × frame time × slow factor. With 4 units
            // left, deltaTime 0.02 and SlowPercent 25, the step is 4 × 0.02 × 0.75 = 0.06 units.
            jump_dir = jump_dir * Time.deltaTime * (1 - m_Character.m_BuffContinue.SlowPercent * .01f);

            // Nothing moves before 20% of the clip. Full steps run up to 55%, and after that steps
            // are cut to 75% for the rest of the clip.
            if (SkillLayer.normalizedTime > 0.2f && SkillLayer.normalizedTime < 0.55f)
            {
                m_SkillMoveRay.direction = jump_dir;
                m_SkillMoveRay.origin = this.transform.position + (Vector3.up * m_Character.fModelHigh / 2);
                // A sphere of the model radius is cast from mid-height along the step for radius +
                // 0.25 units against the Wall layer. Any hit skips that step and leaves the
                // position unchanged.
                if (!Physics.SphereCast(m_SkillMoveRay, m_Character.fModelRadius, m_Character.fModelRadius + 0.25f, LayerMask.GetMask("Wall")))
                {
                    playerRigidbody.MovePosition(transform.position + jump_dir);
                }
            }
            else if (SkillLayer.normalizedTime >= 0.55f)
            {
                jump_dir.x = jump_dir.x * 0.75f;
                jump_dir.y = jump_dir.y * 0.75f;
                jump_dir.z = jump_dir.z * 0.75f;
                m_SkillMoveRay.direction = jump_dir;
                m_SkillMoveRay.origin = this.transform.position + (Vector3.up * m_Character.fModelHigh / 2);
                if (!Physics.SphereCast(m_SkillMoveRay, m_Character.fModelRadius, m_Character.fModelRadius + 0.25f, LayerMask.GetMask("Wall")))
                {
                    playerRigidbody.MovePosition(transform.position + jump_dir);
                }
            }
        }
        else if (SkillLayer.IsName("skill03"))
        {
            // skill03 speeds up and then slows down. The step is scaled by a factor of the
            // normalized time t, and nothing moves before t = 0.075.
            float atk01_acc = 1;
            float atk01_mul = 3.5f;
            float atk01_sub = -1.25f;
            float atk01_anim_endtime = 0.35f;
            float normal_time = SkillLayer.normalizedTime;
            Vector3 jump_dir = forwardDestination - transform.position;
            jump_dir = jump_dir * Time.deltaTime * (1 - m_Character.m_BuffContinue.SlowPercent * .01f);
            //X最後要縮減成0.33
            if (normal_time > 0.075f && normal_time < atk01_anim_endtime)
            {
                // Rising phase: the factor is 1 + 3.5t, for example 1.7 at t = 0.2, approaching
                // 2.225 just before t = 0.35.
                jump_dir = jump_dir + jump_dir * atk01_acc * normal_time * atk01_mul;
                m_SkillMoveRay.direction = jump_dir;
                m_SkillMoveRay.origin = this.transform.position + (Vector3.up * m_Character.fModelHigh / 2);
                if (!Physics.SphereCast(m_SkillMoveRay, m_Character.fModelRadius, m_Character.fModelRadius + 0.25f, LayerMask.GetMask("Wall")))
                {
                    playerRigidbody.MovePosition(transform.position + jump_dir);
                }
            }
            else if (normal_time >= atk01_anim_endtime && normal_time < 0.9f)
            {
                // Falling phase: the factor is 1 + 1.225 − 1.25t, which gives 1.7875 at t = 0.35
                // and 1.1 at t = 0.9.
                jump_dir = jump_dir + jump_dir * (atk01_anim_endtime * atk01_acc * atk01_mul + atk01_acc * normal_time * atk01_sub);
                m_SkillMoveRay.direction = jump_dir;
                m_SkillMoveRay.origin = this.transform.position + (Vector3.up * m_Character.fModelHigh / 2);
                if (!Physics.SphereCast(m_SkillMoveRay, m_Character.fModelRadius, m_Character.fModelRadius + 0.25f, LayerMask.GetMask("Wall")))
                {
                    playerRigidbody.MovePosition(transform.position + jump_dir);
                }
            }
            else if (normal_time >= 0.9f)
            {
                // Final phase: the factor is 1 − t, so 0.05 at t = 0.95.
                jump_dir = jump_dir - jump_dir * normal_time;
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
    /// 技能動畫事件
    /// </summary>
    /// <param name="animID"></param>
    public override void OnSkillAnimEvent(animType animID)
    {
        switch (animID)
        {
            case animType.Skill01:
                // Skill01 leaps to the enemy in front if there is one; otherwise it leaps to a
                // point half of speed ahead.
                GameObject target = m_Character.GetFrontEnemy();
                if (target != null)
                {
                    JumpForward(target.transform.position);
                }
                else
                {
                    JumpForward(transform.position + transform.forward * speed * 0.5f);
                }

                break;
            case animType.Skill02:
                break;
            case animType.Skill03:
                // Skill03 dashes to a point 2.25 × speed ahead.
                RunForward(transform.position + transform.forward * speed * 2.25f);
                break;
            case animType.Skill04:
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
    /// 動畫受傷
    /// </summary>
    public override void animHit()
    {
        // The Hit trigger fires only when the FSM's animHit flag is set, but the hurt sound plays
        // either way.
        if (m_Character.FsmCharacter.FsmVariables.FindFsmBool("animHit").Value)
            anim.SetTrigger("Hit");
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio014);
    }
    /// <summary>
    /// 動畫死亡
    /// </summary>
    public override void animDie()
    {
        // The Die trigger is skipped when DeadFall is already playing, so a repeated death call
        // does not restart it. The combo count is reset either way.
        if (!BasicLayer.IsName("DeadFall"))
            anim.SetTrigger("Die");
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio017);
        OnStopComboCount();
    }
    #endregion
    public override void OnChangeEquipment(int id)
    {
        GameObject weapon = null;
        try
        {
            // IDs 90001 to 90006 map in order to slots 0 to 5. Any other ID leaves weapon null, so
            // every weapon ends up hidden.
            switch (id)
            {
                case 90001:
                    weapon = m_Equipments[0];
                    break;
                case 90002:
                    weapon = m_Equipments[1];
                    break;
                case 90003:
                    weapon = m_Equipments[2];
                    break;
                case 90004:
                    weapon = m_Equipments[3];
                    break;
                case 90005:
                    weapon = m_Equipments[4];
                    break;
                case 90006:
                    weapon = m_Equipments[5];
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
        // Every weapon is hidden first, so at most one is visible after this call.
        foreach (GameObject item in m_Equipments)
        {
            item.SetActive(false);
        }
        if (weapon != null)
        {
            weapon.SetActive(true);
            // The chosen weapon's "Weapon_FX" child becomes the anchor for weapon effects.
            m_animEvent.m_tfWeaponPos = weapon.transform.Find("Weapon_FX");
        }
        // GetWeapon fires even when no ID matched.
        anim.SetTrigger("GetWeapon");
    }
}
