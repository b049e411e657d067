/*
 * Tracks the running buffs and debuffs of one character or enemy, and the summed effect values
 * they write into. A caller binds it with one of the Init overloads; OnCreateBuffItem then clones
 * the BuffItem template, and the clone applies its effect to these public fields and later
 * reverses it. The Set methods push changed values to whichever control is bound, and OnBuffChange
 * receives the list after each add, removal or reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class BuffContinue : MonoBehaviour {
    /// <summary>
    /// Template cloned for each new buff; only the clones go into the list.
    /// </summary>
    [SerializeField]private BuffItem m_buffItem;
	private CharacterControl m_CharacterControl;
	private EnemyControl m_EnemyControl;
    /// <summary>
    /// True for the frame after a buff is created, so a second create request in that same frame is
    /// ignored; ICreateTimer clears it.
    /// </summary>
    bool IsCreate = false;

    public Action<List<BuffItem>> OnBuffChange;

    [SerializeField]
    private List<BuffItem> m_buffItemList = new List<BuffItem>();
    public List<BuffItem> BuffItemList
    {
        get { return m_buffItemList; }
    }

    #region 免疫某個特定效果
    /// <summary>
    /// BuffItem checks these when applying: a dizzy, slow or paralysis buff whose flag is set
    /// removes itself at once.
    /// </summary>
    [Header("是否免疫某個特定效果")]
    public bool BIParalysis = false;
    public bool BIDizzy = false;
    public bool BISlow = false;
    #endregion

    #region 效果
    /// <summary>
    /// Sums of the active BuffItems: each adds its share on apply and subtracts the same share on
    /// removal, so a type 5 slow of 0.2 and a type 6 paralysis of 0.3 give SlowPercent 0.5, then
    /// 0.3 once the slow ends.
    /// </summary>
    [Header("效果數值")]
    public bool IsInvincible = false;
    public bool IsDefensePhysicDamage = false;
    public bool IsParalysis = false;
    public bool IsDizzy = false;
    public bool IsNmlAttack = false;
    public float SlowPercent = 0;
    public float FastPercent = 0;
    public float PhysicAtBuffPercent = 0;
    public float PhysicDefBuffPercent = 0;
    public float PlusMaxHpPercent = 0;
    public float MagicBuffDamage = 0;
    #endregion



    // Use this for initialization

    public void Init(CharacterControl character)
    {
        m_CharacterControl = character;
    }

	public void Init(EnemyControl enemy)
	{
		m_EnemyControl = enemy;
	}

    /// <summary>
    /// Clears every buff at once without calling RemoveItem, so instead of undoing each share it
    /// zeroes all sums directly, then pushes invincibility, dizziness, speed and max HP to the
    /// bound control again.
    /// </summary>
    public void OnResetAllBuff()
    {
        foreach (BuffItem item in m_buffItemList)
        {
            // Stops timers and damage ticks, which would otherwise keep running until Destroy
            // takes effect at frame end.
            item.StopAllCoroutines();
            Destroy(item.gameObject);
        }
        BuffItemList.Clear();

        IsInvincible = false;
        OnSetInvincible(false);
        IsDefensePhysicDamage = false;

        IsParalysis = false;

        IsDizzy = false;
        OnSetDizzy(false);

        IsNmlAttack = false;

        SlowPercent = 0;
        FastPercent = 0;
        OnSetSpeed();

        PhysicAtBuffPercent = 0;
        PhysicDefBuffPercent = 0;
        PlusMaxHpPercent = 0;
        OnSetHpMax();

        MagicBuffDamage = 0;

        if (OnBuffChange != null)
        {
            OnBuffChange(m_buffItemList);
        }
    }

    public void OnRemoveBuffItem(BuffItem buffitem)
    {
        buffitem.RemoveItem();
    }

    /// <summary>
    /// Refuses any new buff while invincible, and replaces an existing buff of the same type before
    /// adding the new one.
    /// </summary>
    public void OnCreateBuffItem(Weapon skill, int bufftype)
    {
        if (IsInvincible) { return; }
        if (IsCreate) { return; }
        IsCreate = true;

        CheckBuff(bufftype);

        BuffItem item = Instantiate(m_buffItem);

        item.Init(this, skill, bufftype);
        BuffItemList.Add(item);
        item.gameObject.SetActive(true);
        item.transform.parent = transform;
        if (OnBuffChange != null)
        {
            OnBuffChange(m_buffItemList);
        }

        StartCoroutine(ICreateTimer());
    }

	/// <summary>
	/// Like the Weapon overload, but the skill ID and attacker come in directly; the attacker
	/// matters only for damage-over-time buffs.
	/// </summary>
	public void OnCreateBuffItem(int SkillID, int bufftype, CharacterControl playerAttacker = null, EnemyControl enemyAttacker = null)
	{
		if (IsInvincible) { return; }
		if (IsCreate) { return; }
		IsCreate = true;

		CheckBuff(bufftype);

		BuffItem item = Instantiate(m_buffItem);

		item.Init(this, SkillID, bufftype, playerAttacker, enemyAttacker);
		BuffItemList.Add(item);
		item.gameObject.SetActive(true);
		item.transform.parent = transform;
		if (OnBuffChange != null)
		{
			OnBuffChange(m_buffItemList);
		}

		StartCoroutine(ICreateTimer());
	}

    IEnumerator ICreateTimer()
    {
        yield return null;
        IsCreate = false;
    }

    /// <summary>
    /// Removes only the first match; the loop stops there because RemoveItem takes the item out of
    /// the list being walked.
    /// </summary>
    void CheckBuff(int bufftype)
    {
        for (int i = 0; i < m_buffItemList.Count; i++)
        { 
            if (m_buffItemList[i].buffType == bufftype)
            {
                OnRemoveBuffItem(m_buffItemList[i]);
                break;
            }
        }
    }

	/// <summary>
	/// Damage-over-time tick, run on the BuffItem that started it: deals MagicBuffDamage to the
	/// bound enemy every 0.98 seconds of unpaused time, and stops once that sum drops to zero.
	/// </summary>
	public IEnumerator IBuffDamage(CharacterControl attacker)
	{
		float timer = 0.98f;

		while (timer > 0)
		{
			if(MagicBuffDamage == 0)
			{
				break;
			}
			while (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGamePause)
			{
				yield return null;
			}
			timer -= Time.deltaTime;
			if (m_EnemyControl != null)
			{
				if (timer <= 0)
				{
					MyGameTools.ShowLog("持續傷害: " + MagicBuffDamage);
					m_EnemyControl.OnHit(attacker, MagicBuffDamage,true);
					timer = 0.98f;
				}
			}
			yield return null;
		}
	}

	public IEnumerator IBuffDamage(EnemyControl attacker)
	{
		float timer = 0.98f;

		while (timer > 0)
		{
			if (MagicBuffDamage == 0)
			{
				break;
			}
			while (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGamePause)
			{
				yield return null;
			}
			timer -= Time.deltaTime;
			if (m_CharacterControl != null)
			{
				if (timer <= 0)
				{
					MyGameTools.ShowLog("持續傷害: " + MagicBuffDamage);
					m_CharacterControl.OnHit(attacker, MagicBuffDamage, true,false,true);
					timer = 0.98f;
				}
			}
			yield return null;
		}
	}

    public void OnSetHpMax()
    {
		if (m_CharacterControl != null)
		{
			m_CharacterControl.OnSetMaxHp();
		}
		else if (m_EnemyControl != null)
		{
			m_EnemyControl.OnSetMaxHp();
		}
    }

    public void OnSetDizzy(bool isOn)
    {
        IsDizzy = isOn;

		if (m_CharacterControl != null)
		{
			m_CharacterControl.OnAnimDizzy(isOn);
		}
		else if (m_EnemyControl != null)
		{
			m_EnemyControl.OnAnimDizzy(isOn);
		}
    }

    public void OnSetSpeed()
    {
		if (m_CharacterControl != null)
		{
			m_CharacterControl.OnSetAnimSpeed();
		}
		else if (m_EnemyControl != null)
		{
			m_EnemyControl.OnSetAnimSpeed();
		}
    }

    public void OnSetInvincible(bool isOn)
    {
        IsInvincible = isOn;

		if (m_CharacterControl != null)
		{
			m_CharacterControl.CharacterStatus.fightAbi.isAnitDamage = isOn;
		}
		else if (m_EnemyControl != null)
		{
			m_EnemyControl.EnemyStatus.fightAbi.isAnitDamage = isOn;
		}
    }

    public void OnSetWaterShield(int level)
    {
		if (m_CharacterControl != null)
		{
			m_CharacterControl.OnSetWaterBuff(level);
		}
    }

	/// <summary>
	/// Invoke looks up OnCancelInvicible by its name string, so renaming that method breaks the
	/// timed reset.
	/// </summary>
	public void OnSetTempInvincible(float time)
	{
		OnSetInvincible(true);
		Invoke("OnCancelInvicible", time);
	}

	void OnCancelInvicible()
	{
		OnSetInvincible(false);
	}
}
