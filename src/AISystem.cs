/*
 * Runs one enemy's behaviour as a state machine driven by Unity's Update. Init reads the
 * MonsterSetting: it builds warning and attack range child colliders, attaches an AIAttackSys and,
 * through OnSetMonsterType, fills UpdateAction with the per-frame steps for that monster type.
 * While the enemy is alive, each frame runs those steps. OnAIAction counts down a decision timer
 * in Idle, then calls AIDecision (patrol, random or sprint move) when there is no target, or
 * AIDecisionForAttack when there is one. That call picks a skill, tests its reach with
 * ChackDistance, and either attacks or moves through SetTarget. Aggro values decide when a target
 * is taken, switched or dropped. Init must run before Update because it sets the enemy reference
 * that every step reads, and ResetAI sets the home position and first timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// AI系統
/// </summary>
public class AISystem : MonoBehaviour
{

    #region 怪物AI
    /// <summary>
    /// 剛體
    /// </summary>
    private Rigidbody m_Rigidbody;
    /// <summary>
    /// 剛體
    /// </summary>
    public Rigidbody GetRigidbody { get { return m_Rigidbody; } }
    /// <summary>
    /// AI主體
    /// </summary>
    private EnemyControl enemy;

    /// <summary>
    /// 怪物移動用的navAgent
    /// </summary>
    private NavMeshAgent m_navAgent;
    /// <summary>
    /// 原本navAgent的speed
    /// </summary>
    private float originNavAgentSpeed;
    /// <summary>
    /// Base speed captured once in Init; OnSetMoveSpeed always scales from this value into
    /// originNavAgentSpeed, so repeated buff updates do not compound.
    /// </summary>
    private float originNavAgentSpeedBuff;
    /// <summary>
    /// 原本navAgent的stoppingDistance
    /// </summary>
    private float originStopDistance;
    /// <summary>
    /// 原本navAgent的angularSpeed
    /// </summary>
    private float originAngularSpeed;
    /// <summary>
    /// 原本navAgent的acceleration
    /// </summary>
    private float originAcceleration;

    /// <summary>
    /// 近身攻擊範圍
    /// </summary>
    private AttackEventControl m_AttackEvent;
    /// <summary>
    /// 警戒攻擊範圍
    /// </summary>
    private AttackEventControl m_WarningEvent;
    /// <summary>
    /// 警戒攻擊範圍
    /// </summary>
    public AttackEventControl WarningEvent { get { return m_WarningEvent; } }
    /// <summary>
    /// 追擊範圍
    /// </summary>
    private float m_fChasingDist;
    /// <summary>
    /// 追擊範圍
    /// </summary>
    public float fChasingDist { get { return m_fChasingDist; } }


    /// <summary>
    /// 原本位址
    /// </summary>
    private Vector3 m_vOriginPos;


    /// <summary>
    /// AI攻擊邏輯系統
    /// </summary>
    private AIAttackSys m_AIAttackSys;


    /// <summary>
    /// 各種巡邏點位置
    /// </summary>
    private Transform[] m_gaurdPosArr = new Transform[] { };
    /// <summary>
    /// 各種巡邏點位置
    /// </summary>
    public Transform[] GaurdPosArr { get { return m_gaurdPosArr; } }
    /// <summary>
    /// 攻擊對象
    /// </summary>
    [Header("攻擊對象")]
    [SerializeField]
    private IGameCharacter m_AttackObject = null;
    /// <summary>
    /// 攻擊對象
    /// </summary>
    public IGameCharacter GetAttackObject { get { return m_AttackObject; } }
    /// <summary>
    /// 警戒對象
    /// </summary>
    private IGameCharacter m_WarnObject = null;
    /// <summary>
    /// 仇恨
    /// </summary>
    private float m_aggro = -1;
    /// <summary>
    /// 仇恨
    /// </summary>
    public float GetAggro { get { return m_aggro; } set { m_aggro = value; } }
    /// <summary>
    /// 移動目標
    /// </summary>
    [Header("移動目標")]
    [SerializeField]
    private Transform moveTarget;


    /// <summary>
    /// Allied enemies whose targets this one may take over in OnUpdateAggro; assigned as a whole
    /// array by OnSetGaurdTarget, and null entries are skipped.
    /// </summary>
    private EnemyControl[] m_gaurdTargets = new EnemyControl[] { };

    private bool m_isPositive = false;

    /// <summary>
    /// Set for the two static monster types; when true, Init leaves the agent disabled, the walk
    /// helpers return at once and OnAddAggro ignores damage.
    /// </summary>
    protected bool m_isStaticObj = false;
    public bool IsStaticObj { get { return m_isStaticObj; } }

    /// <summary>
    /// 現在速度
    /// </summary>
    private float m_NowAggroSpeed = 0.2f;
    /// <summary>
    /// 超出追擊範圍的仇恨衰減速度
    /// </summary>
    [Header("超出追擊範圍的仇恨衰減速度")]
    public float m_OverAggroSpeed = 10;
    /// <summary>
    /// 本來的仇恨衰減速度
    /// </summary>
    [Header("本來的仇恨衰減速度")]
    public float m_OriginAggroSpeed = 1;
    /// <summary>
    /// 現在狀態
    /// </summary>
    [Header("現在狀態")]
    public AIstate m_NowState = AIstate.Idle;
    /// <summary>
    /// AI到達時間
    /// </summary>
    private float m_AIActionTimer = 0;
    /// <summary>
    /// 半徑
    /// </summary>
    private float fAiMoveRadius = 5;
    /// <summary>
    /// 號碼記數
    /// </summary>
    private int iGaurdPosIndex = 0;
    /// <summary>
    /// 警戒
    /// </summary>
    /// <param name="warn"></param>
    private void SetWarning(float warn)
    {
        // Creates a child named WarningRange whose AttackEventControl collects characters in
        // range; OnSetActiveAttack and OnSetWarningObject read its ListCharacter.
        m_WarningEvent = MyGameTools.AddChild("WarningRange", this.transform).AddComponent<AttackEventControl>();
        m_WarningEvent.transform.localPosition = Vector3.zero;
        m_WarningEvent.transform.localRotation = Quaternion.identity;
        // The radius gets a random 0–3 on top of the setting, so fWarnDist 10 yields a warning
        // radius anywhere from 10 to 13.
        m_WarningEvent.OnSetColliderSize(warn + UnityEngine.Random.Range(0f, 3f), false);
    }

    /// <summary>
    /// 近身攻擊
    /// </summary>
    private void SetAttackRng()
    {
        // The attack range child gets no size here; ChackDistance resizes it for the skill under
        // test before every range check.
        m_AttackEvent = MyGameTools.AddChild("AttackEvent", this.transform).AddComponent<AttackEventControl>();
        m_AttackEvent.transform.localPosition = Vector3.zero;
        m_AttackEvent.transform.localRotation = Quaternion.identity;

    }

    /// <summary>
    /// AI事件集合
    /// </summary>
    public System.Action AIDecision;
    /// <summary>
    /// Called by OnAIAction instead of AIDecision whenever m_AttackObject is set; left null for
    /// types that never fight.
    /// </summary>
    public System.Action AIDecisionForAttack;


    /// <summary>
    /// AI更新項目
    /// </summary>
    public List<System.Action> UpdateAction = new List<System.Action>();

    /// <summary>
    /// Pause handling comes before the alive check, so weapons are still interrupted on a dead
    /// enemy, while OnSetNowState keeps a Die state unchanged.
    /// </summary>
    private void Update()
    {

        // When the game becomes inactive, PauseAI runs once, because afterwards the state is
        // Pause; when the game is active again, the else branch leaves Pause.
        if (!MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameActive())
        {
            if (m_NowState != AIstate.Pause)
            {
                PauseAI();
            }
        }
        else if (m_NowState == AIstate.Pause)
        {
            RemoveMoveTarget();
            OnSetNowState(AIstate.Idle);
            // Idle freezes nothing, so the first decision after un-pausing comes about 0.1 s
            // later; this overrides the timer that OnSetNowState just set.
            m_AIActionTimer = 0.1f;
        }

        // Only the per-frame steps below are skipped for a dead enemy.
        if (!ChackAlive())
        {
            return;
        }

        // Steps run in the order OnSetMonsterType added them, e.g. for 巡邏怪_主動: OnSetActiveAttack,
        // OnChackArrivalTarget, OnFacingObj, OnAIAction, OnStopTracingMyEnemy, OnUpdateAggro.
        // OnStopTracingMyEnemy sets the decay rate before OnUpdateAggro uses it in the same frame.
        for (int i = 0; i < UpdateAction.Count; i++)
        {
            UpdateAction[i].Invoke();
        }
    }
    /// <summary>
    /// 仇恨減少速度
    /// </summary>
    private void OnUpdateAggro()
    {

        // Without a target, aggro sits at -1, so in OnAddAggro any non-negative hit exceeds aggro
        // × 0.5 and makes the attacker the target.
        if (m_AttackObject == null)
        {
            m_aggro = -1;
        }
        else if (m_aggro > 0)
        {
            // Aggro starts at 50 from OnSetAggroAttackObj; at the origin rate of 1 it lasts 50
            // seconds, and at the over-range rate of 10 it lasts 5 seconds.
            m_aggro -= (Time.deltaTime * m_NowAggroSpeed);
        }
        // An ally's target is adopted when it differs from ours, is alive, and the ally's aggro is
        // higher than ours.
        for (int i = 0; i < m_gaurdTargets.Length; i++)
        {
            if (m_gaurdTargets[i] == null)
            {
                continue;
            }
            if (m_gaurdTargets[i].GetAISys.GetAttackObject != null && m_gaurdTargets[i].GetAISys.GetAttackObject != m_AttackObject && m_gaurdTargets[i].GetAISys.GetAggro > m_aggro && m_gaurdTargets[i].GetAISys.GetAttackObject.IsAlive)
            {
                if (moveTarget != null)
                {
                    // While walking back to the home point (the marker sits exactly at
                    // m_vOriginPos), no ally's target is adopted.
                    if (moveTarget.position == m_vOriginPos)
                    {
                        return;
                    }
                }

                // Adoption resets aggro to 50 and returns, so the drop check below is skipped this
                // frame.
                OnSetAggroAttackObj(m_gaurdTargets[i].GetAISys.GetAttackObject);
                return;
            }
        }

        // The target is dropped once aggro reaches zero or below.
        if (m_aggro <= 0)
        {
            if (m_AttackObject != null)
            {
                // During an attack, a pre-attack turn or a stun, the target is kept even at zero
                // aggro; it is dropped on a later frame in another state.
                if (m_NowState == AIstate.NmlAttack || m_NowState == AIstate.SkillAttack || m_NowState == AIstate.Facing || m_NowState == AIstate.Injure)
                {
                    return;
                }
                OnClearAggroAttackObj();
                // A MovePosition marker is placed at the home point under the scene manager and
                // walked to; OnSetActiveAttack and OnUpdateAggro recognise this return trip
                // because the marker's position equals m_vOriginPos.
                moveTarget = MyGameTools.AddChild(MyGameTools.GetAsset("MovePosition"), MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.transform, m_vOriginPos).transform;
                SetTarget(moveTarget);
            }

        }
    }

    /// <summary>
    /// 當仇恨檢查後譯設定另一個攻擊對象，導致仇恨超出判定值將清除攻擊目標
    /// </summary>
    public void OnSetGaurdTarget(EnemyControl[] targets)
    {
        // The array reference is stored as given.
        m_gaurdTargets = targets;
    }
    /// <summary>
    /// AI是否是攻擊狀態
    /// </summary>
    public bool IsAttackstatus
    {
        get
        {
            // Facing, the half-second turn before a delayed attack, is not counted as attacking.
            return m_NowState == AIstate.NmlAttack || m_NowState == AIstate.SkillAttack;
        }
    }
    ///<summary>
    ///停止追蹤我的敵人
    ///</summary>
    private void OnStopTracingMyEnemy()
    {
        // Distance is measured from the home point, not from the target. With fChasingDist 20,
        // standing 25 from home switches decay to m_OverAggroSpeed.
        float dis = UnityEngine.Vector3.Distance(this.transform.position, m_vOriginPos);
        if (dis > m_fChasingDist)
        {
            m_NowAggroSpeed = m_OverAggroSpeed;
        }
        else
        {
            m_NowAggroSpeed = m_OriginAggroSpeed;
        }
    }
    /// <summary>
    /// 設定攻擊對象
    /// </summary>
    private void OnSetActiveAttack()
    {
        // A living target is kept; a dead one may be replaced from the warning range below.
        if (m_AttackObject != null)
        {
            if (m_AttackObject.IsAlive)
            {
                return;
            }
        }
        if (moveTarget != null)
        {
            // While returning home, no new target is picked from the warning range.
            if (moveTarget.position == m_vOriginPos)
            {
                return;
            }
        }
        // The first living, active character in the warning list becomes the target, so the
        // collider's list order decides between several candidates.
        List<IMyGameObject> targetList = WarningEvent.ListCharacter;
        for (int i = 0; i < targetList.Count; i++)
        {
            IGameCharacter targetCTR = targetList[i] as IGameCharacter;
            if (targetCTR.IsAlive && targetCTR.gameObject.activeInHierarchy)
            {
                OnSetAggroAttackObj(targetCTR);
                break;
            }
        }
    }

    private void OnSetWarningObject()
    {
        // The current warn object is kept while it lives and stays inside the warning range;
        // otherwise it is cleared and picked again below.
        if (m_WarnObject != null)
        {
            if (!m_WarnObject.IsAlive)
            {
                m_WarnObject = null;
            }
            else if (WarningEvent.ListCharacter.Contains(m_WarnObject))
            {
                return;
            }
            else
            {
                m_WarnObject = null;
            }
        }
        // The first living, active character in range becomes the warn object; OnSprintMove and
        // OnHitButDodge steer by it.
        List<IMyGameObject> targetList = WarningEvent.ListCharacter;
        for (int i = 0; i < targetList.Count; i++)
        {
            IGameCharacter targetCTR = targetList[i] as IGameCharacter;
            if (targetCTR.IsAlive && targetCTR.gameObject.activeInHierarchy)
            {
                m_WarnObject = targetCTR;
                break;
            }
        }
    }
    /// <summary>
    /// 檢查是否活著
    /// </summary>
    /// <returns></returns>
    private bool ChackAlive()
    {
        // Reads enemy, which InitMaster sets, so this works only after Init.
        return enemy.IsAlive;
    }

    /// <summary>
    /// 檢查是否眩暈
    /// </summary>
    /// <returns></returns>
    private bool ChackDizzy()
    {
        return enemy.IsDizzy;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="master"></param>
    /// <param name="ms"></param>
    public void Init(GameObject master, MonsterSetting ms)
    {
        // The master comes first because InitType reads the enemy's skills, status and animator.
        InitMaster(master);

        m_Rigidbody = GetComponent<Rigidbody>();

        // The range children and per-frame steps are set up before the agent is touched.
        InitType(ms);


        // Static objects stop and disable their agent and return before m_navAgent is assigned, so
        // SetTarget returns early for them.
        if (m_isStaticObj)
        {
            NavMeshAgent nav = GetComponent<NavMeshAgent>();
            if (nav != null)
            {
                if (nav.isOnNavMesh)
                {
                    nav.ResetPath();
                    nav.Stop();
                }
                nav.enabled = false;
            }
            return;
        }


        // The agent's current speed, stopping distance, angular speed and acceleration become the
        // base values; every later move writes multiples of these back into the agent.
        m_navAgent = GetComponent<NavMeshAgent>();

        if (m_navAgent != null)
        {
            originNavAgentSpeed = m_navAgent.speed;
            originNavAgentSpeedBuff = originNavAgentSpeed;
            originStopDistance = m_navAgent.stoppingDistance;
            originAngularSpeed = m_navAgent.angularSpeed;
            originAcceleration = m_navAgent.acceleration;
        }
    }
    /// <summary>
    /// 初始化主人
    /// </summary>
    /// <param name="master"></param>
    private void InitMaster(GameObject master)
    {
        enemy = master.GetComponent<EnemyControl>();
    }
    /// <summary>
    /// 初始化類型
    /// </summary>
    /// <param name="ms"></param>
    private void InitType(MonsterSetting ms)
    {
        // The attack system is added only when none exists yet, and never for the two static
        // types, whose steps never call it.
        if (m_AIAttackSys == null)
        {
            if (ms.type != MonsterType.靜態物件_不攻擊 && ms.type != MonsterType.不消失靜態物件_不攻擊)
            {
                m_AIAttackSys = gameObject.AddComponent<AIAttackSys>();
                m_AIAttackSys.Init(enemy, enemy.listSkill.ToArray(), enemy.NmlSkill);
            }
        }

        // The chasing distance limits how far from home the enemy may roam before aggro decays
        // faster and random moves head home.
        m_fChasingDist = ms.fChasingDist;


        // Warning range, attack range and patrol route by type: static gets none; 定點怪_被動 and
        // 守護型_條件被動 get an attack range only; 巡邏怪_主動 gets all three; 仇恨定點巡邏怪_主動 and Boss_主動 get
        // warning and attack ranges; 巡邏怪_不攻擊 gets a route and warning range.
        if (ms.type == MonsterType.靜態物件_不攻擊 || ms.type == MonsterType.不消失靜態物件_不攻擊)
        {//討論:嘗試簡化成單純沒有編譯怪物AI也沒有行為，但卻有血量機制可以被砍到的靜態物件
            m_isStaticObj = true;

        }
        else if (ms.type == MonsterType.定點怪_被動)
        {//攻擊範圍怪沒警戒怪物
            SetAttackRng();
        }
        else if (ms.type == MonsterType.巡邏怪_主動)
        {
            // The route Transforms are stored by reference; OnGaurdMove and OnSprintMove index
            // into them.
            m_gaurdPosArr = ms.tfRouteList;//巡邏資料
            SetWarning(ms.fWarnDist);
            SetAttackRng();
        }
        else if (ms.type == MonsterType.仇恨定點巡邏怪_主動)
        {
            SetWarning(ms.fWarnDist);
            SetAttackRng();
        }
        else if (ms.type == MonsterType.守護型_條件被動)
        {
            SetAttackRng();
        }
        else if (ms.type == MonsterType.Boss_主動)
        {
            SetWarning(ms.fWarnDist);
            SetAttackRng();
        }
        else if (ms.type == MonsterType.巡邏怪_不攻擊)
        {
            m_gaurdPosArr = ms.tfRouteList;//巡邏資料
            SetWarning(ms.fWarnDist);
        }

        // The per-frame steps are built after the range children exist, because those steps read
        // them.
        OnSetMonsterType(ms.type);

        //給予特殊能力
        foreach (SpAbilityType ai in ms.ai)
        {
            // Every listed special ability is added to the fight abilities; SpContinueSkill also
            // initialises the boss animation event with this enemy.
            enemy.EnemyStatus.fightAbi.addSpAbiblty(ai);
            if (ai == SpAbilityType.SpContinueSkill)//Boss連續技能
            {
                enemy.m_MecAnimator.GetAnimEvent.OnInitBossSpAbility(enemy);
            }
        }
    }

    /// <summary>
    /// 設定類型
    /// </summary>
    /// <param name="type"></param>
    public void OnSetMonsterType(MonsterType type)
    {
        // Clearing first lets a later call replace the whole behaviour set rather than add to it.
        UpdateAction.Clear();
        // Static types get no steps at all, and no aggro steps below, because AIDecisionForAttack
        // stays null.
        if (type == MonsterType.靜態物件_不攻擊 || type == MonsterType.不消失靜態物件_不攻擊)
        {
            m_isStaticObj = true;
            AIDecision = null;
            AIDecisionForAttack = null;

        }
        else if (type == MonsterType.定點怪_被動)
        {
            // Passive types lack OnSetActiveAttack, so they gain a target only through OnAddAggro
            // or by adopting an ally's target.
            UpdateAction.Add(OnChackArrivalTarget);
            UpdateAction.Add(OnFacingObj);
            UpdateAction.Add(OnAIAction);
            AIDecision = OnAIRandomMove;
            AIDecisionForAttack = OnAIForAttackObj;
        }
        else if (type == MonsterType.巡邏怪_主動)
        {
            UpdateAction.Add(OnSetActiveAttack);
            UpdateAction.Add(OnChackArrivalTarget);
            UpdateAction.Add(OnFacingObj);
            UpdateAction.Add(OnAIAction);
            AIDecision = OnAIGaurdPosMove;
            AIDecisionForAttack = OnAIForAttackObj;
        }
        else if (type == MonsterType.仇恨定點巡邏怪_主動)
        {
            UpdateAction.Add(OnSetActiveAttack);
            UpdateAction.Add(OnChackArrivalTarget);
            UpdateAction.Add(OnFacingObj);
            UpdateAction.Add(OnAIAction);
            AIDecision = OnAIRandomMove;
            AIDecisionForAttack = OnAIForAttackObj;
        }
        else if (type == MonsterType.守護型_條件被動)
        {
            UpdateAction.Add(OnChackArrivalTarget);
            UpdateAction.Add(OnFacingObj);
            UpdateAction.Add(OnAIAction);
            AIDecision = OnAIRandomMove;
            AIDecisionForAttack = OnAIForAttackObj;
        }
        else if (type == MonsterType.Boss_主動)
        {
            UpdateAction.Add(OnSetActiveAttack);
            UpdateAction.Add(OnChackArrivalTarget);
            UpdateAction.Add(OnFacingObj);
            UpdateAction.Add(OnAIAction);
            // A boss with no target makes no idle moves, because AIDecision is null.
            AIDecision = null;
            AIDecisionForAttack = OnAIForAttackObj;
        }
        else if (type == MonsterType.巡邏怪_不攻擊)
        {
            // The non-attacking patrol tracks a warn object instead of a target, has no facing
            // step, and gets no aggro steps.
            UpdateAction.Add(OnSetWarningObject);
            UpdateAction.Add(OnChackArrivalTarget);
            UpdateAction.Add(OnAIAction);
            AIDecision = OnAISprintMove;
            AIDecisionForAttack = null;
        }
        // Every type that fights a target (a hit gives even the passive ones one through
        // OnAddAggro) lets its aggro decay, drops the target and walks home.
        if (AIDecisionForAttack != null)
        {
            // Decay-rate selection runs before aggro decay, so the rate applies in the same frame.
            UpdateAction.Add(OnStopTracingMyEnemy);
            UpdateAction.Add(OnUpdateAggro);
        }
    }

    /// <summary>
    /// AI初始化，在預設物件裡初始化
    /// </summary>
    public void ResetAI()
    {
        // The state is written directly, without OnSetNowState, so no animation plays and no Die
        // check applies.
        m_NowState = AIstate.Idle;

        if (m_navAgent != null)
        {
            // Re-enables an agent that OnDie turned off.
            m_navAgent.enabled = true;
            m_navAgent.Stop();
        }

        m_aggro = -1;
        // The home point is wherever the enemy stands when ResetAI runs; chasing distance, return
        // trips and random moves are measured from it.
        m_vOriginPos = this.transform.position;
        // The first decision comes 0.2 to 0.9 seconds later.
        m_AIActionTimer = 0.2f + UnityEngine.Random.Range(0.00f, 0.7f);


    }

    /// <summary>
    /// AI事件
    /// </summary>
    private void OnAIAction()
    {

        // The timer counts down only in Idle, so walking, chasing or attacking holds the next
        // decision until the enemy is idle again.
        if (m_AIActionTimer < 0)
        {
            if (m_AttackObject != null)
            {
                if (AIDecisionForAttack != null)
                {
                    AIDecisionForAttack();
                }
            }
            else
            {
                if (AIDecision != null)
                {
                    AIDecision();
                }
            }
            // Slow lengthens and fast shortens the interval: spd 1.5 with SlowPercent 20 and
            // FastPercent 0 gives 1.5 × 1.2 = 1.8 s plus 0–0.2 s.
            m_AIActionTimer = (enemy.EnemyStatus.fightAbi.spd * (1 + (enemy.m_BuffContinue.SlowPercent * 0.01f) - (enemy.m_BuffContinue.FastPercent * 0.01f))) + UnityEngine.Random.Range(0, 0.2f);
        }
        else if (m_NowState == AIstate.Idle)
        {
            // Counting down happens only in Idle.
            m_AIActionTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// AI指定巡邏事件
    /// </summary>
    public void OnAIGaurdPosMove()
    {
        if (m_NowState == AIstate.Idle)
        {
            int num = UnityEngine.Random.Range(0, 100);
            // Integer Random.Range excludes the maximum, so num is 0–99 and a patrol step happens
            // on 25 of every 100 decisions.
            if (num < 25)
            {
                OnGaurdMove();
            }
        }
    }
    /// <summary>
    /// AI隨機移動事件
    /// </summary>
    public void OnAIRandomMove()
    {
        if (m_NowState == AIstate.Idle)
        {
            int num = UnityEngine.Random.Range(0, 100);
            // A random wander happens on 10 of every 100 idle decisions.
            if (num < 10)
            {
                OnRandomMove();
            }
        }
    }
    /// <summary>
    /// 奔跑型
    /// </summary>
    public void OnAISprintMove()
    {
        if (m_NowState == AIstate.Idle)
        {
            // Sprinters move to their next route point on every idle decision.
            OnSprintMove();
        }
    }



    /// <summary>
    /// 有攻擊對象的狀態
    /// </summary>
    private void OnAIForAttackObj()
    {
        // Decisions are made only from Idle, so a chase or attack in progress is not interrupted.
        if (m_NowState != AIstate.Idle)
        {
            return;
        }
        // A dead target produces no action here; OnSetActiveAttack or OnUpdateAggro replaces or
        // drops it.
        if (!m_AttackObject.IsAlive)
        {
            return;
        }

        // A target that is no longer active in the hierarchy is swapped for the player character.
        if (!m_AttackObject.gameObject.activeInHierarchy)
        {
            OnSetAggroAttackObj(enemy.m_SceneManager.m_GameManager.m_CharacterManager.player);
            return;
        }

        m_AIAttackSys.m_count = 0;
        //選擇技能
        m_NowSkill = m_AIAttackSys.GetAttackSkill(GetDisType());

        int result = 0;
        float dis = 0;

        // When the attack system picks no skill, the normal attack is tried, unless the
        // IsNmlAttack buff flag is set.
        if (m_NowSkill == null)
        {
            bool cannotNmlAttack = enemy.m_BuffContinue.IsNmlAttack;
            if (!cannotNmlAttack && enemy.NmlSkill != null)
            {//若沒找到技能，則判定普攻技能能不能打到敵方
                m_NowSkill = enemy.NmlSkill;
                // ChackDistance codes: 1 means in reach now, 2 means move closer, 3 means back off
                // first, and 4 means a misconfigured range, for which nothing happens.
                result = ChackDistance(enemy.NmlSkill, out dis);
                if (result == 1)
                {
                    OnSetNowState(AIstate.NmlAttack);
                    m_AIAttackSys.OnSkillAttack(enemy.NmlSkill, true);
                    // Clearing the skill after firing means a pending OnMoveEndAttack callback
                    // sees null and returns to Idle instead of firing again.
                    m_NowSkill = null;
                }
                else if (result == 2 || result == 3)
                {
                    // The skill stays in m_NowSkill during the move, so OnMoveEndAttack can use it
                    // on arrival.
                    SetTarget(result, dis);
                }
            }
        }
        else if (m_NowSkill == enemy.NmlSkill)
        {
            // The same normal-attack path as above runs when the attack system itself picks the
            // normal skill.
            bool cannotNmlAttack = enemy.m_BuffContinue.IsNmlAttack;
            if (!cannotNmlAttack && enemy.NmlSkill != null)
            {

                m_NowSkill = enemy.NmlSkill;
                result = ChackDistance(enemy.NmlSkill, out dis);
                if (result == 1)
                {
                    OnSetNowState(AIstate.NmlAttack);
                    m_AIAttackSys.OnSkillAttack(enemy.NmlSkill, true);
                    m_NowSkill = null;
                }
                else if (result == 2 || result == 3)
                {
                    SetTarget(result, dis);
                }
            }
        }
        else
        {
            // Other skills are blocked only by the IsParalysis buff flag.
            bool isParalysis = enemy.m_BuffContinue.IsParalysis;
            if (!isParalysis)
            {
                result = ChackDistance(m_NowSkill, out dis);
                if (result == 1)
                {
                    OnSetNowState(AIstate.SkillAttack);
                    m_AIAttackSys.OnSkillAttack(m_NowSkill, false);
                    m_NowSkill = null;
                }
                else if (result == 2 || result == 3)
                {
                    SetTarget(result, dis);
                }
            }
        }

    }

    /// <summary>
    /// 檢查距離
    /// </summary>
    /// <returns></returns>
    private int ChackDistance(Skill sk, out float dis)
    {
        float radius = 0;

        // Angle, range type, radius and distance all come from the static skill table, keyed by
        // SkillID.
        float angle = SkillStaticData.s_SkillMap[sk.SkillID].Angle;

        int validType = SkillStaticData.s_SkillMap[sk.SkillID].ValidType;//選擇條件
        // Range type 1 is melee: reach = Radius × BasicAtkRange + own model radius, and dis = 0
        // tells SetTarget to use only stopping distances.
        if (validType == 1)
        {
            //近身
            radius = SkillStaticData.s_SkillMap[sk.SkillID].Radius * GameManagerControl.BasicAtkRange;
            radius = enemy.fModelRadius + radius;
            dis = 0;
            // The shared attack collider is resized to this skill's reach, so it keeps the size
            // from the most recently tested skill.
            m_AttackEvent.OnSetColliderSize(radius, false);
            if (m_AttackEvent.IsInRange(m_AttackObject) && m_AttackEvent.IsInAngle(m_AttackObject.transform, angle))
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }
        else
        {//遠距
            // Ranged reach = Distance × BasicAtkRange + own model radius; e.g. Distance 4,
            // BasicAtkRange 2, model radius 1 gives 9, also returned as dis for SetTarget.
            radius = SkillStaticData.s_SkillMap[sk.SkillID].Distance * GameManagerControl.BasicAtkRange;
            radius = enemy.fModelRadius + radius;
            m_AttackEvent.OnSetColliderSize(radius, false);
            dis = radius;
            // A reach no larger than 1.5 × own radius returns 4; e.g. a model radius of 4 with a
            // reach of 6 hits 6 ≥ 6 and logs the error.
            if (enemy.fModelRadius * 1.5f >= radius)
            {
                Debug.LogError("遠距離技能設定的射程不能比使用此技能的怪物的半徑*1.5還小");
                return 4;
            }
            if (m_AttackEvent.IsInRange(m_AttackObject) && m_AttackEvent.IsInAngle(m_AttackObject.transform, angle))
            {//兩者重疊
                // The gap is measured from this enemy's centre to the target's surface.
                float disToAtkTargetAndMyTarget = Vector3.Distance(this.transform.position, m_AttackObject.transform.position) - m_AttackObject.fModelRadius;

                // Too close means a gap below a random threshold between 1.5r and 1.5r + 2; with r
                // = 1, that is 1.5 to 3.5.
                if (disToAtkTargetAndMyTarget <= UnityEngine.Random.Range(enemy.fModelRadius * 1.5f, enemy.fModelRadius * 1.5f + 2))
                {//比怪物半徑稍大的距離就要後退放技能!
                    return 3;
                }
                else
                {
                    //先檢查Y軸高度，高度一樣再檢查水平軸是否有牆壁或是障礙物
                    Vector3 upOffset = Vector3.up * (m_AttackObject.fModelHigh / 2f);
                    // NavMesh.Raycast returns true when the straight nav-mesh line is blocked; the
                    // ray runs at half the target's height, and a blocked line means approach
                    // rather than fire.
                    if (NavMesh.Raycast(this.transform.position + upOffset, m_AttackObject.transform.position + upOffset, out hit, NavMesh.AllAreas))
                    {//有路障
                        return 2;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            else
            { //不重疊
                return 2;
            }
        }

    }

    /// <summary>
    /// 取得往後移動的距離
    /// </summary>
    /// <param name="backward"></param>
    /// <param name="center"></param>
    /// <param name="radius"></param>
    /// <returns></returns>
    private Vector3 GetBackwardsPos(Vector3 backward, Vector3 center, float radius, float angle = 15)
    {

        // A zero vector from RandomCirclePoint counts as no point found, and the centre, which the
        // callers pass as the target's position, is returned.
        Vector3 vRandomPos = MyGameTools.RandomCirclePoint(backward, center, radius, 2, angle, 1.0f);
        if (vRandomPos == Vector3.zero)
        {
            return center;
        }

        return vRandomPos;
    }



    private DistanceType GetDisType()
    {
        DistanceType result = DistanceType.Long;
        // Close means a surface gap of at most 1.5 × own model radius, the same threshold
        // ChackDistance uses as its lower bound.
        float dis = Vector3.Distance(this.transform.position, m_AttackObject.transform.position) - m_AttackObject.fModelRadius;
        if (dis <= enemy.fModelRadius * 1.5f)
        {
            result = DistanceType.Close;
        }
        return result;

    }

    /// <summary>
    /// 設定AI現在狀態
    /// </summary>
    /// <param name="state"></param>
    public void OnSetNowState(AIstate state)
    {
        // Die is final; no later state is accepted.
        if (m_NowState == AIstate.Die)
        {
            return;
        }
        // Repeating the current state leaves the decision timer untouched.
        if (m_NowState == state)
        {
            return;
        }

        // Every real state change restarts the decision timer with the same formula as OnAIAction;
        // it counts down once the enemy is Idle again.
        m_AIActionTimer = (enemy.EnemyStatus.fightAbi.spd * (1 + (enemy.m_BuffContinue.SlowPercent * 0.01f) - (enemy.m_BuffContinue.FastPercent * 0.01f))) + UnityEngine.Random.Range(0, 0.2f);

        if (state == AIstate.Die)
        {
            m_NowState = AIstate.Die;
            enemy.OnCallAnim(animType.Die);
            RemoveMoveTarget();
        }
        else
        {//死亡後的狀態不給修改
            // Any state other than Die requires the enemy to be alive.
            if (!ChackAlive())
            {
                return;
            }

            if (state == AIstate.Injure)
            {//眩暈狀態
                m_NowState = AIstate.Injure;
                //播放狀態
                enemy.OnCallAnim(animType.Injure);

                // Stop halts the agent but keeps its path, unlike OnStopWalk.
                OnPauseWalk();

            }
            else if (state == AIstate.Idle)
            {//閒置狀態
                m_NowState = AIstate.Idle;

                //播放狀態
                enemy.OnCallAnim(animType.Idle);

                //轉身速度
                FacingSpeed = originFacingSpeed;
            }
            else if (state == AIstate.Walk)
            {//移動狀態
                m_NowState = AIstate.Walk;
                //播放狀態
                enemy.OnCallAnim(animType.Walk);

                OnPauseWalk();
            }
            else if (state == AIstate.Chase)
            {//追殺狀態


                if (m_NowState != AIstate.Walk)
                {
                    OnPauseWalk();
                }

                m_NowState = AIstate.Chase;
                //播放狀態
                enemy.OnCallAnim(animType.Run);
            }
            else if (state == AIstate.Sprint)
            {//奔跑狀態
                m_NowState = AIstate.Sprint;
                //播放狀態
                enemy.OnCallAnim(animType.Sprint);
                // Sprint resumes the agent after a pause.
                OnResumeWalk();
            }
            else if (state == AIstate.NmlAttack)
            {//普通攻擊狀態
                m_NowState = AIstate.NmlAttack;
                //播放狀態
                enemy.OnCallAnim(animType.Idle);

                //停止移動
                OnStopWalk();

            }
            else if (state == AIstate.SkillAttack)
            {//技能攻擊狀態
                m_NowState = AIstate.SkillAttack;
                //播放狀態
                enemy.OnCallAnim(animType.Idle);

                //停止移動
                OnStopWalk();
            }
            else if (state == AIstate.KeepAway)
            {//拉開距離狀態
                m_NowState = AIstate.KeepAway;
                //播放狀態
                enemy.OnCallAnim(animType.KeepAway);


                OnPauseWalk();
            }
            else if (state == AIstate.JumpKeepAway)
            {//跳躍拉開距離
                m_NowState = AIstate.JumpKeepAway;
                enemy.OnCallAnim(animType.JumpKeepAway);


                OnPauseWalk();
                FacingSpeed = originFacingSpeed;
            }
            else if (state == AIstate.Facing)
            {//單純面向某甲物體
                m_NowState = AIstate.Facing;
                enemy.OnCallAnim(animType.Idle);



                OnPauseWalk();
            }
            else if (state == AIstate.Hurt)
            {//受傷狀態
                m_NowState = AIstate.Hurt;
                enemy.OnCallAnim(animType.Hurt);

                // A hit clears the path, so the enemy does not continue to its old destination.
                OnStopWalk();
            }
            else if (state == AIstate.Pause)
            {//暫停狀態
                m_NowState = AIstate.Pause;
                enemy.OnCallAnim(animType.Idle);



                // Pausing destroys or forgets the move target, so un-pausing starts with a fresh
                // decision.
                RemoveMoveTarget();


                OnStopWalk();
            }
        }
    }
    /// <summary>
    /// 設定死亡
    /// </summary>
    public void OnDie()
    {
        // The state change comes first, while the agent is still enabled, so RemoveMoveTarget runs
        // with a working agent; ResetAI re-enables the agent later.
        OnSetNowState(AIstate.Die);
        if (m_navAgent != null)
        {
            m_navAgent.enabled = false;
        }

        m_AttackObject = null;
        m_NowSkill = null;
    }
    /// <summary>
    /// 暫停AI
    /// </summary>
    public void PauseAI()
    {
        // Each skill's weapons are pruned of entries MyGameTools.IsScriptEmpty flags, interrupted
        // and then cleared; the normal skill follows the same steps.
        for (int i = 0; i < enemy.listSkill.Count; i++)
        {
            if (enemy.listSkill[i].WeaponList != null)
            {
                enemy.listSkill[i].WeaponList.RemoveAll(MyGameTools.IsScriptEmpty);
                for (int i1 = 0; i1 < enemy.listSkill[i].WeaponList.Count; i1++)
                {
                    enemy.listSkill[i].WeaponList[i1].InterruptWeapon();
                }
                enemy.listSkill[i].WeaponList.Clear();
            }
        }
        if (enemy.NmlSkill != null)
        {
            if (enemy.NmlSkill.WeaponList != null)
            {
                enemy.NmlSkill.WeaponList.RemoveAll(MyGameTools.IsScriptEmpty);
                for (int i1 = 0; i1 < enemy.NmlSkill.WeaponList.Count; i1++)
                {
                    enemy.NmlSkill.WeaponList[i1].InterruptWeapon();
                }
                enemy.NmlSkill.WeaponList.Clear();
            }
        }
        // Pause is set after the weapons stop; OnSetNowState leaves a dead enemy in Die.
        OnSetNowState(AIstate.Pause);
    }
    /// <summary>
    /// 攻擊技能命中則會中斷技能使用
    /// </summary>
    /// <param name="Hit"></param>
    public void OnHit(bool Hit = false)
    {
        // Without a confirmed hit, nothing is interrupted.
        if (!Hit)
        {
            return;
        }
        for (int i = 0; i < enemy.listSkill.Count; i++)
        {
            if (enemy.listSkill[i].WeaponList != null)
            {
                enemy.listSkill[i].WeaponList.RemoveAll(MyGameTools.IsScriptEmpty);
                for (int i1 = 0; i1 < enemy.listSkill[i].WeaponList.Count; i1++)
                {
                    enemy.listSkill[i].WeaponList[i1].InterruptWeapon();
                }
                enemy.listSkill[i].WeaponList.Clear();
            }
        }
        if (enemy.NmlSkill != null)
        {
            if (enemy.NmlSkill.WeaponList != null)
            {
                enemy.NmlSkill.WeaponList.RemoveAll(MyGameTools.IsScriptEmpty);
                for (int i1 = 0; i1 < enemy.NmlSkill.WeaponList.Count; i1++)
                {
                    enemy.NmlSkill.WeaponList[i1].InterruptWeapon();
                }
                enemy.NmlSkill.WeaponList.Clear();
            }
        }

        // A stun or death is not overridden by Hurt, though the weapons above are still
        // interrupted.
        if (m_NowState == AIstate.Injure || m_NowState == AIstate.Die)
        {
            return;
        }
        OnSetNowState(AIstate.Hurt);
    }

    /// <summary>
    /// 設定眩暈
    /// </summary>
    /// <param name="isOn"></param>
    public void OnDizzy(bool isOn)
    {
        if (m_NowState == AIstate.Die)
        {
            return;
        }
        if (isOn)
        {
            // Ending a stun returns to Idle, which restarts the decision countdown.
            OnSetNowState(AIstate.Injure);
        }
        else
        {
            OnSetNowState(AIstate.Idle);
        }
    }

    public void OnSetMoveSpeed()
    {
        // Slow 30 and Fast 10 give base × (1 − 0.3 + 0.1) = 0.8 × base; the agent picks this up on
        // the next SetTarget.
        originNavAgentSpeed = originNavAgentSpeedBuff * (1 - (enemy.m_BuffContinue.SlowPercent * 0.01f) + (enemy.m_BuffContinue.FastPercent * 0.01f));
    }

    /// <summary>
    /// 設定目標
    /// </summary>
    /// <param name="target"></param>
    public void SetTarget(Transform target)
    {
        // Static objects have no agent, so they never move.
        if (m_navAgent == null)
        {
            return;
        }

        moveTarget = target;
        // A null target clears the path without changing state.
        if (target == null)
        {
            m_navAgent.ResetPath();
        }
        else
        {
            // Player and Partner transforms are stored but not walked to; chasing them goes
            // through the other SetTarget overload.
            if (!target.CompareTag("Player") && !target.CompareTag("Partner"))
            {
                m_navAgent.stoppingDistance = originStopDistance;
                m_navAgent.acceleration = originAcceleration;
                if (enemy.GetMonsterType == MonsterType.巡邏怪_不攻擊)
                {
                    // The non-attacking patrol runs at a fixed speed of 40 and an angular speed of
                    // 480, not its configured values.
                    m_navAgent.speed = 40;
                    m_navAgent.angularSpeed = 480;
                    OnSetNowState(AIstate.Sprint);
                }
                else
                {
                    m_navAgent.speed = originNavAgentSpeed;
                    m_navAgent.angularSpeed = originAngularSpeed;
                    OnSetNowState(AIstate.Walk);
                }

                // The destination is the target's position now; it is not updated if the target
                // moves.
                m_navAgent.SetDestination(moveTarget.position);

            }
        }
    }

    /// <summary>
    /// 設定攻擊目標
    /// </summary>
    /// <param name="result"></param>
    /// <param name="dis"></param>
    public void SetTarget(int result, float dis)
    {
        if (m_navAgent == null || m_AttackObject == null)
        {
            return;
        }
        // Result 2 means move closer: chase at double speed until within the computed stopping
        // distance.
        if (result == 2)
        {//間距過遠
            // Ranged dis 9 becomes a random value between 6.5 and 10; melee dis 0 stays 0.
            dis = dis != 0 ? UnityEngine.Random.Range(dis - 2.5f, dis + 1) : 0;

            float stopDis = dis != 0 ? originStopDistance - enemy.fModelRadius : originStopDistance;
            // Ranged: stop = base stop − own radius + target radius + dis; e.g. 1 − 1 + 0.5 + 8 =
            // 8.5. Melee: base stop + target radius.
            m_navAgent.stoppingDistance = stopDis + m_AttackObject.fModelRadius + dis;
            // Kept for OnChackArrivalTarget, which compares centre distance against it, because
            // the agent's own stopping distance may be halved later.
            m_CurrentStopDis = m_navAgent.stoppingDistance;
            m_navAgent.speed = originNavAgentSpeed * 2;
            m_navAgent.angularSpeed = originAngularSpeed;
            m_navAgent.acceleration = originAcceleration;
            m_navAgent.SetDestination(m_AttackObject.transform.position);

            OnSetNowState(AIstate.Chase);
        }
        else if (result == 3)
        {
            // The jump variant is chosen by the animator's m_isJumpKeepAway flag.
            if (enemy.m_MecAnimator.m_isJumpKeepAway)
            {//距離過近進行跳躍後退
                m_navAgent.stoppingDistance = 0.2f;
                m_navAgent.speed = originNavAgentSpeed * 6;
                m_navAgent.angularSpeed = 0;
                m_navAgent.acceleration = originAcceleration * 4;
                // The retreat distance is capped at 15.
                dis = (dis > 15 ? 15 : dis);
                // The retreat point is chosen around the target, in the direction behind this
                // enemy.
                Vector3 vTarget = GetBackwardsPos(-this.transform.forward, m_AttackObject.transform.position, dis + m_AttackObject.fModelRadius);
                // Jump-back timing: AccelerationTime is the time to reach full speed (speed /
                // acceleration). With speed 6s and acceleration 4a that is 1.5·s/a seconds,
                // covering acceleration·t²/2 metres. The rest of the distance is divided by half
                // the speed, so waitTime runs longer than a full-speed move would. If the target
                // is closer than the acceleration distance, DistanceVal goes negative and the wait
                // shrinks.
                float AccelerationTime = m_navAgent.speed / m_navAgent.acceleration;
                float AccelerationDistance = m_navAgent.acceleration * Mathf.Pow(AccelerationTime, 2) / 2;
                float DistanceVal = Vector3.Distance(this.transform.position, vTarget);
                DistanceVal = DistanceVal - AccelerationDistance;
                float waitTime = AccelerationTime + (DistanceVal / (m_navAgent.speed / 2));
                m_navAgent.SetDestination(vTarget);
                OnSetNowState(AIstate.JumpKeepAway);
                // The attack is triggered after waitTime, whether or not the point was reached.
                StartCoroutine(MyGameTools.IDelay(waitTime, OnMoveEndAttack));
            }
            else
            {//距離過近先後退在攻擊
                // Walk-back variant: s = 3, a = 8 become speed 9 and acceleration 12, so t = 0.75
                // and acceleration distance = 3.375. For a 10 m retreat, wait = 0.75 + 6.625 / 4.5
                // ≈ 2.22 s.
                m_navAgent.stoppingDistance = 0.2f;
                m_navAgent.speed = originNavAgentSpeed * 3;
                m_navAgent.angularSpeed = originAngularSpeed * 2;
                m_navAgent.acceleration = originAcceleration * 1.5f;
                dis = (dis > 15 ? 15 : dis);
                Vector3 vTarget = GetBackwardsPos(-this.transform.forward, m_AttackObject.transform.position, dis + m_AttackObject.fModelRadius);
                float AccelerationTime = m_navAgent.speed / m_navAgent.acceleration;
                float AccelerationDistance = m_navAgent.acceleration * Mathf.Pow(AccelerationTime, 2) / 2;
                float DistanceVal = Vector3.Distance(this.transform.position, vTarget);
                DistanceVal = DistanceVal - AccelerationDistance;
                float waitTime = AccelerationTime + (DistanceVal / (m_navAgent.speed / 2));
                m_navAgent.SetDestination(vTarget);
                //目標接近之後在攻擊
                OnSetNowState(AIstate.KeepAway);
                StartCoroutine(MyGameTools.IDelay(waitTime, OnMoveEndAttack));
            }
        }

    }
    /// <summary>
    /// 暫停移動，預計會把它用在攻擊上
    /// </summary>
    public void OnPauseWalk()
    {
        // Static objects have no agent to stop.
        if (m_isStaticObj)
        {
            return;
        }
        // Only an enabled agent is stopped, since OnDie disables it.
        if (m_navAgent.enabled)
        {
            m_navAgent.Stop();
        }
    }
    /// <summary>
    /// 停止移動
    /// </summary>
    public void OnStopWalk()
    {
        if (m_isStaticObj)
        {
            return;
        }
        if (m_navAgent.enabled)
        {
            // ResetPath also drops the destination, so a later resume does not restart the old
            // path.
            m_navAgent.ResetPath();
            m_navAgent.Stop();
        }
    }
    /// <summary>
    /// 繼續移動
    /// </summary>
    public void OnResumeWalk()
    {
        if (m_isStaticObj)
        {
            return;
        }
        if (m_navAgent.enabled)
        {
            // Resume continues the existing path; it sets no new destination.
            m_navAgent.Resume();
        }
    }
    /// <summary>
    /// 巡邏
    /// </summary>
    private void OnGaurdMove()
    {
        if (m_gaurdPosArr.Length > 0)
        {
            // The post-increment uses the current index, then advances and wraps; with three
            // points the order is 0, 1, 2, 0.
            moveTarget = m_gaurdPosArr[iGaurdPosIndex++];
            if (iGaurdPosIndex >= m_gaurdPosArr.Length)
            {
                iGaurdPosIndex = 0;
            }
            SetTarget(moveTarget);
        }
    }
    /// <summary>
    /// 徘徊
    /// </summary>
    private void OnSprintMove()
    {
        if (m_gaurdPosArr.Length > 0)
        {
            // The pre-increment skips to the following route point, wrapping to 0, and also finds
            // the point after it.
            int index = ++iGaurdPosIndex;
            if (index >= m_gaurdPosArr.Length)
            {
                iGaurdPosIndex = index = 0;
            }
            int nextIndex = iGaurdPosIndex + 1;
            if (nextIndex >= m_gaurdPosArr.Length)
            {
                nextIndex = 0;
            }
            Transform tfIndex = m_gaurdPosArr[index];
            Transform tfNextIndex = m_gaurdPosArr[nextIndex];
            iGaurdPosIndex = index;
            // With a warn object present, the code switches to the next point when the current one
            // points more directly toward the warn object, so the enemy runs away from it.
            if (m_WarnObject != null)
            {
                float angle = UnityEngine.Vector3.Angle(tfIndex.position - this.transform.position, m_WarnObject.transform.position - this.transform.position);
                float angleNext = UnityEngine.Vector3.Angle(tfNextIndex.position - this.transform.position, m_WarnObject.transform.position - this.transform.position);
                if (angle < angleNext)
                {
                    iGaurdPosIndex = nextIndex;
                }
            }

            moveTarget = m_gaurdPosArr[iGaurdPosIndex];
            SetTarget(moveTarget);
        }

    }

    /// <summary>
    /// 隨機移動
    /// </summary>
    public void OnRandomMove()
    {
        // A new wander starts only when no move target is held; a destroyed marker reads as null
        // in Unity once destruction completes.
        if (moveTarget == null)
        {
            float fRadius = fAiMoveRadius;
            // The wander radius is kept inside the chasing distance: a radius of 5 with
            // fChasingDist 3 becomes 2.
            if (fRadius > m_fChasingDist)
            {
                fRadius = m_fChasingDist - 1.0f;
            }
            Vector3 result = Vector3.zero;
            // Beyond the chasing distance, the enemy walks home instead of wandering.
            if (Vector3.Distance(this.transform.position, m_vOriginPos) > m_fChasingDist)
            {
                moveTarget = MyGameTools.AddChild(MyGameTools.GetAsset("MovePosition"),
                    MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.transform,
                    m_vOriginPos).transform;
            }
            else if (MyGameTools.RandomPoint(this.transform.position, fRadius, out result))
            {
                moveTarget = MyGameTools.AddChild(MyGameTools.GetAsset("MovePosition"),
                    MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.transform, result).transform;
            }
            else
            {
                // If RandomPoint finds no point, the enemy heads home.
                moveTarget = MyGameTools.AddChild(MyGameTools.GetAsset("MovePosition"),
                    MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.transform,
                    m_vOriginPos).transform;
            }
            SetTarget(moveTarget);
        }

    }

    /// <summary>
    /// 確認是否抵達目標點
    /// </summary>
    private void OnChackArrivalTarget()
    {

        // Walk and Sprint end on arrival, which removes the marker and returns to Idle.
        if (m_NowState == AIstate.Walk || m_NowState == AIstate.Sprint)
        {
            // The path is still being computed, so remainingDistance is not yet reliable.
            if (m_navAgent.pathPending)
            {
                return;
            }
            if (m_navAgent.remainingDistance <= m_navAgent.stoppingDistance)
            {
                RemoveMoveTarget();
                OnSetNowState(AIstate.Idle);
            }
        }
        else if (m_NowState == AIstate.Chase)
        {
            // A dead target ends the chase, so the decision timer runs again in Idle.
            if (!m_AttackObject.IsAlive)
            {
                OnStopWalk();
                OnSetNowState(AIstate.Idle);
                return;
            }
            if (m_navAgent.pathPending)
            {
                return;
            }

            // The centre distance is compared with m_CurrentStopDis rather than the agent's
            // stopping distance, which may have been halved.
            m_dis = Vector3.Distance(this.transform.position, m_AttackObject.transform.position);
            if (m_dis <= m_CurrentStopDis)
            {
                Vector3 upOffset = Vector3.up * (m_AttackObject.fModelHigh / 2f);
                // The ray runs toward the agent's destination at half the target's height; true
                // means the nav mesh blocks the straight line.
                if (NavMesh.Raycast(this.transform.position + upOffset, m_navAgent.destination + upOffset, out hit, NavMesh.AllAreas))
                {//有路障
                    if (!m_IsObstacle)
                    {//還沒有被標記為有路障
                        // The stopping distance is halved but not below its base value, at most
                        // once per second until ReSetObstacle clears the flag.
                        m_IsObstacle = true;
                        m_navAgent.stoppingDistance = (m_navAgent.stoppingDistance / 2) < originStopDistance ? originStopDistance : (m_navAgent.stoppingDistance / 2);
                        StartCoroutine(MyGameTools.IDelay(1.0f, ReSetObstacle));
                    }
                }
                else
                {
                    //直接開始攻擊
                    OnMoveEndAttack();
                    // Both flags are reset so the next chase starts clean.
                    ReSetPathPartial();
                    ReSetObstacle();
                    return;
                }
            }
            else if (m_navAgent.pathStatus == NavMeshPathStatus.PathPartial && !m_IsPathPartial)
            {
                //怪物如果與玩家的路徑產生分歧，導致玩家要是逃跑就會找不到路徑Bug
                //解決方式，精準停止距離先減半去掃描攻擊目標的最佳路線
                m_navAgent.stoppingDistance = m_navAgent.stoppingDistance / 2;


                // When the halved stopping distance no longer exceeds the agent radius, the code
                // checks whether the enemy is already close enough to attack.
                if (m_navAgent.stoppingDistance <= m_navAgent.radius)
                {
                    // Within m_CurrentStopDis + 2, the enemy attacks instead of continuing to
                    // close in.
                    if (Vector3.Distance(this.transform.position, m_AttackObject.transform.position) <= m_CurrentStopDis + 2)
                    {//不精準停止結果離目標已非常近了，直接進入攻擊狀態
                        OnMoveEndAttack();
                        ReSetPathPartial();
                        ReSetObstacle();
                        return;
                    }
                    else//繼續追到到精準距離才短暫停止等待下次更新追目標
                    {
                        // The flag blocks further halving for 1.5 seconds.
                        m_IsPathPartial = true;
                        StartCoroutine(MyGameTools.IDelay(1.5f, ReSetPathPartial));
                    }
                }
                else
                {//持續追到到精準距離才短暫停止等待下次更新追目標
                    m_IsPathPartial = true;
                    StartCoroutine(MyGameTools.IDelay(1.5f, ReSetPathPartial));
                }
            }

            // While chasing, the destination is refreshed every 0.23 seconds to follow a moving
            // target.
            if (m_ChackTimer < 0)
            {
                if (m_AttackObject != null)
                {
                    if (m_AttackObject.IsAlive)
                    {
                        m_navAgent.SetDestination(m_AttackObject.transform.position);
                    }
                }
                m_ChackTimer = 0.23f;
            }
            else
            {
                m_ChackTimer -= Time.deltaTime;
            }



        }
    }

    /// <summary>
    /// 目標走不到時在計算
    /// </summary>
    private void ReSetPathPartial()
    {
        // Called 1.5 s after a partial-path adjustment, or directly when an attack starts.
        m_IsPathPartial = false;
    }

    /// <summary>
    /// 因為檢查路徑產生誤判重置障礙
    /// </summary>
    private void ReSetObstacle()
    {
        // Called 1 s after an obstacle adjustment, or directly when an attack starts.
        m_IsObstacle = false;
    }

    /// <summary>
    /// 移動結束攻擊
    /// </summary>
    private void OnMoveEndAttack()
    {
        if (m_NowSkill != null)
        {
            if (m_NowSkill == enemy.NmlSkill)
            {
                // Faces the target at 4π rad/s for half a second in Facing, then fires;
                // OnSetNowState restores the turn rate on Idle.
                FacingSpeed = 4 * Mathf.PI;
                OnSetNowState(AIstate.Facing);
                StartCoroutine(MyGameTools.IDelay(0.5f, () =>
                {
                    // Null here means the skill was cleared during the wait, for example by OnDie,
                    // so the enemy only returns to Idle.
                    if (m_NowSkill == null)
                    {
                        OnSetNowState(AIstate.Idle);
                    }
                    else
                    {
                        // A stunned or dead enemy does not fire, and neither does one hit during
                        // the wait; the skill stays stored.
                        if (ChackAlive() && !ChackDizzy())
                        {
                            if (m_NowState == AIstate.Hurt)
                            {
                                return;
                            }
                            OnSetNowState(AIstate.NmlAttack);
                            m_AIAttackSys.OnSkillAttack(m_NowSkill, true);
                            m_NowSkill = null;
                        }
                    }
                }));


            }
            else
            {

                FacingSpeed = 4 * Mathf.PI;
                OnSetNowState(AIstate.Facing);
                StartCoroutine(MyGameTools.IDelay(0.5f, () =>
                {
                    if (m_NowSkill == null)
                    {
                        OnSetNowState(AIstate.Idle);
                    }
                    else
                    {
                        if (ChackAlive() && !ChackDizzy())
                        {
                            if (m_NowState == AIstate.Hurt)
                            {
                                return;
                            }
                            OnSetNowState(AIstate.SkillAttack);
                            m_AIAttackSys.OnSkillAttack(m_NowSkill, false);
                            m_NowSkill = null;
                        }
                    }
                }));
            }
        }
        else
        {
            // Without a stored skill, the move simply ends in Idle.
            OnSetNowState(AIstate.Idle);
        }
    }

    /// <summary>
    /// 有敵人了開始追
    /// </summary>
    public void OnTraceEnemyMove()
    {

        // No chase is started while the game manager reports a pause.
        if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGamePause)
        {
            return;
        }
        if (m_AttackObject == null)
        {
            return;
        }
        // Any wander or patrol target is dropped, and a marker is destroyed.
        RemoveMoveTarget();

        // A walking enemy is switched to Idle directly (no animation, no timer reset) with the
        // timer at −1, so OnAIAction makes the attack decision at once.
        if (m_NowState == AIstate.Walk)
        {
            m_NowState = AIstate.Idle;
            m_AIActionTimer = -1;
            OnAIAction();
        }
    }

    /// <summary>
    /// 移除移動目標
    /// </summary>
    private void RemoveMoveTarget()
    {
        if (moveTarget == null)
        {
            return;
        }
        // Only markers tagged Position are destroyed; route Transforms and other objects are just
        // forgotten.
        if (moveTarget.tag == "Position")
        {
            Destroy(moveTarget.gameObject);
        }
        else
        {
            moveTarget = null;
        }
    }
    /// <summary>
    /// 面向目標
    /// </summary>
    private void OnFacingObj()
    {
        // The enemy turns toward the target only while idle, in the pre-attack turn, or while
        // jumping back.
        if (m_NowState == AIstate.Idle || m_NowState == AIstate.Facing || m_NowState == AIstate.JumpKeepAway)
        {
            if (m_AttackObject != null)
            {
                FacingObj(m_AttackObject.gameObject, FacingSpeed);
            }
        }
    }
    /// <summary>
    /// Radians per second passed to RotateTowards; 7.5 at 60 fps is about 0.125 rad per frame.
    /// </summary>
    public float FacingSpeed = 7.5f;
    public float originFacingSpeed = 7.5f;
    /// <summary>
    /// 面向某物體
    /// </summary>
    /// <param name="target"></param>
    private void FacingObj(GameObject target, float speed)
    {

        if (target == null)
        {
            return;
        }



        Vector3 targetDir = target.transform.position - this.transform.position;
        // Both directions are flattened, so height differences do not affect the angle test.
        targetDir.y = 0;
        Vector3 forward = this.transform.forward;
        forward.y = 0;
        float angle = Vector3.Angle(targetDir, forward);
        // Turning stops once the enemy is within 0.25 degrees of the target.
        if (angle > 0.25f)
        {
            Vector3 targetDirection = Vector3.RotateTowards(this.transform.forward, targetDir, speed * Time.deltaTime, 0.0F);
            transform.rotation = Quaternion.LookRotation(targetDirection);

        }
    }

    /// <summary>
    /// Countdown for refreshing the chase destination in OnChackArrivalTarget.
    /// </summary>
    private float m_ChackTimer = 0.23f;
    /// <summary>
    /// 設定攻擊對象
    /// </summary>
    /// <param name="ch"></param>
    public void OnSetAggroAttackObj(IGameCharacter ch)
    {
        // Aggro is set to 50 whatever it was before, so each switch restarts the decay.
        m_aggro = 50;
        m_AttackObject = ch;
        OnTraceEnemyMove();

        if (enemy != null)
        {
            // The enemy is registered in the character manager's fight list; OnClearAggroAttackObj
            // removes it.
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.OnSetFightList(enemy, true);
        }
    }
    /// <summary>
    /// 清除攻擊對象
    /// </summary>
    private void OnClearAggroAttackObj()
    {
        // −1 marks the no-target state used by OnUpdateAggro and OnAddAggro.
        m_aggro = -1;
        m_AttackObject = null;


        if (enemy != null)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.OnSetFightList(enemy, false);
        }
    }

    /// <summary>
    /// 增加仇恨
    /// </summary>
    /// <param name="damage"></param>
    public void OnAddAggro(CharacterControl attacker, int damage)
    {
        if (m_isStaticObj)
        {
            return;
        }
        // Damage 40 gives a hate of 20: the current attacker adds 10 aggro; another attacker takes
        // over if 20 exceeds half the aggro, that is, if aggro is below 40.
        float hate = damage * 0.5f;
        if (attacker == m_AttackObject)
        {
            m_aggro += hate * 0.5f;
        }
        else if (hate > m_aggro * 0.5f)
        {
            OnSetAggroAttackObj(attacker);
        }
    }

    /// <summary>
    /// The skill chosen by OnAIForAttackObj, held through the chase or retreat until
    /// OnMoveEndAttack fires or clears it.
    /// </summary>
    Skill m_NowSkill = null;

    /// <summary>
    /// Output slot for NavMesh.Raycast; only its return value is checked.
    /// </summary>
    NavMeshHit hit;

    /// <summary>
    /// True for 1.5 s after the stopping distance was halved for a partial path.
    /// </summary>
    private bool m_IsPathPartial = false;

    /// <summary>
    /// True for 1 s after the stopping distance was halved for a blocked line.
    /// </summary>
    private bool m_IsObstacle = false;
    /// <summary>
    /// The stopping distance from the last chase order, used as the attack-reach test while
    /// chasing.
    /// </summary>
    private float m_CurrentStopDis = 0;

    private float m_dis = 0;
    /// <summary>
    /// 遇到擊不中的狀況
    /// </summary>
    public void OnHitButDodge()
    {
        // Picks and walks toward the next sprint point first, so moveTarget holds the teleport
        // destination used below.
        OnSprintMove();
        // The effect spawns at the position being left.
        Transform tf = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(MyPoolGameObjectManage.FX2024, null);
        if (tf != null)
        {
            tf.position = this.transform.position;
            tf.localScale = Vector3.one;
            tf.rotation = Quaternion.identity;
        }
        // The object is hidden for 0.3 s; the coroutine runs on the scene manager because a
        // coroutine cannot run on an inactive GameObject.
        this.gameObject.SetActive(false);


        MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.StartCoroutine(MyGameTools.IDelay(0.3f, () =>
        {
            this.gameObject.SetActive(true);
            // On reactivation, the enemy appears at the sprint point chosen above.
            this.transform.position = moveTarget.position;
        }));
        // The enemy faces the warn object if there is one, otherwise its destination; this happens
        // immediately, before the teleport.
        if (m_WarnObject != null)
        {
            this.transform.LookAt(m_WarnObject.transform);
        }
        else
        {
            this.transform.LookAt(moveTarget);

        }
    }

    private void Disable()
    {
        // Clears the target and removes the enemy from the fight list.
        OnClearAggroAttackObj();
    }
    #endregion
}
