/*
 * Moves the master weapon straight toward its m_targetPos at fSpeed units per second while isMove
 * is set. The target is read from the weapon every frame, so changing it redirects motion, and the
 * cached targetPos is never used for movement. There is no stop on arrival; motion ends when
 * EndMove clears isMove.
 */
using UnityEngine;

public class WeaponMoveModeDefault : MonoBehaviour,IWeeponMoveMode
{
    bool m_isMove;
    WeaponMove m_MasterWeapon;

    Vector3 m_targetPos;
    public bool isMove { get { return m_isMove; } set { m_isMove = value; } }
    public WeaponMove MasterWeapon { get { return m_MasterWeapon; } set { m_MasterWeapon = value; } }
    public Vector3 targetPos { get { return m_targetPos; } set { m_targetPos = value; } }
    public void StartMove(WeaponMove Move)
    {
        MasterWeapon = Move;
        isMove = true;
        targetPos = MasterWeapon.m_targetPos;
    }

    public void EndMove()
    {
        isMove = false;
    }


    public void Update()
    {
        if (isMove)
        {
            OnMoving();
        }
    }

    void OnMoving()
    {
        Vector3 dir = MasterWeapon.m_targetPos - MasterWeapon.transform.position;
        MasterWeapon.transform.position += dir.normalized * MasterWeapon.fSpeed * UnityEngine.Time.deltaTime;
    }
}
