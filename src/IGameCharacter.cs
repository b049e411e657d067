using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 角色基底
/// </summary>
public abstract class IGameCharacter : IMyGameObject
{
    [Header("角色資訊")]
    public CharacterHpInfoUI ch_HpInfo;
    protected SliderBarUI ch_HpBar;
    [Header("隊友=>跟隨位置，玩家角色=>被跟隨位置")]
    public Transform m_trFollowPos;
	
	protected float aggro;											//仇恨數值
    protected EnemyControl m_AttackObject;                          //攻擊目標
    protected int m_HitCount;										//被打中次數
    public CharacterManagerControl m_CharacterManager;              //角色管理系統
    /// <summary>
    /// Only derived classes can set the tag.
    /// </summary>
    public CharacterManagerControl.CharacterTag m_chTag { get; protected set; }      //角色標記
    [Header("增益控制")]
    public BuffContinue m_BuffContinue;                             //取得增益控制
    protected BuffControlUI m_BuffControlUI;                        //取得增益UI
    protected int totalHeal;                                        //該角色總治療量
    protected int totalDamage;
    protected float m_Timer;
    protected PlayMakerFSM fsmCharacter;
    protected List<DamageData> m_DamageList = new List<DamageData>();
    protected float originNavAgentSpeed = 1f;
    /// <summary>
    /// 角色動畫Behavior
    /// </summary>
    public GameChracterAnim animCharacter { get; protected set; }
    [SerializeField]
    protected AttackEventControl mainAttackEvent;                 //普攻事件參數
    protected int m_abilityID;                                      //能力id(角色)
    /// <summary>
    /// fsm角色
    /// </summary>
    public PlayMakerFSM FsmCharacter
    {
        get { return this.fsmCharacter; }
    }

    /// <summary>
    /// 角色能力id
    /// </summary>
    public int AbilityID
    {
        get { return this.m_abilityID; }
    }

    /// <summary>
    /// 角色狀態
    /// </summary>
    public CharacterStatus CharacterStatus { get; protected set; }

    /// <summary>
    /// 仇恨
    /// </summary>
    public float GetAggro
    {
        get { return this.aggro; }
    }

    /// <summary>
    /// 取得攻擊目標
    /// </summary>
    public EnemyControl GetAttackObject
    {
        get { return this.m_AttackObject; }
    }

	/// <summary>
	/// 被打中次數
	/// </summary>
	public int HitCount { get { return this.m_HitCount; } }

    /// <summary>
    /// 當前角色總計治療量
    /// </summary>
    public int GetMyTotalHeal
    {
        get { return this.totalHeal; }
    }

    /// <summary>
    /// 當前角色總計傷害
    /// </summary>
    public int GetMyTotalDamage
    {
        get { return this.totalDamage; }
    }

    /// <summary>
    /// A character with no status yet is treated as alive; otherwise it is alive while hp is above
    /// zero.
    /// </summary>
    public bool IsAlive
    {
        get
        {
            if (this.CharacterStatus == null) return true;
            return this.CharacterStatus.fightAbi.hp > 0;
        }
    }
    public bool IsDizzy
    {
        // This reads the buff's dizzy state and does not check the animator's IsInjured flag.
        get { return this.m_BuffContinue.IsDizzy; }
    }

    /// <summary>
    /// 初始能力值設定
    /// </summary>
    public abstract CharacterStatus GetCharacterStatus();
    /// <summary>
    /// 找最近敵人
    /// </summary>
    /// <param name="radius"></param>
    /// <returns></returns>
    public abstract EnemyControl FindAttackObject(float radius);
    /// <summary>
    /// 更新角色
    /// </summary>
    public abstract void Update();
    /// <summary>
    /// 角色初始化
    /// </summary>
    public abstract void Init();
    /// <summary>
    /// 初始化角色能力
    /// </summary>
    /// <param name="abilityID"></param>
    /// <param name="ch_spc"></param>
    /// <param name="ch_job"></param>
    protected abstract void OnInitStatus(int abilityID, CharacterSpecies ch_spc, CharacterJob ch_job);
    /// <summary>
    /// 主將能力轉變
    /// </summary>
    public abstract void OnChangeStatus(int newAbilityID);
    /// <summary>
    /// 設置跟隨目標
    /// </summary>
    /// <param name="target"></param>
    public abstract void OnSetFollowTarget(Transform target);
    /// <summary>
    /// 設定攻擊平面(根據普攻)
    /// </summary>
    public abstract void OnSetAttackRange();
    /// <summary>
    /// 設定攻擊平面
    /// </summary>
    public abstract void OnSetAttackRange(int skillid);
    /// <summary>
    /// 顯示攻擊平面
    /// </summary>
    /// <param name="id"></param>
    public abstract void OnShowAE(int id);
    /// <summary>
    /// 初始化技能
    /// </summary>
    /// <param name="abilityID"></param>
    public abstract void OnInitSkill(int abilityID);
    /// <summary>
    /// 設定技能到UI中
    /// </summary>
    /// <param name="abilityID"></param>
    protected abstract void OnSetSkillAtUI(int abilityID, bool isChangeCharacter);
    /// <summary>
    /// 面向傳入物件
    /// </summary>
    /// <param name="obj"></param>
    public abstract void OnFacingAnObj(GameObject obj);
    /// <summary>
    /// 普攻
    /// </summary>
    public abstract void OnAnimAttack();
    /// <summary>
    /// 跳躍
    /// </summary>
    public abstract void OnAnimJump();
    /// <summary>
    /// 技能施放
    /// </summary>
    /// <param name="animID"></param>
    public abstract void OnAnimSkill(animType animID);
    /// <summary>
    /// 取得位置
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public abstract Transform GetFXPos(FXPosition pos);
    /// <summary>
    /// Dizzy動畫
    /// </summary>
    /// <param name="isOn"></param>
    public abstract void OnAnimDizzy(bool isOn);
    /// <summary>
    /// 設定動畫速度
    /// </summary>
    public abstract void OnSetAnimSpeed();
    /// <summary>
    /// 設定水元素buff
    /// </summary>
    /// <param name="level"></param>
    public abstract void OnSetWaterBuff(int level);
    /// <summary>
    /// 開啟使用超級模式
    /// </summary>
    /// <param name="isOn"></param>
    public abstract void OnActiveSuperMode(bool isOn);
    /// <summary>
    /// 普攻
    /// </summary>
    public abstract void OnNmlAttack();
    /// <summary>
    /// 前方有無敵人
    /// </summary>
    /// <returns></returns>
    public abstract bool IsFrontEnemyExist();
    /// <summary>
    /// 取得前面的敵人
    /// </summary>
    /// <returns></returns>
    public abstract GameObject GetFrontEnemy();
    /// <summary>
    /// Layer(skill)是否在播放中
    /// </summary>
    /// <returns></returns>
    public abstract bool IsUsingSkill();
    /// <summary>
    /// 是否正在使用技能
    /// </summary>
    /// <param name="skillAnimNo"></param>
    /// <returns></returns>
    public abstract bool IsUsingSkill(int skillAnimNo);
    /// <summary>
    /// 角色被攻擊
    /// </summary>
    /// <param name="attacker">攻擊者</param>
    /// <param name="skillPower">傷害</param>
    /// <param name="isMagic">是否為魔法傷害</param>
    /// <param name="isRepulse">是否回擊</param>
    /// <param name="hit">送到animCharacter</param>
    /// <param name="force">被打中後的位移力道</param>
    public abstract void OnHit(EnemyControl attacker, float skillPower = 0f, bool isMagic = false, bool isRepulse = false, bool hit = true, float force = 0f);
    /// <summary>
    /// 角色被技能攻擊
    /// </summary>
    /// <param name="skill"></param>
    /// <param name="skillPower"></param>
    public abstract void OnHitBySkll(Weapon skill, float skillPower);
    /// <summary>
    /// 判斷buff是否需要增加傷害
    /// </summary>
    public abstract bool OnSetBuff(Weapon skill);
    /// <summary>
    /// 回復角色hp值
    /// </summary>
    /// <param name="heal"></param>
    public abstract void OnHeal(int heal);
    /// <summary>
    /// 設定最大Hp
    /// </summary>
    public abstract void OnSetMaxHp();
    /// <summary>
    /// 死亡
    /// </summary>
    public abstract void OnDie();
    /// <summary>
    /// 扣除hp值
    /// </summary>
    /// <param name="damage"></param>
    protected abstract void DoHpDamage(int damage);
    /// <summary>
    /// 回復hp值
    /// </summary>
    /// <param name="heal"></param>
    protected abstract void DoHpRecovery(int heal);
    /// <summary>
    /// 傷害數值更新
    /// </summary>
    protected abstract void OnUpdateDamageShow();
    /// <summary>
    /// 每次傷害時傷害內容
    /// </summary>
    /// <param name="damage"></param>
    public abstract void OnDamageShow(List<DamageData> damage);
    /// <summary>
    /// 治療顯示
    /// </summary>
    /// <param name="heal"></param>
    public abstract void OnHealShow(int heal);
    /// <summary>
    /// 復活
    /// </summary>
    public abstract void OnRelive();
    /// <summary>
    /// 施力後移動
    /// </summary>
    /// <param name="enemy"></param>
    /// <param name="force"></param>
    public abstract void ApplyForce(EnemyControl enemy, float force);
    /// <summary>
    /// 角色暫停移動(自動尋找敵人時)
    /// </summary>
    /// <param name="time"></param>
    public abstract void OnPauseWalkable(float time);
    /// <summary>
    /// 可以進行角色移動
    /// </summary>
    public abstract void EnableWalkable();
    /// <summary>
    /// 角色尋找敵人，發現後進行攻擊
    /// </summary>
    /// <param name="skillID"></param>
    public abstract void OnAutoFindEnemy(int skillID);
    /// <summary>
    /// 設定仇恨
    /// </summary>
    /// <param name="em"></param>
    protected abstract void OnSetAggroAttackObj(EnemyControl em);
    /// <summary>
    /// 清除仇恨目標
    /// </summary>
    public abstract void OnClearAggroAttackObj();
    /// <summary>
    /// 增加仇恨值
    /// </summary>
    /// <param name="attacker"></param>
    /// <param name="damage"></param>
    protected abstract void OnAddAggro(EnemyControl attacker, int damage);
    /// <summary>
    /// 更新仇恨值
    /// </summary>
    public abstract void OnUpdateAggro();
}
