/*
 * Drives an enemy's Animator from gameplay calls. The owning EnemyControl asks OnPlayAnim for an
 * animation type, and that type is turned into Animator bools, integers and triggers while the
 * last accepted type is recorded. Init must run first to bind the enemy and its AnimEventFuctions
 * component. OnReset restores the state after a death so the same object can animate again.
 * LateUpdate moves root-motion deltas onto the enemy's transform, and particle and attack
 * behaviours read effect positions and the current type through the getters.
 */
using UnityEngine;

/// <summary>
/// 怪物動畫控制
/// </summary>
public class EnemyMecanimControl : MonoBehaviour
{
    public EnemyControl m_Enemy;
    /// <summary>
    /// Init fetches this, but the bool overload leaves it unassigned when isAnimAttack is false.
    /// LateUpdate and the single-argument OnPlayAnim then return early.
    /// </summary>
    public Animator anim;

    /// <summary>
    /// Set by Die. OnDisable turns the Animator off only while this is set, and OnReset clears it.
    /// </summary>
    bool m_Dead;
    bool m_AnimationFinished;
    /// <summary>
    /// Set together with m_Dead. While it is true the single-argument OnPlayAnim ignores every
    /// request until OnReset.
    /// </summary>
    bool m_AnimationStopped;

    /// <summary>
    /// Holds the last type OnPlayAnim accepted. Hurt reads it so a hit does not restart while Hurt
    /// or Injure is already the current type.
    /// </summary>
    [Header("現在動畫名稱")]
    [SerializeField]
    private animType m_nowAnimName;

    [Header("現在動畫速度")]
    [SerializeField]
    private float animSpeed = 1f;

    /// <summary>
    /// True for the two non-attacking static MonsterType values. The single-argument OnPlayAnim
    /// then ignores everything but Die.
    /// </summary>
    bool isStaticObj;//靜態物件

    private AnimEventFuctions m_animEvent;
    public bool m_isJumpKeepAway = false;

    //目前動畫類型
    public animType GetNowAnimName
    {
        get
        {
            return m_nowAnimName;
        }
    }

    public float GetAnimSpeed
    {
        get
        {
            return animSpeed;
        }
    }

    public AnimEventFuctions GetAnimEvent
    {
        get
        {
            return m_animEvent;
        }
    }

    public void LateUpdate()
    {
        if (anim == null)
        {
            return;
        }

        // Root motion is applied by hand. The frame's motion delta moves the enemy's transform and
        // this child is snapped back to its local origin, so the model stays on the enemy's
        // position.
        if (anim.hasRootMotion)
        {
            m_Enemy.transform.localPosition += anim.deltaPosition;
            transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Setup for ordinary monsters. The Animator is left disabled here, and OnReset is what enables
    /// it.
    /// </summary>
    public void Init(EnemyControl enemy, MonsterSetting ms)
    {
        anim = GetComponent<Animator>();
        anim.enabled = false;

        m_Enemy = enemy;
        m_animEvent = GetComponent<AnimEventFuctions>();

        if (ms.type == MonsterType.靜態物件_不攻擊 || ms.type == MonsterType.不消失靜態物件_不攻擊)
        {
            isStaticObj = true;
        }
    }

    /// <summary>
    /// Alternative setup that skips the static-object check. Without isAnimAttack no Animator is
    /// fetched.
    /// </summary>
    public void Init(EnemyControl enemy, bool isAnimAttack)
    {
        m_Enemy = enemy;
        m_animEvent = GetComponent<AnimEventFuctions>();

        if (isAnimAttack)
        {
            anim = GetComponent<Animator>();
        }
    }

    /// <summary>
    /// EnemyMultiAttackBehaviour calls this when a Skill02 state ends for continuous-skill enemies,
    /// restarting the special-ability effect.
    /// </summary>
    public void AnimStartSP()
    {
        m_animEvent.OnStartSpAbilityFX();
    }

    /// <summary>
    /// Maps a requested type to Animator parameters. Idle, Walk and Run set the Idle, IsWalk and
    /// IsRun bools so exactly one is true, while Sprint and the two keep-away moves clear all three
    /// and fire a same-named trigger. Any type without a case fires a trigger named by its enum
    /// text, e.g. Skill02 fires "Skill02".
    /// </summary>
    public void OnPlayAnim(animType type)
    {
        if (anim == null)
        {
            return;
        }

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (m_AnimationStopped)
        {
            return;
        }

        // For this one enemy id the integer overload is also called with 3 as the clip count, and
        // the handling below still runs afterwards.
        if (m_Enemy.EnemyStatus.enemy_id == 90026)
        {
            OnPlayAnim(type, 3);
        }

        // Static objects ignore every request except Die.
        if (isStaticObj)
        {
            if (type == animType.Die)
            {
                anim.SetTrigger("Die");
                m_Dead = true;
                m_AnimationStopped = true;
                m_nowAnimName = type;
            }
            else
            {
                return;
            }
        }

        switch (type)
        {
            case animType.Idle:
                anim.SetBool("Idle", true);
                anim.SetBool("IsWalk", false);
                anim.SetBool("IsRun", false);

                m_nowAnimName = type;
                break;

            case animType.Walk:
                anim.SetBool("Idle", false);
                anim.SetBool("IsRun", false);
                anim.SetBool("IsWalk", true);
                anim.SetTrigger("Walk");

                m_nowAnimName = type;
                break;

            case animType.Run:
                anim.SetBool("Idle", false);
                anim.SetBool("IsWalk", false);
                anim.SetBool("IsRun", true);
                anim.SetTrigger("Run");

                m_nowAnimName = type;
                break;

            case animType.Sprint:
                anim.SetBool("Idle", false);
                anim.SetBool("IsRun", false);
                anim.SetBool("IsWalk", false);
                anim.SetTrigger("Sprint");

                m_nowAnimName = type;
                break;

            case animType.KeepAway:
                anim.SetBool("Idle", false);
                anim.SetBool("IsRun", false);
                anim.SetBool("IsWalk", false);
                anim.SetTrigger("KeepAway");

                m_nowAnimName = type;
                break;

            case animType.JumpKeepAway:
                anim.SetBool("Idle", false);
                anim.SetBool("IsRun", false);
                anim.SetBool("IsWalk", false);
                anim.SetTrigger("JumpKeepAway");

                m_nowAnimName = type;
                break;

            case animType.Hurt:
                anim.SetBool("IsWalk", false);
                anim.SetBool("IsRun", false);
                // A new hit is not restarted while Hurt or Injure is current. The "none" trigger
                // is set before "Hit", and m_nowAnimName changes only when the hit actually plays.
                if (m_nowAnimName != animType.Injure && m_nowAnimName != animType.Hurt)
                {
                    anim.SetTrigger("none");
                    anim.SetTrigger("Hit");
                    m_nowAnimName = type;
                }
                break;

            case animType.Injure:
                anim.SetBool("Idle", false);
                anim.SetBool("IsRun", false);
                anim.SetBool("IsWalk", false);
                anim.SetTrigger("none");
                anim.SetTrigger("Injure");
                m_nowAnimName = type;
                break;

            case animType.Die:
                anim.SetBool("IsWalk", false);
                anim.SetBool("IsRun", false);
                anim.SetTrigger("none");
                anim.SetTrigger("Die");

                // Die blocks all later single-argument requests until OnReset, and it stops a
                // running continuous special effect.
                m_Dead = true;
                m_AnimationStopped = true;

                if (m_Enemy.EnemyStatus.fightAbi.isSpContinueSkill)
                {
                    m_animEvent.OnStopSpAbilityFX();
                }

                m_nowAnimName = type;
                break;

            default:
                anim.SetBool("IsWalk", false);
                anim.SetBool("IsRun", false);
                anim.SetTrigger(type.ToString());

                // Skill02 is the only skill that stops the continuous special effect when it
                // begins. EnemyMultiAttackBehaviour restarts that effect when the state ends.
                if (m_Enemy.EnemyStatus.fightAbi.isSpContinueSkill)
                {
                    if (type == animType.Skill02)
                    {
                        m_animEvent.OnStopSpAbilityFX();
                    }
                }

                m_nowAnimName = type;
                break;
        }
    }

    /// <summary>
    /// Variant for controllers that pick among numbered walk and run clips through the WalkInt and
    /// RunInt integers instead of bools. Walk and Run draw from 1 to RandomRunCount inclusive,
    /// because the integer Random.Range excludes its maximum. With 3 the value is 1, 2 or 3, and 0
    /// in both integers means neither walking nor running.
    /// </summary>
    public void OnPlayAnim(animType type, int RandomRunCount)
    {
        if (type == animType.Idle)
        {
            anim.SetBool("Idle", true);
            anim.SetInteger("WalkInt", 0);
            anim.SetInteger("RunInt", 0);

            m_nowAnimName = type;
        }
        else if (type == animType.Walk)
        {
            var ran = Random.Range(1, RandomRunCount + 1);

            anim.SetBool("Idle", false);
            anim.SetInteger("WalkInt", ran);
            anim.SetInteger("RunInt", 0);

            m_nowAnimName = type;
        }
        else if (type == animType.Run)
        {
            var ran = Random.Range(1, RandomRunCount + 1);

            anim.SetBool("Idle", false);
            anim.SetInteger("WalkInt", 0);
            anim.SetInteger("RunInt", ran);

            m_nowAnimName = type;
        }
        else if (type == animType.Sprint)//Sprint
        {
            anim.SetBool("Idle", false);
            anim.SetInteger("WalkInt", 0);
            anim.SetInteger("RunInt", 0);
            anim.SetTrigger("Sprint");

            m_nowAnimName = type;
        }
        else if (type == animType.KeepAway)
        {
            anim.SetBool("Idle", false);
            anim.SetInteger("WalkInt", 0);
            anim.SetInteger("RunInt", 0);
            anim.SetTrigger("KeepAway");

            m_nowAnimName = type;
        }
        else if (type == animType.JumpKeepAway)
        {
            anim.SetBool("Idle", false);
            anim.SetInteger("WalkInt", 0);
            anim.SetInteger("RunInt", 0);
            anim.SetTrigger("JumpKeepAway");

            m_nowAnimName = type;
        }
        else if (type == animType.Hurt)
        {
            anim.SetInteger("WalkInt", 0);
            anim.SetInteger("RunInt", 0);
            if (m_nowAnimName != animType.Injure && m_nowAnimName != animType.Hurt)
            {
                anim.SetTrigger("none");
                anim.SetTrigger("Hit");
                m_nowAnimName = type;
            }
        }
        else if (type == animType.Injure)
        {
            anim.SetBool("Idle", false);
            anim.SetInteger("WalkInt", 0);
            anim.SetInteger("RunInt", 0);
            anim.SetTrigger("none");
            anim.SetTrigger("Injure");

            m_nowAnimName = type;
        }
        else if (type == animType.Die)
        {
            anim.SetBool("Idle", false);
            anim.SetInteger("WalkInt", 0);
            anim.SetInteger("RunInt", 0);
            anim.SetTrigger("none");
            anim.SetTrigger("Die");
            m_Dead = true;
            m_AnimationStopped = true;

            if (m_Enemy.EnemyStatus.fightAbi.isSpContinueSkill)
            {
                m_animEvent.OnStopSpAbilityFX();
            }

            m_nowAnimName = type;
        }
        else
        {
            anim.SetInteger("WalkInt", 0);
            anim.SetInteger("RunInt", 0);
            anim.SetTrigger(type.ToString());

            if (m_Enemy.EnemyStatus.fightAbi.isSpContinueSkill)
            {
                if (type == animType.Skill02)
                {
                    m_animEvent.OnStopSpAbilityFX();
                }
            }

            m_nowAnimName = type;
        }
    }

    /// <summary>
    /// Fires the Attack trigger directly and records no current type.
    /// </summary>
    public void OnTrapPlayAnim()
    {
        anim.SetTrigger("Attack");
    }

    /// <summary>
    /// Only a dead enemy's Animator is disabled here, and OnReset turns it back on.
    /// </summary>
    public void OnDisable()
    {
        if (m_Dead)
        {
            anim.enabled = false;
        }
    }

    /// <summary>
    /// Returns the controller to a living, idle state at normal speed. It must run before a dead
    /// enemy can animate again, since Die sets the flag that blocks OnPlayAnim.
    /// </summary>
    public void OnReset()
    {
        m_Dead = false;
        m_AnimationStopped = false;

        m_nowAnimName = animType.Idle;
        if (anim != null)
        {
            anim.enabled = true;
        }

        OnSetAnimSpeed(1f);
    }
    
    /// <summary>
    /// Scales playback from a base of 1, so a rate of 0.5 plays at half speed. The value is kept in
    /// animSpeed even while no Animator exists.
    /// </summary>
    public void OnSetAnimSpeed(float rate)
    {
        animSpeed = 1f * rate;

        if (anim != null)
        {
            anim.speed = animSpeed;
        }
    }

    /// <summary>
    /// Falls back to this transform when no AnimEventFuctions component was found at Init.
    /// </summary>
    public Transform GetFXPos(FXPosition pos)
    {
        if (m_animEvent == null)
        {
            return transform;
        }

        return m_animEvent.GetFXPos(pos);
    }
}
