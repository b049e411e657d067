/*
 * Base for weapons that travel. A move-mode object created from a per-skill prefab, with a default
 * fallback, moves the weapon, and ChackMove rebuilds and restarts it when it is missing, inactive
 * or detached. The hit methods apply damage and count down iValidCount, and the move-end methods
 * stop the mode and fire the move-end and collision callbacks that the event components bind.
 */
using UnityEngine;

public class WeaponMove : Weapon
{

    public Vector3 m_targetPos;

    public float fSpeed;//移动速度
    public float fDistance;//移动距离

    protected bool isEndMove;

    public Transform m_moveTr;

    public IWeeponMoveMode m_moveMode;

    protected bool isSetValInterval;

    protected bool m_IsCheckObstacle;

    public System.Action m_MoveEndEvent;

    public System.Action m_MoveCollisionEvent;

    public float m_StopDis = 0.5f;

    protected void CreateMoveMode()
    {
        GameObject prefab = MyGameTools.GetAsset("WeaponMoveMode_" + m_skillID, "WeaponMoveMode", false);

        if (prefab == null)
        {
            prefab = MyGameTools.GetAsset("WeaponMoveMode_Default", "WeaponMoveMode", false);
        }

        m_moveTr = MyGameTools.AddChild(prefab, transform).transform;

        m_moveMode = m_moveTr.GetComponent<IWeeponMoveMode>();
    }

    /// <summary>
    /// Recreates the mode when it does not exist, is inactive, or is no longer a child of this
    /// weapon, and starts it each time it is rebuilt.
    /// </summary>
    protected void ChackMove()
    {
        if (m_moveTr == null)
        {
            CreateMoveMode();
            m_moveMode.StartMove(this);
        }
        else
        {
            if (!m_moveTr.gameObject.activeInHierarchy || m_moveTr.parent != transform)
            {
                CreateMoveMode();
                m_moveMode.StartMove(this);
            }
        }
    }

    /// <summary>
    /// Counts a hit attempt whether or not anything was struck. The first attempt, while
    /// iValidCount still equals the table count, uses SkillDamage and later ones SkillDamage2: with
    /// ValidCount 3 that is SkillDamage, SkillDamage2, SkillDamage2.
    /// </summary>
    protected void NonHitValid()
    {
        if (iValidCount == SkillStaticData.s_SkillMap[m_skillID].ValidCount)
        {
            OnValid(SkillStaticData.s_SkillMap[m_skillID].SkillDamage);
            SetValInterval();
            iValidCount--;
        }
        else
        {
            OnValid(SkillStaticData.s_SkillMap[m_skillID].SkillDamage2);
            SetValInterval();
            iValidCount--;
        }
    }

    /// <summary>
    /// Like NonHitValid, but the count goes down and the interval is set only when OnValid reports
    /// a hit, so misses do not use up hits.
    /// </summary>
    protected virtual void HitValid()
    {
        if (iValidCount == SkillStaticData.s_SkillMap[m_skillID].ValidCount)
        {
            if (OnValid(SkillStaticData.s_SkillMap[m_skillID].SkillDamage))
            {
                SetValInterval();
                iValidCount--;
            }
        }
        else
        {
            if (OnValid(SkillStaticData.s_SkillMap[m_skillID].SkillDamage2))
            {
                SetValInterval();
                iValidCount--;
            }
        }
    }

    protected void MoveEnd()
    {
        isEndMove = true;
        m_moveMode.EndMove();

        if (m_MoveEndEvent != null)
        {
            m_MoveEndEvent();
        }
    }

    /// <summary>
    /// The move-end callback fires before the collision callback.
    /// </summary>
    protected void MoveEndCollision()
    {
        isEndMove = true;
        m_moveMode.EndMove();
        if (m_MoveEndEvent != null)
        {
            m_MoveEndEvent();
        }
        if (m_MoveCollisionEvent != null)
        {
            m_MoveCollisionEvent();
        }
    }

    /// <summary>
    /// Computed only once, on the first counted hit and before the decrement: ValidTime 0.6 with
    /// ValidCount 5 gives 0.12 s. A ValidTime of 0 keeps the default interval.
    /// </summary>
    protected void SetValInterval()
    {
        if (fValidTime != 0 && isSetValInterval == false)
        {
            isSetValInterval = true;
            fValInterval = fValidTime / iValidCount;
        }
    }
}
