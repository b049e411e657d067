/*
 * Pre-builds an inactive pool of enemies from this object's MonsterSetting components, then
 * summons and tracks them. Init runs lazily from trigger entry or summoning. A "Death" tag marks
 * each pool entry that is free to summon. Summoning places free enemies at random points through a
 * coroutine, with an optional opening animation and emergence effect. OnCheckIfAllClear uses the
 * tags to schedule limited rebirths, mark the emitter clear, schedule removal, chain other
 * emitters and fire registered events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(MonsterSetting))]
public class MonsterEmitter : MonoBehaviour {
    public SceneManagerControl m_SceneManager;

    /// <summary>
    /// One entry per MonsterSetting component on this object, filled by Init.
    /// </summary>
    private MonsterSetting[] m_listSetting;

    List<EnemyControl> m_listEnemy = new List<EnemyControl>();

    public bool isGroup;
    /// <summary>
    /// The cap covers all settings together, so later settings may get fewer enemies.
    /// </summary>
    private int iMaxNum = 10;
    /// <summary>
    /// Set by the full OnSummon, so trigger entry summons only once.
    /// </summary>
    private bool m_isEmittDone;
    private bool m_isInit;
    private int totalNum;
    private float m_fColliderSize = 40.0f;
    private bool m_isClear;
    public bool IsClear { get { return m_isClear; } }

    public List<EnemyControl> ListEnemy { get { return m_listEnemy; } }
    [SerializeField]
    bool isUseBySkill;

    [SerializeField]
    bool isSummonByTrigger;

    [SerializeField]
    BoxCollider m_collider;

    /// <summary>
    /// Emitters summoned when this one is cleared.
    /// </summary>
    public MonsterEmitter[] m_SummonEmitters = new MonsterEmitter[0];

    public bool RandowSummonRot = true;
    [SerializeField]
    Vector3 SummonRotation;

    [SerializeField]
    public Animator SummonAnim;
    /// <summary>
    /// Set by the first summon coroutine. Only that coroutine waits for the animation delay; the
    /// others start without waiting.
    /// </summary>
    bool IsSummonAnim = false;

    List<MyGameEventTirgger> m_MyGameEvent = new List<MyGameEventTirgger>();

    /// <summary>
    /// 設置事件
    /// </summary>
    /// <param name="mygameevent"></param>
    public void SetEventTirgger(MyGameEventTirgger mygameevent){
        m_MyGameEvent.Add(mygameevent);
    }

    /// <summary>
    /// Checked before scheduling and decremented only when a rebirth runs. Starting at 3, rebirths
    /// happen while it is 3, 2, 1 and 0.
    /// </summary>
    private int m_iRebirthCount = 3;

    /// <summary>
    /// Inits the emitter.
    /// </summary>
    public void Init() {
        // Order matters: settings are gathered, the collider is prepared (unless the emitter is
        // used by a skill), enemies are built, and only then are guard targets assigned.
        m_SceneManager = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl;
        m_listSetting = GetComponents<MonsterSetting>();
        if (!isUseBySkill) 
            OnInitEmitter();
        foreach (var item in m_listSetting) AddEnemy(item);
        EmittDone();
        m_isInit = true;
    }
    /// <summary>
    /// Ons the init emitter.
    /// </summary>
    private void OnInitEmitter() {
        // An existing collider is reused. Otherwise a 40×1×40 trigger box is added.
        if (m_collider == null) m_collider = GetComponent<BoxCollider>();
        if (m_collider == null) {
            m_collider = gameObject.AddComponent<BoxCollider>();
            m_collider.size = new Vector3(m_fColliderSize, 1.0f, m_fColliderSize);
            m_collider.isTrigger = true;
        }

        // When summoning by trigger, the collider starts disabled, so only explicit OnSummon calls
        // spawn enemies.
        m_collider.enabled = !isSummonByTrigger;
        foreach (MonsterSetting setting in m_listSetting)
        {
            // A single Boss_主動 setting makes the whole emitter a group, in which each enemy guards
            // all the others.
            if (setting.type == MonsterType.Boss_主動) isGroup = true;
        }
    }
    /// <summary>
    /// Adds the enemy.
    /// </summary>
    /// <param name="setting">Setting.</param>
    private void AddEnemy(MonsterSetting setting) {
        for (int i = 0; i < setting.iInitNum; i++)
            OnAddEnemy(setting, setting.birthType);
    }
    /// <summary>
    /// Ons the add enemy.
    /// </summary>
    /// <param name="setting">Setting.</param>
    /// <param name="type">Type.</param>
    private void OnAddEnemy(MonsterSetting setting, BirthType type) {
        // Destroyed entries are purged before the cap check, freeing room.
        m_listEnemy.RemoveAll(MyGameTools.IsScriptEmpty);
        // The pool holds at most iMaxNum entries.
        if (m_listEnemy.Count >= iMaxNum) return;
        // MonsterID 0 uses "Mob_001" as the model name. NewEnemy still looks up ID 0 for the model
        // path.
        string modelName = setting.MonsterID.ToString() != "0" ? AbilityStaticData.s_AbilityMap[setting.MonsterID].Mod : "Mob_001";
        m_listEnemy.Add(NewEnemy(setting, modelName));
    }
    /// <summary>
    /// News the enemy.
    /// </summary>
    /// <returns>The enemy.</returns>
    /// <param name="setting">Setting.</param>
    /// <param name="modelName">Model name.</param>
    private EnemyControl NewEnemy(MonsterSetting setting, string modelName) {
        GameObject go = MyGameTools.GetAsset(modelName, AbilityStaticData.s_AbilityMap[setting.MonsterID].ModPath, true);
        // The enemy is parented under this emitter and given back-references. It is then tagged
        // "Death" and deactivated so it waits in the pool.
        EnemyControl enemy = MyGameTools.AddChild(go, transform, true).GetComponent<EnemyControl>();
        enemy.m_SceneManager = m_SceneManager;
        enemy.m_Emitter = this;
        enemy.OnInitEnemy(setting.MonsterID, setting);
        enemy.tag = "Death";
        enemy.gameObject.SetActive(false);
        return enemy;
    }
    /// <summary>
    /// Emittss the done.
    /// </summary>
    private void EmittDone() {
        foreach (EnemyControl item in m_listEnemy) {
            // Guard targets are assigned to guard-type enemies, or to every enemy in a group
            // emitter.
            if (item.GetMonsterType == MonsterType.守護型_條件被動 || isGroup) FixMonsterGaurdTarget(item);
        }
    }
    /// <summary>
    /// Ons the trigger enter.
    /// </summary>
    /// <param name="other">Other.</param>
    public void OnTriggerEnter(Collider other) {
        // Init runs before the other checks, even when no summon follows.
        if (!m_isInit) Init();

        if (m_SceneManager.m_GameManager == null) return;
        if (m_isEmittDone) return;

        if (other.tag != "Player") return;

        OnSummon();
    }

    /// <summary>
    /// Ons the summon.
    /// </summary>
    public void OnSummon() {
        if (!m_isInit) Init();

        // Only "Death" entries are summoned. Each gets a random yaw and a point within 0.1 for
        // Single birth or fBirthRange otherwise. If no point is found, that entry stays in the
        // pool.
        for (int i = 0; i < m_listEnemy.Count; i++) {
            if (!m_listEnemy[i].CompareTag("Death")) continue;

            var rot = Quaternion.Euler(0, Random.Range(0, 360), 0);
            var pos = transform.position + m_listEnemy[i].GetMonsterSetting.m_vOffset;
            if (MyGameTools.RandomPoint(pos, m_listEnemy[i].GetMonsterSetting.birthType == BirthType.Single ? 0.1f : m_listEnemy[i].GetMonsterSetting.fBirthRange, out pos)) {                
                StartCoroutine(ISummon(i, rot, pos, m_listEnemy[i].GetMonsterSetting.MonsterID));
            }
        }
        // The full summon disables the trigger and marks the emitter done. The counted overload
        // below does neither.
        if (m_collider != null) m_collider.enabled = false;
        m_isEmittDone = true;
    }

    public void OnSummon(int count) {
        if (!m_isInit) Init();

        int summonCount=count;
        // Only successful placements use up the count. Example: with count 1, the first free entry
        // that finds a point is summoned.
        for (int i = 0; i < m_listEnemy.Count; i++) {
            if (summonCount<=0)break;
            if (!m_listEnemy[i].CompareTag("Death")) continue;
            
            var rot = Quaternion.Euler(0, Random.Range(0, 360), 0);
            var pos = transform.position + m_listEnemy[i].GetMonsterSetting.m_vOffset;
            if (MyGameTools.RandomPoint(pos, m_listEnemy[i].GetMonsterSetting.birthType == BirthType.Single?0.1f: m_listEnemy[i].GetMonsterSetting.fBirthRange, out pos)) {
                StartCoroutine(ISummon(i, rot, pos, m_listEnemy[i].GetMonsterSetting.MonsterID));
                summonCount--;
            }
        }
    }

    IEnumerator ISummon(int i, Quaternion rot, Vector3 pos, int id)
    {
        // The opener's delay comes from its EmitterSummonAnim component.
        if (SummonAnim != null && !IsSummonAnim)
        {
            IsSummonAnim = true;
            SummonAnim.SetTrigger("Open");
            yield return Yielders.GetWaitForSeconds(SummonAnim.GetComponent<EmitterSummonAnim>().SummonAnimDelay);
        }

        // Plays an extra sound for this one monster ID.
        if (id == 90024) 
            MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio207);

        string fxname = AbilityStaticData.s_AbilityMap[id].EmergeFX;
        // The 0.3 second wait happens only when an emergence effect name is set.
        if (fxname != string.Empty && fxname != null)
        {
            Transform fx = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObjectForName(fxname, MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.transform);
            if (fx != null)
            {
                if (fxname == "FX_000")
                {
                    // pos is the same value used below, so the enemy also spawns 0.2 higher with
                    // this effect.
                    pos.y = pos.y + 0.2f;
                    fx.position = pos;
                    fx.localScale = Vector3.one;
                    fx.rotation = Quaternion.Euler(90, 0, 0);
                }
                else
                {
                    fx.position = pos;
                    fx.localScale = Vector3.one;
                    fx.rotation = Quaternion.identity;
                }                
            }
            yield return Yielders.GetWaitForSeconds(0.3f);
        }

        // One frame passes before the enemy is placed and activated.
        yield return null;

        if (RandowSummonRot)
            m_listEnemy[i].transform.rotation = rot;
        else
            m_listEnemy[i].transform.localRotation = Quaternion.Euler(SummonRotation);
        m_listEnemy[i].transform.position = pos;
        m_listEnemy[i].gameObject.SetActive(true);
        m_listEnemy[i].OnResetEnemy();
        // Names come from the setting object's name plus a running counter, so the third summon
        // ends in "_Monster3".
        m_listEnemy[i].name = m_listEnemy[i].GetMonsterSetting.name + "_Monster" + (++totalNum).ToString();

    }
    /// <summary>
    /// Ons the draw gizmos.
    /// </summary>
    private void OnDrawGizmos() {
        if (m_SummonEmitters.Length > 0)
            foreach (MonsterEmitter emitter in m_SummonEmitters)if(emitter != null)
                Gizmos.DrawLine(transform.position, emitter.transform.position);
            
    }
    /// <summary>
    /// 重生計時器
    /// </summary>
    /// <param name="setting"></param>
    /// <param name="time"></param>
    public void OnReBirthTimed(MonsterSetting setting, float time) {
        StartCoroutine(ieReBirthTimed(setting, time));
    }
    /// <summary>
    /// 重生計時器
    /// </summary>
    /// <param name="setting"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator ieReBirthTimed(MonsterSetting setting, float time) {
        yield return new WaitForSeconds(time);
        OnReBirth(setting);
    }
    /// <summary>
    /// 重生
    /// </summary>
    /// <param name="setting"></param>
    private void OnReBirth(MonsterSetting setting) {
        // Single and RandomSingle revive one enemy, and RandomMulti revives every free one. Other
        // types revive none but still decrement the counter.
        if (setting.birthType == BirthType.Single) OnSummon(1);
        else if (setting.birthType == BirthType.RandomSingle) OnSummon(1);
        else if (setting.birthType == BirthType.RandomMulti) OnSummon();
        m_iRebirthCount--;
    }
    /// <summary>
    /// 檢查是否全部被殺掉了
    /// </summary>
    public void OnCheckIfAllClear() {
        bool isAllClear = true;
        // Any enemy not tagged "Death" means the emitter is not clear and the method returns
        // early.
        for (int i = 0; i < m_listEnemy.Count; i++) {
            if (!m_listEnemy[i].CompareTag("Death")) isAllClear = false;
        }
        if (!isAllClear) { m_isClear = isAllClear; return; }
        if (isAllClear) {
            // Each rebirth setting schedules its own rebirth, so two such settings schedule two in
            // one check. Any scheduled rebirth keeps the emitter not clear.
            foreach (MonsterSetting setting in m_listSetting) {
                if (setting.isRebirth) {
                    if (m_iRebirthCount < 0) break;
                    if (setting.fRebirthTime > 0) OnReBirthTimed(setting, setting.fRebirthTime);
                    else OnReBirth(setting);
                    isAllClear = false;
                }
            }
        }
        m_isClear = isAllClear;
        if (m_isClear) {
            // Removal is skipped when events are registered.
            if(m_MyGameEvent.Count<1)
                DestroyEnemy();
        }
        if (m_isClear) {
            // Chained emitters are summoned in full.
            if (m_SummonEmitters.Length > 0)
                foreach (MonsterEmitter emitter in m_SummonEmitters) if (emitter != null) emitter.OnSummon();
        }
        // Registered events are re-tested on every check, whether or not this emitter is clear.
        if (m_MyGameEvent.Count >= 1) {
            CheckOtherEmitter();
        }

    }
    /// <summary>
    /// 清理clone的型別
    /// </summary>
    private void DestroyEnemy() {
        // After 4 seconds, destroys each setting's GameObject except Boss_主動 and 不消失靜態物件_不攻擊
        // types. The settings live on this object, so this emitter and its pooled children go too.
        StartCoroutine(MyGameTools.IDelay(4.0f, () => {
            foreach (MonsterSetting monster in m_listSetting) 
                if (monster.type != MonsterType.Boss_主動 && monster.type !=MonsterType.不消失靜態物件_不攻擊 ) Destroy(monster.gameObject);
        }));
    }

    private void CheckOtherEmitter() {
        for (int i = 0; i < m_MyGameEvent.Count; i++) {
            // A destroyed event is skipped; later events are still tested.
            if (m_MyGameEvent[i] == null) continue;
            MonsterEmitter[] monsterEmitter = m_MyGameEvent[i].m_MyGameEventParameter.EmitterList;
            bool isClear = true;
            // An event fires when every emitter in its list reports IsClear. An empty list counts
            // as clear.
            for (int j = 0; j < monsterEmitter.Length; j++)
                isClear = isClear && monsterEmitter[j].IsClear;
            if (isClear)
                m_MyGameEvent[i].Trigger();
        }
    }



    /// <summary>
    /// 守護目標確認
    /// </summary>
    /// <param name="monster"></param>
    private void FixMonsterGaurdTarget(EnemyControl monster) {
        List<EnemyControl> list = new List<EnemyControl>();
        foreach (EnemyControl em in m_listEnemy) {
            // The list takes enemies whose setting is this monster's monTarget, or all enemies in
            // a group, always excluding the monster itself.
            if (em.GetMonsterSetting == monster.GetMonsterSetting.monTarget || isGroup) {
                if (em != monster) list.Add(em);
            }
        }
        monster.GetAISys.OnSetGaurdTarget(list.ToArray());
    }
    /// <summary>
    /// 取消重生狀態
    /// </summary>
    /// <param name="conditions"></param>
    /// <returns></returns>
    public bool OnCheckCancelRebirth(bool[] conditions) {
        bool allTrue = true;
        foreach (bool condition in conditions) {
            // An empty array counts as all true. Example: [true, false] returns false and leaves
            // rebirth unchanged.
            allTrue = allTrue ? condition : false;
        }
        if (allTrue) OnCancelRebirth();

        return allTrue;
    }
    void OnCancelRebirth() {
        foreach (MonsterSetting setting in m_listSetting)
            setting.isRebirth = false;
    }
}
