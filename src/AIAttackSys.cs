/*
 * Decides each attack turn for an AI-driven enemy or a player-side character. The master's state
 * (dead, chanting, dizzy, paralysed, normal attack blocked) decides whether it acts. It then picks
 * a skill by priority, skipping any on cooldown, out of uses or whose trigger does not hold, and
 * falls back to a normal attack when no skill or no target is found. The enemy Init also sorts
 * skills into close and long lists and builds a chance table. The distance-based GetAttackSkill
 * overload uses these to roll between ranges and cap streaks of one range.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class AIAttackSys : MonoBehaviour
{
	/// <summary>
	/// Set by either Init and used only for log names; any method here assumes Init has run.
	/// </summary>
	private GameObject m_master;

	private bool m_isEnemy;

	public bool IsEnemy
	{
		get
		{
			return m_isEnemy;
		}
	}

	/// <summary>
	/// Kept sorted in place by SortByPrior on every skill choice, so the order seen through
	/// listSkill changes between turns.
	/// </summary>
	private List<Skill> m_listSkill = new List<Skill>();

	/// <summary>
	/// Filled only by the enemy Init; a player-side Init leaves both lists and m_chance empty.
	/// </summary>
	private List<Skill> m_longSkillList = new List<Skill>();
	private List<Skill> m_closeSkillList = new List<Skill>();
	/// <summary>
	/// Streak counters for consecutive long or close picks; each pick of one range resets the
	/// other.
	/// </summary>
	private int m_longCount, m_closerCount;

	/// <summary>
	/// Per distance, index 0 is the chance in percent of a long-range pick and index 1 of a close
	/// pick; any remainder up to 100 picks nothing.
	/// </summary>
	private Dictionary<DistanceType, List<float>> m_chance = new Dictionary<DistanceType, List<float>>();

	/// <summary>
	/// Counts retries caused by an empty range list; above 2 it is reset and the distance-based
	/// GetAttackSkill gives up, which bounds the recursion.
	/// </summary>
	public int m_count;

	private EnemyControl enemy;
	private IGameCharacter character;

	public List<Skill> listSkill
	{
		get
		{
			return m_listSkill;
		}
	}

	/// <summary>
	/// Must run once per instance: Dictionary.Add throws if m_chance already holds these keys.
	/// </summary>
	public void Init(EnemyControl master, Skill[] list, Skill nmlskill)
	{
		enemy = master;
		m_master = master.gameObject;
		m_isEnemy = true;
		m_listSkill.Clear();
		m_listSkill.AddRange(list);

		// Medium and Close distances both read m_CloseChance, so they share one set of odds.
		m_chance.Add(DistanceType.Long, new List<float> { enemy.m_LongChance.LongProbability, enemy.m_LongChance.CloseProbability });
		m_chance.Add(DistanceType.Medium, new List<float>{enemy.m_CloseChance.LongProbability,enemy.m_CloseChance.CloseProbability});
		m_chance.Add(DistanceType.Close, new List<float>{enemy.m_CloseChance.LongProbability,enemy.m_CloseChance.CloseProbability});

		m_longSkillList.Clear();
		m_closeSkillList.Clear();
		// ValidType 1 or 6 counts as close range and anything else as long. The normal skill joins
		// these range lists though it is not in m_listSkill.
		if ((SkillStaticData.s_SkillMap[nmlskill.SkillID].ValidType == 1 || SkillStaticData.s_SkillMap[nmlskill.SkillID].ValidType == 6))
		{
			m_closeSkillList.Add(nmlskill);
		}
		else
		{
			m_longSkillList.Add(nmlskill);
		}
		foreach (var sk in m_listSkill)
		{
			if (SkillStaticData.s_SkillMap[sk.SkillID].ValidType == 1 || SkillStaticData.s_SkillMap[sk.SkillID].ValidType == 6)
			{
				m_closeSkillList.Add(sk);
			}
			else
			{
				m_longSkillList.Add(sk);
			}
		}
	}

	/// <summary>
	/// Only the master, the side flag and the skill list are set here.
	/// </summary>
	public void Init(IGameCharacter master, Skill[] list)
	{
		character = master;
		m_master = master.gameObject;
		m_isEnemy = false;
		m_listSkill.Clear();
		m_listSkill.AddRange(list);
	}

	/// <summary>
	/// The checks run in a fixed order: dead, chanting and dizzy end the turn. A blocked normal
	/// attack is only logged here and is enforced later.
	/// </summary>
	public void OnAIAttack()
	{
		var nowDizzy = (m_isEnemy == false) ? character.IsDizzy : enemy.IsDizzy;
		var nowDead = (m_isEnemy == false) ? character.IsAlive == false : enemy.IsAlive == false;
		var nowParalysis = (m_isEnemy == false) ? character.m_BuffContinue.IsParalysis == true : enemy.m_BuffContinue.IsParalysis == true;
		var nowNmlAttackCant = (m_isEnemy == false) ? character.m_BuffContinue.IsNmlAttack == true : enemy.m_BuffContinue.IsNmlAttack == true;

		if (nowDead)
		{
			return;
		}

		//技能詠唱中不做處理
		if (isSkillChanting)
		{
			MyGameTools.ShowLog(m_master.name + ">>AI Attack Sys：技能詠唱中");
			return;
		}

		//暈眩中不做處理
		if (nowDizzy)
		{
			MyGameTools.ShowLog(m_master.name + ">>AI Attack Sys：暈眩中");
			return;
		}

		if (nowNmlAttackCant)
		{
			MyGameTools.ShowLog(m_master.name + ">>AI Attack Sys：Buff中，無法使用普攻");
		}

		// The enemy reads its target from its AI system; a player-side character reads its own.
		var noTarget = (m_isEnemy == false) ? (character.GetAttackObject == null) : (enemy.GetAISys.GetAttackObject == null);

		var attackSkill = GetAttackSkill();
		//沒有技能可以搞嘛搞嘛~~
		if (attackSkill == null || noTarget)
		{
			// With the normal attack blocked, control falls through, so a skill may still be cast
			// even when no target was found.
			if (nowNmlAttackCant == false)
			{
				OnNmlAttack();
				MyGameTools.ShowLog(m_master.name + ">>AI Attack Sys：攻擊決策 - 普攻");
				return;
			}
		}

		// Paralysis stops skills only; a normal attack may already have been made above.
		if (nowParalysis)
		{
			MyGameTools.ShowLog(m_master.name + ">>AI Attack Sys：麻痺中(不能用技能)");
		}
		else if (attackSkill != null)
		{
			MyGameTools.ShowLog(m_master.name + ">>AI Attack Sys：攻擊決策 - 施放技能 " + attackSkill.name);
			// Enemies use the animation overload with isNmlAttack false; player-side characters
			// use the direct skill call.
			if (m_isEnemy)
			{
				OnSkillAttack(attackSkill, false);
			}
			else
			{
				OnSkillAttack(attackSkill);
			}
		}
	}

	public void OnBreakChant()
	{
		Debug.Log(m_master.name + ">>AI Attack Sys：技能遭中斷");
		// Nothing assigns m_skillChant, so it is always null here.
		StopCoroutine(m_skillChant);
	}


	/// <summary>
	/// Player-side path: resolve the target, show the skill effect, then cast. The target may be
	/// null when GetTarget finds nothing.
	/// </summary>
	public void OnSkillAttack(Skill sk)
	{
		if (character.IsAlive == false)
			return;
		GameObject target = GetTarget(SkillStaticData.s_SkillMap[sk.SkillID].SkillTarget, sk.SkillDistance);

		character.OnShowAE(sk.SkillID);

		sk.OnCallSkill(target, character.m_CharacterManager.m_GameManager.m_SceneManager.gameObject);

	}

	/// <summary>
	/// Enemy path: plays the skill animation against the AI's current target, or null if there is
	/// none.
	/// </summary>
	public void OnSkillAttack(Skill sk, bool isNmlAttack)
	{
		if (enemy.IsAlive == false)
			return;
		// ValidType 1 uses the enemy's own object as the action object; other types use the scene
		// manager's object.
		GameObject action = SkillStaticData.s_SkillMap[sk.SkillID].ValidType == 1 ? enemy.gameObject : enemy.m_SceneManager.gameObject;
		sk.OnCallSkillAnim(enemy.GetAISys.GetAttackObject != null ? enemy.GetAISys.GetAttackObject.gameObject : null, action, isNmlAttack);
	}



	/// <summary>
	/// An enemy swings its normal attack skill. The three listed types have their own OnNmlAttack,
	/// reached through an exact type check; subclasses of them take the general call.
	/// </summary>
	private void OnNmlAttack()
	{
		if (m_isEnemy)
		{
			// An enemy's normal attack is its NmlSkill sent through the skill path with
			// isNmlAttack true.
			OnSkillAttack(enemy.NmlSkill, true);
		}
		else if (character.GetType().Equals(typeof(SaltooCharacterControl)))
		{
			(character as SaltooCharacterControl).OnNmlAttack();
		}
		else if (character.GetType().Equals(typeof(ShiyaCharacterControl)))
		{
			(character as ShiyaCharacterControl).OnNmlAttack();
		}
		else if (character.GetType().Equals(typeof(MoonCharacterControl)))
		{
			(character as MoonCharacterControl).OnNmlAttack();
		}
		else
		{
			character.OnNmlAttack();
		}
	}


	/// <summary>
	/// Holds the running chant coroutine; OnBreakChant stops it.
	/// </summary>
	Coroutine m_skillChant;

	/// <summary>
	/// While this is true, OnAIAttack skips the whole turn.
	/// </summary>
	public bool isSkillChanting
	{
		get
		{
			return m_skillChant != null;
		}
	}

	/// <summary>
	/// Uses the player-side character, so it serves only the player path. A skilltarget of 1 aims
	/// at the player's hurt effect point and 2 at the object found within radius; any other value
	/// gives null.
	/// </summary>
	private GameObject GetTarget(int skilltarget, float radius)
	{
		GameObject target = null;
		try
		{
			//1:施放目標是玩家 2:施放目標是敵人
			if (skilltarget == 1)
			{
				target = character.m_CharacterManager.player.GetFXPos(FXPosition.Hurt).gameObject;
			}
			else if (skilltarget == 2)
			{
				//找出敵人
				target = character.FindAttackObject(radius).m_MecAnimator.GetFXPos(FXPosition.Hurt).gameObject;
			}
		}
		catch (System.NullReferenceException)
		{
			// A NullReferenceException anywhere in the lookup chain, such as no player or no
			// object found, becomes a null target.
			return null;
		}

		return target;
	}



	/// <summary>
	/// Roll example with chances 30 and 50: a roll of 20 picks long, 60 picks close and 90 returns
	/// null.
	/// </summary>
	public Skill GetAttackSkill(DistanceType disType)
	{
		if (m_listSkill.Count == 0 || m_count > 2)
		{
			m_count = 0;
			return null;
		}

		float random = Random.Range(0f, 100f);
		//攻遠機率
		if (random <= m_chance[disType][0])
		{
			return GetLongSkill(disType);
		}
		//攻近
		else if (random > m_chance[disType][0] && random <= (m_chance[disType][0] + m_chance[disType][1]))
		{
			// Reached only when the roll is above the long chance and within long plus close.
			return GetCloseSkill(disType);
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Example: on a fourth long pick in a row m_longCount reaches 4 and the pick goes to the close
	/// list, which resets the long streak.
	/// </summary>
	private Skill GetLongSkill(DistanceType disType)
	{
		if (m_longSkillList.Count > 0)
		{
			m_longCount++;
			m_closerCount = 0;
			// GetLongSkill has just set the close streak to 0, so this redirect cannot bounce back
			// to GetLongSkill.
			if (m_longCount > 3)
			{
				return GetCloseSkill(disType);
			}
			int rand = Random.Range(0, m_longSkillList.Count);
			return m_longSkillList[rand];
		}
		else
		{
			// An empty long list counts one retry and rerolls with both streaks cleared.
			m_count++;
			m_longCount = 0;
			m_closerCount = 0;
			return GetAttackSkill(disType);
		}
	}

	/// <summary>
	/// Mirrors GetLongSkill: the fourth close pick in a row switches to the long list.
	/// </summary>
	private Skill GetCloseSkill(DistanceType disType)
	{
		if (m_closeSkillList.Count > 0)
		{
			m_longCount = 0;
			m_closerCount++;
			if (m_closerCount > 3)
			{
				return GetLongSkill(disType);
			}
			int rand = Random.Range(0, m_closeSkillList.Count);
			return m_closeSkillList[rand];
		}
		else
		{
			m_count++;
			m_longCount = 0;
			m_closerCount = 0;
			return GetAttackSkill(disType);
		}
	}

	/// <summary>
	/// Returns the first usable skill in ascending SkillPriority order, so a lower value wins.
	/// </summary>
	public Skill GetAttackSkill()
	{
		// List.Sort is not stable, so skills with equal priority may swap places between calls.
		var list = SortByPrior();

		foreach (var sk in list)
		{
			if (sk.SkillID == 0)
			{
				continue;
			}

			if (sk.IsCD)
			{
				continue;
			}

			if (sk.CanUseByCount == false)
			{
				continue;
			}


			// Each candidate's trigger test receives a fresh array of the whole sorted list.
			if (sk.IsSkillTriggerOn(list.ToArray()))
			{
				return sk;
			}
		}
		return null;
	}

	private List<Skill> SortByPrior()
	{
		// Compares priorities so that the list ends in ascending order.
		m_listSkill.Sort(delegate(Skill x, Skill y) {
			if (x.SkillPriority == y.SkillPriority)
			{
				return 0;
			}
			else if (x.SkillPriority < y.SkillPriority)
			{
				return -1;
			}
			return 1;
		});

		return m_listSkill;
	}

	/// <summary>
	/// Sorts m_listSkill in place by ascending SkillDistance, in the same way as SortByPrior.
	/// </summary>
	private List<Skill> SortByDist()
	{
		m_listSkill.Sort(delegate(Skill x, Skill y) {
			if (x.SkillDistance == y.SkillDistance)
			{
				return 0;
			}
			else if (x.SkillDistance < y.SkillDistance)
			{
				return -1;
			}
			return 1;
		});

		return m_listSkill;
	}
}
