/*
 * A GameChracterAnim variant whose empty FixedUpdate skips all the base input, layer, fall and
 * velocity handling. Animator speed is set directly, and attack, hit and death fire triggers and
 * sounds.
 */
using UnityEngine;

public class MoonAnimControl : GameChracterAnim
{
    protected override void FixedUpdate()
    {
        
    }

    public void OnSetAnimSpeed(float rate)
    {
        this.anim.speed = 1 * rate;
    }

    public override void OnAnimAttack()
    {
        this.anim.SetTrigger("Attacking1");
        this.isAttack = true;
    }

	public override void animHit()
    {
		if (this.m_Character.FsmCharacter.FsmVariables.FindFsmBool("animHit").Value)
		{
			this.anim.SetTrigger("Hit");
		}
		this.m_animEvent.OnSoundEffect("Audio016");
    }

    public override void animDie()
    {
        // The IsDead bool makes repeat calls do nothing.
        if (this.anim.GetBool("IsDead")) return;
        this.anim.SetTrigger("Die");
        this.anim.SetBool("IsDead", true);
		this.m_animEvent.OnSoundEffect("Audio018");
    }

    public override void OnChangeEquipment(int id)
    {
    }
}
