/*
 * Drives a projectile that travels from its owner to a fixed point through a move-mode component
 * and applies its hits on a timer. Init sizes range, speed and the aim point from the skill table.
 * StartWeapon places and turns the weapon, then hands itself to the move mode, which reads
 * m_targetPos. Update ends the move on arrival or on touching floor or wall, and keeps calling
 * HitValid or, once the move has ended, NonHitValid every fValInterval until iValidCount runs out.
 */
using UnityEngine;

public class WeaponMoveToPoint: WeaponMove 
{
	float m_timer;

	protected override void Init ()
	{
		WeaponMoveEndEvent moveEndEvent = GetComponent<WeaponMoveEndEvent>();
		if(moveEndEvent != null)
			moveEndEvent.Init(this);
		
		base.Init ();
		
		if(m_attackerType == AttackerType.Player)
		{
			fDistance = m_player.fModelRadius + SkillStaticData.s_SkillMap[m_skillID].Distance * GameManagerControl.BasicAtkRange;
		}
		else
		{
			fDistance = m_enemy.fModelRadius + SkillStaticData.s_SkillMap[m_skillID].Distance * GameManagerControl.BasicAtkRange;
		}
		
		// Speed grows by MoveSpeed percent over the base, e.g. MoveSpeed 50 with a base of 10
		// gives 15, and the stop distance is what that speed covers in one thirtieth of a second,
		// here 0.5.
		fSpeed = (1f + SkillStaticData.s_SkillMap[m_skillID].MoveSpeed/100f) * GameManagerControl.BasicAtkMoveSpeed;
		
		m_StopDis = fSpeed / 30;
		
		// The aim is the hurt FX point for enemies and characters, else the target's own position;
		// StartWeapon later turns the weapon toward this point.
		if(m_Target !=null)
		{
			EnemyControl targetEnemy = m_Target.GetComponent<EnemyControl>();
			CharacterControl targetPlayer = m_Target.GetComponent<CharacterControl>();
			
			if( targetEnemy != null)
			{
				m_targetPos = targetEnemy.m_MecAnimator.GetFXPos(FXPosition.Hurt).position;
			}
			else if(targetPlayer !=null)
			{
				m_targetPos = targetPlayer.GetFXPos(FXPosition.Hurt).position;
			}
			else
			{
				m_targetPos = m_Target.position;
			}
		}

		if(fValidTime !=0)
		{
			fValInterval =  fValidTime / iValidCount;
		}

		// Obstacle checks are off in chapter 6 and for skills whose table entry has IsCollision
		// false.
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
			this.StartCoroutine(MyGameTools.CreateSkillHint(fAngle , fRadius , 0 , m_targetPos , transform.eulerAngles.y));
		}
	}
	public override void StartWeapon ()
	{
		base.StartWeapon ();

		if(m_attackerType == AttackerType.Player)
		{
			transform.position = m_player.GetFXPos(FXPosition.Weapon).position;
			if(m_Target !=null)
			{
				Weapon.SetLookAtPos(this,m_targetPos);
			}
			else if(IsSKillCreate)
			{
				transform.position = m_StartingPos.position;
				transform.rotation = m_StartingPos.rotation;
				m_targetPos = transform.position + transform.forward * fDistance;
			}
			else
			{
				 transform.rotation = m_player.transform.rotation;
				m_targetPos = transform.position + transform.forward * fDistance;
			}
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

				if( m_Target != null)
				{
					Weapon.SetLookAtPos(this,m_targetPos);
				}
				else if(IsSKillCreate)
				{
					transform.position = m_StartingPos.position;
					transform.rotation = m_StartingPos.rotation;
					m_targetPos = transform.position + transform.forward * fDistance;
				}
				else
				{
					transform.rotation = m_enemy.transform.rotation;
					m_targetPos = transform.position + transform.forward * fDistance;
				}
			}

		}

		CreateParticle(m_skillID);

		// Starting the timer at fValInterval delays the first hit by one interval; the move mode
		// starts last because it reads the m_targetPos set above.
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
			// This compares against the move mode's targetPos, not m_targetPos, because modes such
			// as scatter and tracking move that point.
			if(Vector3.Distance(transform.position,m_moveMode.targetPos) <= m_StopDis)
			{
				MoveEnd();
			}
			else if( m_IsCheckObstacle && Physics.CheckSphere(transform.position,0.3f,LayerMask.GetMask("Floor","Wall"),QueryTriggerInteraction.Ignore) )
			{
				MoveEndCollision();
			}
		}

		if(!isFinished)
		{
			// Reaching the point does not finish the weapon: remaining hits go through
			// NonHitValid, and Finished is called only once iValidCount is no longer positive.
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
			else
			{
				Finished();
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
		
		// Draws the edges of the hit sector, e.g. fAngle 90 gives lines at 45 degrees either side
		// of forward.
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
