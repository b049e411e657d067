/*
 * Drives a projectile that flies straight ahead of its source for a set distance through a
 * move-mode component, applying hits on a timer. It never aims at m_Target: StartWeapon always
 * sets m_targetPos fDistance along the chosen facing. Whether arrival ends the weapon depends on
 * isCollision. Skills with ValidType 4 stop at their first hit and finish once their hits are
 * spent, while others finish as soon as the move ends.
 */
using UnityEngine;

public class WeaponMovingContinue : WeaponMove 
{
	float m_timer;
	protected bool isCollision = false;

	protected override void Init ()
	{
		WeaponMoveEndEvent moveEndEvent = GetComponent<WeaponMoveEndEvent>();
		if(moveEndEvent != null)
			moveEndEvent.Init(this);
		
		base.Init ();

		// Weapons created by a skill get their range without the owner's model radius.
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
		
		fSpeed = (1f + SkillStaticData.s_SkillMap[m_skillID].MoveSpeed/100f) * GameManagerControl.BasicAtkMoveSpeed;
		
		m_StopDis = fSpeed / 30;
		
		if(SkillStaticData.s_SkillMap[m_skillID].ValidType == 4)
		{
			isCollision = true;
		}

		if(PlayerSaveData.s_PlayerData.NowChapterID == (int)GameAllStageChapter.Chapter6 || ( !SkillStaticData.s_SkillMap[m_skillID].IsCollision) )
		{
			m_IsCheckObstacle = false;
		}
		else
		{
			m_IsCheckObstacle = true;
		}

		if(PlayerSaveData.s_PlayerData.IsTestMode && m_attackerType == AttackerType.Enemy && m_enemy.GetMonsterType == MonsterType.Boss_主動)
		{
			if(SkillStaticData.s_SkillMap[m_skillID].ValidType == 5)
			{
				// Bosses in test mode show a hint. For ValidType 5 it is a narrow 10-degree sector
				// one unit longer than the range, drawn at the attack FX point and raised by the
				// model height.
				this.StartCoroutine(MyGameTools.CreateSkillHint(10 , fDistance + 1 , m_enemy.fModelHigh , m_enemy.m_MecAnimator.GetFXPos(Weapon.GetAttackPos( m_skillID )).position , transform.eulerAngles.y));
			}
			else
			{
				this.StartCoroutine(MyGameTools.CreateSkillHint(fAngle , fRadius , 0 , m_targetPos , transform.eulerAngles.y));
			}
				

		}
	}
	
	public override void StartWeapon ()
	{
		base.StartWeapon ();

		if(IsSKillCreate)
		{
			transform.position = m_StartingPos.position;
			transform.rotation = m_StartingPos.rotation;
			m_targetPos = transform.position + transform.forward * fDistance;
		}
		else if(m_attackerType == AttackerType.Player)
		{
			transform.position = m_player.GetFXPos(FXPosition.Weapon).position;
			transform.rotation = m_player.transform.rotation;
			m_targetPos = transform.position + transform.forward * fDistance;
		}
		else if(m_attackerType == AttackerType.Enemy)
		{
			if(m_enemy.CompareTag("Trap"))
			{	
				Transform attackPoint = m_enemy.m_MecAnimator.GetFXPos(Weapon.GetAttackPos( m_skillID , this));
				
				transform.position = attackPoint.position ;
				transform.rotation = attackPoint.rotation;
				m_targetPos = transform.position + attackPoint.forward * fDistance;
				
			}
			else
			{
				transform.position = m_enemy.m_MecAnimator.GetFXPos(Weapon.GetAttackPos(m_skillID)).position;
				transform.rotation = m_enemy.transform.rotation;
				m_targetPos = transform.position + transform.forward * fDistance;
			}
			
		}

		CreateParticle(m_skillID);

		// The first hit waits one fValInterval, and StartMove comes last since the move mode reads
		// the m_targetPos set above.
		m_timer = fValInterval;
		CreateMoveMode();
		m_moveMode.StartMove(this);
	}
	
	public void Update()
	{
		ChackAttackerAlive();
		if(!isStartWeapon) return;

		if(!isEndMove)
		{
			if( Vector3.Distance(transform.position,m_moveMode.targetPos) <= m_StopDis)
			{
				MoveEnd();

				// Without isCollision the weapon finishes at the end of its path, so hits stop
				// there; with it, the timer below keeps running.
				if(!isCollision)
					Finished();
			}
			else if(m_IsCheckObstacle &&  Physics.CheckSphere(transform.position,0.3f,LayerMask.GetMask("Floor","Wall"),QueryTriggerInteraction.Ignore) )
			{
				MoveEndCollision();

				if(!isCollision)
					Finished();
			}
		}

		if(!isFinished)
		{
			if(m_timer <= 0 && iValidCount>0)
			{
				if(isEndMove)
				{
					NonHitValid();
				}
				else
				{
					HitValid();
				}
					
				m_timer = fValInterval;
			}
			else if(iValidCount >0)
			{
				m_timer -= Time.deltaTime;
			}
			else if(isCollision)
			{
				// Only isCollision weapons finish here, once iValidCount is no longer positive;
				// the others finish when the move ends.
				Finished();
			}
		}
	}

	protected override void HitValid ()
	{
		// The first hit, while iValidCount still equals the table's ValidCount, uses SkillDamage
		// and later ones use SkillDamage2. The count drops only when OnValid reports a hit.
		if(iValidCount == SkillStaticData.s_SkillMap[m_skillID].ValidCount)
		{
			if(OnValid(SkillStaticData.s_SkillMap[m_skillID].SkillDamage))
			{
				SetValInterval();
				iValidCount--;

				// An isCollision weapon stops moving at its first successful hit.
				if(isCollision && !isEndMove)
				{
					MoveEnd();
				}
			}
		}
		else
		{
			if(OnValid(SkillStaticData.s_SkillMap[m_skillID].SkillDamage2))
			{
				SetValInterval();
				iValidCount--;

				if(isCollision && !isEndMove)
				{
					MoveEnd();
				}
			}
		}
	}

	protected override bool OnValid ( float skillpower )
	{		
		return base.OnValid(skillpower);
	}
	
	protected override void Finished ()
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
		
	
	void OnDrawGizmos()
	{
		if(isCollideRange)
			return;
		
		Gizmos.DrawWireSphere(transform.position , fRadius);
		Gizmos.color = Color.red;
		
		// Draws the sector edges at plus and minus half of fAngle around forward.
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
