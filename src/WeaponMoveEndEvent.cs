/*
 * Runs the configured finish actions when a moving weapon ends its movement.
 */
using UnityEngine;

public class WeaponMoveEndEvent : WeaponFinishedEvent
{
    public override void Init(Weapon master)
    {
        m_Master = master;
        WeaponMove wm = master as WeaponMove;
        wm.m_MoveEndEvent = OnTriggerEvent;
    }
}
