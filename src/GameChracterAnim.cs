/*
 * Drives a character's animator-based movement on each physics step. FixedUpdate reads four
 * animator layers, sets animator speed from the buff slow and fast percents and moves from the
 * cross-platform axes. It then derives canMove and isAttackState from layer names and tags for the
 * next step, and caps falling speed while rigidbody drag is nonzero. Fall checks are switched on
 * only in chapter 5: Fall sphere-casts for floor, DieFall zeroes drag, hands the current pose to
 * every FallControl, calls the UI freeze and plays the fall death, and landing again restores drag
 * and UI. Subclasses fill in the empty virtual hooks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// 遊戲角色動畫執行(FixedUpdate)、移動與掉落控制
/// </summary>
public class GameChracterAnim : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector, because Awake reads AnimEventFuctions from this
    /// animator's object before anything else runs.
    /// </summary>
    [SerializeField]
    protected Animator anim;                        //角色動畫控制
    protected Rigidbody playerRigidbody;            //取得角色本體碰撞
    protected Vector3 movement;                     //角色Input移動
    Vector3 jumpMovement;                           //跳躍行為力
    protected Vector3 jumpDestination;              //跳躍行為目標
    public float speed = 6f;                        //角色移動速度
    public float jumpSpeed = 8f;                    //角色跳躍速度
    Vector3 forwardMovement;                        //衝刺行為力
    protected Vector3 forwardDestination;           //衝刺行為目標
    public bool canMove = true;                     //是否可以移動
                                                    
    public bool isAttackState;                      //是否處於攻擊狀態
    /// <summary>
    /// Set when a combo or skill starts. OnStopComboCount, OnDisable and animRelive clear it
    /// together with the ActionAttack parameter and curComboCount.
    /// </summary>
    public bool isAttack;                           //IsPlayingAttack

    public AnimatorStateInfo BasicLayer;            //基礎層
    public AnimatorStateInfo SkillLayer;            //技能層
    public AnimatorStateInfo AtkLayer;              //普攻層
    public AnimatorStateInfo HitLayer;              //Hit狀態層

    public AnimatorStateInfo NextSkillLayer;        //下個技能層
    public AnimatorStateInfo NextAtkLayer;          //下個普攻層

    [SerializeField]
    protected GameObject[] m_Equipments;            //裝備資料集(道具用)

    public int curComboCount;                       //當前連擊次數
    protected CharacterControl m_Character;
    protected AnimEventFuctions m_animEvent;        //animEvent

    protected GameObject DizzyParticle;
    /// <summary>
    /// While true, FixedUpdate stops overwriting anim.speed from buffs, so a speed set by
    /// OnSetAnimSpeedTimer holds until its delay clears the flag.
    /// </summary>
    bool IsBreakPoint;                              // 是否暫停動畫
  
    /// <summary>
    /// Read once in Awake. Drag that differs from it marks a fall in progress, since DieFall sets
    /// drag to 0 and Fall puts this value back on landing.
    /// </summary>
    float OriginDrag;                               // 原始角色阻力係數
    bool m_IsFall;                                  // 開始掉落
    private Ray m_MoveRay = new Ray();              // 移動判斷面
    private Ray m_FallRay = new Ray();              // 掉落判斷
    /// <summary>
    /// Grace time in seconds before a missing floor counts as a fall. Inside FixedUpdate,
    /// Time.deltaTime equals the fixed step, so at 0.02 the timer goes 0.025, 0.005, -0.015 and
    /// DieFall runs on the third miss in a row.
    /// </summary>
    float m_FallTimer = 0.025f;                     // 掉落計時
    Coroutine m_AnimSpeedTimer;                     // 動畫速度計時

    /// <summary>
    /// 動畫事件
    /// </summary>
    public AnimEventFuctions AnimEvent
    {
        get { return m_animEvent; }
    }
    /// <summary>
    /// UI是否可操作
    /// </summary>
    protected bool isUiEnable
    {
        get { return this.m_Character.m_CharacterManager.m_GameManager.m_MainUI.IsUiEnable; }
    }

    protected void Awake()
    {
        this.playerRigidbody = GetComponent<Rigidbody>();
        this.m_Character = GetComponent<CharacterControl>();
        this.m_animEvent = this.anim.GetComponent<AnimEventFuctions>();

        this.OriginDrag = this.playerRigidbody.drag;
    }

    protected void Start()
    {
        // Fall checks run only when the saved chapter is Chapter5, and only once the 1f
        // MyGameTools.IDelay callback has set m_IsFall.
        if (PlayerSaveData.s_PlayerData.NowChapterID == (int)GameAllStageChapter.Chapter5)
        {
            StartCoroutine(MyGameTools.IDelay(1f, () => { this.m_IsFall = true; }));
        }
    }

    protected virtual void OnDisable()
    {
        this.isAttack = false;
        this.anim.SetInteger("ActionAttack", 0);
        this.curComboCount = 0;
    }

    protected virtual void FixedUpdate()
    {
        // Runs before the IsAlive check, so floor checks and landing recovery continue for a dead
        // character.
        if (this.m_IsFall) this.Fall();

        if (!this.m_Character.IsAlive) return;
        this.BasicLayer = this.anim.GetCurrentAnimatorStateInfo(0);
        this.SkillLayer = this.anim.GetCurrentAnimatorStateInfo(1);
        this.AtkLayer = this.anim.GetCurrentAnimatorStateInfo(2);
        this.HitLayer = this.anim.GetCurrentAnimatorStateInfo(3);

        this.NextSkillLayer = this.anim.GetNextAnimatorStateInfo(1);
        this.NextAtkLayer = this.anim.GetNextAnimatorStateInfo(2);

        //Time
        if (!IsBreakPoint)
        {
            // Percents become fractions: SlowPercent 30 and FastPercent 10 give 1 - 0.3 + 0.1 =
            // 0.8. Nothing clamps the result, so SlowPercent 100 with no FastPercent gives speed
            // 0.
            this.anim.speed = 1 - m_Character.m_BuffContinue.SlowPercent * 0.01f + m_Character.m_BuffContinue.FastPercent * 0.01f;
        }

        //Walk
        if (this.canMove && isUiEnable)
        {
            float h = 0f;
            float v = 0f;

            h = CrossPlatformInputManager.GetAxis("Horizontal");
            v = CrossPlatformInputManager.GetAxis("Vertical");

            if (h != 0f || v != 0f)
            {
                this.Move(h, v);
                this.animWalk(true);
            }
            else
            {
                this.animWalk(false);
            }
        }
        else
        {
            this.animWalk(false);
        }

        // Near the end of an attack-tagged state, past 95% of normalizedTime, the combo is cleared
        // unless OnStopComboCount sees a queued follow-up.
        if (this.AtkLayer.IsTag("attack") && this.AtkLayer.normalizedTime > 0.95f)
        {
            this.OnStopComboCount();
        }

        //技能衝刺
        this.OnSkillMoveEvent();

        //canMove狀態
        //stopMove
        this.canMove = !this.BasicLayer.IsName("stopMove") &&                     //基礎層
                        !this.SkillLayer.IsTag("stopMove") &&                     //技能層
                        !this.AtkLayer.IsTag("stopMove") &&                       //普攻層
                        !this.HitLayer.IsTag("stopMove") &&                       //Hit狀態層
                        !this.anim.GetBool("IsInjured");                          //Dizzy狀態
        //AtkLayer - attack(normal)
        var canAttack = this.AtkLayer.IsTag("notAttacking") ? this.NextAtkLayer.IsTag("attack") : true;
        //SkillLayer
        var canSkill = this.SkillLayer.IsTag("notAttacking") ? (this.NextSkillLayer.IsTag("slowMove") || this.NextSkillLayer.IsTag("stopMove")) : true;
        // canAttack is false only when the attack layer is in a notAttacking state and is not
        // moving into an attack-tagged one. canSkill works the same way for the skill layer, with
        // slowMove or stopMove targets. isAttackState is their OR, and like canMove above it is
        // computed after Move has already run, so it shapes movement on the next step.
        this.isAttackState = (canAttack) ? true : canSkill;

        //fix afterDrag velocity bug
        if (this.playerRigidbody.drag != 0)
        {
            Vector3 vt = playerRigidbody.velocity;
            if (vt.y <= -0.01f)
            {
                // Replaces the rigidbody's fall with its own accumulated speed. With gravity y at
                // -9.81 and a 0.02 step, each step adds about -1.57, so the -50 cap is reached
                // after 32 steps.
                fVelocityY += Physics.gravity.y * Time.fixedDeltaTime* 8f;
                if (fVelocityY < -50f)
                    fVelocityY = -50f;
            }
            else
            {
                // Any velocity not pointing down by at least 0.01 resets the accumulator, and the
                // line below then sets vertical velocity to 0 as well, upward motion included.
                fVelocityY = 0f;
            }

            playerRigidbody.velocity = new Vector3(this.playerRigidbody.velocity.x, fVelocityY, this.playerRigidbody.velocity.z);
        }
    }

    float fMoveSpd;
    float fVelocityY;
    /// <summary>
    /// 角色移動
    /// </summary>
    /// <param name="h"></param>
    /// <param name="v"></param>
    protected void Move(float h, float v)
    {
        this.movement.Set(h, 0f, v);
        
        var slow = 1f;
        // Movement drops to a quarter while in an attack state or while the skill layer is in a
        // slowMove state.
        slow = (!this.isAttackState) ? 1f : 0.25f;
        slow = this.SkillLayer.IsTag("slowMove") ? 0.25f : slow;
        fMoveSpd = slow;
        // Input is normalized, so stick magnitude is ignored and diagonal moves match straight
        // ones. Example: speed 6, slow 1, SlowPercent 20 and a 0.02 step give 6 * 0.8 * 0.02 =
        // 0.096 units per step.
        this.movement = this.movement.normalized * this.speed * slow * (1 - this.m_Character.m_BuffContinue.SlowPercent * 0.01f) * Time.deltaTime;

        this.Turning(this.movement);

        m_MoveRay.direction = movement;
        m_MoveRay.origin = transform.position + Vector3.up * m_Character.fModelHigh / 2;
        // Cast from mid-height with the model radius over a distance of radius + 0.25 (0.75 with
        // the defaults). Any Wall hit cancels the whole step, with no sliding along the wall.
        if (!Physics.SphereCast(m_MoveRay, this.m_Character.fModelRadius, this.m_Character.fModelRadius + 0.25f, LayerMask.GetMask("Wall")))
        {
            this.playerRigidbody.MovePosition(transform.position + this.movement);
        }
    }

    /// <summary>
    /// 跳躍前進
    /// </summary>
    protected void JumpForward()
    {
        this.jumpMovement = this.transform.forward * this.speed;
        this.jumpMovement.y = this.jumpSpeed;
        this.jumpMovement *= Time.deltaTime;
    }

    protected void JumpForward(Vector3 vd)
    {
        this.jumpDestination = vd;
    }

    protected void RunForward()
    {
        this.forwardMovement = this.transform.forward * this.speed * 2.25f;
        this.forwardMovement.y = 0f;
        this.forwardMovement *= Time.deltaTime;
    }

    protected void RunForward(Vector3 fd)
    {
        this.forwardDestination = fd;
    }

    /// <summary>
    /// 移動方向
    /// </summary>
    /// <param name="direction"></param>
    protected void Turning(Vector3 direction)
    {
        // Move only calls this with nonzero input, but FacingAnObj passes a zero vector when both
        // objects share x and z.
        this.playerRigidbody.MoveRotation(Quaternion.LookRotation(direction));
    }

    /// <summary>
    /// 面向傳入物件
    /// </summary>
    /// <param name="obj"></param>
    public void FacingAnObj(GameObject obj)
    {
        if (obj == null) return;
        Vector3 direction = obj.transform.position - this.transform.position;
        direction.y = 0;
        this.Turning(direction.normalized * this.speed * Time.deltaTime);
    }

    /// <summary>
    /// 行走狀態動畫
    /// </summary>
    /// <param name="walking"></param>
    protected void animWalk(bool walking)
    {
        this.anim.SetBool("IsWalking", walking);
    }

    public virtual void OnAnimAttack()
    {

    }

    /// <summary>
    /// 當到達連擊攻擊點
    /// </summary>
    protected void OnStopComboCount()
    {
        // These checks keep a combo alive when the next hit is already queued: a count above 1
        // during attack1, above 2 during attack2, or a new count of 1 during attack3. Example: a
        // count of 2 as attack1 ends returns here, letting attack2 play.
        if (this.curComboCount > 1 && this.AtkLayer.IsName("attack1")) return;
        if (this.curComboCount > 2 && this.AtkLayer.IsName("attack2")) return;
        if (this.curComboCount == 1 && this.AtkLayer.IsName("attack3")) return;
        this.isAttack = false;
        this.anim.SetInteger("ActionAttack", 0);
        this.curComboCount = 0;
    }

    /// <summary>
    /// 觸發延續性連續攻擊
    /// </summary>
    /// <param name="count"></param>
    protected void animComboAttack(int count)
    {
        this.anim.SetInteger("ActionAttack", count);
        this.curComboCount = count;
        this.isAttack = true;
    }

    /// <summary>
    /// 技能按鈕觸發
    /// </summary>
    /// <param name="animID"></param>
    public void OnAnimSkill(animType animID)
    {
        // Only animType values whose name contains "kill" go on, and that same name is used as the
        // animator trigger.
        if (!animID.ToString().Contains("kill")) return;
        if (this.IsCombo(animID)) return;
        this.anim.SetTrigger(animID.ToString());
        this.isAttack = true;
        this.isAttackState = true;
        this.OnSkillAnimEvent(animID);
    }

    /// <summary>
    /// isCombo true => 不執行skill type觸發
    /// </summary>
    /// <param name="animID"></param>
    public virtual bool IsCombo(animType animID)
    {
        return false;
    }

    /// <summary>
    /// 技能移動事件控制
    /// </summary>
    public virtual void OnSkillMoveEvent()
    {

    }

    /// <summary>
    /// 觸發技能移動
    /// </summary>
    /// <param name="animID"></param>
    public virtual void OnSkillAnimEvent(animType animID)
    {

    }

    public void OnJump()
    {
        this.animJump();
    }

    public void OnSetDizzyState(bool isOn)
    {
        if (isOn)
        {
            this.anim.SetTrigger("Dizzy");
        }
        this.anim.SetBool("IsInjured", isOn);
        if (isOn)
        {
            //Destroy old particle
            if (this.DizzyParticle != null) Destroy(this.DizzyParticle);

            //Add Particle
            this.DizzyParticle = MyGameTools.AddChild(MyGameTools.GetAsset("Dizzy", "Particle"), this.m_Character.transform, false);
            this.DizzyParticle.transform.position = m_Character.ch_HpInfo.transform.parent.parent.position;
        }
        else
        {
            if (this.DizzyParticle != null)
            {
                Destroy(this.DizzyParticle);
                this.DizzyParticle = null;
            }
        }
    }

    public virtual void animJump()
    {
        if (!this.BasicLayer.IsName("Jump") && !this.AtkLayer.IsName("jumpAttack"))
        {
            this.anim.SetTrigger("Jumping");
            this.JumpForward();
        }
    }

    public virtual void animHit()
    {
        this.anim.SetTrigger("Hit");
    }

    public virtual void animDie()
    {
        this.anim.SetTrigger("Die");
    }

    public virtual void animDieFall()
    {
        this.anim.SetTrigger("DieFall");
    }

    public virtual void animRelive()
    {
        this.isAttack = false;
        this.anim.SetInteger("ActionAttack", 0);
        this.curComboCount = 0;
        this.OnSetDizzyState(false);
        this.anim.SetTrigger("Relive");
    }

    //技能Layer是否播放中
    public bool IsPlayingSkill()
    {
        return !this.SkillLayer.IsTag("notAttacking");
    }

    /// <summary>
    /// SkillLayer是否是名稱
    /// </summary>
    /// <param name="skillAnim"></param>
    /// <returns></returns>
    public bool IsPlayingSkill(string skillAnim)
    {
        return this.SkillLayer.IsName(skillAnim);
    }

    public virtual void OnChangeEquipment(int id)
    {

    }

    /// <summary>
    /// 初始化攻速
    /// </summary>
    /// <param name="spd"></param>
    public void OnInitAtkSpeed(float spd = 1f)
    {
        this.anim.SetFloat("AtkSpeed", spd);
    }

    /// <summary>
    /// 根據位置類型取得位置
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public Transform GetFXPos(FXPosition pos)
    {
        return this.m_animEvent.GetFXPos(pos);
    }

    /// <summary>
    /// 動畫速度設定
    /// </summary>
    /// <param name="animSpeed"></param>
    /// <param name="duration"></param>
    public void OnSetAnimSpeedTimer(float animSpeed, float duration)
    {
        // Example: (0, 0.2) holds the animator still for the delay, after which FixedUpdate goes
        // back to the buff formula. A newer call stops the older pending reset, so an earlier
        // delay cannot end a newer pause.
        this.IsBreakPoint = true;
        anim.speed = animSpeed;
        if (m_AnimSpeedTimer != null)
        {
            StopCoroutine(m_AnimSpeedTimer);
        }
        m_AnimSpeedTimer = StartCoroutine(MyGameTools.IDelay(duration, () => 
        {
            this.IsBreakPoint = false;
        }));
    }

    /// <summary>
    /// 掉落判斷
    /// </summary>
    void Fall()
    {
        m_FallRay.origin = transform.position + transform.up * this.m_Character.fModelHigh / 2;
        m_FallRay.direction = -transform.up;
        // Cast down from mid-height with radius + 0.1 over twice the model height. With the
        // defaults that is a 0.6 sphere starting 0.9 up and reaching 3.6 units. Triggers are
        // ignored, so only solid Floor colliders count.
        if (!Physics.SphereCast(m_FallRay, this.m_Character.fModelRadius + 0.1f, this.m_Character.fModelHigh * 2, LayerMask.GetMask("Floor"), QueryTriggerInteraction.Ignore))
        {
            if (m_FallTimer <= 0)
            {
                DieFall();
            }
            else
            {
                m_FallTimer -= Time.deltaTime;
            }
        }
        else
        {
            m_FallTimer = 0.025f;
            // Drag that differs from OriginDrag means DieFall had run. Landing puts drag back,
            // plays Relive and undoes the OnFreezeChangeRole and OnSetActive calls made there.
            if (this.playerRigidbody.drag != OriginDrag)
            {
                this.playerRigidbody.drag = OriginDrag;
                animRelive();
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnFreezeChangeRole(false, 0);
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(true);
            }
        }
    }
    void DieFall()
    {
        // Because drag becomes 0 here, later misses do nothing until landing restores it, and the
        // FixedUpdate velocity cap stays off in the meantime.
        if (playerRigidbody.drag != 0)
        {
            playerRigidbody.drag = 0;
            if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameStart)
            {
                List<FallControl> fallControlList = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.FallControlList;
                for (int i = 0; i < fallControlList.Count; i++)
                {
                    fallControlList[i].SetFallPos(this.transform);
                }
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnFreezeChangeRole(true, 0);
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(false);
                NavMeshHit navHit = new NavMeshHit();
                // Faces the nearest point of navmesh area 1 within 10 units, flattened to yaw. If
                // no point is found, the rotation is kept.
                if (NavMesh.SamplePosition(this.transform.position, out navHit, 10, 1 << 1))
                {
                    Vector3 direction = navHit.position - this.transform.position;
                    direction.y = 0;
                    transform.rotation = Quaternion.LookRotation(direction);
                }
                this.animDieFall();
            }
        }
    }
}
