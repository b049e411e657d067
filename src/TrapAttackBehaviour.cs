/*
 * Animator state behaviour that fires a list of weapon create and start events at set points of a
 * trap's attack state. The events go either to the Trap on the animator's parent or, failing that,
 * to a TrapGroap on the animator's own object. Leaving the state resets the progress so the next
 * entry replays the list.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class TrapAttackBehaviour : StateMachineBehaviour
{
	private Trap m_Master;
	private TrapGroap m_MasterGroap;

	/// <summary>
	/// Set once every entry has fired, so later updates do nothing until the state exits.
	/// </summary>
	private bool m_IsTrigger;
	/// <summary>
	/// Index of the next Parameter entry to fire.
	/// </summary>
	private int m_Count;
	public TrapAttackBehaviourParameter[] Parameter;

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		m_IsTrigger = false;
		m_Count = 0;
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// The owner is looked up only on the first entry; a parent Trap takes precedence over a
		// group.
		if (m_Master == null && m_MasterGroap == null)
		{
			SetMasterTrap(animator);
			if (m_Master == null)
			{
				SetMasterTrapGroap(animator);
			}
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (m_IsTrigger)
		{
			return;
		}
		else
		{
			// At most one entry fires per frame, and only the entry at m_Count is tested, so
			// entries must be listed in ascending TriggerTimer order. With timers 0.2 and 0.5, a
			// time of 0.3 fires the first entry, and the second waits until time passes 0.5.
			if (stateInfo.normalizedTime > Parameter[m_Count].TriggerTimer)
			{
				if (Parameter[m_Count].Type == MultiAttackTriggerType.WeaponCreate)
				{
					if (m_Master != null)
					{
						m_Master.OnCreateWeapon();
					}
					else if (m_MasterGroap != null)
					{
						m_MasterGroap.OnCreateWeapon(Parameter[m_Count].TrapIndex);
					}
				}
				else if (Parameter[m_Count].Type == MultiAttackTriggerType.WeaponStart)
				{
					if (m_Master != null)
					{
						m_Master.OnStartWeapon();
					}
					else if (m_MasterGroap != null)
					{
						m_MasterGroap.OnStartWeapon(Parameter[m_Count].TrapIndex);
					}
				}

				m_Count++;

				if (m_Count >= Parameter.Length)
				{
					m_IsTrigger = true;
				}
			}
		}
	}

	private void SetMasterTrap(Animator animator)
	{
		if (animator.transform.parent != null)
		{
			m_Master = animator.transform.parent.GetComponent<Trap>();
		}
	}

	private void SetMasterTrapGroap(Animator animator)
	{
		m_MasterGroap = animator.transform.GetComponent<TrapGroap>();
	}
}

[System.Serializable]
public class TrapAttackBehaviourParameter
{
	public MultiAttackTriggerType Type;
	[Range(0, 1)]
	public float TriggerTimer;
	/// <summary>
	/// Used only when the owner is a TrapGroap, as an index into its TrapList.
	/// </summary>
	public int TrapIndex;
}
