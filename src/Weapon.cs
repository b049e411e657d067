/*
 * Spawns and runs the objects that carry out a skill. CreateWeapon builds one GameObject per copy,
 * adds a Weapon subclass chosen by the skill's ValidType, attaches hit detection, records the
 * attacker, places the object and then calls Init to load range and hit data from
 * SkillStaticData.s_SkillMap. OnValid applies one hit attempt, picking the angle-based
 * AttackEventControl path or the collider path, and characters or enemies by the skill's target
 * code. Finished, InterruptWeapon and DestroyWeapon end a weapon behind the isFinished guard,
 * release or destroy its effect and schedule the object's destruction. Static helpers pick copy
 * counts, spawn points and facing.
 */
using UnityEngine;
using System.Collections.Generic;

public class Weapon : MonoBehaviour
{
    protected int m_skillID;
    /// <summary>
    /// CreateWeapon fills only one of m_player and m_enemy, matching m_attackerType, from the
    /// attacker's tag; code that reads them first checks m_attackerType.
    /// </summary>
    protected CharacterControl m_player;
    protected EnemyControl m_enemy;
    protected AttackerType m_attackerType;
    /// <summary>
    /// Skill target code from the table: 1 sends hits to characters, 2 to enemies, and any other
    /// value makes both hit paths return false.
    /// </summary>
    protected int m_skillTarget;
    protected int m_skillType;
    protected bool m_isArea;

    protected bool isChantReached;

    /// <summary>
    /// Hit range filled by Init; for WeaponValid it already includes the attacker's model radius.
    /// </summary>
    protected float fRadius;
    protected float fValidTime;
    /// <summary>
    /// Starts at the table's ValidCount in Init and is counted down by WeaponMove's hit methods, so
    /// ValidCount reports the hits still remaining, not the table value.
    /// </summary>
    protected int iValidCount;
    protected float fAngle;

    public int SkillID
    {
        get
        {
            return m_skillID;
        }
    }
    public CharacterControl Player
    {
        get
        {
            return m_player;
        }
    }
    public EnemyControl Enemy
    {
        get
        {
            return m_enemy;
        }
    }
    public AttackerType Attacker
    {
        get
        {
            return m_attackerType;
        }
    }
    public int skillTarget
    {
        get
        {
            return m_skillTarget;
        }
    }
    public int skillType
    {
        get
        {
            return m_skillType;
        }
    }
    public bool isArea
    {
        get
        {
            return m_isArea;
        }
    }

    public int ValidCount
    {
        get
        {
            return iValidCount;
        }
    }

    /// <summary>
    /// Set by CreateWeapon only when it is given a target object; otherwise it keeps whatever value
    /// it had, which is null on a freshly added component.
    /// </summary>
    public Transform m_Target;

    /// <summary>
    /// Guard flag: once true, OnValid applies no more hits and Finished, InterruptWeapon,
    /// DestroyWeapon and ChackAttackerAlive return at once.
    /// </summary>
    public bool isFinished;

    /// <summary>
    /// CreateWeapon sets exactly one of AE and AECollider and records which one in isCollideRange;
    /// Init and OnValid use only the matching one.
    /// </summary>
    protected AttackEventControl AE;

    protected AttackEventControlCollider AECollider;

    public bool isStartWeapon;

    /// <summary>
    /// Position of this weapon within the batch made by one CreateWeapon call, starting at 0;
    /// GetAttackPos(int, Weapon) uses it to split paired copies.
    /// </summary>
    public int m_index;

    /// <summary>
    /// Copy of the skill's ValidType, which CreateWeapon also used to pick this subclass.
    /// </summary>
    public float validType;

    public System.Action<IMyGameObject, bool> m_ValidEvent;
    /// <summary>
    /// Bound by WeaponFinishedEvent.Init and fired once, by Finished, before the effect is removed.
    /// </summary>
    public System.Action m_FinishedEvent;

    /// <summary>
    /// Default spacing between hits; WeaponMove.SetValInterval replaces it once the skill's
    /// ValidTime is non-zero.
    /// </summary>
    protected float fValInterval = 0.06f;


    public GameObject FX_Particle;

    public bool isCollideRange;

    /// <summary>
    /// True for weapons spawned as follow-up skills by WeaponFinishedEvent, whose transform is then
    /// stored in m_StartingPos.
    /// </summary>
    public bool IsSKillCreate;
    protected Transform m_StartingPos;

    /// <summary>
    /// Needs m_skillID, m_attackerType, the matching attacker field and AE or AECollider to be set
    /// first, which CreateWeapon does before calling it. Only WeaponValid scales the table radius
    /// and adds the attacker's model radius: for example, Radius 2, BasicAtkRange 1.5 and
    /// fModelRadius 0.5 give 2 × 1.5 + 0.5 = 3.5; other subclasses keep the raw table value.
    /// </summary>
    protected virtual void Init()
    {
        fRadius = SkillStaticData.s_SkillMap[m_skillID].Radius;

        float RadiusAdd = 0;
        if (this is WeaponValid)
        {
            fRadius *= GameManagerControl.BasicAtkRange;

            if (m_attackerType == AttackerType.player)
            {
                RadiusAdd = m_player.fModelRadius;
            }
            else if (m_attackerType == AttackerType.Enemy)
            {
                RadiusAdd = m_enemy.fModelRadius;
            }
        }
        fRadius += RadiusAdd;

        // Only the angle-based detector gets its size from fRadius; collider detection uses the
        // prefab's own collider shape.
        if (isCollideRange == false)
        {
            AE.OnSetColliderSize(fRadius);
        }
        m_skillTarget = SkillStaticData.s_SkillMap[m_skillID].SkillTarget;
        m_isArea = SkillStaticData.s_SkillMap[m_skillID].IsAreaSkill;
        m_skillType = SkillStaticData.s_SkillMap[m_skillID].SkillType;
        fValidTime = SkillStaticData.s_SkillMap[m_skillID].ValidTime;
        iValidCount = SkillStaticData.s_SkillMap[m_skillID].ValidCount;
        fAngle = SkillStaticData.s_SkillMap[m_skillID].Angle;
    }


    /// <summary>
    /// Uses the FX name of m_skillID, not the parameter. "FX_111" is loaded as a plain asset and
    /// later destroyed, the literal string "null" means no effect, and any other name is taken from
    /// the object pool.
    /// </summary>
    protected virtual void CreateParticle(int skillID)
    {
        if (SkillStaticData.s_SkillMap[m_skillID].FX == "FX_111")
        {
            GameObject prefab = MyGameTools.GetAsset(SkillStaticData.s_SkillMap[m_skillID].FX, "Particle");

            GameObject newParticle = MyGameTools.AddChild(prefab, transform);
            FX_Particle = newParticle;

            ActiveParticle ap = newParticle.GetComponent<ActiveParticle>();
            if (ap != null)
            {
                ap.SetActive(true);
            }
            return;
        }

        if (SkillStaticData.s_SkillMap[m_skillID].FX == "null")
        {
            return;
        }


        // Pooled effect parented to the weapon; a null return, such as for an unknown name, just
        // leaves FX_Particle unset.
        Transform Particle = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObjectForName(
            SkillStaticData.s_SkillMap[m_skillID].FX,
            transform);
        if (Particle == null)
        {
            return;
        }

        FX_Particle = Particle.gameObject;
        // Resets the local transform so the effect sits on the weapon at unit scale whatever state
        // the pool left it in.
        FX_Particle.transform.localPosition = Vector3.zero;
        FX_Particle.transform.localScale = Vector3.one;
        FX_Particle.transform.localRotation = Quaternion.identity;

        ActiveParticle activeParticle = FX_Particle.GetComponent<ActiveParticle>();
        if (activeParticle != null)
        {
            activeParticle.SetActive(true);
        }
    }


    protected virtual void CreateSoundEffects(int skillID)
    {
    }



    /// <summary>
    /// Base version only raises isStartWeapon, which InterruptWeapon reads to decide how hard to
    /// cut the weapon off.
    /// </summary>
    public virtual void StartWeapon()
    {
        isStartWeapon = true;
    }


    /// <summary>
    /// Returns whether a hit landed. this == null uses Unity's overloaded comparison, which is true
    /// once the component has been destroyed.
    /// </summary>
    protected virtual bool OnValid(float skillPower)
    {
        if (isFinished || this == null)
            return false;

        if (isCollideRange == false)
        {
            return DefaultValid(skillPower);
        }
        else
        {
            return ColliderValid(skillPower);
        }
    }

    /// <summary>
    /// Angle-based path through AE. An area skill lets AE hit everything in range within fAngle and
    /// returns its result; otherwise only the nearest target within fAngle is hit, and a missing or
    /// inactive one counts as a miss.
    /// </summary>
    bool DefaultValid(float skillPower)
    {
        if (m_skillTarget == 1)
        {
            if (m_isArea == true)
            {
                return AE.OnSkillAtcharacter(this, skillPower, fAngle);
            }
            else
            {
                IMyGameObject tryAttackObj = AE.GetNearestCharacter(fAngle);
                if (tryAttackObj != null && tryAttackObj.gameObject.activeInHierarchy)
                {
                    MyGameTools.OnHitCharacterBySkill(tryAttackObj, this, skillPower);
                    return true;
                }
                return false;
            }
        }
        else if (m_skillTarget == 2)
        {
            if (m_isArea == true)
            {
                return AE.OnSkillAtEnemy(this, skillPower, fAngle);
            }
            else
            {
                GameObject tryAttackObj = AE.GetNearestEnemy(fAngle);
                if (tryAttackObj != null && tryAttackObj.activeInHierarchy)
                {
                    tryAttackObj.GetComponent<EnemyControl>().OnHitBySkill(this, skillPower);

                    return true;
                }
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Same routing as DefaultValid but with no angle: targets are whatever AECollider reports from
    /// its collider.
    /// </summary>
    bool ColliderValid(float skillPower)
    {
        if (m_skillTarget == 1)
        {
            if (m_isArea == true)
            {
                return AECollider.OnSkillAtcharacter(this, skillPower);
            }
            else
            {
                IMyGameObject tryAttackObj = AECollider.GetNearestCharacter();
                if (tryAttackObj != null && tryAttackObj.gameObject.activeInHierarchy)
                {
                    MyGameTools.OnHitCharacterBySkill(tryAttackObj, this, skillPower);
                    return true;
                }
                return false;
            }
        }
        else if (m_skillTarget == 2)
        {
            if (m_isArea == true)
            {
                return AECollider.OnSkillAtEnemy(this, skillPower);
            }
            else
            {
                GameObject tryAttackObj = AECollider.GetNearestEnemy();
                if (tryAttackObj != null && tryAttackObj.activeInHierarchy)
                {
                    tryAttackObj.GetComponent<EnemyControl>().OnHitBySkill(this, skillPower);

                    return true;
                }
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Idempotent: the early return keeps the finish event and effect removal from running twice.
    /// The finish event runs before RemoveFX, and the object lives 5 more seconds before
    /// destruction.
    /// </summary>
    protected virtual void Finished()
    {
        if (isFinished == true)
        {
            return;
        }
        isFinished = true;

        if (m_FinishedEvent != null)
        {
            m_FinishedEvent();
        }

        RemoveFX();

        GameObject.Destroy(gameObject, 5f);
    }

    /// <summary>
    /// Normal-end effect release. "FX_111" is destroyed; otherwise the pooled effect goes back to
    /// the pool only for WeaponRemote (except the four listed skill IDs), WeaponMoveToPoint and
    /// WeaponMovingContinue, while for other types the reference is just dropped.
    /// </summary>
    void RemoveFX()
    {
        if (FX_Particle != null)
        {
            if (SkillStaticData.s_SkillMap[m_skillID].FX == "FX_111")
            {
                GameObject.Destroy(FX_Particle);
                FX_Particle = null;
            }
            else
            {
                if (this is WeaponRemote)
                {
                    if (m_skillID != 80076 && m_skillID != 80012 && m_skillID != 80054 && m_skillID != 80008)
                    {
                        MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseGamObject(FX_Particle.transform);
                    }
                }
                else if (this is WeaponMoveToPoint)
                {
                    MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseGamObject(FX_Particle.transform);
                }
                else if (this is WeaponMovingContinue)
                {
                    MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseGamObject(FX_Particle.transform);
                }
            }
            // Cleared in every branch, so a second call does nothing.
            FX_Particle = null;
        }
    }
    /// <summary>
    /// Effect release used by interruption: unlike RemoveFX it returns the pooled effect for every
    /// weapon type, still skipping the same four skill IDs.
    /// </summary>
    void ImmRemoveFX()
    {
        if (FX_Particle != null)
        {
            if (SkillStaticData.s_SkillMap[m_skillID].FX == "FX_111")
            {
                GameObject.Destroy(FX_Particle);
                FX_Particle = null;
            }
            else
            {
                if (m_skillID != 80076 && m_skillID != 80012 && m_skillID != 80054 && m_skillID != 80008)
                {
                    MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseGamObject(FX_Particle.transform);
                }
            }
            FX_Particle = null;
        }
    }

    /// <summary>
    /// A weapon not yet started is stopped and destroyed after 0.2 s. A started one is cut off only
    /// if it is an enemy's WeaponValid, which then gets 5 s before destruction; all other started
    /// weapons keep running. isFinished is not set here.
    /// </summary>
    public void InterruptWeapon()
    {
        if (isFinished)
        {
            return;
        }

        if (isStartWeapon == true)
        {
            if (this.m_attackerType == AttackerType.Enemy && this is WeaponValid)
            {
                StopAllCoroutines();
                ImmRemoveFX();
                GameObject.Destroy(gameObject, 5f);
            }
        }
        else
        {
            StopAllCoroutines();
            ImmRemoveFX();
            GameObject.Destroy(gameObject, 0.2f);
        }
    }
    public void DestroyWeapon()
    {
        if (isFinished)
        {
            return;
        }
        StopAllCoroutines();
        // Counted as finished, so a travelling weapon hits nothing in its last 0.2 s.
        isFinished = true;
        ImmRemoveFX();
        GameObject.Destroy(gameObject, 0.2f);
    }

    /// <summary>
    /// Stops the weapon through DestroyWeapon as soon as its owner reports IsAlive false.
    /// </summary>
    public void ChackAttackerAlive()
    {
        if (isFinished)
        {
            return;
        }
        if (m_attackerType == AttackerType.player)
        {
            if (m_player.IsAlive == false)
            {
                DestroyWeapon();
            }
        }
        else if (m_attackerType == AttackerType.Enemy)
        {
            if (m_enemy.IsAlive == false)
            {
                DestroyWeapon();
            }
        }
    }

    /// <summary>
    /// Returns one Weapon per copy, all under Parent. A skillAmount of 0 means the count comes from
    /// GetAmount, for example 3 copies for skill 85019. Each weapon falls back to the
    /// "Weapon_Default" prefab when no skill-specific one loads.
    /// </summary>
    public static List<Weapon> CreateWeapon(int skillid, MonoBehaviour attacker, GameObject target, GameObject Parent, bool isSKillCreate = false, Transform startingPos = null, int skillAmount = 0)
    {
        int amount;
        if (skillAmount == 0)
            amount = GetAmount(skillid);
        else
            amount = skillAmount;

        List<Weapon> newList = new List<Weapon>();
        for (int i = 0; i < amount; i++)
        {
            GameObject prefab = MyGameTools.GetAsset("Weapon_" + skillid, "Weapon", false);

            if (prefab == null)
            {
                prefab = MyGameTools.GetAsset("Weapon_Default", "Weapon", false);
            }

            GameObject newWeapon = MyGameTools.AddChild(prefab, Parent.transform);
            newWeapon.name = "Weapon_" + skillid;

            Weapon weapon = null;

            float validType = SkillStaticData.s_SkillMap[skillid].ValidType;
            // ValidType to subclass: 1 or 7 WeaponValid, 2 or 6 WeaponRemote, 3 WeaponMoveToPoint,
            // 4 or 5 WeaponMovingContinue.
            if (validType == 1 || validType == 7)
            {
                weapon = newWeapon.AddComponent<WeaponValid>();
            }
            else if (validType == 2 || validType == 6)
            {
                weapon = newWeapon.AddComponent<WeaponRemote>();
            }
            else if (validType == 3)
            {
                weapon = newWeapon.AddComponent<WeaponMoveToPoint>();
            }
            else if (validType == 4 || validType == 5)
            {
                weapon = newWeapon.AddComponent<WeaponMovingContinue>();
            }

            // Event components on the prefab are initialised after the weapon component exists so
            // they can hook its callbacks.
            WeaponValidEvent wve = newWeapon.GetComponent<WeaponValidEvent>();
            if (wve != null)
            {
                wve.Init(weapon);
            }
            WeaponFinishedEvent wfe = newWeapon.GetComponent<WeaponFinishedEvent>();
            if (wfe != null)
            {
                wfe.Init(weapon);
            }

            // Hit detection: a collider anywhere in the prefab gets an AttackEventControlCollider.
            // Without one, a trap attacker with a "SkillCollider" child shares that child's
            // existing detector, and all other cases fall back to an angle-based
            // AttackEventControl on the weapon.
            Collider collider = newWeapon.GetComponentInChildren<Collider>();
            if (collider != null)
            {
                weapon.AECollider = collider.gameObject.AddComponent<AttackEventControlCollider>();

                weapon.isCollideRange = true;
            }
            else
            {
                if (attacker.CompareTag("Trap"))
                {
                    Transform SkillCollider = MyGameTools.FindAllChild(attacker.gameObject, "SkillCollider");
                    if (SkillCollider != null)
                    {
                        weapon.AECollider = SkillCollider.GetComponent<AttackEventControlCollider>();

                        weapon.isCollideRange = true;
                    }
                    else
                    {
                        weapon.AE = newWeapon.AddComponent<AttackEventControl>();
                        weapon.isCollideRange = false;
                    }
                }
                else
                {
                    weapon.AE = newWeapon.AddComponent<AttackEventControl>();
                    weapon.isCollideRange = false;
                }
            }

            // Player and Partner tags give a player-side weapon, while Enemy and Trap give an
            // enemy-side one; the as casts yield null if the attacker is not of that component
            // type.
            if (attacker.CompareTag("Player") || attacker.CompareTag("Partner"))
            {
                weapon.m_player = attacker as CharacterControl;
                weapon.m_attackerType = AttackerType.player;
            }
            else if (attacker.CompareTag("Enemy") || attacker.CompareTag("Trap"))
            {
                weapon.m_enemy = attacker as EnemyControl;
                weapon.m_attackerType = AttackerType.Enemy;
            }

            // ValidType 1 or 7 starts at the attacker's FX point with the attacker's facing, and
            // enemies pick the point per skill through GetAttackPos. All other types only take the
            // attacker's position.
            if (validType == 1 || validType == 7)
            {
                if (weapon.m_attackerType == AttackerType.player)
                {
                    weapon.transform.position = weapon.m_player.GetFXPos(FXPosition.Weapon).position;
                    weapon.transform.rotation = weapon.m_player.transform.rotation;
                }
                else if (weapon.m_attackerType == AttackerType.Enemy)
                {
                    weapon.transform.position = weapon.m_enemy.m_MecAnimator.GetFXPos(GetAttackPos(skillid)).position;
                    weapon.transform.rotation = weapon.m_enemy.transform.rotation;
                }
            }
            else
            {
                weapon.transform.position = attacker.transform.position;
            }

            if (target != null)
            {
                weapon.m_Target = target.transform;
            }

            weapon.m_skillID = skillid;
            weapon.validType = validType;
            weapon.m_index = i;

            weapon.IsSKillCreate = isSKillCreate;

            weapon.m_StartingPos = startingPos;

            // Runs last because it reads the skill ID, attacker and detection fields assigned
            // above.
            weapon.Init();

            newList.Add(weapon);
        }

        return newList;
    }

    /// <summary>
    /// Copies per skill when the caller gives no count; unlisted skills get 1.
    /// </summary>
    static int GetAmount(int skillid)
    {
        if (skillid == 85006)
        {
            return 2;
        }
        else if (skillid == 85019)
        {
            return 3;
        }
        else if (skillid == 80019)
        {
            return 3;
        }
        else if (skillid == 80056)
        {
            return 2;
        }
        else if (skillid == 80038)
        {
            return 3;
        }
        return 1;
    }

    /// <summary>
    /// Enemy spawn point per skill: the listed IDs are fixed, then ValidType 1 or 7 falls back to
    /// Default and everything else to Weapon.
    /// </summary>
    protected static FXPosition GetAttackPos(int skillid)
    {
        if (skillid == 80039)
        {
            return FXPosition.Left;
        }
        else if (skillid == 80041)
        {
            return FXPosition.Right;
        }
        else if (skillid == 80040)
        {
            return FXPosition.Buff;
        }
        else if (skillid == 80003)
        {
            return FXPosition.Left;
        }
        else if (skillid == 80046)
        {
            return FXPosition.Weapon;
        }
        else if (skillid == 80057)
        {
            return FXPosition.Head;
        }
        else if (skillid == 80038)
        {
            return FXPosition.Weapon;
        }
        else if (skillid == 80010)
        {
            return FXPosition.Weapon;
        }
        else if (skillid == 80011)
        {
            return FXPosition.Default;
        }
        else if (SkillStaticData.s_SkillMap[skillid].ValidType == 1
            || SkillStaticData.s_SkillMap[skillid].ValidType == 7)
        {
            return FXPosition.Default;
        }
        else
        {
            return FXPosition.Weapon;
        }
    }

    /// <summary>
    /// Skill 80056, which GetAmount makes in pairs, sends copy 0 to the left point and copy 1 to
    /// the right; every other skill or index uses the Weapon point.
    /// </summary>
    protected static FXPosition GetAttackPos(int skillid, Weapon wea)
    {
        if (skillid == 80056)
        {
            if (wea.m_index == 0)
            {
                return FXPosition.Left;
            }
            else if (wea.m_index == 1)
            {
                return FXPosition.Right;
            }
        }
        return FXPosition.Weapon;
    }

    /// <summary>
    /// Turns the weapon toward the target and returns true, or returns false without rotating for
    /// types not listed here, such as WeaponValid. Moving types aim at the Hurt point of an enemy
    /// or character, remote ones at its Default point, and a target with neither component at its
    /// pivot.
    /// </summary>
    public static bool SetLookAt(Weapon wea, GameObject target)
    {
        if (wea is WeaponMoveToPoint)
        {
            EnemyControl ec = target.GetComponent<EnemyControl>();
            CharacterControl cc = target.GetComponent<CharacterControl>();
            if (ec != null)
            {
                wea.transform.LookAt(ec.m_MecAnimator.GetFXPos(FXPosition.Hurt).position);
            }
            else if (cc != null)
            {
                wea.transform.LookAt(cc.GetFXPos(FXPosition.Hurt).position);
            }
            else
            {
                wea.transform.LookAt(target.transform.position);
            }
            return true;
        }
        else if (wea is WeaponMovingContinue)
        {
            EnemyControl ec = target.GetComponent<EnemyControl>();
            CharacterControl cc = target.GetComponent<CharacterControl>();
            if (ec != null)
            {
                wea.transform.LookAt(ec.m_MecAnimator.GetFXPos(FXPosition.Hurt).position);
            }
            else if (cc != null)
            {
                wea.transform.LookAt(cc.GetFXPos(FXPosition.Hurt).position);
            }
            else
            {
                wea.transform.LookAt(target.transform.position);
            }
            return true;
        }
        else if (wea is WeaponRemote)
        {
            EnemyControl ec = target.GetComponent<EnemyControl>();
            CharacterControl cc = target.GetComponent<CharacterControl>();
            if (ec != null)
            {
                wea.transform.LookAt(ec.m_MecAnimator.GetFXPos(FXPosition.Default).position);
                // Zeroes the pitch so a remote weapon turns only around the vertical axis and
                // stays level; for example, Euler angles (20, 90, 0) become (0, 90, 0).
                wea.transform.rotation = Quaternion.Euler(0, wea.transform.eulerAngles.y, wea.transform.eulerAngles.z);
            }
            else if (cc != null)
            {
                wea.transform.LookAt(cc.GetFXPos(FXPosition.Default).position);
                wea.transform.rotation = Quaternion.Euler(0, wea.transform.eulerAngles.y, wea.transform.eulerAngles.z);
            }
            else
            {
                wea.transform.LookAt(target.transform.position);
                wea.transform.rotation = Quaternion.Euler(0, wea.transform.eulerAngles.y, wea.transform.eulerAngles.z);
            }
            return true;
        }

        return false;
    }

    public static void SetLookAtPos(Weapon wea, Vector3 target)
    {
        wea.transform.LookAt(target);
    }
}
