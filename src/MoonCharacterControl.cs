/*
 * Drives the Moon companion as an AI party member. It sets up its stats, skills and navigation
 * mover, then each frame either keeps chasing its current enemy or falls back to its follow point.
 * OnUpdateAggro decays aggro over time, and OnCheckHelpOther lets Moon take over a teammate's
 * target when that teammate's aggro is higher. OnAIAction compares distance with attack range and
 * sends FSM events to trace or attack. OnAttackNearBy hands attacks to the AIAttackSys built in
 * OnInitAISkill. isLeaveTeam gates leaving and rejoining the team and blocks follow-target
 * changes.
 */
using UnityEngine;

/// <summary>
/// 系統控制穆恩腳本。
/// </summary>
public class MoonCharacterControl : CharacterControl
{
    /// <summary>
    /// Transform the mover is chasing. It can be an enemy transform or an object tagged "Position",
    /// and RemoveMoveTarget destroys only the latter.
    /// </summary>
    private Transform moveTarget;
    private AIAttackSys m_AIAttackSys;
    /// <summary>
    /// 追蹤目標
    /// </summary>
    private UnityStandardAssets.Characters.ThirdPerson.AICharacterControl m_aiMove;
    /// <summary>
    /// OnLeaveTeam sets this and OnJoinTeam clears it. While it is true, OnSetFollowTarget ignores
    /// calls and OnCheckHelpOther never switches targets.
    /// </summary>
    private bool isLeaveTeam = false;

    /// <summary>
    /// 追蹤距離
    /// </summary>
    private float m_fChasingDist = 30f;

    /// <summary>
    /// Runs the base update first, then checks every frame whether the current enemy has drifted
    /// too far from the follow point or has died.
    /// </summary>
    public override void Update()
    {
        base.Update();
        //監控是否追蹤到目標
        OnStopTracingMyEnemy(m_AttackObject);
    }
    /// <summary>
    /// Order matters here. The FSM, the animator and the base nav speed are read before
    /// OnInitStatus, and base.Init runs last on the loaded status. The current chapter's Ally01
    /// entry is used as the ability ID.
    /// </summary>
    public override void Init()
    {
        //Tag
        m_chTag = CharacterManagerControl.CharacterTag.Moon;
        //取得 Components
        fsmCharacter = GetComponent<PlayMakerFSM>();
        animCharacter = GetComponent<MoonAnimControl>();
        // Read once, before any buff applies, so OnSetAnimSpeed always scales from this unbuffed
        // value instead of compounding on an already changed speed.
        originNavAgentSpeed = GetComponent<UnityEngine.AI.NavMeshAgent>().speed;
        OnInitStatus(StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Ally01,
            CharacterSpecies.Orcs, CharacterJob.藥水師);
        base.Init();
    }
    /// <summary>
    /// 開始初始化
    /// </summary>
    /// <param name="abilityID">裝備技能編號</param>
    protected override void OnInitStatus(int abilityID, CharacterSpecies ch_spc, CharacterJob ch_job)
    {
        // The mover is fetched before the base initialisation so that follow and chase calls have
        // a component to use.
        m_aiMove = GetComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>();

        base.OnInitStatus(abilityID, ch_spc, ch_job);
    }
    #region Public Method
    /// <summary>
    /// 設定跟隨目標
    /// </summary>
    /// <param name="target">跟隨目標</param>
    public override void OnSetFollowTarget(Transform target)
    {
        //判斷狀態
        if (!IsAlive || isLeaveTeam)
            return;

        m_trFollowPos = target;
        // 2.1 is the stop distance used whenever Moon follows a point rather than an enemy.
        m_aiMove.SetTarget(m_trFollowPos, 2.1f);
    }
    /// <summary>
    /// 離隊
    /// </summary>
    /// <param name="pos"></param>
    public void OnLeaveTeam(Transform pos = null)
    {
        // Clearing aggro first also destroys any "Position" placeholder. The follow target is set
        // before isLeaveTeam becomes true, because OnSetFollowTarget returns early once the flag
        // is set.
        OnClearAggroAttackObj();
        OnSetFollowTarget(pos);
        isLeaveTeam = true;
        // The coroutine runs on the scene manager, not on this object, so it keeps going after
        // this object is deactivated. After 6 seconds it hides the character unless OnJoinTeam
        // has been called in the meantime.
        MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.StartCoroutine(MyGameTools.IDelay(6.0f, delegate ()
        {
            if (isLeaveTeam)
                gameObject.SetActive(false);
        }));
    }
    /// <summary>
    /// 歸隊
    /// </summary>
    public void OnJoinTeam()
    {
        // Cleared before OnSetFollowTarget below, which would otherwise ignore the call.
        isLeaveTeam = false;
        // Asks for a point 2.5 units from the player's follow point, using the reverse of the
        // player's facing as the direction.
        Vector3 randomPos = MyGameTools.RandomCirclePoint(-m_CharacterManager.player.transform.forward,
            m_CharacterManager.player.m_trFollowPos.position, 2.5f, 0, 90f, 1f);
        // A zero vector is treated as no point found, and Moon is then placed on the follow point
        // itself.
        transform.position = randomPos != Vector3.zero ?
            randomPos : m_CharacterManager.player.m_trFollowPos.position;
        OnSetFollowTarget(m_CharacterManager.player.m_trFollowPos);
    }
    /// <summary>
    /// 設定攻擊攻範圍
    /// </summary>
    public override void OnSetAttackRange()
    {
        mainAttackEvent.OnSetColliderSize(CharacterStatus.fightAbi.atk_rng, false);
    }
    /// <summary>
    /// 依照技能編號設定射程
    /// </summary>
    /// <param name="skillid">技能編號</param>
    public override void OnSetAttackRange(int skillid)
    {
        float dist = 0f;

        // A ValidType of 1 takes the skill's Radius; any other value takes its Distance.
        if (SkillStaticData.s_SkillMap[skillid].ValidType != 1)
            dist = SkillStaticData.s_SkillMap[skillid].Distance;
        else if (SkillStaticData.s_SkillMap[skillid].ValidType == 1)
            dist = SkillStaticData.s_SkillMap[skillid].Radius;
        // Example: with fModelRadius 0.5 and a Distance of 4, the collider size is 0.5 + 4 ×
        // BasicAtkRange.
        float attack_rng = fModelRadius + dist * GameManagerControl.BasicAtkRange;
        mainAttackEvent.OnSetColliderSize(attack_rng, false);
    }
    /// <summary>
    /// 初始化技能
    /// </summary>
    /// <param name="abilityID">技能ID</param>
    public override void OnInitSkill(int abilityID)
    {
        OnInitAISkill(AbilityStaticData.s_AbilityMap[abilityID].GetSkillList.ToArray());
    }
    /// <summary>
    /// 初始化技能，設定AI技能系統
    /// </summary>
    /// <param name="skillList">角色技能列表</param>
    private void OnInitAISkill(int[] skillList)
    {
        //掛載角色技能系統
        if (m_AIAttackSys == null)
        {
            // The attack system is added only once. Later calls reuse it and re-initialise it with
            // the new skill set.
            m_AIAttackSys = gameObject.AddComponent<AIAttackSys>();
        }

        System.Collections.Generic.List<Skill> skills = new System.Collections.Generic.List<Skill>();
        //初始化技能
        foreach (var item in skillList)
        {
            // Each skill ID gets its own child object named "Skill" plus the ID. Every call
            // creates new children, so repeated calls add more objects.
            Skill skill = MyGameTools.AddChild("Skill" + item, transform).AddComponent<Skill>();
            skill.Init(this, item);
            skills.Add(skill);
        }
        m_AIAttackSys.Init(this, skills.ToArray());
    }
    /// <summary>
    /// 移動速度依照buff、debuff調整
    /// </summary>
    public override void OnSetAnimSpeed()
    {
        // Slow and fast percentages combine additively. SlowPercent 30 with FastPercent 10 gives 1
        // − 0.3 + 0.1 = 0.8, which scales animation, nav speed and the FSM attack speed alike.
        float buff_dexSpeed = 1 - m_BuffContinue.SlowPercent * 0.01f + m_BuffContinue.FastPercent * 0.01f;

        (animCharacter as MoonAnimControl).OnSetAnimSpeed(buff_dexSpeed);
        m_aiMove.agent.speed = originNavAgentSpeed * buff_dexSpeed;
        fsmCharacter.FsmVariables.GetFsmFloat("attackSpeed").Value = CharacterStatus.fightAbi.spd * buff_dexSpeed;
    }
    /// <summary>
    /// 激活爆氣狀態
    /// </summary>
    /// <param name="isOn"></param>
    public override void OnActiveSuperMode(bool isOn)
    {

    }
    #endregion

    #region Die
    /// <summary>
    /// 角色死亡
    /// </summary>
    public override void OnDie()
    {
        tag = "Death";
        GetComponent<CapsuleCollider>().enabled = false;

        MyGameTools.ShowLog("穆恩死亡");
        //清除仇恨
        OnClearAggroAttackObj();
        //取消追蹤目標
        moveTarget = null;
        // moveTarget is nulled first, so the mover is handed no target. The enemy transform itself
        // survives, since RemoveMoveTarget destroys only "Position" objects.
        m_aiMove.SetTarget(moveTarget, 2.1f);
    }
    /// <summary>
    /// 角色死亡，復活
    /// </summary>
    public override void OnRelive()
    {
    }
    #endregion

    #region Walkable
    public override void OnPauseWalkable(float time)
    {
        m_aiMove.agent.Stop();
        // After the given number of seconds, EnableWalkable resumes the agent.
        Invoke("EnableWalkable", time);
    }

    public override void EnableWalkable()
    {
        m_aiMove.agent.Resume();
        // Also sets the Rigidbody kinematic when walking resumes.
        GetComponent<Rigidbody>().isKinematic = true;
    }
    #endregion

    #region AI Method
    /// <summary>
    /// 當攻擊物被指定
    /// </summary>
    /// <param name="em">敵人物件</param>
    protected override void OnSetAggroAttackObj(EnemyControl em)
    {
        base.OnSetAggroAttackObj(em);
        //追蹤敵人
        OnTraceEnemyMove();
    }
    /// <summary>
    /// 清除仇恨
    /// </summary>
    public override void OnClearAggroAttackObj()
    {
        base.OnClearAggroAttackObj();
        // After the base clears the enemy, any placeholder "Position" target is destroyed.
        RemoveMoveTarget();
    }
    /// <summary>
    /// 仇恨值衰退
    /// </summary>
    public override void OnUpdateAggro()
    {
        //取消無效目標
        if (m_AttackObject == null)
        {
            // A missing or dead target forces aggro to −1, so the check below can drop it at once.
            aggro = -1;
        }
        else if (!m_AttackObject.IsAlive)
        {
            aggro = -1;
        }
        else if (aggro > 0)
        {
            // Aggro falls by 0.5 per second. An aggro of 3 lasts 6 seconds unless it is raised
            // elsewhere.
            aggro -= Time.deltaTime * 0.5f;
        }
        // Runs every update, before the clear check, so Moon can adopt the target of a teammate
        // with higher aggro.
        OnCheckHelpOther();
        //仇恨小於0
        if (aggro <= 0f && m_AttackObject != null)
        {
            MyGameTools.ShowLog("仇恨衰退過低，清除目標");
            //清除敵人物件
            OnClearAggroAttackObj();
            //判斷角色Tag
            if (this.tag == "Partner")
            {
                // Only a Moon tagged "Partner" heads back to its follow point here. Under other
                // tags it keeps its current mover target.
                RemoveMoveTarget();
                m_aiMove.SetTarget(m_trFollowPos, 2.1f);
            }
        }
    }
    /// <summary>
    /// 移除追蹤目標
    /// </summary>
    private void RemoveMoveTarget()
    {
        if (moveTarget == null)
            return;
        // Only objects tagged "Position" are destroyed. Enemy transforms are left alone, and
        // moveTarget itself is not nulled.
        if (moveTarget.tag == "Position")
        {
            Destroy(moveTarget.gameObject);
        }
    }
    /// <summary>
    /// 開始追蹤
    /// </summary>
    public void OnTraceEnemyMove()
    {
        //判斷角色狀態
        if (!IsAlive)
            return;
        if (IsDizzy)
            return;
        if (m_CharacterManager.m_GameManager.IsGamePause)
            return;
        //判斷目標狀態
        if (m_AttackObject == null)
            return;
        //開始設定Move Target
        RemoveMoveTarget();
        moveTarget = m_AttackObject.transform;
        // Using the enemy's model radius as the stop distance makes Moon halt at the enemy's edge
        // rather than its centre.
        float stopDist = m_AttackObject.fModelRadius;
        m_aiMove.SetTarget(moveTarget, stopDist);
    }
    /// <summary>
    /// 停止追蹤敵人物件
    /// </summary>
    /// <param name="myEnemy"></param>
    private void OnStopTracingMyEnemy(EnemyControl myEnemy)
    {
        if (tag == "Player")
            return;
        if (myEnemy == null)
            return;
        //追蹤距離
        float targetDist = Vector3.Distance(myEnemy.transform.position, m_trFollowPos.position) + 3f;
        // The +3 margin makes the effective leash 27 units. An enemy 28 units from the follow
        // point gives 31 > 30 and is dropped, as is any dead enemy.
        if (targetDist > m_fChasingDist || !myEnemy.IsAlive)
        {
            OnClearAggroAttackObj();
            RemoveMoveTarget();
            m_aiMove.SetTarget(m_trFollowPos, 2.1f);
        }
        // Facing is applied only if a target is still held after the possible clear above.
        if (m_AttackObject != null)
            OnFacingAnObj(m_AttackObject.gameObject);
    }
    /// <summary>
    /// 檢查其他人是否有指定攻擊目標
    /// </summary>
    private void OnCheckHelpOther()
    {
        if (isLeaveTeam)
            return;
        // Moon appears in its own list and is skipped by the reference check below; null slots are
        // skipped as well.
        IGameCharacter[] teammates = new IGameCharacter[3]
        {
            m_CharacterManager.Saltoo,
            m_CharacterManager.Shiya,
            m_CharacterManager.Moon
        };
        foreach (var teammate in teammates)
        {
            if (teammate == null)
                continue;
            if (teammate == this)
                continue;
            // Moon follows the first teammate, in Saltoo, Shiya, Moon order, whose target differs
            // from Moon's and whose aggro is higher, and the search then stops.
            if (teammate.GetAttackObject != null && teammate.GetAttackObject != m_AttackObject &&
                teammate.GetAggro > aggro)
            {

                OnSetAggroAttackObj(teammate.GetAttackObject);
                return;
            }
        }
    }
    #endregion

    #region AI Action
    /// <summary>
    /// 發送陷入idle計時
    /// </summary>
    public void OnRandomTimeInvokeAI()
    {
        if (fsmCharacter != null)
            fsmCharacter.SendEvent("go AI actions");
    }
    /// <summary>
    /// 基本AI行為
    /// </summary>
    public void OnAIAction()
    {
        int randomNum = Random.Range(0, 100);
        if (!IsAlive)
        {
            return;
        }
        if (IsDizzy)
        {
            return;
        }
        if (m_CharacterManager.m_GameManager.IsGamePause)
        {
            fsmCharacter.SendEvent("go idle");
            return;
        }

        if (m_AttackObject == null)
        {
            fsmCharacter.SendEvent("go idle");
            return;
        }

        CapsuleCollider targetCapsule = m_AttackObject.GetComponent<CapsuleCollider>();
        // Capsule direction 2 is the Z axis. A capsule lying along Z uses half its height as its
        // reach; otherwise its radius is used.
        float attackedRadius = targetCapsule.direction != 2 ? targetCapsule.radius : targetCapsule.height / 2;
        // Example: atk_rng 2 plus a target radius of 0.5 sets the limit at 2.5, so at 2.3 units
        // the FSM attacks and at 3 units it traces.
        if (Vector3.Distance(m_AttackObject.transform.position, transform.position) >
            CharacterStatus.fightAbi.atk_rng + attackedRadius)
        {
            fsmCharacter.SendEvent("go trace enemy");
        }
        else
        {
            fsmCharacter.SendEvent("go attack");
        }
    }
    /// <summary>
    /// 跟隨緊隨著
    /// </summary>
    public void OnHelpPlayer()
    {

    }
    /// <summary>
    /// 攻擊附近敵人
    /// </summary>
    public void OnAttackNearBy()
    {
        //判斷角色狀態
        if (!IsAlive)
        {
            return;
        }
        if (IsDizzy)
        {
            return;
        }
        if (m_CharacterManager.m_GameManager.IsGamePause)
        {
            return;
        }
        // Attacks only when the attack collider holds at least one enemy, turning toward the
        // nearest one before handing off to the AI attack system.
        if (mainAttackEvent.ListEnemy.Count > 0)
        {
            OnFacingAnObj(mainAttackEvent.GetNearestEnemy(178));
            m_AIAttackSys.OnAIAttack();
        }
    }
    #endregion
}
