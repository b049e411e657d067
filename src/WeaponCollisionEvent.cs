/*
 * Runs the configured finish actions when a moving weapon's movement ends in a collision.
 */
using UnityEngine;

public class WeaponCollisionEvent : WeaponFinishedEvent
{
    public override void Init(Weapon master)
    {
        // Binds only the collision callback; m_FinishedEvent is left unbound, and the master must
        // be a WeaponMove.
        m_Master = master;
        WeaponMove wm = master as WeaponMove;
        wm.m_MoveCollisionEvent = OnTriggerEvent;
    }
}
