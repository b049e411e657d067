using UnityEngine;
using System.Collections;

/// <summary>
/// Missile movement: after a per-index delay, the weapon follows a Bezier path from its position to
/// the target, bent outward by a control point rotated around its forward axis.
/// </summary>
public class WeaponMoveModeMissile : MonoBehaviour , IWeeponMoveMode
{	
	public enum m_MissileType
	{
		ForwardAngleRandom,
		ForwardAngleRange,
	}
	
	bool m_isMove;
	WeaponMove m_MasterWeapon;
	Vector3 m_targetPos;
	LTDescr m_ltDescr;

	public WeaponMoveModeMissileParameter m_Parameter;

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
	
	/// <summary>
	/// The target position is copied once here; later changes to the weapon's target do not move
	/// the curve.
	/// </summary>
	public void StartMove( WeaponMove Move )
	{
		MasterWeapon = Move;
		isMove = true;
		targetPos = MasterWeapon.m_targetPos;

		this.StartCoroutine(IMove());
	}
	
	/// <summary>
	/// Pauses the tween rather than cancelling it; m_ltDescr is only set once OnMove has run, so
	/// before the delay ends there is no tween yet, and none starts afterwards.
	/// </summary>
	public void EndMove()
	{
		isMove = false;
		if(m_ltDescr != null)
			m_ltDescr.pause();
	}
	
	#endregion

	IEnumerator IMove ()
	{
		// Shots are staggered by index, e.g. DelayTime 0.1 and index 3 waits 0.3 seconds; index 0
		// fires at once.
		yield return Yielders.GetWaitForSeconds(m_Parameter.DelayTime*MasterWeapon.m_index);
		if(isMove)
			OnMove();
	}

	void OnMove()
	{
		// Falls back to the weapon's own position when Type matches neither branch, so the curve
		// has no outward bend.
		Vector3 controlPoint = MasterWeapon.transform.position;

		if(m_Parameter.Type == WeaponMoveModeMissile.m_MissileType.ForwardAngleRandom)
		{
			controlPoint = Quaternion.AngleAxis(Random.Range(m_Parameter.ForwardMinAngle,m_Parameter.ForwardMaxAngle), MasterWeapon.transform.forward) * (MasterWeapon.transform.up * m_Parameter.Strength);
			controlPoint = Quaternion.AngleAxis(m_Parameter.RightAngle, MasterWeapon.transform.right) * controlPoint;
			controlPoint = MasterWeapon.transform.position + controlPoint;
		}
		else if(m_Parameter.Type == WeaponMoveModeMissile.m_MissileType.ForwardAngleRange)
		{
			// Index fans alternately to each side: 0 gets 0, 1 gets -1, 2 gets +1, 3 gets -2, 4
			// gets +2 steps of ForwardAngleRange.
			float angle = 0;
			if(MasterWeapon.m_index%2 == 0)
			{
				if(MasterWeapon.m_index == 0)
				{
					angle = 0;
				}
				else
				{
					angle = MasterWeapon.m_index/2 * m_Parameter.ForwardAngleRange;
				}
			}
			else
			{
				// For odd indices, m_index - m_index/2 uses integer division, e.g. 3 - 1 = 2,
				// giving -90 at the default 45.
				angle = -(MasterWeapon.m_index - MasterWeapon.m_index/2) * m_Parameter.ForwardAngleRange;
			}

			controlPoint = Quaternion.AngleAxis(angle, MasterWeapon.transform.forward) * (MasterWeapon.transform.up * m_Parameter.Strength);
			controlPoint = Quaternion.AngleAxis(m_Parameter.RightAngle, MasterWeapon.transform.right) * controlPoint;
			controlPoint = MasterWeapon.transform.position + controlPoint;
		}

		// LeanTween reads the points as start, control, control, end; the target is both the first
		// control and the end point, and controlPoint pulls the arc outward.
		LTBezierPath path = new LTBezierPath( new Vector3[] { MasterWeapon.transform.position, MasterWeapon.m_targetPos , controlPoint , MasterWeapon.m_targetPos } );
		
		
		float distance = Vector3.Distance(MasterWeapon.transform.position, MasterWeapon.m_targetPos);
		
		// A duration in seconds: distance divided by speed, e.g. 10 units at 5 gives 2 seconds. A
		// zero fSpeed would divide by zero.
		float duration = distance / MasterWeapon.fSpeed;
		
		m_ltDescr = LeanTween.move( MasterWeapon.gameObject, path, duration ).setLoopOnce().setEase(m_Parameter.EaseType);
	}
}

[System.Serializable]
public class WeaponMoveModeMissileParameter
{
	[Header("類型")]
	public WeaponMoveModeMissile.m_MissileType Type;
	
	[Header("往外圍的力度")]
	public float Strength = 5;
	
	[Header("向右軸向的角度")]
	public float RightAngle;
	
	[Header("向前軸向選轉角度隨機的最大值")]
	public float ForwardMaxAngle = 89;
	
	[Header("向前軸向選轉角度隨機的最小值")]
	public float ForwardMinAngle = -89;
	
	[Header("向前軸向角度固定的差距")]
	public float ForwardAngleRange = 45;
	
	[Header("每發攻擊的間隔時間")]
	public float DelayTime;
	
	[Header("Easing函數類型")]
	public LeanTweenType EaseType = LeanTweenType.easeInQuart;
}
