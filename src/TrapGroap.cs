/*
 * Lets several traps act as one: Awake registers the group with each trap, which makes them ignore
 * their own triggers. When the player enters the group's trigger every trap opens, and each starts
 * its attack loop after its own DelayTime. On exit every trap closes. It also forwards weapon
 * create and start calls by index from the animator behaviour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrapGroap : MonoBehaviour
{

	public List<TrapList> TrapList;
	/// <summary>
	/// Keeps repeated enter events from restarting the traps until the player leaves.
	/// </summary>
	private bool m_IsStart;

	void Awake()
	{
		for (int i = 0; i < TrapList.Count; i++)
		{
			TrapList[i].Trap.OnSetGroap(this);
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag("Player") && m_IsStart == false)
		{
			m_IsStart = true;
			for (int i = 0; i < TrapList.Count; i++)
			{
				TrapList[i].Trap.OpenTrap();
				StartCoroutine(ITrapAttack(i));
			}
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (col.CompareTag("Player"))
		{
			// Cancels delayed starts that have not run yet; each CloseTrap then stops that trap's
			// own loop.
			StopAllCoroutines();
			for (int i = 0; i < TrapList.Count; i++)
			{
				TrapList[i].Trap.CloseTrap();
			}
			m_IsStart = false;
		}
	}

	/// <summary>
	/// Waits one frame, then the trap's DelayTime, before starting its attack loop.
	/// </summary>
	IEnumerator ITrapAttack(int i)
	{
		yield return null;
		yield return Yielders.GetWaitForSeconds(TrapList[i].DelayTime);

		TrapList[i].Trap.StartAttack();
	}

	/// <summary>
	/// The index must be valid for TrapList.
	/// </summary>
	public void OnCreateWeapon(int index)
	{
		if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameActive() == false)
		{
			return;
		}
		TrapList[index].Trap.OnCreateWeapon();
	}

	public void OnStartWeapon(int index)
	{
		if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameActive() == false)
		{
			return;
		}
		TrapList[index].Trap.OnStartWeapon();
	}
}

[System.Serializable]
public class TrapList
{
	public float DelayTime;
	public Trap Trap;
}
