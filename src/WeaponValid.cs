/*
 * Implements a Weapon that deals its hits as a number of ticks spread over a valid time. Init
 * works out the interval between ticks and, in test mode, draws a skill-area hint for a Boss_主動
 * enemy. StartWeapon places the weapon at the attacker's effect point, or at m_StartingPos for a
 * skill-created weapon, and then starts IValid. IValid spawns the particle, applies damage once
 * per tick and calls Finished after the last one. Ticks stop early if the weapon is finished or
 * the attacker dies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using CoreDataTable;

public class WeaponValid : Weapon
{


    public WeaponValid()
    {
    }

    protected override void Init()
    {
        base.Init();
        // With a valid time of 0, fValInterval is left unchanged. Otherwise, for example, 2
        // seconds over 4 hits gives 0.5 seconds between hits.
        if (fValidTime != 0)
        {
            fValInterval = fValidTime / iValidCount;
        }

        if (PlayerSaveData.s_PlayerData.IsTestMode)
        {
            if (m_attackerType == AttackerType.Enemy && m_enemy.GetMonsterType == MonsterType.Boss_主動)
            {
                // A type 1 hint is centred on the weapon and padded by the model radius. A type 7
                // hint is moved ahead of the enemy by its radius plus the skill's table distance
                // scaled by BasicAtkRange.
                if (validType == 1)
                {
                    StartCoroutine(MyGameTools.CreateSkillHint(fAngle, fRadius, m_enemy.fModelRadius, this.transform.position, m_enemy.transform.eulerAngles.y));
                }
                else if (validType == 7)
                {
                    float distance = m_enemy.fModelRadius + SkillStaticData.s_SkillMap[m_skillID].Distance*GameManagerControl.BasicAtkRange;
                    Vector3 pos = this.transform.position + m_enemy.transform.forward * distance;
                    StartCoroutine(MyGameTools.CreateSkillHint(fAngle, fRadius, 0, pos, m_enemy.transform.eulerAngles.y));
                }
            }
        }        
    }

    public override void StartWeapon()
    {
        base.StartWeapon();
        if (m_attackerType == AttackerType.Player)
        {
            this.transform.position = m_player.GetFXPos(FXPosition.Weapon).position;
            this.transform.rotation = m_player.transform.rotation;
        }
        else if (m_attackerType == AttackerType.Enemy)
        {
            this.transform.position = m_enemy.m_MecAnimator.GetFXPos(GetAttackPos(m_skillID)).position;
            this.transform.rotation = m_enemy.transform.rotation;
        }
        // When IsSKillCreate is set, the position is replaced by the starting point, but the
        // rotation taken from the attacker above is kept.
        if (IsSKillCreate)
        {
            this.transform.position = m_StartingPos.position;
        }
        StartCoroutine(IValid());
    }

    void Update()
    {
        ChackAttackerAlive();

    }

    IEnumerator IValid()
    {
        // Waits one frame before spawning the particle and applying the first hit.
        yield return null;

        CreateParticle(m_skillID);

        while (iValidCount>0)
        {
            if (isFinished)
            {
                yield break;
            }
            else
            {
                if (m_attackerType == AttackerType.Player)
                {
                    if (!m_player.IsAlive)
                    {
                        yield break;
                    }
                }
                else if (m_attackerType == AttackerType.Enemy)
                {
                    if (!m_enemy.IsAlive)
                    {
                        yield break;
                    }
                }
            }
            // A tick uses SkillDamage while iValidCount equals the table's ValidCount, and
            // SkillDamage2 otherwise. Starting from 3, the hits use SkillDamage, then
            // SkillDamage2, then SkillDamage2.
            if (iValidCount == SkillStaticData.s_SkillMap[m_skillID].ValidCount)
            {
                OnValid(SkillStaticData.s_SkillMap[m_skillID].SkillDamage);
            }
            else
            {
                OnValid(SkillStaticData.s_SkillMap[m_skillID].SkillDamage2);
            }

            iValidCount--;
            // The wait also follows the last hit, so Finished runs one interval after it.
            yield return new WaitForSeconds(fValInterval);
        }
        // Reached only when every tick has run; the early exits above skip Finished.
        Finished();
    }

    protected override bool OnValid(float skillpower)
    {
        return base.OnValid(skillpower);
    }

    protected override void Finished()
    {
        base.Finished();
    }

    protected override void CreateParticle(int skillid)
    {
        base.CreateParticle(skillid);

    }

    protected override void CreateSoundEffects(int skillid)
    {
        base.CreateSoundEffects(skillid);
    }

    /// <summary>
    /// Editor gizmo that draws a wire sphere of radius fRadius and, for angles under 360, the two
    /// cone edges, each half the angle away from forward.
    /// </summary>
    void OnDrawGizmos()
    {
        if (isCollideRange)
        {
            return;
        }
        Gizmos.DrawWireSphere(this.transform.position, fRadius);
        // Set after the sphere is drawn, so only the cone edges use red in this call.
        Gizmos.color = Color.red;
        if (fAngle < 360)
        {
            Vector3 forward = this.transform.forward * fRadius;
            Vector3 edge = Quaternion.Euler(0, fAngle / 2, 0) * (forward);
            Gizmos.DrawLine(this.transform.position, this.transform.position + edge);
            edge = Quaternion.Euler(0, -(fAngle / 2), 0) * (forward);
            Gizmos.DrawLine(this.transform.position, this.transform.position + edge);
        }
    }
}
