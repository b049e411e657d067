/*
 * Runs one monster's lifecycle. It builds stats, skills, buffs, an HP bar and an AISystem from the
 * static ability and skill tables. On reset it rolls drops, refills HP and adds itself to the
 * scene manager's monster list. Animation events and the AI call back into it to start normal or
 * skill attacks and to find weapon transforms. Weapons call OnHitBySkill, which rolls a buff and a
 * stun before OnHit applies damage, aggro, knockback and queued damage numbers, which Update
 * flushes every 0.3 seconds. At zero HP, OnDie unregisters the monster, grants rewards, slows time
 * for bosses and raises EnemyDead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Drop result of one roll: the items that passed ResetRewrd's chance check, plus experience, which
/// ResetRewrd sets to 0.
/// </summary>
public class RewardPack
{
    public List<MyGameItem> reward_item;
    public int reward_exp;
    public RewardPack(List<MyGameItem> item, int exp)
    {
        reward_item = item;
        reward_exp = exp;
    }
}

/// <summary>
/// Pair of probabilities, one for long range and one for close or middle range, shown in the
/// inspector; EnemyControl keeps one pair for when the monster is far from the player (90/10 by
/// default) and one for when it is close (10/90).
/// </summary>
[Serializable]
public class AIChance
{
    [Header("遠距離的機率")]
    public float LongProbability;
    [Header("中距離和近距離的機率")]
    public float CloseProbability;
    public AIChance(float LongP, float CloseP)
    {
        LongProbability = LongP;
        CloseProbability = CloseP;
    }
}
public class EnemyControl : IMyGameObject
{
    public SceneManagerControl   m_SceneManager;
    public MonsterEmitter        m_Emitter;
    private MonsterSetting       m_EmitterSetting;
    public SliderBarUI Getenemy_hpBar { get { return enemy_hpBar; }}

    public MonsterSetting GetMonsterSetting { get { return m_EmitterSetting; } }
    public Transform             headInfoPos;
    public Canvas                m_canvas;
    private SliderBarUI          enemy_hpBar;

    
    /// <summary>
    /// Created by OnInitstatus; Start checks it for null to tell whether initialization has already
    /// happened.
    /// </summary>
    protected EnemyStatus        enemy_status;      public EnemyStatus EnemyStatus { get { return enemy_status; } }
    private RewardPack           reward;            public RewardPack GetReward { get { return reward; } }

    protected MonsterType        m_MonsterType;     public MonsterType GetMonsterType { get { return m_MonsterType; } }
    private AISystem             m_AISys;           public AISystem GetAISys { get { return m_AISys; } }
    /// <summary>
    /// Counts every hit that passed the alive and dodge checks in OnHit, including the killing
    /// blow; nothing here resets it.
    /// </summary>
    private int                  m_HitCount;         public int HitCount { get { return m_HitCount; } }

    private List<Skill> m_listSkill = new List<Skill>(); public List<Skill> listSkill { get { return m_listSkill; } }
    private Skill                m_NmlSkill;         public Skill NmlSkill    { get{return m_NmlSkill;}}
    public EnemyMecanimControl   m_MecAnimator;

    [Header("怪物離玩家遠距離的機率")]
    public AIChance m_LongChance = new AIChance(90, 10);
    [Header("怪物離玩家近距離的機率")]
    public AIChance m_CloseChance = new AIChance(10, 90);

    [Header("增益控制")]
    public BuffContinue m_BuffContinue;
    private BuffControlUI m_BuffControlUI;

    /// <summary>
    /// Seconds since the last damage-number flush; OnUpdateDamageShow adds each frame's time and
    /// zeroes it on a flush.
    /// </summary>
    private float m_Timer;
    /// <summary>
    /// Damage values waiting to be shown; OnHit appends to it and OnUpdateDamageShow drains it in
    /// batches.
    /// </summary>
    private List<DamageData> m_DamageList = new List<DamageData>();

    private GameObject DizzyParticle;

    /// <summary>
    /// Tint passed to Flash when the monster is hit.
    /// </summary>
    private Color m_col = new Color(0.85f,0.85f,0.85f);
    private Flash m_flesh;
    private float Hp2ndRecoveryDelay = 6.0f;
    /// <summary>
    /// Handle of the pending OnCloseKinematic delay; it is set back to null once the delay fires.
    /// </summary>
    public Coroutine m_RigidbodyKinematic;

    /// <summary>
    /// When set, OnResetEnemy starts IProtectio, which alternates ProtectionTime seconds of
    /// invincibility with ProtectionInterval seconds without it.
    /// </summary>
    [Header("是否有無敵")]
    public bool isProtectio;
    [Header("無敵持續的時間")]
    public float ProtectionTime;
    [Header("每次無敵間隔多久")]
    public float ProtectionInterval;
    public Transform ProtectionFX;

    public CapsuleCollider enemyCollider;
    private float timer;

    private void OnDrawGizmos()
    {
        // Gizmo drawn only in test builds: a circle of radius fModelRadius around the enemy, built
        // from segments 20 degrees apart; i runs to 360 inclusive so the outline closes.
        if(PlayerSaveData.s_PlayerData.IsTestVersion)
        {
            Gizmos.color = Color.green;
            Vector3 forward = transform.forward * fModelRadius;
            float step = 20.0f;
            for (int i = 0; i <= 360; i += (int)step)
            {
                Gizmos.DrawLine(transform.position + Quaternion.Euler(0, i, 0) * forward,
                                transform.position + Quaternion.Euler(0, i + step, 0) * forward);
            }
        }
    }

    // Use this for initialization
    void Start ()
    {
        // Start initializes only enemies that no other code set up first. If OnInitEnemy was
        // called earlier, enemy_status is already set and this block is skipped, so that caller
        // must also set m_SceneManager and call OnResetEnemy.
        enemyCollider = GetComponent<CapsuleCollider>();
        if (enemy_status == null)
        {
            OnInitEnemy(GetComponent<MonsterSetting>().MonsterID, GetComponent<MonsterSetting>());
            m_SceneManager = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl;
            OnResetEnemy();
        }  
    }
	
	// Update is called once per frame
	void Update ()
    {
        OnUpdateDamageShow();
    }

    /// <summary>
    /// 初始化怪物
    /// </summary>
    /// <param name="abilityID"></param>
    public virtual void OnInitEnemy(int abilityID, MonsterSetting setting)
    {
        //設怪物屬性
        OnInitstatus(abilityID, setting);

        //設技能
        OnInitSkill(AbilityStaticData.s_AbilityMap[abilityID].GetSkillList.ToArray());
        
        //設AI行為
        m_MecAnimator.Init(this,setting);
        
        //設增益
        m_BuffContinue.Init(this);
        // The buff UI is optional and may sit on an inactive child, hence the search that includes
        // inactive objects.
        m_BuffControlUI = GetComponentInChildren<BuffControlUI>(true);
        if (m_BuffControlUI != null)
        {
            m_BuffControlUI.Init(m_BuffContinue);
        }
        // Links the buff controller into the combat stats. This needs enemy_status, which
        // OnInitstatus created at the start; OnInitSkill also reads its attackID, so status setup
        // has to stay first.
        enemy_status.fightAbi.Buff= m_BuffContinue;
        //headInfo
        OnInitHpInfoUI();

        // OnInitAI adds the AISystem component that ResetAI and most hit and death handling rely
        // on, so OnResetEnemy only works after this call.
        OnInitAI(setting);

        // Flash is optional; OnHit checks for null before flashing.
        m_flesh = this.GetComponent<Flash>();
        if (m_flesh != null)
        {
            m_flesh.SetMat();
        }
    }

    /// <summary>
    /// 設屬性
    /// </summary>
    /// <param name="abilityID"></param>
    public void OnInitstatus(int abilityID, MonsterSetting setting)
    {
        string enemyName = AbilityStaticData.s_AbilityMap[abilityID].Name;
        int normalAtkID = AbilityStaticData.s_AbilityMap[abilityID].NormalAttack;
        float NormalAtkDis;
        // Normal attack reach comes from the skill's Radius when its ValidType is 1, and from
        // Distance otherwise; with no normal attack (id 0) it is 0.
        if (normalAtkID != 0)
        {
            if (SkillStaticData.s_SkillMap[normalAtkID].ValidType == 1)
            {
                NormalAtkDis = SkillStaticData.s_SkillMap[normalAtkID].Radius;
            }
            else
            {
                NormalAtkDis = SkillStaticData.s_SkillMap[normalAtkID].Distance;
            }
        }
        else
        {
            NormalAtkDis = 0;
        }
        // Maps the inspector monster type to the coarser EnemyType. The active boss type becomes
        // Boss, both non-attacking static types become Object, both trap types become Trap, and
        // everything else becomes Mob.
        EnemyType type = EnemyType.Mob;
        switch (setting.type)
        {
            case MonsterType.Boss_主動:
                {
                    type = EnemyType.Boss;
                    break;
                }
            case MonsterType.靜態物件_不攻擊:
            case MonsterType.不消失靜態物件_不攻擊:
                {
                    type = EnemyType.Object;
                    break;
                }
            case MonsterType.攻擊型_陷阱:
            case MonsterType.異常狀態_陷阱:
                {
                    type = EnemyType.Trap;
                    break;
                }
            default:
                {
                    type = EnemyType.Mob;
                    break;
                }
        }
        float waitTime;
        // A negative idle time in the table is treated as 0.
        if (AbilityStaticData.s_AbilityMap[abilityID].IdleTime >=0)
        {
            waitTime = AbilityStaticData.s_AbilityMap[abilityID].IdleTime;
        }
        else
        {
            waitTime = 0;
        }
        // The last stat is attack range: model radius plus normal-attack reach scaled by
        // GameManagerControl.BasicAtkRange. A monster without a normal attack therefore still gets
        // its own radius as its range.
        enemy_status = new EnemyStatus(abilityID, enemyName, type, new BasicAbility(),
            new AbilityStatus(AbilityStaticData.s_AbilityMap[abilityID].HP,
            AbilityStaticData.s_AbilityMap[abilityID].PhysicalAttack,
            AbilityStaticData.s_AbilityMap[abilityID].PhysicalDefend,
            AbilityStaticData.s_AbilityMap[abilityID].MagicAttack,
            AbilityStaticData.s_AbilityMap[abilityID].MagicDefend,
            waitTime,
            AbilityStaticData.s_AbilityMap[abilityID].HitRate,
            AbilityStaticData.s_AbilityMap[abilityID].DuckRate,
            AbilityStaticData.s_AbilityMap[abilityID].CriticalRate,
            AbilityStaticData.s_AbilityMap[abilityID].DamageBouns,
            0,
            (fModelRadius + NormalAtkDis * GameManagerControl.BasicAtkRange)),
            new TypeAbility(),
            normalAtkID);
    }

    /// <summary>
    /// 初始化怪物hpbar
    /// </summary>
    public virtual void OnInitHpInfoUI()
    {
        // When enemy info is turned off, no bar is made and enemy_hpBar stays null, which is why
        // every bar update checks for null.
        if (PlayerSaveData.s_PlayerData.IsShowEnemyInfo)
        {
            enemy_hpBar = OnAddHpBarObj(m_canvas.transform);
            enemy_hpBar.SetMaxValue(enemy_status.fightAbi.max_hp);
        }
    }
    private SliderBarUI OnAddHpBarObj(Transform parent)
    {
        // Instantiates the EnemyInfo prefab under the given parent and initializes its
        // EnemyInfoUI, which also sets the bar's max and current HP from the status; the caller
        // gets back only the HP bar.
        GameObject hpbarObj = MyGameTools.GetAsset("EnemyInfo", "Prefab", false);
        EnemyInfoUI infoUI = MyGameTools.AddChild(hpbarObj, parent, true).GetComponent<EnemyInfoUI>();
        infoUI.Init(this, PlayerSaveData.s_PlayerData.IsShowEnemyInfo);
        return infoUI.uibarEnemyHp;
    }

    public void OnInitAI(MonsterSetting ms)
    {
        // Keeps the setting and type for later checks, such as the dodge-only type in OnHit and
        // the boss handling in OnDie, then adds and initializes a new AISystem component.
        this.m_EmitterSetting = ms;
        this.m_MonsterType = ms.type;
        this.m_AISys = gameObject.AddComponent<AISystem>();
        m_AISys.Init(gameObject, ms);
    }

    /// <summary>
    /// 設技能表
    /// </summary>
    /// <param name="skillList"></param>
    protected virtual void OnInitSkill(int[] skillList)
    {     
        // Each skill gets its own child object, named after its id and carrying a Skill component.
        // The list keeps table order, which decides which skill OnSkillAttack picks when several
        // share an animation.
        foreach (int skillID in skillList)
        {
            var sobj = MyGameTools.AddChild("Skill"+skillID,this.transform);
            Skill skill=sobj.AddComponent<Skill>();
            skill.Init(this, skillID);
            m_listSkill.Add(skill);         
        }

        // The normal attack is kept separate from listSkill; without one (id 0), m_NmlSkill stays
        // null.
        if (enemy_status.attackID !=0)
        {
            var sobj = MyGameTools.AddChild("NormalAttack" + enemy_status.attackID, this.transform);
            m_NmlSkill = sobj.AddComponent<Skill>();
            m_NmlSkill.Init(this, enemy_status.attackID);
        }
    }
    public void OnSetHpBarVisable(bool isOn)
    {  
        // Toggles the bar's parent, the whole info panel, not just the bar.
        if(enemy_hpBar != null)
        enemy_hpBar.transform.parent.gameObject.SetActive(isOn);
    }
    public void OnResetEnemy()
    {
        // Rerolls drops, refills HP and restores the tag before adding the monster to the scene's
        // monster list; OnDie removes it from that list again.
        ResetRewrd();
        ResetHp();
        ResetAI();
        m_MecAnimator.OnReset();
        m_SceneManager.m_listMonster.Add(this);
        if (isProtectio)
        {
            // Starts the invincibility cycle, which runs until a StopAllCoroutines call such as
            // the one in OnDie.
            StartCoroutine(IProtectio());
        }
    }

    /// <summary>
    /// 怪物掉寶
    /// </summary>
    protected void ResetRewrd()
    {
        List<MyGameItem> reward_item = new List<MyGameItem>();
        string rewardItemText = AbilityStaticData.s_AbilityMap[enemy_status.enemy_id].Item;
        string rewardChance = AbilityStaticData.s_AbilityMap[enemy_status.enemy_id].Chance;
        // The item text holds '#'-separated entries, each an item id and count joined by ':'. The
        // chance text holds one '#'-separated bonus per entry, paired by index. Each item's
        // DropChance plus its bonus is compared with an integer roll from 0 to 100 inclusive. For
        // example, DropChance 10 plus bonus 15 gives 25, so rolls 0 to 25 drop the item: 26 of 101
        // outcomes.
        if (!string.IsNullOrEmpty(rewardItemText) && !string.IsNullOrEmpty(rewardChance))
        {
            string[] itemSP = rewardItemText.Split('#');
            string[] chanceSP = rewardChance.Split('#');

            for (int idx = 0; idx < itemSP.Length; idx++)
            {
                string[] itemInfo = itemSP[idx].Split(':');
                int chanceBase = GameItemStaticDate.s_GameItemMap[int.Parse(itemInfo[0])].DropChance;
                chanceBase += int.Parse(chanceSP[idx]);
                if (UnityEngine.Random.Range(0, 101) <= chanceBase)
                {
                    reward_item.Add(new MyGameItem(int.Parse(itemInfo[0]), int.Parse(itemInfo[1])));
                }
            }
        }
        // A pack is always created; its list is empty when the table lists nothing or no roll
        // succeeds.
        this.reward = new RewardPack(reward_item, 0);
    }
    protected void ResetHp()
    {
        enemy_status.fightAbi.hp = enemy_status.fightAbi.max_hp;
        if (enemy_hpBar != null)
        {
            enemy_hpBar.SetValue(enemy_status.fightAbi.hp);
        }
        m_DamageList.Clear();   //傷害上方數字顯示
        m_HurtAnimValue = 0;    //被呆滯的累加值歸零
    }
    protected void ResetAI()
    {
        // OnDie sets the Death tag; before the AI is reset it is swapped back to Trap for Trap
        // subclasses and to Enemy otherwise.
        if (this.CompareTag("Death"))
        {
            if (this is Trap)
            {
                this.tag = "Trap";
            }
            else if (this is EnemyControl)
            {
                this.tag = "Enemy";
            }
        }
        m_AISys.ResetAI();
    }
    



    #region//  招式
    #region//  執行動畫
    public void OnAnimSkill(animType type)//呼叫動畫
    {
        m_MecAnimator.OnPlayAnim(type);     
    }

    public void OnCallAnim(animType type)
    {
        m_MecAnimator.OnPlayAnim(type);
    }

    //動作播完之後執行的……
    public void OnAnimFinished()
    {
        // Called by EnemyHitBehaviour when an animator state exits, putting the AI back to Idle;
        // it does nothing before OnInitAI adds the AI.
        if(m_AISys != null)
        m_AISys.OnSetNowState(AIstate.Idle);
    }



    /// <summary>
    /// 根據普攻資訊,生成技能並執行 
    /// </summary>
    public void OnNmlAttack()
    {
        // The alive check stops animation events that fire after death from launching attacks.
        if (IsAlive)
        {
            m_NmlSkill.OnStartSkill();
        }
    }
    /// <summary>
    /// 生成普攻武器
    /// </summary>
    public void OnNmlAttackCreateWeapon()
    {
        if (IsAlive)
        {
            m_NmlSkill.CreateWeapon();
        }
    }
    /// <summary>
    /// 根據普攻資訊,生成技能並執行(連續攻擊)
    /// </summary>
    public void OnMultiNmlAttack()
    {
        if (IsAlive)
        {
            m_NmlSkill.OnStartMultiSkill();
        }
    }
    /// <summary>
    /// 根據武功表資訊,生成武功並執行 
    /// </summary>
    public void OnSkillAttack(animType type)
    {
        if (IsAlive)
        {
            // Only the first skill in listSkill whose table animation matches the played animation
            // is started, so two skills sharing an animation cannot both fire here.
            for (int i = 0; i < listSkill.Count; i++)
            {
                if (SkillStaticData.s_SkillMap[listSkill[i].SkillID].SkillAnimation == type)
                {
                    listSkill[i].OnStartSkill();
                    break;
                }
            }
        }
    }
    /// <summary>
    /// 根據武功資訊,生成武器
    /// </summary>
    public void OnSkillCreateWeapon(animType type)
    {
        if (IsAlive)
        {
            for (int i = 0; i < listSkill.Count; i++)
            {
                if (SkillStaticData.s_SkillMap[listSkill[i].SkillID].SkillAnimation == type)
                {
                    listSkill[i].CreateWeapon();
                    break;
                }
            }
        }
    }
    /// <summary>
    /// 根據武功表資訊,生成武功並執行(連續攻擊)
    /// </summary>
    public void OnMultiSkillAttack(animType type)
    {
        if (IsAlive)
        {
            for (int i = 0; i < listSkill.Count; i++)
            {
                if (SkillStaticData.s_SkillMap[listSkill[i].SkillID].SkillAnimation == type)
                {
                    listSkill[i].OnStartMultiSkill();
                    break;
                }
            }
        }
    }
    #endregion//招式

    /// <summary>
    /// 設定以朝向動畫時間為面向移動速度
    /// </summary>
    /// <param name="Speed"></param>
    public void SetFacingState(float Speed)
    {
        if (m_AISys != null)
        {
            // Sets the turning speed, then forces the Facing state directly instead of going
            // through OnSetNowState.
            m_AISys.FacingSpeed = Speed;
            m_AISys.m_NowState = AIstate.Facing;
        }
    }
    /// <summary>
    /// 設定動畫播完後狀態
    /// </summary>
    /// <param name="state"></param>
    public void SetAttackState(AIstate state)
    {
        if (m_AISys != null)
        {
            m_AISys.m_NowState = state;
        }
    }
    #region//出招位置
    /// <summary>
    /// 取得特效位置
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public Transform GetFXPos(FXPosition pos)
    {
        return m_MecAnimator.GetFXPos(pos);
    }
    /// <summary>
    /// 取得武功位置
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public List<Transform> GetFXPos(animType type)
    {
        List<Transform> list = new List<Transform>();
        // Attack01 and Attack02 are the normal attack's animations, so they read m_NmlSkill. Any
        // other animation collects weapons from every matching skill, not only the first. Finished
        // weapons are left out, so the list can be empty.
        if (type == animType.Attack01 || type == animType.Attack02)
        {
            for (int i = 0; i < m_NmlSkill.WeaponList.Count; i++)
            {
                if (!m_NmlSkill.WeaponList[i].isFinished)
                {
                    list.Add(m_NmlSkill.WeaponList[i].transform);
                }
            }
        }       
        else
        {
            for (int i = 0; i < listSkill.Count; i++)
            {
                if (SkillStaticData.s_SkillMap[listSkill[i].SkillID].SkillAnimation == type)
                {
                    for (int j = 0; j < listSkill[i].WeaponList.Count; j++)
                    {
                        if (!listSkill[i].WeaponList[j].isFinished)
                        {
                            list.Add(listSkill[i].WeaponList[j].transform);
                        }
                    }
                }
            }
        }
        return list;
    }
    #endregion//出招位置
    #endregion//招式

    #region//物理影響
    public void OnCloseKinematic(float time)
    { 
        // After the delay the rigidbody goes back to kinematic and the handle is cleared, so a
        // non-null m_RigidbodyKinematic means a restore is still pending.
        m_RigidbodyKinematic = StartCoroutine(MyGameTools.IDelay(time, () =>
        {
             m_AISys.GetRigidbody.isKinematic = true;
            m_RigidbodyKinematic = null;
        }));
    }

    /// <summary>
    /// 特效動畫結束之後,武器執行
    /// </summary>
    public void OnEnableWalkable()
    {
        m_AISys.OnResumeWalk();
    }
    /// <summary>
    /// 特效動畫開始之前,停止演員移動
    /// </summary>
    public void OnDisableWalkable()
    {
        m_AISys.OnPauseWalk();
    }
    /// <summary>
    /// enemy施加一個力給character
    /// </summary>
    /// <param name="character"></param>
    /// <param name="force"></param>
    public void ApplyForce(CharacterControl character, float force)
    {
        Rigidbody rigidbody = character.GetComponent<Rigidbody>();
        // Partner rigidbodies are made non-kinematic so the impulse can move them.
        if (character.gameObject.CompareTag("Partner"))
        {
            rigidbody.isKinematic = false;
        }
        Vector3 pushDir = rigidbody.transform.position - transform.position;
        pushDir.Normalize();
        pushDir *= force;
        // The vertical part is dropped after scaling, so a height difference shrinks the push. A
        // direction of (0.6, 0.8, 0) with force 10 becomes (6, 8, 0), then (6, 0, 0): a push of 6.
        pushDir.y = 0;
        rigidbody.AddForce(pushDir, ForceMode.Impulse);
        Debug.Log(name + ">>" + character.name + ": 擊退敵人施加力" + pushDir);
        character.OnPauseWalkable(0.5f);
    }

    #endregion//物理影響

    #region//入手之後
    //入手後基礎傷害設定
    //自己以外出現的地方物件必須先取得player
    public void OnHit(CharacterControl attacker, float skillPower = 0, bool isMagic = false, bool isRepulse = false, bool hit = false, float force = 0)
    {
        // Hits on a dead monster are ignored, so a hit landing after the killing one cannot repeat
        // OnDie or the rewards.
        if (!IsAlive)
        {
            return;
        }
        // The non-attacking patrol type only plays a dodge; it takes no damage, aggro or hit
        // count.
        if (m_MonsterType == MonsterType.巡邏怪_不攻擊)
        {
            m_AISys.OnHitButDodge();
            return;
        }      
        int damage = m_SceneManager.m_GameManager.CalculateDamage(attacker.CharacterStatus.fightAbi, this.enemy_status.fightAbi, isMagic, skillPower);
        m_SceneManager.m_GameManager.OnSetDmgRecord(damage);
        // Damage is applied before the alive check below, so the hit that brings HP to 0 goes
        // straight to OnDie instead of the hit reaction.
        DoHpDamage(damage);
        // Stored for the reward call in OnDie, which therefore sees the killing hit's value; any
        // nonzero skillPower counts as a skill hit.
        isHitBySkill = skillPower == 0 ? false : true;
        if (IsAlive)
        {
            m_AISys.OnHit(hit);
        }
        else
        {
            OnDie();
        }
        m_HitCount++;
        // Aggro and the hit count still grow on the killing blow, after OnDie has already run.
        m_AISys.OnAddAggro(attacker, damage);
        if (isRepulse)
        {
            // Knockback pushes this monster away from the attacker through the attacker's
            // ApplyForce, unless its stats mark it as immune to repulsion.
            if(!enemy_status.fightAbi.isAntiRepulse)
            attacker.ApplyForce(this,force);
        }
        if (!m_AISys.IsStaticObj)
        {
            // Static objects get no floating damage numbers.
            m_DamageList.Add(new DamageData(damage, false));
        }
        if (m_flesh != null)
        {
            m_flesh.OnStartFlash(1, m_col);
        }
    }
    public void OnHitBySkill(Weapon skill, float skillPower)
    {
        if (!IsAlive)
        {
            return;
        }
        if (m_MonsterType == MonsterType.巡邏怪_不攻擊)
        {
            m_AISys.OnHitButDodge();
            return;
        }
        // The buff roll happens first, and its result is passed to the weapon's valid event
        // callback when one is set.
        bool isBuffSetted = OnSetBuff(skill);
        if (skill.m_ValidEvent != null)
        {
            skill.m_ValidEvent(this,isBuffSetted);
        }
        float hurtAnimChance= SkillStaticData.s_SkillMap[skill.SkillID].HurtAnimation;//呆滯發動的機率
        bool isDizzy = false;
        // Stun roll with pity. A float roll from 0 to 100 at or below the skill's HurtAnimation
        // chance stuns. On a miss, the chance is added to m_HurtAnimValue, and reaching
        // GameManagerControl.HurtAnimValueLimit forces a stun. Both paths reset the sum; with a
        // chance of 25, each miss adds 25 until the limit is met.
        if (UnityEngine.Random.Range(0f, 100f) <= hurtAnimChance)
        {
            isDizzy = true;
            m_HurtAnimValue = 0;
        }
        else
        {
            m_HurtAnimValue += hurtAnimChance;
            if (m_HurtAnimValue >= GameManagerControl.HurtAnimValueLimit)
            {
                isDizzy = true;
                m_HurtAnimValue = 0;
            }
        }
        // Damage needs an owning character; without one, the buff and the stun accumulation above
        // still take effect but no damage is dealt.
        if (skill.Player != null)
        {
            // skillType 2 marks magic damage; repulsion and force come from the skill table.
            OnHit(skill.Player, skillPower, skill.skillType == 2, SkillStaticData.s_SkillMap[skill.SkillID].IsRepulse, isDizzy, SkillStaticData.s_SkillMap[skill.SkillID].Force);
        }
    }
  
    /// <summary>
    /// Sum of missed stun chances, reset by ResetHp and whenever a stun triggers.
    /// </summary>
    private float m_HurtAnimValue = 0;    //被呆滯的累加值

    /// <summary>
    /// Set by each OnHit and passed to OnGetReward when the monster dies.
    /// </summary>
    private bool isHitBySkill = false;

    /// <summary>
    /// 設增益
    /// </summary>
    /// <param name="skill"></param>
    /// <returns></returns>
    public bool OnSetBuff(Weapon skill)
    {
        // Static objects never take buffs from weapons.
        if (m_AISys.IsStaticObj)
        {
            return false;
        }
        bool isHitbuff = false;
        //顯示Buff特效
        float buffChance = SkillStaticData.s_SkillMap[skill.SkillID].Chance;
        // A buff applies only when the roll succeeds and the skill has a nonzero BuffEffect.
        if (UnityEngine.Random.Range(0f, 100f) <= buffChance&& SkillStaticData.s_SkillMap[skill.SkillID].BuffEffect != 0)
        {
            m_BuffContinue.OnCreateBuffItem(skill, SkillStaticData.s_SkillMap[skill.SkillID].BuffEffect);
            isHitbuff = true;
        }
        return isHitbuff;
    }

    /// <summary>
    /// 怪物間交互作用自行增益
    /// </summary>
    /// <param name="skillID"></param>
    public void OnCreateBuff(int skillID)
    {
        // Applies the skill's buff with no chance roll and no source weapon.
        m_BuffContinue.OnCreateBuffItem(skillID, SkillStaticData.s_SkillMap[skillID].BuffEffect, null, null);
    }
    /// <summary>
    /// 暈眩特效
    /// </summary>
    /// <param name="isOn"></param>
    public void OnAnimDizzy(bool isOn)
    {
        if (isOn)
        {
            m_AISys.OnDizzy(isOn);
            // The stun particle is created once under headInfoPos and afterwards only toggled.
            if(DizzyParticle==null)
            { 
                var prefab = MyGameTools.GetAsset("Dizzy", "Particle", true);
                DizzyParticle = MyGameTools.AddChild(prefab, headInfoPos, false);
            }
            DizzyParticle.SetActive(true);
            DizzyParticle.transform.position = headInfoPos.position;

        }
        else
        {
            m_AISys.OnDizzy(isOn);
            if (DizzyParticle != null)
            {
                DizzyParticle.SetActive(false);
            }
        }   
    }

    /// <summary>
    /// 設定動畫速度
    /// </summary>
    public void OnSetAnimSpeed()
    {
        if (!m_AISys.IsStaticObj)
        {
            // Speed is 1 minus the slow percent plus the fast percent: slow 20 and fast 10 give 1
            // - 0.2 + 0.1 = 0.9.
            m_MecAnimator.OnSetAnimSpeed(1 - m_BuffContinue.SlowPercent * 0.01f + m_BuffContinue.FastPercent * 0.01f);
            m_AISys.OnSetMoveSpeed();
        } 
    }
    /// <summary>
    /// 特殊攻擊設定動畫速度
    /// </summary>
    /// <param name="AnimSpeed"></param>
    /// <param name="duration"></param>
    public void OnSetAnimSpeedTimer(float AnimSpeed, float duration)
    {
        if (!m_AISys.IsStaticObj)
        {
            m_MecAnimator.OnSetAnimSpeed(AnimSpeed);
            // When the timer ends, the speed goes back to the buff-derived value, not to whatever
            // speed was set before this call.
            StartCoroutine(MyGameTools.IDelay(duration, () =>
            {
                m_MecAnimator.OnSetAnimSpeed(1-m_BuffContinue.SlowPercent * 0.01f + m_BuffContinue.FastPercent * 0.01f);
            }));
        } 
    }
    /// <summary>
    /// 入手之後死亡
    /// </summary>
    public void OnDie()
    {       
        // Order matters here. The collider and the Death tag take the monster out of play first,
        // and StopAllCoroutines ends the protection loop and any pending delays before the death
        // coroutines below are started.
        enemyCollider.enabled = false;
        tag = "Death";
        StopAllCoroutines();
        m_AISys.OnDie();
        m_SceneManager.m_listMonster.Remove(this);
        m_SceneManager.m_GameManager.m_CharacterManager.OnSetFightList(this, false);
        m_BuffContinue.OnResetAllBuff();
        
        // Only the active boss and the non-vanishing static object stay visible; every other type
        // is deactivated 3 seconds after death.
        if (!(m_EmitterSetting.type == MonsterType.Boss_主動 || m_EmitterSetting.type == MonsterType.不消失靜態物件_不攻擊))
        {
            StartCoroutine(MyGameTools.IDelay(3.0F, () =>
            {
                gameObject.SetActive(false);
            }));
        }
        if (m_Emitter != null)
        {
            m_Emitter.OnCheckIfAllClear();
        }      
        m_SceneManager.m_GameManager.OnGetReward(this, isHitBySkill);
        // A single enemy id additionally plays the DropApple effect.
        if (enemy_status.enemy_id == 90047)
        {
            StartCoroutine(DropApple());
        }
            
        // Boss death divides the current timeScale by 2.5 (1 becomes 0.4), pauses the game and
        // hides the main UI. When the delay ends these are restored and the EnemyDead event is
        // sent; other monsters send it at once.
        if (m_EmitterSetting.type == MonsterType.Boss_主動)
        {
            float Playtime = 2.5f;
            float originPlaySpeed = Time.timeScale;
            Time.timeScale = originPlaySpeed / Playtime;
            m_SceneManager.m_GameManager.OnPauseGame();
            m_SceneManager.m_GameManager.m_MainUI.OnSetActive(false,true);
            StartCoroutine(MyGameTools.IDelay(Playtime, () =>
            {   
                m_SceneManager.m_GameManager.OnResumeGame();
                m_SceneManager.m_GameManager.m_MainUI.OnSetActive(true,true);
                Time.timeScale = originPlaySpeed;
                MyGameEventManager.s_MyGameEventManager.NotifyGameEvent(MyGameEventType.EnemyDead, gameObject);
            }));
            
        }
        else
        {
           MyGameEventManager.s_MyGameEventManager.NotifyGameEvent(MyGameEventType.EnemyDead, gameObject);
        }
    }

    /// <summary>
    /// DoHpDamage clamps HP at 0, so this turns false once HP reaches zero.
    /// </summary>
    public bool IsAlive { get { return enemy_status.fightAbi.hp > 0; } }

    public bool IsDizzy { get { return m_BuffContinue.IsDizzy; } }

    

    public void OnSetMaxHp()
    {
        // The buff's max-HP bonus is stored as a percent and converted to a fraction, so 20
        // becomes 0.2 for OnModifyMaxHp.
        enemy_status.fightAbi.OnModifyMaxHp(m_BuffContinue.PlusMaxHpPercent * 0.01f);
        if (enemy_hpBar != null)
        {
            enemy_hpBar.SetMaxValue(enemy_status.fightAbi.max_hp);
        }
        if (enemy_hpBar != null)
        {
            enemy_hpBar.SetValue(enemy_status.fightAbi.hp);                
        }
    }
    private void DoHpDamage(int damage)
    {
        enemy_status.fightAbi.hp -= damage;
        // HP does not go below 0 here: 30 HP taking 50 damage ends at 0, not -20.
        if (enemy_status.fightAbi.hp < 0)
        {
            enemy_status.fightAbi.hp = 0;
        }
        if (enemy_hpBar != null)
        {
            enemy_hpBar.SetValue(enemy_status.fightAbi.hp);
        }
    }


    /// <summary>
    /// 每0.3秒判斷一次顯示，顯示完後在清除累積的傷害
    /// </summary>
    private void OnUpdateDamageShow()
    {
        // The timer keeps running while nothing is queued, so after a quiet spell the next hit
        // shows on the next Update. During a burst, hits gather for at least 0.3 seconds and are
        // shown together.
        if(m_Timer > 0.3f && m_DamageList.Count > 0)
        {
            OnDamageShow(m_DamageList);
            m_DamageList.Clear();
            m_Timer = 0;
        }
        m_Timer += Time.deltaTime;
    }


    public void OnDamageShow(List<DamageData> damage)
    {
        for (int i = 0; i < damage.Count; i++)
        {
            // A destroyed Unity object compares equal to null, so the loop stops if the enemy was
            // destroyed in the meantime.
            if(this == null)
            {
                break;
            }
            Transform damageShowObj = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(MyPoolGameObjectManage.DamageShow, null);
            // Stops when the pool hands out nothing.
            if (damageShowObj == null)
            {
                break;
            }
            DamageShowUI damageShowUI = damageShowObj.GetComponent<DamageShowUI>();
            // Each number gets its index i, a position taken from the canvas's parent, and the
            // main camera's rotation.
            damageShowUI.StartDamageShow(damage[i],m_canvas.transform.parent.position,UnityEngine.Camera.main.transform.rotation,i,true);
        }
    }

    #endregion

    private IEnumerator DropApple()
    {
        // Spawns the falling prefab at the enemy, waits 1.6 seconds, then turns off the first
        // child's Animator so tweens can move its children.
        GameObject apple = Instantiate(MyGameTools.GetAsset("apple_falling", "Prefab", false), transform.position, Quaternion.identity);
        yield return Yielders.GetWaitForSeconds(1.6f);
        apple.transform.GetChild(0).GetComponent<Animator>().enabled = false;
        List<Transform> trList = new List<Transform>();
        List<LTDescr> ltList = new List<LTDescr>();
        for (int i = 0; i < apple.transform.GetChild(0).childCount; i++)
        {
            trList.Add(apple.transform.GetChild(0).GetChild(i));
        }
        for (int i = 0; i < trList.Count; i++)
        {
            // Each child tweens for 0.8 seconds, after a random 0.1 to 0.4 second delay, toward
            // viewport point (0.045, 0.935) at the child's current distance from the camera.
            Vector3 v = Camera.main.ViewportToWorldPoint(new Vector3(0.045f, 0.935f, Vector3.Distance(Camera.main.transform.position, trList[i].position)));
            LTDescr lt = LeanTween.move(trList[i].gameObject, v, 0.8f).setEase(LeanTweenType.easeInQuint).setDelay(UnityEngine.Random.Range(0.1f, 0.4f));
            ltList.Add(lt);
        }
        // Each frame, running tweens are retargeted so the end point follows the camera. Finished
        // ones are removed from both lists at the same index, which keeps trList and ltList
        // aligned, and the scan restarts because removal shifts the indices.
        while (ltList.Count > 0)
        {
            for (int i = 0; i < ltList.Count; i++)
            {
                if (LeanTween.isTweening(ltList[i].id))
                {
                    Vector3 v = Camera.main.ViewportToWorldPoint(new Vector3(0.045f, 0.935f, Vector3.Distance(Camera.main.transform.position, trList[i].position)));
                    ltList[i].setTo(v);
                }
                else
                {
                    ltList.RemoveAt(i);
                    trList.RemoveAt(i);
                    break;
                }
            }
            yield return Yielders.EndOfFrame;
        }
        // The prefab is destroyed shortly after all tweens finish.
        Destroy(apple,0.2f);
    }
    private IEnumerator IProtectio()
    {
        // Endless cycle: invincible for ProtectionTime, then vulnerable for ProtectionInterval;
        // only stopping the coroutine ends it.
        while (true)
        {
            m_BuffContinue.OnSetInvincible(true);
            // The pooled shield effect is fetched once, reset to the enemy's origin with unit
            // scale, and afterwards just re-enabled.
            if(ProtectionFX == null)
            {
                ProtectionFX = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(MyPoolGameObjectManage.EnergePotect,transform);
                if (ProtectionFX != null)
                {
                    ProtectionFX.localPosition = Vector3.zero;
                    ProtectionFX.rotation = Quaternion.identity;
                    ProtectionFX.localScale = Vector3.one;
                }             
            }
            else
            {
                ProtectionFX.gameObject.SetActive(true);
            }
            yield return Yielders.GetWaitForSeconds(ProtectionTime);
            m_BuffContinue.OnSetInvincible(false);
            if (ProtectionFX != null)
            {
                ProtectionFX.gameObject.SetActive(false);
            }           
            yield return Yielders.GetWaitForSeconds(ProtectionInterval);
        }
    }
}
