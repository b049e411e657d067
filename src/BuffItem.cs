/*
 * Represents one timed buff or debuff on a BuffContinue. An Init overload records the skill, buff
 * type and attacker and reads the duration from the skill table; Start then applies the effect to
 * the owner's sums through SetBuff and starts a countdown that waits out pauses. When the
 * countdown ends, or the owner replaces it, RemoveItem subtracts the same share, unlists and
 * destroys the item, and notifies OnBuffChange.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BuffItem : MonoBehaviour
{
    private BuffContinue m_BuffContinue;

    public int skillID
    {
        get { return m_skillID; }
    }

    public int buffType
    {
        get { return m_buffType; }
    }

    /// <summary>
    /// Remaining seconds: the table's BuffTime times buffTimePercent, for example 5 × 1 = 5.
    /// </summary>
    private float m_fTime = 0;
    private int m_skillID;
    private int m_buffType;
    public bool IsRemove
    {
        get { return m_isRemove; }
    }
    /// <summary>
    /// Guards RemoveItem so the timer and a same-type replacement cannot undo the effect twice.
    /// </summary>
    private bool m_isRemove = false;

    private CharacterControl m_CharacterAttacker;
    private EnemyControl m_EnemyAttacker;

    public void Init(BuffContinue buffcontinue, Weapon skill, int bufftype)
    {
        m_BuffContinue = buffcontinue;
        m_skillID = skill.SkillID;
        m_buffType = bufftype;

        // Fixed at 1 here, so the duration is the table's BuffTime unchanged.
        float buffTimePercent = 1;

        m_fTime = SkillStaticData.s_SkillMap[skillID].BuffTime * buffTimePercent;

        // Only one attacker field is set, chosen by the weapon's attacker type; the damage tick
        // picks its overload from whichever is non-null.
        if (skill.Attacker == AttackerType.Player)
        {
            m_CharacterAttacker = skill.Player;
        }
        else if (skill.Attacker == AttackerType.Enemy)
        {
            m_EnemyAttacker = skill.Enemy;
        }
    }

	public void Init(BuffContinue buffcontinue, int SkillID, int bufftype, CharacterControl playerAttacker, EnemyControl enemyAttacker)
	{
		m_BuffContinue = buffcontinue;
		m_skillID = SkillID;
		m_buffType = bufftype;

		float buffTimePercent = 1;

		m_fTime = SkillStaticData.s_SkillMap[skillID].BuffTime * buffTimePercent;

		m_CharacterAttacker = playerAttacker;
		m_EnemyAttacker = enemyAttacker;
	}

    // Use this for initialization
    void Start()
    {
        // If SetBuff rejects the type (unknown, or blocked by an immunity), the item takes itself
        // out of the list, tells the buff strip, and is destroyed without ever starting a timer.
        if (SetBuff())
        {
            StartCoroutine(Itimer());
        }
        else
        {
            Debug.Log("免疫Buff BuffType: " + m_buffType);
            if (m_BuffContinue != null)
            {
                m_BuffContinue.BuffItemList.Remove(this);
                if (m_BuffContinue.OnBuffChange != null)
                {
                    m_BuffContinue.OnBuffChange(m_BuffContinue.BuffItemList);
                }
            }
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Applies the effect for m_buffType and returns false when the type is outside 1 to 11, or is
    /// dizzy (3), slow (5) or paralysis (6) while the owner is immune to it.
    /// </summary>
    bool SetBuff()
    {
        if (m_buffType == 1)
        {
            m_BuffContinue.PlusMaxHpPercent += SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
            m_BuffContinue.OnSetHpMax();
        }
        else if (m_buffType == 2)
        {
            m_BuffContinue.PhysicAtBuffPercent += SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
        }
        else if (m_buffType == 3 && !m_BuffContinue.BIDizzy)
        {
            m_BuffContinue.OnSetDizzy(true);
        }
        else if (m_buffType == 4)
        {
            m_BuffContinue.PhysicDefBuffPercent += SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
        }
        else if (m_buffType == 5 && !m_BuffContinue.BISlow)
        {
            m_BuffContinue.SlowPercent += SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
            m_BuffContinue.OnSetSpeed();
        }
        else if (m_buffType == 6 && !m_BuffContinue.BIParalysis)
        {
            // Paralysis sets its flag and also slows by the table percentage; RemoveItem reverses
            // both together.
            m_BuffContinue.IsParalysis = true;

            m_BuffContinue.SlowPercent += SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
            m_BuffContinue.OnSetSpeed();
        }
        else if (m_buffType == 7)
        {
            m_BuffContinue.IsDefensePhysicDamage = true;
        }
        else if (m_buffType == 8)
        {
            // IsNmlAttack still turns on under slow immunity; only the speed share is skipped, and
            // RemoveItem checks the same flag to subtract the same amount.
            m_BuffContinue.IsNmlAttack = true;
            if (!m_BuffContinue.BISlow)
            {
                m_BuffContinue.SlowPercent += SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
            }
            m_BuffContinue.OnSetSpeed();
        }
        else if (m_buffType == 9)
        {
            // ChangeValue, not ChangePercent, is added here: a flat amount dealt on each tick.
            m_BuffContinue.MagicBuffDamage += SkillStaticData.s_SkillMap[m_skillID].ChangeValue;

			if (m_CharacterAttacker != null)
			{
				// The tick runs on this item, not on the owner, so StopAllCoroutines in RemoveItem
				// ends it together with the item.
				StartCoroutine(m_BuffContinue.IBuffDamage(m_CharacterAttacker));
			}
			else if (m_EnemyAttacker != null)
			{
				StartCoroutine(m_BuffContinue.IBuffDamage(m_EnemyAttacker));
			}
        }
        else if (m_buffType == 10)
        {
            // While this holds, the owner refuses further buffs, since OnCreateBuffItem returns
            // early when IsInvincible is set.
            m_BuffContinue.OnSetInvincible(true);
        }
        else if (m_buffType == 11)
        {
            m_BuffContinue.FastPercent += SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
            m_BuffContinue.OnSetSpeed();
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Paused frames are not counted, so a 5 second buff lasts 5 seconds of play.
    /// </summary>
    IEnumerator Itimer()
    {
        while (m_fTime > 0)
        {
            while (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGamePause)
            {
                yield return null;
            }

            m_fTime -= Time.deltaTime;
            if (m_fTime <= 0)
            {
                RemoveItem();
            }
            yield return null;
        }

    }

    /// <summary>
    /// Reverses exactly what SetBuff added for the same type, so the owner's sums return to their
    /// values before this buff.
    /// </summary>
    public void RemoveItem()
    {
        if (m_isRemove) { return; }

        m_isRemove = true;

        if (m_buffType == 1)
        {
            m_BuffContinue.PlusMaxHpPercent -= SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
            m_BuffContinue.OnSetHpMax();
        }
        else if (m_buffType == 2)
        {
            m_BuffContinue.PhysicAtBuffPercent -= SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
        }
        else if (m_buffType == 3)
        {
            m_BuffContinue.OnSetDizzy(false);
        }
        else if (m_buffType == 4)
        {
            m_BuffContinue.PhysicDefBuffPercent -= SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
        }
        else if (m_buffType == 5)
        {
            m_BuffContinue.SlowPercent -= SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
            m_BuffContinue.OnSetSpeed();
        }
        else if (m_buffType == 6)
        {
            m_BuffContinue.IsParalysis = false;

            m_BuffContinue.SlowPercent -= SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
            m_BuffContinue.OnSetSpeed();
        }
        else if (m_buffType == 7)
        {
            m_BuffContinue.IsDefensePhysicDamage = false;
        }
        else if (m_buffType == 8)
        {
            m_BuffContinue.IsNmlAttack = false;
            if (!m_BuffContinue.BISlow)
            {
                m_BuffContinue.SlowPercent -= SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
            }
            m_BuffContinue.OnSetSpeed();
        }
        else if (m_buffType == 9)
        {
            m_BuffContinue.MagicBuffDamage -= SkillStaticData.s_SkillMap[m_skillID].ChangeValue;
            StopAllCoroutines();
        }
        else if (m_buffType == 10)
        {
            m_BuffContinue.OnSetInvincible(false);
        }
        else if (m_buffType == 11)
        {
            m_BuffContinue.FastPercent -= SkillStaticData.s_SkillMap[m_skillID].ChangePercent;
            m_BuffContinue.OnSetSpeed();
        }

        m_BuffContinue.BuffItemList.Remove(this);
        Destroy(gameObject);

        // Runs after Destroy, which only takes effect at frame end, and the notified list already
        // lacks this item.
        if (m_BuffContinue.OnBuffChange != null)
        {
            m_BuffContinue.OnBuffChange(m_BuffContinue.BuffItemList);
        }

    }

}
