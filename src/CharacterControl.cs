/*
 * Drives a player-side character on top of IGameCharacter. It loads stats from the static ability
 * and skill tables, sizes the auto-attack collider from the current skill's reach, picks and faces
 * targets, and applies incoming damage, healing, buffs and knockback. Each frame, Update flushes
 * batched damage numbers and, while the character is alive, decays the aggro that decides
 * m_AttackObject. OnHitBySkll sends a skill hit through OnSetBuff and then to OnHeal or OnHit, and
 * OnHit goes through DoHpDamage, OnAddAggro and the FSM. The attack range follows GetAttackID,
 * which swaps in an enhanced skill while isSpExtraDmg is set, so the range is reset whenever that
 * flag or the range modifier changes. Init has to run before hits arrive, because OnHit uses
 * m_flash without a null check.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 角色控制器
/// </summary>
public class CharacterControl : IGameCharacter
{
    /// <summary>
    /// Fetched in Init; OnHit flashes it once with m_flashColor on every hit it processes past the
    /// alive check.
    /// </summary>
    private Flash m_flash;
    private Color m_flashColor = new Color(0.85f, 0.85f, 0.85f);
    /// <summary>
    /// Sum of hurt chances from skill hits that did not trigger the heavy hit animation; reset to 0
    /// when it triggers and on relive.
    /// </summary>
    private float m_HurtAnimValue;

    /// <summary>
    /// Maps a base skill ID to its enhanced ID; loaded on the first GetAttackID call and kept after
    /// that.
    /// </summary>
    private Dictionary<int, int> m_SpSkillTable;

    public CharacterControl () :base()
    {
    }

    #region Interface

    /// <summary>
    /// 取得狀態
    /// </summary>
    /// <returns>角色狀態</returns>
    public override CharacterStatus GetCharacterStatus()
    {
        return CharacterStatus;
    }

    /// <summary>
    /// 取得目前技能ID
    /// </summary>
    public int GetAttackID()
    {
        // The base skill is the one stored in CharacterStatus; the enhanced table is only
        // consulted below.
        int skillID = CharacterStatus.attackID;

        if (m_SpSkillTable == null)
        {
            // Loaded lazily, so a character that never asks for its attack ID never touches the
            // game manager's table.
            m_SpSkillTable = GameManagerControl.GetSpSkillTable();
        }

        // 情怒系統
        if (m_SpSkillTable.ContainsKey(skillID) && CharacterStatus.fightAbi.isSpExtraDmg)
        {
            MyGameTools.ShowLog(string.Format("爆氣效果：技能增強{0} >> {1}", skillID, m_SpSkillTable[skillID]));
            // The enhanced ID is used only when the base skill has an entry and isSpExtraDmg is
            // on; for example, with an entry 101→201, attackID 101 yields 201 while the flag is
            // set and 101 otherwise.
            return m_SpSkillTable[skillID];
        }
        else
        {
            return skillID;
        }
    }

    /// <summary>
    /// 取得技能攻擊範圍
    /// </summary>
    public float GetAttackRange(int attack)
    {
        // Skills with ValidType 1 use their Radius, all others their Distance. The reach is model
        // radius plus that value scaled by BasicAtkRange; for example, 0.5 + 2 × 1.5 = 3.5.
        float distance = SkillStaticData.s_SkillMap[attack].ValidType == 1 ? SkillStaticData.s_SkillMap[attack].Radius : SkillStaticData.s_SkillMap[attack].Distance;

        return fModelRadius + (distance * GameManagerControl.BasicAtkRange);
    }

    /// <summary>
    /// 找出半徑內最近的敵人
    /// </summary>
    /// <param name="radius">半徑</param>
    public override EnemyControl FindAttackObject(float radius)
    {
        // Keeps the current target while it stays within radius and within a 178 angle; otherwise
        // the fallback search below uses a 180 angle and is not given radius.
        if (m_AttackObject != null && mainAttackEvent.IsInRange(m_AttackObject, radius) && mainAttackEvent.IsInAngle(m_AttackObject.transform, 178f))
        {
            return m_AttackObject;
        }
        else
        {            
            // An empty range gives null.
            GameObject nearest = mainAttackEvent.GetNearestEnemy(180f);
            return nearest == null ? null : nearest.GetComponent<EnemyControl>();
        }
    }

    /// <summary>
    /// 角色
    /// </summary>
    public override void Update()
    {
        // 遊戲是否開始運行
        if (!m_CharacterManager.m_GameManager.IsGameStart)
        {
            return;
        }

        // 遊戲是否暫停
        if (m_CharacterManager.m_GameManager.IsGamePause)
        {
            return;
        }

        // Damage numbers are flushed before the alive check, so hits queued just before death
        // still appear; aggro decays only while alive.
        OnUpdateDamageShow();

        // 死亡時
        if (!IsAlive)
        {
            return;
        }

        OnUpdateAggro();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public override void Init()
    {
        // The bar reference is taken from the head HP info, and DoHpDamage and DoHpRecovery
        // null-check it.
        ch_HpBar = ch_HpInfo.uibar_hp;
        ch_HpInfo.Init(this);

        m_BuffContinue.Init(this);
        // Inactive children are searched too; the buff UI is optional and skipped when absent.
        m_BuffControlUI = GetComponentInChildren<BuffControlUI>(true);
        if (m_BuffControlUI != null)
        {
            m_BuffControlUI.Init(m_BuffContinue);
        }

        // Must exist on the same object, since SetMat here and the flash in OnHit are called
        // without null checks.
        m_flash = GetComponent<Flash>();
        m_flash.SetMat();
    }
    #endregion

    #region Event

    /// <summary>
    /// 設定角色狀態
    /// </summary>
    /// <param name="abilityID">ID</param>
    /// <param name="ch_spc">種族</param>
    /// <param name="ch_job">職業</param>
    protected override void OnInitStatus(int abilityID, CharacterSpecies ch_spc, CharacterJob ch_job)
    {
        // An unknown ID logs an error and leaves the current CharacterStatus and attack range
        // unchanged.
        if (!AbilityStaticData.s_AbilityMap.ContainsKey(abilityID))
        {
            Debug.LogError("錯誤的abilityID");
            return;
        }

        m_abilityID = abilityID;
        string _nickname = AbilityStaticData.s_AbilityMap[abilityID].Name;
        // The normal attack sets both the stored attack ID and the range baked into AbilityStatus
        // below.
        int _attackID = AbilityStaticData.s_AbilityMap[abilityID].NormalAttack;


        // Same reach rule as GetAttackRange, applied to the base normal attack rather than to
        // GetAttackID's result.
        float distance = SkillStaticData.s_SkillMap[_attackID].ValidType == 1 ? SkillStaticData.s_SkillMap[_attackID].Radius : SkillStaticData.s_SkillMap[_attackID].Distance;

        // Negative idle times from the table are clamped to 0.
        float idleTime = AbilityStaticData.s_AbilityMap[abilityID].IdleTime >= 0 ? AbilityStaticData.s_AbilityMap[abilityID].IdleTime : 0;

        // Each call builds a fresh CharacterStatus, so any modifiers on the previous fightAbi are
        // not carried over.
        CharacterStatus = new CharacterStatus(_nickname, GameFaction.Ours, ch_spc, ch_job,
                                               new BasicAbility(/* 各個數值 */),
                                               new AbilityStatus(
                                                    AbilityStaticData.s_AbilityMap[abilityID].HP,
                                                    AbilityStaticData.s_AbilityMap[abilityID].PhysicalAttack,
                                                    AbilityStaticData.s_AbilityMap[abilityID].PhysicalDefend,
                                                    AbilityStaticData.s_AbilityMap[abilityID].MagicAttack,
                                                    AbilityStaticData.s_AbilityMap[abilityID].MagicDefend,
                                                    idleTime,
                                                    AbilityStaticData.s_AbilityMap[abilityID].HitRate,
                                                    AbilityStaticData.s_AbilityMap[abilityID].DuckRate,
                                                    AbilityStaticData.s_AbilityMap[abilityID].CriticalRate,
                                                    AbilityStaticData.s_AbilityMap[abilityID].DamageBouns, 
                                                    0,
                                                    ((fModelRadius + (distance * GameManagerControl.BasicAtkRange)))),
                                                new TypeAbility(),
                                                _attackID);

        // 技能初始化            
        OnInitSkill(abilityID);

        // 自動攻擊範圍
        OnSetAttackRange();

        // The buff container is reattached because the fightAbi object is new after every call.
        CharacterStatus.fightAbi.Buff = this.m_BuffContinue;
    }

    /// <summary>
    /// 更換角色
    /// </summary>
    /// <param name="newAbilityID"></param>
    public override void OnChangeStatus(int newAbilityID)
    {
        // Species and job are kept while stats are rebuilt from the new ability, and then the
        // model's equipment is swapped to match.
        OnInitStatus(newAbilityID, CharacterStatus.species, CharacterStatus.job);

        animCharacter.OnChangeEquipment(newAbilityID);
    }

    /// <summary>
    /// 設定角色攻擊的主體
    /// </summary>
    public override void OnSetFollowTarget(Transform target)
    {
    }

    /// <summary>
    /// 設定自動攻擊輔助作用圈可攻擊的範圍
    /// </summary>
    public override void OnSetAttackRange()
    {
        int attackID = GetAttackID();
        // Resizes the attack collider to the reach of the skill GetAttackID currently resolves,
        // which includes the enhanced skill during super mode.
        mainAttackEvent.OnSetColliderSize(GetAttackRange(attackID));

        // Auto-facing then uses the same resolved skill, so ValidType 1 skills skip it.
        OnAutoFindEnemy(GetAttackID());
    }

    /// <summary>
    /// 設定自動攻擊輔助作用圈可攻擊的範圍
    /// </summary>
    public override void OnSetAttackRange(int skillid)
    {
        // Same reach formula as GetAttackRange, for an explicit skill instead of the resolved
        // attack.
        float distance = SkillStaticData.s_SkillMap[skillid].ValidType == 1 ? SkillStaticData.s_SkillMap[skillid].Radius : SkillStaticData.s_SkillMap[skillid].Distance;
        float range = fModelRadius + (distance * GameManagerControl.BasicAtkRange);

        mainAttackEvent.OnSetColliderSize(range);

        OnAutoFindEnemy(skillid);
    }

    /// <summary>
    /// 動畫事件
    /// </summary>
    /// <param name="id">動畫ID</param>
    public override void OnShowAE(int id)
    {
    }

    /// <summary>
    /// 初始化角色技能
    /// </summary>
    public override void OnInitSkill(int abilityID) 
    {
    }

    /// <summary>
    /// 設定UI的技能按鈕
    /// </summary>
    protected override void OnSetSkillAtUI(int abilityID, bool isChangeCharacter)
    {
        // An unknown ability ID is ignored silently, and the skill UI is left as it was.
        if (!AbilityStaticData.s_AbilityMap.ContainsKey(abilityID))
        {
            return;
        }

        // OnSetSkillBtn is handed to the selection UI as its callback, with the ability ID passed
        // through.
        m_CharacterManager.m_GameManager.m_MainUI.m_SelectSkillUI.Init(abilityID, isChangeCharacter, OnSetSkillBtn);
    }

    private void OnSetSkillBtn(int abilityID)
    {
        // Defaults fill buttons 1–5 in order, and buttons with no skill are not re-initialised.
        // For example, defaults [A,B] and a full list [A,C,B,D] give buttons 1 and 2 A and B,
        // leave button 3 untouched, and give buttons 4 and 5 C and D.
        int[] _defaultSkills = AbilityStaticData.s_AbilityMap[abilityID].GetDefaultSkillList.ToArray();
        if (_defaultSkills.Length > 0)
        {
            m_CharacterManager.m_GameManager.m_MainUI.m_SkillBtn1.Init(this, _defaultSkills[0]);
        }
        if (_defaultSkills.Length > 1)
        {
            m_CharacterManager.m_GameManager.m_MainUI.m_SkillBtn2.Init(this, _defaultSkills[1]);
        }
        if (_defaultSkills.Length > 2)
        {
            m_CharacterManager.m_GameManager.m_MainUI.m_SkillBtn3.Init(this, _defaultSkills[2]);
        }
        if (_defaultSkills.Length > 3)
        {
            m_CharacterManager.m_GameManager.m_MainUI.m_SkillBtn4.Init(this, _defaultSkills[3]);
            if (_defaultSkills.Length > 4)
            {
                m_CharacterManager.m_GameManager.m_MainUI.m_SkillBtn5.Init(this, _defaultSkills[4]);
            }
        }
        else
        {
            // With three or fewer defaults, buttons 4 and 5 take the first skills from the full
            // list that are not defaults, in list order.
            var _allSkills = AbilityStaticData.s_AbilityMap[abilityID].GetSkillList;
            List<int> _otherSkills = new List<int>();
            for (int i = 0; i < _allSkills.Count; ++i)
            {
                if (!_defaultSkills.Contains(_allSkills[i]))
                {
                    _otherSkills.Add(_allSkills[i]);
                }
            }

            if (_otherSkills.Count > 0)
            {
                m_CharacterManager.m_GameManager.m_MainUI.m_SkillBtn4.Init(this, _otherSkills[0]);
            }
            if (_otherSkills.Count > 1)
            {
                m_CharacterManager.m_GameManager.m_MainUI.m_SkillBtn5.Init(this, _otherSkills[1]);
            }
        }

        // The attack button always gets the ability's normal attack, whatever the skill lists
        // hold.
        m_CharacterManager.m_GameManager.m_MainUI.m_AttackBtn.Init(this, AbilityStaticData.s_AbilityMap[abilityID].NormalAttack);
    }

    /// <summary>
    /// 面對敵人
    /// </summary>
    /// <param name="obj">目標敵人</param>
    public override void OnFacingAnObj(GameObject obj)
    {
        // A null target is ignored, so callers may pass the result of GetFrontEnemy directly.
        if(obj == null)
        {
            return;
        }

        animCharacter.FacingAnObj(obj);
    }

    /// <summary>
    /// 角色動畫：攻擊
    /// </summary>
    public override void OnAnimAttack()
    {
        // 攻擊範圍可能會被改變，所以這裡要再重設定
        OnSetAttackRange();
        
        animCharacter.OnAnimAttack();
    }

    /// <summary>
    /// 角色動畫：跳躍
    /// </summary>
    public override void OnAnimJump()
    {
        animCharacter.OnJump();
    }

    /// <summary>
    /// 角色動畫：技能
    /// </summary>
    /// <param name="animID">技能動畫ID</param>
    public override void OnAnimSkill(animType animID)
    {
        animCharacter.OnAnimSkill(animID);
    }

    /// <summary>
    /// 找角色指定的骨架位置
    /// </summary>
    /// <param name="pos">骨架類型</param>
    /// <returns>骨架相對位置</returns>
    public override Transform GetFXPos(FXPosition pos)
    {
        return animCharacter.GetFXPos(pos);
    }

    /// <summary>
    /// 角色動畫：暈眩
    /// </summary>
    /// <param name="isOn">開啟</param>
    public override void OnAnimDizzy(bool isOn)
    {
        // Once the character is dead, dizzy state changes are dropped.
        if (!IsAlive)
        {
            return;
        }

        animCharacter.OnSetDizzyState(isOn);
    }

    /// <summary>
    /// 設定角色動畫速度(Debuff)
    /// </summary>
    public override void OnSetAnimSpeed()
    {
    }

    /// <summary>
    /// (特效與床用)
    /// 水系技能護盾UI顯示
    /// </summary>
    public override void OnSetWaterBuff(int level)
    {
        // The level goes straight to the animation event's water shield display.
        animCharacter.AnimEvent.OnShowWaterShield(level);
    }

    /// <summary>
    /// 狂怒系統
    /// </summary>
    public override void OnActiveSuperMode(bool isOn)
    {
        // The nickname and the new state are logged on every switch, including repeated calls with
        // the same value.
        MyGameTools.ShowLog(CharacterStatus.nickname + " SuperMode: " + isOn);

        if (isOn)
        {
            // On: the anger range bonus is applied first, so the collider resize below picks it
            // up, and then the speed bonus is added by percent.
            CharacterStatus.fightAbi.OnModifyAtkRng(m_CharacterManager.AngerBuffAtkRange);
            OnSetAttackRange();
            CharacterStatus.fightAbi.OnModifySpeed(m_CharacterManager.AngerBuffSpeedPercent);
        }
        else
        {
            // Clearing this first makes GetAttackID, and so the range below, stop using the
            // enhanced skill.
            CharacterStatus.fightAbi.isSpExtraDmg = false;
            // The range modifier is set back to 0 rather than reduced, while the speed bonus is
            // reversed by applying the negative of the same percent.
            CharacterStatus.fightAbi.OnModifyAtkRng(0);
            OnSetAttackRange();
            CharacterStatus.fightAbi.OnModifySpeed(-m_CharacterManager.AngerBuffSpeedPercent);
        }
    }

    /// <summary>
    /// 角色普通攻擊
    /// </summary>
    public override void OnNmlAttack()
    {
        // OnAnimAttack resets the range and plays the attack; the damage itself happens when the
        // animation event runs the callback, which calls mainAttackEvent.OnNmlAttack.
        OnAnimAttack();
        // 改為設定此階段遊戲的技能傷害值
        animCharacter.AnimEvent.OnSetSkillAction(() => { mainAttackEvent.OnNmlAttack(this); });
    }

    /// <summary>
    /// 判斷前方有無敵人存在(AI用)
    /// </summary>
    public override bool IsFrontEnemyExist()
    {
        // Counts the enemies inside the attack collider, so the answer follows the last range set.
        return mainAttackEvent.GetEnemyCountAtRange() > 0;
    }

    /// <summary>
    /// 取得前方範圍最近的敵人
    /// </summary>
    public override GameObject GetFrontEnemy()
    {
        try
        {
            // When no enemy is found, reading .gameObject throws NullReferenceException, which is
            // caught and returned as null, so callers only need a null check.
            return mainAttackEvent.GetNearestEnemy(180f).gameObject;
        }
        catch (System.NullReferenceException)
        {
            return null;
        }
    }

    /// <summary>
    /// 判斷角色自身是否處於正在使用技能的狀態
    /// </summary>
    public override bool IsUsingSkill()
    {
        return animCharacter.IsPlayingSkill();
    }

    /// <summary>
    /// (已棄用)
    /// 技能判斷替代方案。直接判斷技能動作的動畫狀態state是否播放
    /// </summary>
    public override bool IsUsingSkill(int skillAnimNo)
    {
        // The state name is built as "skill0" plus the number; for example, 3 gives "skill03" and
        // 12 gives "skill012".
        return animCharacter.IsPlayingSkill("skill0" + skillAnimNo);
    }

    /// <summary>
    /// 當角色受到攻擊時
    /// </summary>
    /// <param name="attacker">攻擊者</param>
    /// <param name="skillPower">技能力道</param>
    /// <param name="isMagic">對魔法防禦傷害</param>
    /// <param name="isRepulse">反彈控制</param>
    /// <param name="hit">受擊動作控制</param>
    public override void OnHit(EnemyControl attacker, float skillPower = 0, bool isMagic = false, bool isRepulse = false, bool hit = true, float force = 0)
    {
        // 目標死亡時
        if (!IsAlive)
        {
            // Hits on a dead character change nothing: no damage, aggro, FSM event or flash.
            return;
        }

        // 計算傷害值
        int damage = m_CharacterManager.m_GameManager.CalculateDamage(attacker.EnemyStatus.fightAbi, CharacterStatus.fightAbi, isMagic, skillPower);

        // Damage comes from the game manager's formula with the attacker's and this character's
        // fightAbi; HP drops before aggro is updated.
        DoHpDamage(damage);
        
        // Attackers tagged "Trap" deal damage but never become aggro targets.
        if(!attacker.CompareTag("Trap"))
        {
            OnAddAggro(attacker, damage);
        }

        if (isRepulse)
        {
            // Knockback needs both isRepulse and no anti-repulse on this character; the attacker
            // is asked to apply the force to this character.
            if (!CharacterStatus.fightAbi.isAntiRepulse)
            {
                attacker.ApplyForce(this, force);
            }
        }

        // The animHit bool is written before the "is hit" event, so the FSM reads the right hit
        // variant when it handles that event.
        fsmCharacter.FsmVariables.FindFsmBool("animHit").Value = hit;
        fsmCharacter.SendEvent("is hit");

        /// 顯示傷害值
        if (damage > 0)
        {
            // Only positive damage is queued for display, but zero-damage hits still count in
            // m_HitCount and totalDamage.
            DamageData damageData = new DamageData(damage, false);
            m_DamageList.Add(damageData);
        }
        m_HitCount++;
        totalDamage += damage;

        m_flash.OnStartFlash(1, m_flashColor);
    }

    /// <summary>
    /// 當角色受到技能碰撞
    /// </summary>
    /// <param name="skill">技能</param>
    public override void OnHitBySkll(Weapon skill, float skillPower)
    {   
        // 遊戲是否還存在
        if (!MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameActive())
        {
            // Hits landing after the game is no longer active are ignored.
            return;
        }

        // 死亡時
        if (!IsAlive)
        {
            return;
        }

        // The buff roll happens before any heal or damage, and its outcome is passed to the
        // skill's m_ValidEvent callback.
        bool _isSetBuff = false;

        // 產生狀態異常
        _isSetBuff = OnSetBuff(skill);
        if (skill.m_ValidEvent != null)
            skill.m_ValidEvent(this, _isSetBuff);

        // 判斷技能種類
        if (skill.skillType == 3)   // 不做任何傷害出來，為治療種類
        { 
            // Healing skills deal no damage; ChangeValue is truncated to int for OnHeal.
            Debug.Log(skill.Player.name + ">>" + name + ": 治療+" + SkillStaticData.s_SkillMap[skill.SkillID].ChangeValue);

            OnHeal((int)SkillStaticData.s_SkillMap[skill.SkillID].ChangeValue);
        }
        else if (skill.Enemy != null)
        {
            // 其餘技能HP，因為沒有回復跟減少的可能時，直接調用此function

            // 取得技能受打時的種類
            float _hurtChance = SkillStaticData.s_SkillMap[skill.SkillID].HurtAnimation;
            // True selects the heavy hit animation and false the normal one; skills without an
            // Enemy reach neither branch and only apply the buff.
            bool _ishit = false; // true為Huge, false為Normal

            // 觸發受打動畫
            if (Random.Range(0f, 100f) <= _hurtChance)
            {
                // HurtAnimation is a percent compared with a 0–100 roll; a success triggers at
                // once and empties the accumulator.
                _ishit = true;
                m_HurtAnimValue = 0;
            }
            else
            {
                // Missed rolls add up. For example, with chance 30 and a limit of 100, misses give
                // 30, 60, 90 and then 120, so the fourth miss triggers.
                m_HurtAnimValue += _hurtChance;

                // 判斷累積破進度要顯示的動畫種類
                if (m_HurtAnimValue >= GameManagerControl.HurtAnimValueLimit)
                {
                    _ishit = true;
                    m_HurtAnimValue = 0;
                }
            }

            /// Method: 受擊(attacker, 技能傷害倍數, 是否為魔法傷害, 是否擊退, 是否中動作, 擊退力道)
            OnHit(skill.Enemy, skillPower, SkillStaticData.s_SkillMap[skill.SkillID].SkillType == 2, SkillStaticData.s_SkillMap[skill.SkillID].IsRepulse,
                                                                  _ishit, SkillStaticData.s_SkillMap[skill.SkillID].Force);
        }
    }

    /// <summary>
    /// 判斷並設定附著效果
    /// </summary>
    public override bool OnSetBuff(Weapon skill)
    {
        bool _isset = false;
        // Chance is a percent checked against a 0–100 roll, and a BuffEffect of 0 means the skill
        // has no buff to apply.
        float _chance = SkillStaticData.s_SkillMap[skill.SkillID].Chance;

        // 附著成功
        if (Random.Range(0f, 100f) <= _chance && SkillStaticData.s_SkillMap[skill.SkillID].BuffEffect != 0)
        {
            m_BuffContinue.OnCreateBuffItem(skill, SkillStaticData.s_SkillMap[skill.SkillID].BuffEffect);

            _isset = true;
        }

        return _isset;
    }

    /// <summary>
    /// (UI used only)
    /// 產生Buff
    /// 新增：情怒
    /// </summary>
    /// <param name="skillID"></param>
    public void OnCreateBuff(int skillID)
    {
        // Builds a buff straight from a skill ID, with null for the two trailing arguments.
        m_BuffContinue.OnCreateBuffItem(skillID, SkillStaticData.s_SkillMap[skillID].BuffEffect, null, null);
    }

    /// <summary>
    /// 角色被治療
    /// </summary>
    /// <param name="heal">HP</param>
    public override void OnHeal(int heal)
    {
        // HP is clamped to max, but totalHeal adds the full requested amount even when some of it
        // is clamped away.
        DoHpRecovery(heal);
        OnHealShow(heal);

        totalHeal += heal;
    }

    /// <summary>
    /// 最大HP改變(更新數值與UI)
    /// </summary>
    public override void OnSetMaxHp()
    {
        // PlusMaxHpPercent is given in percent and turned into a fraction; for example, 20 becomes
        // 0.2.
        CharacterStatus.fightAbi.OnModifyMaxHp(m_BuffContinue.PlusMaxHpPercent * 0.01f);

        // The bar gets both the new max and the current HP, so it rescales without a separate
        // refresh.
        ch_HpBar.SetMaxValue(CharacterStatus.fightAbi.max_hp);
        ch_HpBar.SetValue(CharacterStatus.fightAbi.hp);
    }

    /// <summary>
    /// 角色死亡
    /// </summary>
    public override void OnDie()
    {
    }

    /// <summary>
    /// 計算HP
    /// 傷害
    /// </summary>
    protected override void DoHpDamage(int damage)
    {
        // 扣除HP
        CharacterStatus.fightAbi.hp -= damage;

        // Blocked at 0
        if (CharacterStatus.fightAbi.hp < 0)
        {
            // HP never goes below 0, so the bar and FSM see 0 at most.
            CharacterStatus.fightAbi.hp = 0;
        }

        // 設定主畫面HP條
        if (ch_HpBar != null)
        {
            ch_HpBar.SetValue(CharacterStatus.fightAbi.hp);
        }

        // HP is mirrored into the FSM's "hp" float so the FSM can react to it.
        fsmCharacter.FsmVariables.FindFsmFloat("hp").Value = CharacterStatus.fightAbi.hp;
    }

    /// <summary>
    /// 計算HP
    /// 治療
    /// </summary>
    protected override void DoHpRecovery(int heal)
    {
        // 回復HP
        CharacterStatus.fightAbi.hp += heal;

        // Blocked at LIMIT
        if (CharacterStatus.fightAbi.hp > CharacterStatus.fightAbi.max_hp)
        {
            // HP never exceeds max_hp; for example, 90 + 30 with max 100 gives 100.
            CharacterStatus.fightAbi.hp = CharacterStatus.fightAbi.max_hp;
        }

        // 設定主畫面HP條
        if (ch_HpBar != null)
        {
            ch_HpBar.SetValue(CharacterStatus.fightAbi.hp);
        }

        fsmCharacter.FsmVariables.FindFsmFloat("hp").Value = CharacterStatus.fightAbi.hp;
    }

    #region damageShow
    /// <summary>
    /// Numbers queued by OnHit are shown together once more than 0.3s have passed and the list is
    /// non-empty. The timer keeps growing while the list is empty, so the first hit after a quiet
    /// spell shows on the next frame.
    /// </summary>
    protected override void OnUpdateDamageShow()
    {
        if (m_Timer > 0.3f && m_DamageList.Count > 0)
        {
            OnDamageShow(m_DamageList);
            m_DamageList.Clear();
            m_Timer = 0;
        }

        m_Timer += Time.deltaTime;
    }

    /// <summary>
    /// 顯示角色傷害
    /// </summary>
    /// <param name="damage"></param>
    public override void OnDamageShow(List<DamageData> damage)
    {
        for (int i = 0; i < damage.Count; ++i)
        {
            // `this == null` is true for a destroyed Unity object, which stops spawning for a
            // character removed mid-batch.
            if (this == null || ch_HpInfo == null)
            {
                break;
            }

            // Number objects come from the pool, and the loop stops if the pool returns none.
            Transform _go = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(MyPoolGameObjectManage.DamageShow);
            
            if (_go == null)
            {
                break;
            }

            // Each number spawns at the HP info's grandparent position with the HP info's
            // rotation, and the batch index is passed along.
            DamageShowUI _script = _go.GetComponent<DamageShowUI>();

            // 生成於角色上
            _script.StartDamageShow(damage[i], ch_HpInfo.transform.parent.parent.position, ch_HpInfo.transform.rotation, i, false);
        }
    }

    // 顯示治療
    public override void OnHealShow(int heal)
    {
        if (this == null || ch_HpInfo == null)
        {
            return;
        }

        Transform _go = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(MyPoolGameObjectManage.DamageShow);
        if (_go == null)
        {
            return;
        }

        DamageShowUI _script = _go.GetComponent<DamageShowUI>();
        // Heals use the overload without the trailing flag, always with index 0.
        _script.StartDamageShow(heal, ch_HpInfo.transform.parent.parent.position, ch_HpInfo.transform.rotation, 0);
    }
    #endregion

    #region Debuff
    /// <summary>
    /// 復活
    /// </summary>
    public override void OnRelive()
    {
        // 動畫
        fsmCharacter.SendEvent("RELIVE");
        
        // 生命值與UI
        DoHpRecovery(CharacterStatus.fightAbi.max_hp);
        // The HP info is re-enabled because CharacterHpInfoUI deactivates itself while its
        // attached character is dead.
        ch_HpInfo.gameObject.SetActive(true);

        // 無敵
        m_BuffContinue.OnSetTempInvincible(5);

        // 硬直累積
        m_HurtAnimValue = 0;

    }

    /// <summary>
    /// 給予角色施加力(用以反彈或是使用技能)
    /// </summary>
    public override void ApplyForce(EnemyControl enemy, float force)
    {
        // The enemy's rigidbody becomes non-kinematic, and any pending coroutine stored in
        // m_RigidbodyKinematic is stopped before a new push.
        enemy.GetAISys.GetRigidbody.isKinematic = false;

        if (enemy.m_RigidbodyKinematic != null)
        {
            enemy.StopCoroutine(enemy.m_RigidbodyKinematic);
        }

        // 力道
        Vector3 ForceDir = enemy.transform.position - transform.position;
        ForceDir.Normalize();
        // The force points from this character to the enemy and is scaled to force before y is
        // zeroed. For example, a direction (3,4,0) with force 10 becomes (6,8,0) and then (6,0,0),
        // so height differences shorten the push.
        ForceDir *= force;

        ForceDir.y = 0;
        enemy.GetAISys.GetRigidbody.AddForce(ForceDir, ForceMode.Impulse);
        MyGameTools.ShowLog(name + ">>" + enemy.name + ": 擊退敵人施加力" + ForceDir);

        // Hands kinematic handling back to the enemy with an argument of 1.
        enemy.OnCloseKinematic(1);
    }

    /// <summary>
    /// 已棄用
    /// 暫停角色走動
    /// </summary>
    public override void OnPauseWalkable(float time)
    {
    }

    public override void EnableWalkable()
    {
    }
    #endregion
    
    /// <summary>
    /// 角色自動面對最近敵人
    /// (技能視為主動技時不施行)
    /// </summary>
    /// <param name="skillID"></param>
    public override void OnAutoFindEnemy(int skillID)
    {
        // 視為主動技不自動找尋附近怪物
        if (SkillStaticData.s_SkillMap[skillID].ValidType == 1) 
        {
            // Skills with ValidType 1 do not auto-target or turn the character.
            return;
        }

        GameObject _enemy = GetFrontEnemy();

        if (_enemy == null)
        {
            return;
        }

        // The front enemy becomes the aggro target at aggro 50, replacing any current target.
        OnSetAggroAttackObj(_enemy.GetComponent<EnemyControl>());

        // 角色轉向面對敵人，正常狀態會一鍵面向作為特徵
        OnFacingAnObj(_enemy);
    }

    /// <summary>
    /// 設定進行鎖定的對象
    /// </summary>
    /// <param name="em"></param>
    protected override void OnSetAggroAttackObj(EnemyControl em)
    {
        // Locking a target always resets aggro to 50, whatever it was before.
        aggro = 50;
        m_AttackObject = em;
    }

    /// <summary>
    /// 清除角色的仇恨對象
    /// </summary>
    public override void OnClearAggroAttackObj()
    {
        // An aggro of -1 marks that there is no target.
        aggro = -1;
        m_AttackObject = null;
    }

    /// <summary>
    /// 角色仇恨值
    /// </summary>
    /// <param name="attacker">攻擊角色的對象</param>
    /// <param name="damage">攻擊角色的傷害值</param>
    protected override void OnAddAggro(EnemyControl attacker, int damage)
    {
        // Aggro gain is half the damage. The current target adds half of that again, so 40 damage
        // adds 10. Another attacker takes over when half its damage exceeds half the aggro; for
        // example, aggro 50 and 60 damage give 30 > 25. With no target, aggro is -1, so any hit
        // takes over.
        float _aggroValue = damage * 0.5f;

        // 原本的目標再主動增加50%該值
        if (attacker == m_AttackObject)
        {
            aggro += _aggroValue * 0.5f;
        }
        else if (_aggroValue > aggro * 0.5f)
        {
            OnSetAggroAttackObj(attacker);
            MyGameTools.ShowLog(name + ">>更換仇恨對象：" + attacker.name);
        }
    }

    /// <summary>
    /// 仇恨值衰退System
    /// </summary>
    public override void OnUpdateAggro()
    {
        // A missing or dead target sets aggro to -1; otherwise aggro decays by 0.5 per second.
        if (m_AttackObject == null)
        {
            aggro = -1;
        }
        else if (!m_AttackObject.IsAlive)
        {
            aggro = -1;
        }
        else if (aggro > 0)
        {
            aggro -= Time.deltaTime * 0.5f;
        }

        // 仇恨值歸零時，清除目標
        if (aggro <= 0 && m_AttackObject != null)
        {
            // Cleared once aggro reaches 0; at 0.5 per second, a fresh lock at 50 lasts about 100
            // seconds without new hits.
            MyGameTools.ShowLog(name + ": 仇恨衰退過低，清除目標");
            OnClearAggroAttackObj();
        }
    }

    #endregion

    /// <summary>
    /// 此為測試用的立即性受打function
    /// </summary>
    public void TestDamage(int damage)
    {
        // Skips damage calculation, aggro, flash, FSM hit event and damage numbers, and only
        // lowers HP and updates the bar and FSM.
        if (!IsAlive)
        {
            return;
        }

        // 扣除HP
        DoHpDamage(damage);            
    }
}
