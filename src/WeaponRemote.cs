/*
 * Places an area hit at a spot tied to the source or the target, instead of flying there, then
 * applies its hits from a coroutine. Init picks the spot and the facing. StartWeapon starts
 * IValid, which deals damage at fixed intervals and calls Finished after the last hit.
 */
using UnityEngine;
using System.Collections;

public class WeaponRemote : Weapon
{
	protected Vector3 m_targetPos;
	protected float fDistance;

	protected override void Init ()
	{
		base.Init ();
	
		if(IsSKillCreate)
		{
			fDistance = SkillStaticData.s_SkillMap[m_skillID].Distance * GameManagerControl.BasicAtkRange;
		}
		else if(m_attackerType == AttackerType.Player)
		{
			
			fDistance = m_player.fModelRadius + SkillStaticData.s_SkillMap[m_skillID].Distance * GameManagerControl.BasicAtkRange;
		}
		else
		{
			fDistance = m_enemy.fModelRadius + SkillStaticData.s_SkillMap[m_skillID].Distance * GameManagerControl.BasicAtkRange;
		}

		// ValidType 6 sits fDistance straight ahead of the source and takes its rotation.
		if(SkillStaticData.s_SkillMap[m_skillID].ValidType == 6)
		{
			if(IsSKillCreate)
			{
				transform.position = m_StartingPos.position + m_StartingPos.forward * fDistance;
				transform.rotation = m_StartingPos.rotation;
			}
			else if(m_attackerType == AttackerType.Player)
			{
				transform.position = m_player.transform.position + m_player.transform.forward * fDistance;
				transform.rotation = m_player.transform.rotation;
			}
			else if(m_attackerType == AttackerType.Enemy)
			{
				transform.position = m_enemy.transform.position + m_enemy.transform.forward * fDistance;
				transform.rotation = m_enemy.transform.rotation;
			}
		}
		else if(m_Target !=null)
		{
			// With a target, the hit lands on the target's default FX point, or on its transform
			// for other objects, and faces the target.
			EnemyControl targetEnemy = m_Target.GetComponent<EnemyControl>();
			CharacterControl targetPlayer = m_Target.GetComponent<CharacterControl>();
			
			if( targetEnemy != null)
			{
				transform.position = targetEnemy.m_MecAnimator.GetFXPos(FXPosition.Default).position;
			}
			else if(targetPlayer !=null)
			{
				transform.position = targetPlayer.GetFXPos(FXPosition.Default).position;
			}
			else
			{
				transform.position = m_Target.position;
			}
			
			Weapon.SetLookAt(this,m_Target.gameObject);
		}
		else if(IsSKillCreate)
		{
			// Without a target the spot is random inside a square of half-width fDistance on the
			// world X and Z axes, ignoring facing; with fDistance 3 it can land up to 3 units off
			// on each axis.
			transform.position = m_StartingPos.position + new Vector3(Random.Range(-fDistance,fDistance),0,Random.Range(-fDistance,fDistance));
			transform.rotation = m_StartingPos.rotation;
		}
		else if(m_attackerType == AttackerType.Player)
		{
			transform.position = m_player.transform.position + new Vector3(Random.Range(-fDistance,fDistance),0,Random.Range(-fDistance,fDistance));
			transform.rotation = m_player.transform.rotation;
		}
		else if(m_attackerType == AttackerType.Enemy)
		{
			transform.position = m_enemy.transform.position + new Vector3(Random.Range(-fDistance,fDistance),0,Random.Range(-fDistance,fDistance));
			transform.rotation = m_enemy.transform.rotation;
		}
		
		// Hits are spread evenly over fValidTime, e.g. 1.5 seconds and 3 hits give 0.5; when
		// fValidTime is 0 the interval keeps the value it already had.
		if(fValidTime !=0)
		{
			fValInterval =  fValidTime / iValidCount;
		}

		if(PlayerSaveData.s_PlayerData.IsTestMode && m_attackerType == AttackerType.Enemy && m_enemy.GetMonsterType == MonsterType.Boss_主動)
		{
			this.StartCoroutine(MyGameTools.CreateSkillHint(fAngle , fRadius , 0 , this.transform.position , transform.eulerAngles.y));

		}
	}

	public override void StartWeapon ()
	{
		base.StartWeapon ();
		
		this.StartCoroutine(IValid());
	}
	
	/// <summary>
	/// Only the attacker check runs each frame; IValid drives the hits.
	/// </summary>
	void Update()
	{
		ChackAttackerAlive();
	}
	
	IEnumerator IValid ()
	{
		// Two frames pass before the particle and the first hit.
		yield return null;
		yield return null;

		CreateParticle(m_skillID);

		while(iValidCount > 0)
		{
			// Stopping early here, because the weapon is finished or the attacker is dead, returns
			// without calling Finished.
			if(isFinished){ yield break;}
			
			if(m_attackerType == AttackerType.Player)
			{
				if(! m_player.IsAlive){yield break;}
			}
			else if(m_attackerType == AttackerType.Enemy )
			{
				if(! m_enemy.IsAlive){yield break;}
			}

			if(iValidCount == SkillStaticData.s_SkillMap[m_skillID].ValidCount)
			{
				OnValid(SkillStaticData.s_SkillMap[m_skillID].SkillDamage);
			}
			else
			{
				OnValid(SkillStaticData.s_SkillMap[m_skillID].SkillDamage2);
			}
			
			// The count drops whether or not OnValid reports a hit, so 3 hits at 0.5 seconds land
			// at 0, 0.5 and 1.0, and Finished runs at 1.5.
			iValidCount --;
			yield return new WaitForSeconds(fValInterval);
		}
		
		Finished();
	}
	
	protected override bool OnValid ( float skillpower)
	{
		return base.OnValid (skillpower);
	}
	
	protected override void Finished ()
	{
		base.Finished ();
	}
	
	protected override void CreateParticle(int skillid)
	{
		base.CreateParticle(skillid);
	}
	
	protected override void CreateSoundEffects(int skillid)
	{
		base.CreateSoundEffects(skillid);
	}
	
	void OnDrawGizmos()
	{
		if(isCollideRange)
			return;
		
		Gizmos.DrawWireSphere(transform.position , fRadius);
		Gizmos.color = Color.red;
		
		// Draws the sector edges at half of fAngle either side of forward, and skips them for a
		// full circle.
		if(fAngle < 360 )	
		{
			Vector3 forward = transform.forward * fRadius;
			Vector3 edge = Quaternion.Euler(0, fAngle / 2 , 0) * forward; 
			Gizmos.DrawLine(transform.position , transform.position + edge );
			edge =Quaternion.Euler(0, - (fAngle / 2) , 0) * forward; 
			Gizmos.DrawLine(transform.position , transform.position + edge );
		}
	}

}
