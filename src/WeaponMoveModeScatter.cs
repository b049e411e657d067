/*
 * Fans a weapon out from its aim line and sends it in a straight LeanTween move to a point at the
 * same distance as the target. StartMove runs OnMove at once, so the tween and the rotated end
 * point exist as soon as StartMove returns, and EndMove pauses that tween. The rotated point is
 * published as targetPos for the owner's stop check.
 */
using UnityEngine;

public class WeaponMoveModeScatter : MonoBehaviour , IWeeponMoveMode
{		
	bool m_isMove;
	WeaponMove m_MasterWeapon;
	Vector3 m_targetPos;
	LTDescr m_ltDescr;
	
	public WeaponMoveModeScatterParameter m_Parameter;
	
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
		MasterWeapon = Move;
		isMove = true;
		OnMove();
	}
	
	public void EndMove()
	{
		isMove = false;
		m_ltDescr.pause();
	}
	
	#endregion
	
	void OnMove()
	{
		Vector3 endPos = MasterWeapon.m_targetPos - MasterWeapon.transform.position;
		
		// Index 0 keeps the aim line, even indices turn to positive angles and odd ones to
		// negative, so copies alternate sides; with Angle 10, index 2 turns 10 degrees and index 4
		// turns 20.
		float angle = 0;
		if(MasterWeapon.m_index%2 == 0)
		{
			if(MasterWeapon.m_index == 0)
			{
				angle = 0;
			}
			else
			{
				angle = MasterWeapon.m_index/2 * m_Parameter.Angle;
			}
		}
		else
		{
			angle = -(MasterWeapon.m_index - MasterWeapon.m_index/2) * m_Parameter.Angle;
		}

		endPos = Quaternion.AngleAxis(m_Parameter.DownAngle, MasterWeapon.transform.right) * Quaternion.AngleAxis(angle, Vector3.up) * endPos;

		endPos += MasterWeapon.transform.position;

		MasterWeapon.transform.rotation = Quaternion.AngleAxis(m_Parameter.DownAngle, MasterWeapon.transform.right) * Quaternion.AngleAxis(angle, Vector3.up) * MasterWeapon.transform.rotation;
		targetPos = endPos;

		float distance = Vector3.Distance(MasterWeapon.transform.position, MasterWeapon.m_targetPos);
		
		float duration = distance / MasterWeapon.fSpeed;
		
		m_ltDescr = LeanTween.move( MasterWeapon.gameObject, endPos, duration ).setLoopOnce().setEase(m_Parameter.EaseType);
	}
}

[System.Serializable]
public class WeaponMoveModeScatterParameter
{
	[Header("武器向下的角度(X軸)")]
	public float DownAngle;

	[Header("每隻武器相隔的角度")]
	public float Angle = 10;
	
	[Header("Easing函數類型")]
	public LeanTweenType EaseType = LeanTweenType.linear;
}
