/*
 * A trap is an EnemyControl whose stats and single skill come from the ability table. On its own,
 * a trap opens when the player enters its trigger. It then attacks every Delay seconds, either by
 * playing its animation, whose state behaviour creates and starts weapons, or by starting weapons
 * directly, and it closes again on exit. A one-shot trap fires once after Delay. A trap registered
 * with a TrapGroap ignores its own triggers and is opened, attacked and closed by the group. A
 * moving trap tweens between m_MovePos points in a loop, but only while open.
 */
using UnityEngine;
using System.Collections;

public class Trap : EnemyControl
{
	private UnityEngine.MeshCollider m_Collider;

	[Header("以下是陷阱參數"), SerializeField]
	public bool IsOneAttack;

	public bool isAnimAttack;

	public GameObject m_thisModel;

	/// <summary>
	/// First skill of the ability; stays 0 when the ability is unknown or lists no skills.
	/// </summary>
	private int m_SkillID;

	public int abilityID;

	/// <summary>
	/// Seconds between repeated attacks, and also the wait before a one-shot trap fires.
	/// </summary>
	[Header("攻擊間隔時間"), SerializeField]
	public float Delay = 1;

	[SerializeField, Header("是否可以移動")]
	public bool IsMove;

	public Transform[] m_MovePos;

	private int m_MoveIndex;

	public float MoveSpeed = 1;

	/// <summary>
	/// While true, Update starts no new tween. Start sets it so patrol begins only after OpenTrap
	/// clears it.
	/// </summary>
	private bool m_Move;

	private LTDescr moveLt;

	private TrapGroap m_Groap;


	private void Start()
	{
		m_SceneManager = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl;

		OnInitTrap(abilityID);

		m_Move = true;

		if (!IsOneAttack)
		{
			CloseTrap();
		}
	}

	/// <summary>
	/// Travel time is distance over speed: 6 units at MoveSpeed 2 is a 3-second linear leg. On
	/// completion the index wraps to 0 after the last point and the flags free Update to start the
	/// next leg.
	/// </summary>
	private void Move()
	{
		m_Move = true;
		var distance = Vector3.Distance(transform.position, m_MovePos[m_MoveIndex].position);
		var moveTime = distance / MoveSpeed;
		moveLt = LeanTween.move(gameObject, m_MovePos[m_MoveIndex].position, moveTime).setLoopOnce().setEase(LeanTweenType.linear).setOnComplete(() =>
		{
			m_MoveIndex++;
			if (m_MoveIndex >= m_MovePos.Length)
			{
				m_MoveIndex = 0;
			}
			m_Move = false;
			moveLt = null;
		});
	}

	void Update()
	{
		if (!IsMove)
		{
			return;
		}
		if (!m_Move && moveLt == null)
		{
			Move();
		}
	}


	/// <summary>
	/// An unknown abilityID still sets up the animator and buffs but builds no status and loads no
	/// skill.
	/// </summary>
	public void OnInitTrap(int abilityID)
	{
		if (AbilityStaticData.s_AbilityMap.ContainsKey(abilityID) == false)
		{
			m_MecAnimator.Init(this, isAnimAttack);
			m_BuffContinue.Init(this);
			return;
		}

		// A negative IdleTime in the table is clamped to 0.
		var idleTime = (AbilityStaticData.s_AbilityMap[abilityID].IdleTime >= 0) ? AbilityStaticData.s_AbilityMap[abilityID].IdleTime : 0;

		enemy_status = new EnemyStatus(abilityID,
			AbilityStaticData.s_AbilityMap[abilityID].Name,
			EnemyType.Trap, new BasicAbility(),
			new AbilityStatus(AbilityStaticData.s_AbilityMap[abilityID].HP,
				AbilityStaticData.s_AbilityMap[abilityID].PhysicalAttack,
				AbilityStaticData.s_AbilityMap[abilityID].PhysicalDefend,
				AbilityStaticData.s_AbilityMap[abilityID].MagicAttack,
				AbilityStaticData.s_AbilityMap[abilityID].MagicDefend,
				idleTime,
				AbilityStaticData.s_AbilityMap[abilityID].HitRate,
				AbilityStaticData.s_AbilityMap[abilityID].DuckRate,
				AbilityStaticData.s_AbilityMap[abilityID].CriticalRate,
				AbilityStaticData.s_AbilityMap[abilityID].DamageBouns,
				0, 0),
			new TypeAbility(), 0);


		m_MecAnimator.Init(this, isAnimAttack);
		m_BuffContinue.Init(this);
		// Links the status to the buff component only after that component is initialized.
		enemy_status.fightAbi.Buff = m_BuffContinue;
		OnInitSkill(AbilityStaticData.s_AbilityMap[abilityID].GetSkillList.ToArray());
	}
	/// <summary>
	/// Keeps only the first skill ID; an empty list leaves m_SkillID unchanged.
	/// </summary>
	protected override void OnInitSkill(int[] skillList)
	{
		if (skillList.Length > 0)
		{
			m_SkillID = skillList[0];
		}
	}

	public void OnSetGroap(TrapGroap groap)
	{
		m_Groap = groap;
	}

	void OnTriggerEnter(Collider col)
	{
		// One-shot traps react to any collider, not only the player, and disabling their collider
		// keeps them from firing again.
		if (IsOneAttack)
		{
			if (isAnimAttack)
			{
				StartCoroutine(MyGameTools.IDelay(Delay, delegate
				{
					m_MecAnimator.OnTrapPlayAnim();
				}));
			}
			else
			{
				StartCoroutine(MyGameTools.IDelay(Delay, delegate
				{
					OnStartWeapon();
				}));
			}
			GetComponent<Collider>().enabled = false;
		}
		else
		{
			// A grouped trap leaves entering and leaving to its TrapGroap.
			if (m_Groap != null)
				return;
			if (col.CompareTag("Player"))
			{
				OpenTrap();
				StartAttack();
			}
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (IsOneAttack)
		{
			return;
		}
		else
		{
			if (m_Groap != null)
				return;
			if (col.CompareTag("Player"))
			{
				CloseTrap();
			}
		}
	}

	/// <summary>
	/// Restarts a patrol from the first point; clearing m_Move lets the next Update start the
	/// tween.
	/// </summary>
	public void OpenTrap()
	{
		if (IsMove && m_MovePos.Length > 0)
		{
			m_MoveIndex = 0;
			m_Move = false;
		}

		if (isAnimAttack == true)
		{
			m_thisModel.SetActive(true);
			m_MecAnimator.anim.enabled = true;
		}
		else
		{
			m_thisModel.SetActive(true);
		}
	}

	public void CloseTrap()
	{
		if (isAnimAttack == true)
		{
			m_MecAnimator.anim.enabled = false;
		}
		// Also stops the attack loop and any pending one-shot delay.
		StopAllCoroutines();
		m_Move = true;
		if (moveLt != null)
		{
			// The tween is cancelled, so the trap stays where it was when closed and frees its slot.
			LeanTween.cancel(moveLt.id);
			moveLt = null;
		}
		m_thisModel.SetActive(false);
	}

	public void StartAttack()
	{
		// Stops any previous loop first, so only one attack loop runs at a time.
		StopAllCoroutines();
		if (isAnimAttack == true)
		{
			StartCoroutine(AnimAttack());
		}
		else
		{
			StartCoroutine(UnAnimAttack());
		}
	}

	IEnumerator UnAnimAttack()
	{
		// The first attack waits one frame.
		yield return null;
		while (true)
		{
			// While the game is inactive the loop pauses a frame, and OnStartWeapon's own check
			// then skips the weapon. The loop only ends through StopAllCoroutines in CloseTrap or
			// StartAttack.
			if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameActive() == false)
			{
				yield return null;
			}
			OnStartWeapon();
			yield return Yielders.GetWaitForSeconds(Delay);
		}
	}


	/// <summary>
	/// Same loop as UnAnimAttack, but it triggers the animation, whose state behaviour creates and
	/// starts the weapons.
	/// </summary>
	IEnumerator AnimAttack()
	{
		yield return null;
		while (true)
		{
			if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameActive() == false)
			{
				yield return null;
			}
			m_MecAnimator.OnTrapPlayAnim();
			yield return Yielders.GetWaitForSeconds(Delay);
		}
	}

	/// <summary>
	/// Holds the weapons from the latest creation; each creation replaces the whole list.
	/// </summary>
	private System.Collections.Generic.List<Weapon> m_WeaponList = new System.Collections.Generic.List<Weapon>();

	public void OnCreateWeapon()
	{
		if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameActive() == false)
		{
			return;
		}
		var validType = SkillStaticData.s_SkillMap[m_SkillID].ValidType;
		// ValidType 1 or 7 uses the trap itself as the action object; other types use the scene
		// manager's object.
		var actionObj = (validType == 1 || validType == 7) ? gameObject : MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.gameObject;
		m_WeaponList = Weapon.CreateWeapon(m_SkillID, this, null, actionObj, false);
	}

	/// <summary>
	/// Entries matched by MyGameTools.IsScriptEmpty are dropped first. If any weapon is still
	/// unstarted, only those are started; otherwise a fresh set is created and started. For
	/// example, an animation that creates weapons and then starts them reuses that set, while a
	/// trap without animation creates a new set on every call.
	/// </summary>
	public void OnStartWeapon()
	{
		if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameActive() == false)
		{
			return;
		}
		if (m_WeaponList != null)
			m_WeaponList.RemoveAll(MyGameTools.IsScriptEmpty);

		if (OnChackWeaponStart() == true)
		{
			for (int i = 0; i < m_WeaponList.Count; i++)
			{
				if (m_WeaponList[i].isStartWeapon == false)
				{
					m_WeaponList[i].StartWeapon();
				}
			}
		}
		else
		{
			var validType = SkillStaticData.s_SkillMap[m_SkillID].ValidType;
			var actionObj = (validType == 1 || validType == 7) ? gameObject : MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.gameObject;
			m_WeaponList = Weapon.CreateWeapon(m_SkillID, this, null, actionObj, false);

			for (int i = 0; i < m_WeaponList.Count; i++)
			{
				m_WeaponList[i].StartWeapon();
			}
		}
	}

	/// <summary>
	/// True when at least one listed weapon is unstarted; an empty list gives false.
	/// </summary>
	public bool OnChackWeaponStart()
	{
		var hasUnstarted = false;
		for (int i = 0; i < m_WeaponList.Count; i++)
		{
			hasUnstarted = hasUnstarted || !m_WeaponList[i].isStartWeapon;
		}

		return hasUnstarted;
	}
}
