/*
 * Tracks which tagged characters and enemies are currently inside this object's trigger volume, so
 * callers can pick the nearest one or apply a skill hit to all of them. Trigger enter and exit
 * keep two lists in step by tag. Before each query walks a list, it prunes the entries that
 * MyGameTools.IsScriptEmpty flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackEventControlCollider : MonoBehaviour {

	/// <summary>
	/// Enemies inside the trigger: added on enter, removed on exit, cleared in Start.
	/// </summary>
	List<IMyGameObject> m_listEnemy = new List<IMyGameObject>();
	List<IMyGameObject> m_listCharacter = new List<IMyGameObject>();
	void Start(){
		m_listEnemy.Clear ();
		m_listCharacter.Clear ();
	}
	void OnTriggerEnter(Collider col)
	{
		// Player and Partner share the character list and other tags are ignored; exit uses the
		// same tag split, so Remove targets the list the entry went into.
		if(col.CompareTag("Player")||col.CompareTag("Partner")){
			m_listCharacter.Add(col.GetComponent<IMyGameObject>());
		}else if(col.CompareTag("Enemy")){
			m_listEnemy.Add(col.GetComponent<IMyGameObject>());
		}
	}

	void OnTriggerExit(Collider col)
	{
		if(col.CompareTag("Player")||col.CompareTag("Partner")){
			m_listCharacter.Remove(col.GetComponent<IMyGameObject>());
		}else if(col.CompareTag("Enemy")){
			m_listEnemy.Remove(col.GetComponent<IMyGameObject>());
		}
	}

	public GameObject GetNearestEnemy(){
		// Dropping flagged entries first means the distance scan only reads transforms of entries
		// that pass IsScriptEmpty.
		m_listEnemy.RemoveAll(MyGameTools.IsScriptEmpty);
		m_listEnemy.TrimExcess ();

		// 999 is the starting bound, so an enemy 999 or more units away is never chosen and null
		// comes back. Enemies at 5 and 3 units yield the one at 3, and strict > keeps the first
		// one found on a tie.
		float nearestDistance = 999;
		GameObject result = null;
		foreach (IMyGameObject enemy in m_listEnemy){
			float distance = Vector3.Distance(transform.position, enemy.transform.position);
			if( nearestDistance > distance)
			{
				nearestDistance = distance;
				result = enemy.gameObject;
			}
		}
		return result;
	}

	public IMyGameObject GetNearestCharacter(){
		m_listCharacter.RemoveAll(MyGameTools.IsScriptEmpty);
		m_listCharacter.TrimExcess ();

		float nearestDistance = 999;
		// Same scan as GetNearestEnemy, but it returns the component instead of its GameObject.
		IMyGameObject result = null;
		foreach (IMyGameObject character in m_listCharacter){
			float distance = Vector3.Distance(transform.position, character.transform.position);
			if( nearestDistance > distance)
			{
				nearestDistance = distance;
				result = character;
			}
		}
		return result;
	}

	public bool OnSkillAtEnemy(Weapon skill,float skillPower)
	{
		m_listEnemy.RemoveAll(MyGameTools.IsScriptEmpty);
		m_listEnemy.TrimExcess ();
		bool result = false;
		foreach (IMyGameObject enemy in m_listEnemy){
			// Inactive enemies and those tagged Death are skipped; the result is true if at least
			// one enemy was hit.
			if(enemy.gameObject.activeInHierarchy && !enemy.CompareTag("Death"))
			{
				(enemy as EnemyControl).OnHitBySkill(skill,skillPower);
				result = true;
			}
		}
		return result;
	}

	public bool OnSkillAtcharacter(Weapon skill,float skillPower) {
		m_listCharacter.RemoveAll(MyGameTools.IsScriptEmpty);
		m_listCharacter.TrimExcess ();
		bool result = false;
		foreach (IMyGameObject character in m_listCharacter){
			if(character.gameObject.activeInHierarchy)
			{
				// Characters are checked through IGameCharacter.IsAlive, not by tag, and hits go
				// through MyGameTools.OnHitCharacterBySkill.
				if((character as IGameCharacter).IsAlive){
					MyGameTools.OnHitCharacterBySkill(character,skill,skillPower);
					result = true;
				}
			}
		}
		return result;
	}

}
