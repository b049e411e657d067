using UnityEngine;

/// <summary>
/// Homing movement: each frame the weapon turns toward the live target by at most MaxRadiansDelta
/// per second and moves forward at fSpeed.
/// </summary>
public class WeaponMoveModeTrack : MonoBehaviour , IWeeponMoveMode
{		
	bool m_isMove;
	WeaponMove m_MasterWeapon;
	Vector3 m_targetPos;
	public float MaxRadiansDelta;

	float m_Dis;
	float m_time;
	
	#region IWeeponMoveMode 成員
	
	public bool isMove {
		get {
			return m_isMove;
		}
		set {
			m_isMove = value;
		}
	}
	
	public WeaponMove MasterWeapon {
		get {
			return m_MasterWeapon;
		}
		set {
			m_MasterWeapon = value;
		}
	}
	
	public Vector3 targetPos {
		get {
			return m_targetPos;
		}
		set {
			m_targetPos = value;
		}
	}
	
	public void StartMove( WeaponMove Move )
	{
		m_MasterWeapon = Move;
		m_isMove = true;
		m_targetPos = MasterWeapon.m_targetPos;

		// Without a target this mode cannot steer, so it replaces itself with the default move
		// mode and destroys its own object.
		if(MasterWeapon.m_Target == null)
		{
			GameObject prefab = MyGameTools.GetAsset("WeaponMoveMode_Default","WeaponMoveMode",false);
			MasterWeapon.m_moveTr = MyGameTools.AddChild(prefab,MasterWeapon.transform,true).transform;
			MasterWeapon.m_moveMode = MasterWeapon.m_moveTr.GetComponent<IWeeponMoveMode>();
			MasterWeapon.m_moveMode.StartMove(Move);
			Destroy(this.gameObject);
		}
		else
		{
		// m_Dis is the initial distance; it shrinks with elapsed time to place the chase point.
		m_Dis = Vector3.Distance(MasterWeapon.transform.position , m_targetPos);
		m_time = 0;
		}
	}
	
	public void EndMove()
	{
		isMove = false;
	}
	
	#endregion

	public void Update()
	{
		if(isMove)
		{
			OnUpdateTragerPos();
			OnMoving();
		}
	}

	void OnUpdateTragerPos()
	{
		Vector3 _targetDir = GetTargetPos() - MasterWeapon.transform.position;
		Vector3 _newDir = Vector3.RotateTowards(MasterWeapon.transform.forward, _targetDir, MaxRadiansDelta * Time.deltaTime, 0.0F);
		
		MasterWeapon.transform.rotation = Quaternion.LookRotation(_newDir);

		// Remaining distance expected from elapsed time, clamped at zero, e.g. 10 units at speed 5
		// after 1 second leaves 5.
		float remainingDis = m_Dis - m_time * MasterWeapon.fSpeed;
		remainingDis = remainingDis > 0 ? remainingDis : 0;
		// The chase point lies ahead along the current heading, so targetPos reaches the weapon
		// itself once remainingDis hits zero, letting the owner's stop check fire.
		m_targetPos = MasterWeapon.transform.forward * remainingDis +  MasterWeapon.transform.position;
		m_time += Time.deltaTime;
	}

	void OnMoving()
	{
		Vector3 dir = m_targetPos - MasterWeapon.transform.position;
		MasterWeapon.transform.position += dir.normalized * MasterWeapon.fSpeed * Time.deltaTime;
	}

	/// <summary>
	/// Aims at the hurt FX point of an enemy or character, else at the raw target transform; a
	/// target destroyed in flight leaves the weapon flying straight on.
	/// </summary>
	Vector3 GetTargetPos()
	{
		if(MasterWeapon.m_Target == null)
		{
			return MasterWeapon.transform.position + MasterWeapon.transform.forward;
		}

		EnemyControl enemy = MasterWeapon.m_Target.GetComponent<EnemyControl>();
		CharacterControl player = MasterWeapon.m_Target.GetComponent<CharacterControl>();
		
		if( enemy != null)
		{
			return enemy.m_MecAnimator.GetFXPos(FXPosition.Hurt).position;
		}
		else if(player !=null)
		{
			return player.GetFXPos(FXPosition.Hurt).position;
		}
		else
		{
			return MasterWeapon.m_Target.position;
		}
	}
}
