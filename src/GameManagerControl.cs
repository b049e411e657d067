/*
 * Runs one play session of a chapter: it links the scene, stage, character and UI managers, counts
 * play time up each frame while the game is active, turns that time into special energy, and
 * watches lives, the free-trial limit and game over. The start sequence is OnInit (items,
 * counters, save point), then OnGameStart (time, lives display, starting character). Deaths go
 * through OnShowDead or OnFallDead, then a countdown, then OnContinue. Boss triggers, key items
 * and save points write chapter progress to PlayerSaveData, and completing, retrying or failing
 * writes a per-run GameLog. Pause, complete and death state are shared flags that most entry
 * points check first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One instance per stage scene. Most other managers reach it through MyGameEventManager, and Awake
/// and Start wire the links both ways.
/// </summary>
public class GameManagerControl : MonoBehaviour {
    #region Variable
    /// <summary>
    /// Not assigned anywhere in this class. Every character, energy and HP call below goes through
    /// it.
    /// </summary>
    public CharacterManagerControl m_CharacterManager;
    /// <summary>
    /// Awake replaces any inspector value with the scene manager held by MyGameEventManager.
    /// </summary>
    public SceneManagerControl m_SceneManager;

    /// <summary>
    /// Not assigned in this class. Boss visibility, fall controls, camera zoom and stage events are
    /// all read through it.
    /// </summary>
    public StageManagerControl m_StageManager;
    /// <summary>
    /// Start overwrites this and the UI references below with the ones held by the global UI
    /// manager.
    /// </summary>
    public MainUIControl m_MainUI;
    public SystemUIControl m_SystemUI;
    public MenuUI m_MenuUI;

    public GameObject m_gDeadUI;
    public GameObject m_gGameOverUI;
    public GameObject m_gGameCompleteUI;
    public MagicScrollUIControl m_MagicScroll;

    [SerializeField]
    private int m_GameLifeLimit = 6;
    /// <summary>
    /// Remaining lives. IsGameOver is true at zero or below. OnCheckSavePoint and the save-point
    /// writers replace or record it.
    /// </summary>
    private int m_GameLife = 3;
    /// <summary>
    /// Taken from the game over UI in Start. It shows the retry and quit options once the game over
    /// countdown and the share offer are done.
    /// </summary>
    private GameOverOption m_GameOverOption;
    /// <summary>
    /// The three flags IsGameActive checks. Time, energy and the free-trial clock advance only when
    /// started, not paused and not complete.
    /// </summary>
    private bool isGameStart, isGamePause, isGameComplete;
    /// <summary>
    /// Chapter time shown on the life display bar. It counts up each active frame, starts from the
    /// saved time when resuming, and OnAddGameTime caps it at 1.5 times the stage Reciprocal.
    /// </summary>
    private float m_fGameTime;

    /// <summary>
    /// Seconds of game time between automatic grants of one special energy point in
    /// OnUpdateGameTime.
    /// </summary>
    private float EnergyRecoveryDelay = 3f;

    #region IAP related variable
    /// <summary>
    /// Value of m_fGameTime at the last energy grant. OnUpdateGameTime measures the next
    /// EnergyRecoveryDelay interval from it.
    /// </summary>
    private float prevRemainTime;

    /// <summary>
    /// Active play seconds for this run. It drives the free-trial limit and is the timestamp for
    /// quest and death records.
    /// </summary>
    private float totalTime;
    /// <summary>
    /// Active seconds counted only while the stage manager reports the boss as shown.
    /// </summary>
    private float bossTime;
    private int totalDeath;
    /// <summary>
    /// Purchase counters. They go only into the game log and record string, not into the item bag.
    /// </summary>
    private int buyAnger, buyEnergy, buyLifeTime;
    /// <summary>
    /// Largest damage reported through OnSetDmgRecord. A value of zero stops OnGameRecord from
    /// saving the JSON log.
    /// </summary>
    private int highestDamage;

    #endregion

    #region Before Boss Dead

    /// <summary>
    /// Set from IsTestVersion in Awake.
    /// </summary>
    [SerializeField]
    private bool isShowDmgLog;

    #region BossTrigger Variable
    /// <summary>
    /// Kind of event that starts the boss, read from the stage table in OnInit. None disables
    /// OnCheckBossTrigger.
    /// </summary>
    private BossTrigger m_BossEventType;
    /// <summary>
    /// Latches true the first time OnCheckBossTrigger matches. After that, further trigger checks
    /// return at once.
    /// </summary>
    private bool m_BossEventTrigger;
    /// <summary>
    /// Recomputed by OnUpdateKeyItemTiming each time CanUseKeyItem is read.
    /// </summary>
    private bool m_CanUseKeyItem;
    #endregion

    #region Save After Boss Dead
    /// <summary>
    /// Guard against handling one death twice. OnShowDead and OnFallDead set it. OnContinue, the
    /// fall countdown callback and the double-life revive callbacks clear it.
    /// </summary>
    private bool m_isPlayDead;
    /// <summary>
    /// Set once the free-trial prompt is shown. It stops OnUpdateGameTime from raising the prompt
    /// again, and makes OnResumeGame open the complete menu instead of unpausing.
    /// </summary>
    private bool isWaitFreeTrial;

    /// <summary>
    /// Last reward pickup sound. A new one starts only when none is playing, so many drops from one
    /// enemy do not stack the same clip.
    /// </summary>
    private AudioSource GetRewardEffect;

    #endregion
    #endregion

    #region DoubleLifeChapter Variable
    private DoubleLifeState m_NowLifeState = DoubleLifeState.Other;
    /// <summary>
    /// Life count captured by OnSaveRemainLife. In the double-life boss phase, a character is taken
    /// out once its own deaths reach half of it.
    /// </summary>
    private int remainLife;
    /// <summary>
    /// Set by OnRetry before reloading, so further retry requests during the reload are ignored.
    /// </summary>
    private bool isReloading;
    /// <summary>
    /// Set after the first share attempt at game over, whether it succeeded or not, so the
    /// share-for-a-life offer appears at most once per session.
    /// </summary>
    private bool isFBShareGetLife;

    /// <summary>
    /// Outcome of one death in the double-life boss phase, chosen in ShowDead and handled by
    /// OnDoubleLifeDead.
    /// </summary>
    enum DoubleLifeState {
        SaltooDeath,
        ShiyaDeath,
        Other,
    }
    #endregion

    #region GhostChapter Variable
    /// <summary>
    /// True when the current chapter is Chapter4 (set in OnInit). It is cleared when a save point
    /// is loaded and when lives run out during that boss fight.
    /// </summary>
    private bool isDoubleLife;

    /// <summary>
    /// Deaths of each character during the double-life boss phase, compared against half of
    /// remainLife in ShowDead.
    /// </summary>
    private int iSaltooLifeCount, iShiyaLifeCount;

    #region GhostChapter Variable
    private bool isGhostChapter;

    /// <summary>
    /// States that ShowDead steps through by adding one to the integer value. The declared order
    /// therefore matters: Alive (0) to ShiyaDeath (4), and any step reaching 5 or more becomes
    /// Other.
    /// </summary>
    enum GhostState {
        Alive,
        SaltooDeath0,
        SaltooDeath1,
        SaltooDeath2,
        ShiyaDeath,
        Other,
    }
    private GhostState m_NowGhostState;
    /// <summary>
    /// The single ghost effect currently shown. OnAddGhost replaces it and OnRemoveGhost destroys
    /// it.
    /// </summary>
    private GameObject m_gGhost;
    #endregion
    #endregion


    #region Record
    /// <summary>
    /// 玩家死亡 關卡死亡點紀錄
    /// </summary>
    private string deathRecord = "null";
    /// <summary>
    /// 關卡任務完成時間紀錄
    /// </summary>
    private string questRecord = "null";
    #endregion
    #endregion

    #region get / set
    public bool IsGameStart { get { return isGameStart; } }
    public bool IsGamePause { get { return isGamePause; } }
    public bool IsGameComplete { get { return isGameComplete; } }
    /// <summary>
    /// True for chapters after Chapter2 when no save exists. OnGameStart then activates the player
    /// (and Moon if present) and shows the chosen starting character.
    /// </summary>
    public bool isStartRole {
        get {
            return (int)PlayerSaveData.s_PlayerData.NowChapterID > (int)GameAllStageChapter.Chapter2 && !PlayerSaveData.s_PlayerData.IsNowChapterSaved;
        }
    }
    public int GameLifeLimit { get { return m_GameLifeLimit; } }
    /// <summary>
    /// Exposed as float although lives are stored as an int.
    /// </summary>
    public float GameLife { get { return m_GameLife; } }
    public float GameTime { get { return m_fGameTime; } }
    /// <summary>
    /// Seconds of active play (totalTime) allowed on a free-trial stage before OnFreeTrialStageEnd
    /// is called.
    /// </summary>
    public float FreeTrialTime { get { return 60f; } }
    #endregion

    // 基本攻擊速度
    public static float BasicAtkSpeed {
        get {
            return 2.5f;
        }
    }
    // 基本攻擊距離
    public static float BasicAtkRange {
        get {
            return 1.85f;
        }
    }
    // 攻擊行進速度
    public static float BasicAtkMoveSpeed {
        get {
            return 10f;
        }
    }
    // 通用的回復怒氣道具封包
    public static int EnergyItemID {
        get {
            return 10001;
        }
    }
    // 通用的爆氣道具封包
    public static int AngerItemID {
        get {
            return 10008;
        }
    }
    /// <summary>
    /// Buying this item refills stage time through OnBuySuccess. Declining it in the buy dialog
    /// retries the stage.
    /// </summary>
    public static int TimeItemID {
        get {
            return 10012;
        }
    }
    public static float HurtAnimValueLimit {
        get {
            return 100f;
        }
    }
    /// <summary>
    /// Multiplier constants used by the damage helpers below.
    /// </summary>
    private float CriticalHitDmgBuff {
        get {
            return 1.5f;
        }
    }
    /// <summary>
    /// 新公式比例常數
    /// </summary>
    private float SkillDmgConst {
        // Weight of the attacker's stat in GetSkillDmg. For example, with atk 100 the term adds
        // 120 to the skill damage before the random factor.
        get {
            return 1.2f;
        }
    }
    /// <summary>
    /// Inclusive range, in percent, drawn by SpExtraDmgRate. The draw becomes 0.30 to 0.50 and is
    /// added to the random multiplier.
    /// </summary>
    private int SpExtraDmgRateMin {
        get {
            return 30;
        }
    }
    private int SpExtraDmgRateMax {
        get {
            return 50;
        }
    }
    private float DamageWeight1 {
        get {
            return 0.275f;
        }
    }

    /// <summary>
    /// 特殊技能套用普攻比例傷害 Key:技能,Value:套用技能
    /// </summary>
    public static Dictionary<int, int> GetSpSkillTable() {
        return OnInitSpSkillTable();
    }
    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each skill key may appear only once in the
    /// lines below.
    /// </summary>
    private static Dictionary<int, int> OnInitSpSkillTable() {
        Dictionary<int, int> spSkillTable = new Dictionary<int, int>();
        spSkillTable.Clear();

        /// Bonus Skill
        spSkillTable.Add(85008, 85028);
        spSkillTable.Add(85010, 85029);
        /// Shiya Sp Skill
        spSkillTable.Add(85019, 85023);
        spSkillTable.Add(85020, 85024);
        spSkillTable.Add(85021, 85025);
        spSkillTable.Add(85022, 85026);
        spSkillTable.Add(85007, 85027);
        /// Saltoo Sp Skill
        spSkillTable.Add(85001, 85013);
        spSkillTable.Add(85002, 85014);
        spSkillTable.Add(85003, 85015);
        spSkillTable.Add(85004, 85016);
        spSkillTable.Add(85005, 85017);

        return spSkillTable;
    }

    /// <summary>
    /// True once the boss start condition has been met in OnCheckBossTrigger.
    /// </summary>
    public bool GameBossEventDone {
        get { return m_BossEventTrigger; }
    }

    /// <summary>
    /// Reading this has side effects: it re-evaluates the chapter rule and also shows or hides the
    /// key item tip in the main UI.
    /// </summary>
    public bool CanUseKeyItem {
        get {
            OnUpdateKeyItemTiming();
            return m_CanUseKeyItem;
        }
    }

    #region Base function
    /// <summary>
    /// Registers this instance with the global event manager and links the scene manager back to
    /// it, so the scene manager can reach this object.
    /// </summary>
    void Awake() {
        MyGameEventManager.s_MyGameEventManager.SetManager(this);
        m_SceneManager = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl;
        m_SceneManager.m_GameManager = this;

        // Test builds enable the damage log flag.
        isShowDmgLog = (bool)PlayerSaveData.s_PlayerData.IsTestVersion;
    }
    /// <summary>
    /// Main Setting
    /// </summary>
    void Start() {
        m_MainUI = MyGameEventManager.s_MyGameEventManager.m_UIManager.MainUI;
        m_SystemUI = MyGameEventManager.s_MyGameEventManager.m_UIManager.SystemUI;
        m_MenuUI = MyGameEventManager.s_MyGameEventManager.m_UIManager.MenuUI;
        m_gDeadUI = MyGameEventManager.s_MyGameEventManager.m_UIManager.gDeadUI;
        m_gGameOverUI = MyGameEventManager.s_MyGameEventManager.m_UIManager.gGameOverUI;
        m_GameOverOption = m_gGameOverUI.GetComponent<GameOverOption>();
        m_gGameCompleteUI = MyGameEventManager.s_MyGameEventManager.m_UIManager.gGameCompleteUI;
        m_MagicScroll = MyGameEventManager.s_MyGameEventManager.m_UIManager.MagicScroll;

        // Falls back to finding the main canvas by object name if the UI manager has no main UI
        // yet.
        if (m_MainUI == null) {
            m_MainUI = GameObject.Find("CanvasMainUI").GetComponent<MainUIControl>();
        }

        m_MainUI.m_GameManager = this;
        m_SystemUI.m_GameManager = this;
    }

    /// <summary>
    /// The only per-frame work is advancing the chapter clock, and it stops whenever IsGameActive
    /// is false.
    /// </summary>
    void Update() {
        OnUpdateGameTime();
    }
    #endregion

    #region Start Game function
    /// <summary>
    /// Starts the run. The clock resumes from the saved chapter time if one exists, the life bar
    /// gets the stage Reciprocal as its maximum, and the player gets 3 seconds of invincibility
    /// before the stage manager starts.
    /// </summary>
    public void OnGameStart(bool isStartRoleSaltoo = true) {
        isGameStart = true;
        // Without a save this is 0. With a save storing 120.4 s, the clock and the energy timer
        // both restart from 120.4, so the next energy point comes after 123.4.
        var remainTime = !PlayerSaveData.s_PlayerData.IsNowChapterSaved ? 0f : PlayerSaveData.s_PlayerData.NowChapterTimeSaved;
        prevRemainTime = remainTime;
        m_fGameTime = remainTime;
        m_MainUI.m_GameLifeDisplayUI.SetMaxValue(StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Reciprocal);
        // The bar shows whole seconds. For example, 120.9 displays as 120.
        m_MainUI.m_GameLifeDisplayUI.SetValue((int)m_fGameTime);

        m_MainUI.OnDisplayLifeCount();

        m_CharacterManager.player.m_BuffContinue.OnSetTempInvincible(3f);

        if (isStartRole) {
            if (m_CharacterManager.Moon != null) {
                m_CharacterManager.Moon.gameObject.SetActive(true);
            }
            m_CharacterManager.player.gameObject.SetActive(true);
            // The default argument starts with Saltoo. Passing false starts with Shiya.
            m_CharacterManager.OnShowMainCharacter(!isStartRoleSaltoo ? CharacterManagerControl.CharacterTag.Shiya : CharacterManagerControl.CharacterTag.Saltoo);
        }

        m_StageManager.OnGameStart();
    }
    #endregion

    #region Game Record
    #region Save Point function
    /// <summary>
    /// Restores a saved chapter. It grants the key item, replays the finished tasks, then consumes
    /// the items those tasks used up. It then restores the character, position (through the stage
    /// manager), time, lives and HP. Without a save it just moves to the start point.
    /// </summary>
    private void OnCheckSavePoint() {
        if (PlayerSaveData.s_PlayerData.IsNowChapterSaved) {
            var itemID = StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].KeyItemID;
            // The key item is granted at its full stack size, but only if the item table knows the
            // ID.
            if (GameItemStaticDate.s_GameItemMap.ContainsKey(itemID)) {
                 MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(itemID,GameItemStaticDate.s_GameItemMap[itemID].ItemStack, false);
            }
            List<int> TaskList = new List<int>();
            MyGameTools.ShowLog(PlayerSaveData.s_PlayerData.NowChapterQuestSaved);
            // The saved string is the task IDs joined by '#', as written by OnSavePoint. For
            // example, "101#102#105" gives tasks 101, 102 and 105. An empty string would make
            // int.Parse throw.
            var saveArray = PlayerSaveData.s_PlayerData.NowChapterQuestSaved.Split('#');
            for (int i = 0; i < saveArray.Length; i++) {
                TaskList.Add(int.Parse(saveArray[i]));
            }
            foreach (var task in TaskList) {
                // Passing true marks the task as completed from a save.
                MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.CompleteTask(task, true);
                // Quest type 3 tasks consumed items when first completed, so the same items are
                // used again here to rebuild the bag. A Require value of "0" means there is
                // nothing to consume.
                if (TaskStaticDate.s_TaskMap[task].Questtype == 3) {
                    string[] RequireArray = TaskStaticDate.s_TaskMap[task].Require == "0" ? null : TaskStaticDate.s_TaskMap[task].Require.Split('#');
                    List<Require> requires = new List<Require>();
                    for (int i = 0; RequireArray != null && i < RequireArray.Length; i++) {
                        // Each requirement is "itemID:count", separated by '#'. For example,
                        // "500:1#501:2" gives two Require entries. Only one unit of each item is
                        // used below, whatever the count.
                        var requireSplit = RequireArray[i].Split(':');
                        requires.Add(new Require(int.Parse(requireSplit[0]), 0, int.Parse(requireSplit[1])));
                    }
                    foreach (var require in requires) {
                        MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.UseGameItem(require.ID, 1);    //共1個道具
                    }
                }
            }
            m_MainUI.OnDisableDirection();
            m_CharacterManager.OnShowMainCharacter(PlayerSaveData.s_PlayerData.NowChapIsSaltooSaved ? CharacterManagerControl.CharacterTag.Saltoo : CharacterManagerControl.CharacterTag.Shiya);

            m_StageManager.OnToSavePoint();

            // These values overwrite what OnInit and OnGameStart set, so the restored run keeps
            // the saved clock, lives and HP.
            m_fGameTime = PlayerSaveData.s_PlayerData.NowChapterTimeSaved;
            m_GameLife = PlayerSaveData.s_PlayerData.NowChapLifeSaved;
            m_MainUI.OnDisplayLifeCount();

            m_CharacterManager.Saltoo.CharacterStatus.fightAbi.hp = PlayerSaveData.s_PlayerData.NowChapSaltooHpSaved;
            // Shiya's HP is restored only when the stage table lists a second ally.
            if (StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Ally02 != 0) {
                m_CharacterManager.Shiya.CharacterStatus.fightAbi.hp = PlayerSaveData.s_PlayerData.NowChapShiyaHpSaved;
            }

            // A run resumed from a save point no longer takes the double-life death branch in
            // ShowDead.
            isDoubleLife = false;
            Debug.Log("載入儲存點");
            m_MainUI.OnSetTempMsg(75025);
        } else {
            m_StageManager.OnToStartPoint();
        }
    }

    #endregion

    #region Game Status
    /// <summary>
    /// Zero or negative lives both count as game over.
    /// </summary>
    public bool IsGameOver() {
        return m_GameLife <= 0;
    }

    public bool IsGameActive() {
        if (!isGameStart || isGamePause || isGameComplete) {
            return false;
        }
        return true;
    }
    #endregion

    #region Clear Function
    /// <summary>
    /// Runs every frame while active. It adds frame time to the run, boss and chapter clocks,
    /// grants energy every EnergyRecoveryDelay seconds, drains the special-mode timer, then checks
    /// game over and the free-trial limit.
    /// </summary>
    private void OnUpdateGameTime() {
        if (!IsGameActive()) {
            return;
        }
        totalTime += Time.deltaTime;
        if (m_StageManager.m_IsBossShown) {
            bossTime += Time.deltaTime;
        }
        m_fGameTime += Time.deltaTime;
        m_MainUI.m_GameLifeDisplayUI.SetValue((int)m_fGameTime);
        // The interval restarts from the current time, not from the previous target. For example,
        // with prev 10.0, a frame reaching 13.02 grants one point and sets prev to 13.02, so the
        // next grant comes after 16.02.
        if (m_fGameTime - prevRemainTime > EnergyRecoveryDelay) {
            m_CharacterManager.OnAddSpEnergy(1, false);
            prevRemainTime = m_fGameTime;
        }
        // Passes a negative value so the special-mode timer counts down by the frame time.
        m_CharacterManager.OnModifySpTime(Time.deltaTime * (-1));

        // OnGameOver pauses the game, so on later frames IsGameActive returns false and this check
        // does not repeat.
        if (IsGameOver()) {
            OnGameOver();
        } else if (m_SceneManager.IsFreeTrialStage && totalTime > FreeTrialTime && !isWaitFreeTrial) {
            OnFreeTrialStageEnd();
        }
    }

    /// <summary>
    /// Prepares a stage before OnGameStart: it resets items, UI and the clock, reads the boss
    /// trigger type and the double-life flag, clears the per-run skill counters, initialises
    /// characters, and finally loads the save point if one exists.
    /// </summary>
    public void OnInit() {
        OnInitItem(PlayerSaveData.s_PlayerData.IsNowChapterSaved);
        m_MainUI.OnInit();
        m_MainUI.OnInitKeyItem();

        m_fGameTime = 0;
        // Both the maximum and the value become 0 here. OnGameStart later sets the real maximum
        // from the stage table.
        m_MainUI.m_GameLifeDisplayUI.SetMaxValue((int)m_fGameTime);
        m_MainUI.m_GameLifeDisplayUI.SetValue((int)m_fGameTime);

        // Any stage value that does not convert falls back to BossTrigger.None, which disables
        // boss trigger checks.
        m_BossEventType = StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].BossEventType.ToEnum(BossTrigger.None);
        isDoubleLife = (int)PlayerSaveData.s_PlayerData.NowChapterID == (int)GameAllStageChapter.Chapter4;

        // Per-run skill use counters kept in PlayerPrefs under the Saltoo special skill IDs from
        // OnInitSpSkillTable. OnGameRecord and GetGameLog read them back.
        PlayerPrefs.SetInt(85001.ToString(), 0);
        PlayerPrefs.SetInt(85002.ToString(), 0);
        PlayerPrefs.SetInt(85003.ToString(), 0);
        PlayerPrefs.SetInt(85004.ToString(), 0);
        PlayerPrefs.SetInt(85005.ToString(), 0);

        // Energy and super mode are set up only in the callback, after the newbie item check has
        // finished.
        m_CharacterManager.OnCheckNewBieItem(() =>{
            m_CharacterManager.OnInitEnergy();
            m_CharacterManager.OnInitSuperMode();
        });
        OnReRecord();

        // Characters must be initialised before OnCheckSavePoint writes saved HP into them.
        m_CharacterManager.Init();
        OnCheckSavePoint();   //如果是新手不會讀取舊記錄 如果接新關 則因為設定為未存檔 所以一樣不讀取記錄
    }
    #endregion
    #region Item related Init
    /// <summary>
    /// Removes consumable items (energy, anger, type 3, and type 4 items flagged as trash) and then
    /// grants the stage's default items. When resuming a save, energy and anger use the saved
    /// counts instead of the defaults, and a saved count of zero grants none.
    /// </summary>
    private void OnInitItem(bool isSaved = false) {
        List<MyGameItem> myItems = new List<MyGameItem>();
        // Matching items are first collected into a list, because removing from the bag while
        // enumerating its Values would break the enumeration.
        foreach (var item in MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.Values) {
            if (item.itemID == AngerItemID || item.itemID == EnergyItemID) {
                myItems.Add(item);
            } else if (GameItemStaticDate.s_GameItemMap[item.itemID].ItemType == 3) {
                myItems.Add(item);
            } else if(GameItemStaticDate.s_GameItemMap[item.itemID].ItemType == 4 && GameItemStaticDate.s_GameItemMap[item.itemID].IsTrash){
                myItems.Add(item);
            }
        }
        foreach (var item in myItems) {
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.RemoveGameItem(item.itemID, item.itemNumber);
        }
        foreach (var item in StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].GetDefaultItemList) {
            if (isSaved && item.itemID == EnergyItemID) {
                var itemNumber = PlayerSaveData.s_PlayerData.NowChapEnergyItemSaved;
                if (itemNumber != 0) {
                    MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(item.itemID, itemNumber, false);
                }
            } else if (isSaved && item.itemID == AngerItemID) {
                var itemNumber = PlayerSaveData.s_PlayerData.NowChapAngerItemSaved;
                if (itemNumber != 0) {
                    MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(item.itemID, itemNumber, false);
                }
            } else {
                MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(item.itemID, item.itemNumber, false);
            }
        }
    }
    #endregion


    #region Add Function
    /// <summary>
    /// Adds whole seconds to the chapter clock, capped at 1.5 times the stage Reciprocal. For
    /// example, with Reciprocal 300 the cap is 450, so 400 plus 100 gives 450.
    /// </summary>
    public void OnAddGameTime(int value) {
        m_fGameTime += value;
        if (m_fGameTime > StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Reciprocal * 1.5f) {
            m_fGameTime = StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Reciprocal * 1.5f;
        }
        m_MainUI.m_GameLifeDisplayUI.SetValue((int)m_fGameTime);
    }

    /// <summary>
    /// Adds a life only in test builds or when IsAdd is true. The count stops at GameLifeLimit, but
    /// the display refreshes either way.
    /// </summary>
    public void OnAddGameLife(bool IsAdd = false) {
        if (PlayerSaveData.s_PlayerData.IsTestVersion || IsAdd) {
            if (m_GameLife < GameLifeLimit) {
                m_GameLife++;
            }
            m_MainUI.OnDisplayLifeCount();
        }
    }
    #endregion

    #region Calculate function
    /// <summary>
    /// Returns damage as an int. Invincible targets and a consumed water defence give 0. When skill
    /// is 0, physical and magical normal-attack damage are added together. Otherwise both skill
    /// results are computed and isMagic chooses one. Any part absorbed by a second HP pool is
    /// subtracted before rounding.
    /// </summary>
    public int CalculateDamage(AbilityStatus attacker, AbilityStatus deffender, bool isMagic, float skill = 0f) {
        //Guard判斷-----------------------------
        //是否為指定無敵（不受傷）
        if (deffender.isAnitDamage || deffender.Buff.IsInvincible) {
            // false不受傷
            return 0;
        }

        //真實傷害阻擋 會跳過所有傷害計算 但不會停下持續性傷害
        if (deffender.isWaterDeffence && deffender.OnUseWaterDeffence()) {
            return 0;
        }

        //Damage
        float extraRate = attacker.isSpExtraDmg ? SpExtraDmgRate() : 0f;

        int realDmg = 0;
        int trueDmg = 0;
        float phDmg_cur, mgDmg_cur;
        if (skill == 0) {
            // Example: atk 100 with a +20 buff gives 120, and def 50 gives 120 × 100/150 = 80.
            // With a random factor of 1.05 and a target physical resistance of 0.1, this is 80 ×
            // 0.95 = 76. Buff percentages and resistance apply only to this physical normal-attack
            // term.
            phDmg_cur = (GetAttackDmg((attacker.atk * GetValueInBuff(attacker.Buff.PhysicAtBuffPercent)), (deffender.def * GetValueInBuff(deffender.Buff.PhysicDefBuffPercent)))) * (GetRandom() + extraRate - deffender.antiPhDmg_rate);
            phDmg_cur = deffender.Buff.IsDefensePhysicDamage ? 0f : phDmg_cur;
            mgDmg_cur = GetAttackDmg(attacker.matk, deffender.mdef) * (GetRandom() + extraRate);

            // GetDmgIn2ndHp returns the share taken by the second HP pool, which is subtracted
            // from the total so the return value is only the remainder.
            realDmg = deffender.is2ndHp? deffender.GetDmgIn2ndHp(phDmg_cur + mgDmg_cur) : 0;
            trueDmg = Mathf.RoundToInt(phDmg_cur + mgDmg_cur - realDmg);
            MyGameTools.ShowLog(string.Format(attacker.Buff.transform.parent.gameObject.name + ">>[新公式]普攻傷害計算:攻擊力{4}... ({0} + {1} - {2} = __{3}__", phDmg_cur, mgDmg_cur, realDmg, trueDmg, attacker.atk + attacker.matk));
            return trueDmg;
        }
        // Example: skill 200, atk 100, def 50 gives 200 × 100/150 + 1.2 × 100 ≈ 253.3 before the
        // random factor. Both physical and magical values are always rolled, so each skill hit
        // uses two random draws.
        phDmg_cur = (GetSkillDmg(attacker.atk, deffender.def, skill)) * (GetRandom() + extraRate);
        phDmg_cur = deffender.Buff.IsDefensePhysicDamage ? 0f : phDmg_cur;
        mgDmg_cur = (GetSkillDmg(attacker.matk, deffender.mdef, skill)) * ( GetRandom() + extraRate);

        float skillDmg = isMagic ? mgDmg_cur : phDmg_cur;
        realDmg = deffender.is2ndHp ? deffender.GetDmgIn2ndHp(skillDmg) : 0;

        trueDmg = Mathf.RoundToInt(skillDmg - realDmg);
        MyGameTools.ShowLog(string.Format(attacker.Buff.transform.parent.gameObject.name + ">>[新公式]技能傷害計算:技能強度{3}... ({4}){0} - {1} = __{2}__", skillDmg, realDmg, trueDmg, skill, isMagic ? "魔法" : "物理"));
        return trueDmg;
    }

    /// <summary>
    /// Converts a percentage buff to a multiplier. For example, 20 gives 1.2 and -30 gives 0.7.
    /// </summary>
    private float GetValueInBuff(float buffPercent) {
        return 1f + buffPercent * 0.01f;
    }

    /// <summary>
    /// Defence reduction: damage is scaled by 100/(100+def). For example, def 100 halves the
    /// attack, and def 0 leaves it whole.
    /// </summary>
    private float GetAttackDmg(int atk,int def) {
        return atk * (100f / (100 + def));
    }
    private float GetAttackDmg(float atk, float def) {
        return atk * (100f / (100f + def));
    }
    /// <summary>
    /// 取得機率 100%~115%
    /// </summary>
    private float GetRandom() {
        return (100 + UnityEngine.Random.Range(0, 16)) * 0.01f;
    }

    /// <summary>
    /// Defence reduces only the skill power term. The attacker's stat is added unreduced, scaled by
    /// SkillDmgConst.
    /// </summary>
    private float GetSkillDmg(int atk, int def, float skill) {
        return skill * (100f / (100 + def)) + SkillDmgConst * atk;
    }
    private float GetSkillDmg(float atk, float def, float skill) {
        return skill * (100f / (100f + def)) + SkillDmgConst * atk;
    }
    /// <summary>
    /// 取得特殊技能套用攻擊傷害比例
    /// </summary>
    private float SpExtraDmgRate() {
        return UnityEngine.Random.Range(SpExtraDmgRateMin, SpExtraDmgRateMax + 1) * 0.01f;
    }

    #endregion
    #region Camera Shake
    /// <summary>
    /// Shakes the main camera for one second with the default per-axis amounts.
    /// </summary>
    public void OnCameraShake() {
        iTween.ShakePosition(Camera.main.gameObject, new Vector3(0.2f, 0.3f, 0.4f), 1f);
    }
    public enum CameraShakeMode {
        Horizontal, Vertical, Both,
    }
    /// <summary>
    /// power is a percentage of the chosen shake vector. For example, Horizontal with power 50
    /// shakes by (0.2, 0.05, 0.05). Both, or any other mode, keeps the default vector.
    /// </summary>
    public void OnCameraShake(CameraShakeMode mode, int power, float time) {
        Vector3 shake = new Vector3(0.2f, 0.3f, 0.4f);
        if (mode == CameraShakeMode.Horizontal) {
            shake = new Vector3(0.4f, 0.1f, 0.1f);
        } else if (mode == CameraShakeMode.Vertical) {
            shake = new Vector3(0.1f, 0.4f, 0.1f);
        }
        iTween.ShakePosition(Camera.main.gameObject, shake * power * 0.01f, time);
    }

    /// <summary>
    /// Schedules a shake by method name after delay seconds.
    /// </summary>
    public void OnCameraShake(float delay) {
        Invoke("OnCameraShake", delay);
    }
    #endregion
    #endregion

    #region Event

    #region Get Reward
    /// <summary>
    /// Puts each reward item into the bag, using it at once if the item table says so. It plays a
    /// drop animation that flies to the matching UI slot, and gives the reward experience to Saltoo
    /// only. One item ID is added without a drop animation.
    /// </summary>
    public void OnGetReward(EnemyControl enemy, bool isHitBySkill) {
        for (int i = 0; i < enemy.GetReward.reward_item.Count; i++) {
            var isUseWhenGet = GameItemStaticDate.s_GameItemMap[enemy.GetReward.reward_item[i].itemID].IsUseWhenGet;
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(enemy.GetReward.reward_item[i], isUseWhenGet);
            if (enemy.GetReward.reward_item[i].itemID != 10018) {
                // When the drop animation ends, the pooled item is returned and the matching UI
                // slot is shaken.
                StartCoroutine(MyGameTools.DropItem(enemy.GetReward.reward_item[i], enemy.transform.position, Camera.main.transform.rotation, (obj) => {
                    GameItemUI itemUI = obj as GameItemUI;
                    MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseGamObject(itemUI.transform, 0.08f);
                    m_MainUI.ShakeUI(itemUI.m_ItemID);
                }));
            }
            if (GetRewardEffect != null) {
                if (!GetRewardEffect.isPlaying) {
                    GetRewardEffect = MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio011);
                }
            } else {
                GetRewardEffect = MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio011);
            }
        }
        m_CharacterManager.Saltoo.CharacterStatus.OnAddExp(enemy.GetReward.reward_exp);    
    }
    #endregion


    #region GameEvent trigger by Animation Event
    /// <summary>
    /// Dispatches numbered events raised from animations. 0 is ignored, and an unknown ID is logged
    /// as an error. Several events unlock UI or character switching, and 1004 and 2006 act after a
    /// delay.
    /// </summary>
    public void OnGameEvent(int EventID) {
        if (EventID == 0) {
            return;
        }

        if (EventID == 1001) {
            m_StageManager.OnShowAngerButton();

        } else if (EventID == 1002) {
            MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio020);

        } else if (EventID == 1003) {
            m_StageManager.OnShowAvatarButton();
            m_CharacterManager.OnChangeCharacterLock(true);

        } else if (EventID == 1004) {
            // After 2.5 seconds this runs only if the player is still Saltoo, so switching in the
            // meantime skips the Shiya sequence.
            StartCoroutine(MyGameTools.IDelay(2.5f, () => {
                if (m_CharacterManager.player.m_chTag == CharacterManagerControl.CharacterTag.Saltoo) {
                    m_MainUI.ShiyaAppearanceBlack.gameObject.SetActive(false);
                    m_MainUI.m_ChangeAvatarTip.gameObject.SetActive(false);
                    StartCoroutine(m_StageManager.ShiyaStage02Animation());
                }
            }));
        } else if (EventID == 1005) {
            // The avatar button is shown only while Shiya is active, but the character lock is set
            // in both cases.
            if (m_CharacterManager.player.m_chTag == CharacterManagerControl.CharacterTag.Shiya) {
                m_StageManager.OnShowAvatarButton();
            }
            m_CharacterManager.OnChangeCharacterLock(true);

        } else if (EventID == 1006) {
            m_MainUI.OnSetDirectionTip("L");

        } else if (EventID == 1007) {
            m_MainUI.OnSetDirectionTip("R");

        } else if (EventID == 1008) {

        } else if (EventID == 1009) {
            m_MainUI.OnSetDirectionTip("T");

        } else if (EventID == 2006) {
            StartCoroutine(MyGameTools.IDelay(3f, () => {
                m_StageManager.OnShowBossEvent();
            }));
        } else if (EventID == 3001) {
            m_StageManager.OnLeaveMoon(null);

        } else if (EventID == 4001) {
            m_StageManager.OnAfterAnimEvent();

        } else {
            Debug.LogError("沒有對應的GameEvent: " + EventID);
        }
    }
    #endregion

    #region Game UI function
    /// <summary>
    /// 開啟對話等遊戲內UI時 暫停時間流動
    /// </summary>
    public void OnPauseGame() {
        isGamePause = true;
    }

    public void OnResumeGame() {
        // Once the free trial has run past its time or ended at its zone, resuming opens the
        // complete menu and the game stays paused.
        if (m_SceneManager.IsFreeTrialStage && (totalTime > FreeTrialTime || isWaitFreeTrial)) {
            m_MenuUI.OpenMenuGameComplete();
        } else {
            isGamePause = false;
        }
    }
    #endregion

    #region IAP function
    /// <summary>
    /// Pauses, then shows a purchase dialog for the item with a text key chosen by its ID. Buying
    /// starts the store purchase. Declining the time item retries the stage without clearing the
    /// save, and declining anything else resumes. An unlisted ID keeps text key 0 and is only
    /// logged.
    /// </summary>
    public void OnBtnOpenBuyUI(int itemID) {
        OnPauseGame();
        int contentText = 0;
        if (itemID == EnergyItemID) {
            contentText = 75019;
        } else if (itemID == AngerItemID) {
            contentText = 75020;
        } else if (itemID == TimeItemID) {
            contentText = 75023;
        } else {
            Debug.Log("沒有對應的商品id: " + itemID);
        }
        MsgControlUI.s_MsgControlUI.setImageMsg(GameItemStaticDate.s_GameItemMap[itemID].ItemPicture, contentText.ToString(), true, (bool buy) => {
            if (buy) {
                MyInAppPurchaseManager.s_IAP.BuyStoreItem(itemID.ToString());
            } else {
                if (itemID == TimeItemID) {
                    OnRetry(false);
                } else {
                    OnResumeGame();
                }
            }
        }, false, true);
    }
    public void OnOpenBuyEnergyItemUI() {
        OnBtnOpenBuyUI(EnergyItemID);
    }
    public void OnOpenBuyAngerItemUI() {
        OnBtnOpenBuyUI(AngerItemID);
    }
    public void OnOpenBuyLifeUI() {
        OnBtnOpenBuyUI(TimeItemID);
    }

    /// <summary>
    /// Applies a completed purchase: it counts it for the game log, adds it to the bag and
    /// refreshes the display. For the time item, it also asks the server to use it and, on success,
    /// adds a full Reciprocal of time and revives the player. It always ends with OnResumeGame.
    /// </summary>
    public void OnBuySuccess(int item_id, int item_number) {
        if (item_id == EnergyItemID) {
            buyEnergy += item_number;
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(EnergyItemID, item_number, false);
            m_CharacterManager.OnEnergyItemDisplay();
        } else if (item_id == TimeItemID) {
            buyLifeTime += item_number;
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(TimeItemID, item_number, false);
            // The server callback can arrive after OnResumeGame at the end of this method has
            // already run.
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.CallServerUseItem(item_id, item_number, (b) => {
                if (b) {
                    float setBuff = GameItemStaticDate.s_GameItemMap[item_id].ChangeValue;
                    int changeKey = GameItemStaticDate.s_GameItemMap[item_id].ItemProperty;
                    string changeValueName = "關卡時間";
                    // Adds one full stage Reciprocal of seconds, which OnAddGameTime still caps at
                    // 1.5 times that value.
                    OnAddGameTime((int)(StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Reciprocal * 1f));
                    OnContinue();
                    Debug.Log(string.Format("獲得並使用道具:{0}*{1} >>{2} +{3}", GameItemStaticDate.s_GameItemMap[item_id].ItemName, item_number, changeValueName, "時間回滿"));
                }
            });
        } else if (item_id == AngerItemID) {
            buyAnger += item_number;
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(AngerItemID, item_number, false);
            m_CharacterManager.OnAngerItemDisplay();
        } else if (GameItemStaticDate.s_GameItemMap[item_id].ItemType == 6) {
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(item_id, item_number, false);
        }
        if (GameItemStaticDate.s_GameItemMap[item_id].IsUseWhenGet) {
        }
        OnResumeGame();
    }
    #endregion
    #endregion

    #region Game Action

    #region FreeTrial Use
    /// <summary>
    /// Returns true when play may continue: in non-payment builds, when the stage needs no item, or
    /// when the required item is in the bag. A stageID of 0 means the progress chapter.
    /// </summary>
    private bool OnCheckRequireItem(int stageID = 0) {
        if (!PlayerSaveData.s_PlayerData.IsPayment) {
            return true;
        }
        if (stageID == 0) {
            stageID = (int)PlayerSaveData.s_PlayerData.ProgressChapterID;
        }
        var requireItemID = StageStaticData.s_StageMap[stageID].RequireItem;
        if (requireItemID == 0) {
            return true;
        }
        if (MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey(requireItemID)) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Stops a free-trial stage unless the player already owns its required item. It pauses, hides
    /// the main UI and chains two messages; the second offers to buy the required item or opens the
    /// complete menu.
    /// </summary>
    public void OnFreeTrialStageEnd() {
        int stageID = (int)PlayerSaveData.s_PlayerData.NowChapterID;
        if (!m_SceneManager.IsFreeTrialStage) {
            return;
        }
        if (OnCheckRequireItem(stageID)) {
            return;
        }
        OnPauseGame();
        m_MainUI.OnSetActive(false, true);
        MsgControlUI.s_MsgControlUI.setMsg("77547", false, (bool obj) => { 
            MsgControlUI.s_MsgControlUI.setMsg("77565", true, (bool buy) => {
                if (buy) {
                    MyInAppPurchaseManager.s_IAP.BuyStoreItem(MyInAppPurchaseManager.s_IAP.GetPurchaseID(StageStaticData.s_StageMap[stageID].RequireItem), stageID);
                } else {
                    m_MenuUI.OpenMenuGameComplete();
                }
            }, false, true);
            MsgControlUI.s_MsgControlUI.setBtn(77543, 77568);
        }, false, true);
        // Set after the messages are queued. From now on OnUpdateGameTime does not call this
        // again, and OnResumeGame opens the complete menu.
        isWaitFreeTrial = true;
    }
    #endregion

    #region Battle
    /// <summary>
    /// Handles death by falling. It waits until the game is unpaused and one more frame, then takes
    /// a life and records the death. At zero lives it goes to game over. Otherwise a 5-second
    /// countdown ends by reviving the player in place, without the repositioning done by
    /// OnContinue.
    /// </summary>
    public IEnumerator OnFallDead() {
        if (m_isPlayDead) {
            yield break;
        }
        m_isPlayDead = true;
        while (isGamePause) {
            yield return null;
        }
        // The extra frame lets the unpause finish before the life is taken.
        yield return null;
        totalDeath++;
        m_GameLife--;
        OnSetDeathRecord();
        if (IsGameOver()) {
            m_MainUI.OnDisplayLifeCount();
            OnGameOver();
            yield break;
        }
        m_StageManager.OnMainCameraZoom(true);

        m_CharacterManager.OnResetSpTime();
        m_gDeadUI.SetActive(true);
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Music_005);
        m_MainUI.OnDisplayLifeCount();
        isGamePause = true;
        yield return StartCoroutine(ieCountDown(m_gDeadUI, 5, () => {
            m_isPlayDead = false;
            m_StageManager.OnMainCameraZoom(false);
            m_gDeadUI.SetActive(false);
            m_gGameOverUI.SetActive(false);
            isGamePause = false;
            m_CharacterManager.player.OnRelive();
        }));
    }

    /// <summary>
    /// Starts death handling once. Repeated calls are ignored until the death flag is cleared.
    /// </summary>
    public void OnShowDead() {
        if (m_isPlayDead) {
            return;
        }
        m_isPlayDead = true;
        StartCoroutine(IShowDead());
    }

    /// <summary>
    /// Waits out any pause plus one frame before handling the death.
    /// </summary>
    IEnumerator IShowDead() {
        while (isGamePause) {
            yield return null;
        }
        yield return null;
        ShowDead();

    }

    /// <summary>
    /// Called before the double-life boss phase so ShowDead has a fixed reference for half the
    /// lives.
    /// </summary>
    public void OnSaveRemainLife() {
        remainLife = m_GameLife;
    }

    /// <summary>
    /// Chooses how a death is handled. In the double-life boss phase, lives decide which character
    /// falls. In the ghost boss phase, the ghost state steps forward. Otherwise it is a normal
    /// death: a life is lost, the death is recorded, and there is a countdown to OnContinue. All
    /// paths that do not reach game over then show the dead UI and pause.
    /// </summary>
    private void ShowDead() {        

        if (isDoubleLife && m_StageManager.m_IsBossShown) {
            m_GameLife--;
            if (IsGameOver()) {
                isDoubleLife = false;
                StartCoroutine(MyGameTools.IDelay(3f, () => {
                    m_StageManager.OnDramaAnimatorStart();
                }));
            } else {
                var isSaltoo = m_CharacterManager.player.m_chTag == CharacterManagerControl.CharacterTag.Saltoo;
                if (isSaltoo) {
                    iSaltooLifeCount++;
                } else {
                    iShiyaLifeCount++;
                }
                // Example: with remainLife 4, the half is 2, so Saltoo's second death here takes
                // Saltoo out. Before that, death takes the Other path and counts down to a normal
                // revive.
                if (isSaltoo && iSaltooLifeCount >= remainLife * 0.5f) {
                    OnDoubleLifeDead(DoubleLifeState.SaltooDeath);
                } else if (!isSaltoo && iShiyaLifeCount >= remainLife * 0.5f) {
                    OnDoubleLifeDead(DoubleLifeState.ShiyaDeath);
                } else {
                    OnDoubleLifeDead(DoubleLifeState.Other);
                }
            }
        } else if (isGhostChapter && m_StageManager.m_IsBossShown) {
            // Ghost deaths step through the enum. For example, SaltooDeath2 (3) becomes ShiyaDeath
            // (4), and ShiyaDeath becomes Other, which stays Other on later deaths.
            var nextState = (int)m_NowGhostState + 1;
            if (nextState >= 5) {
                m_NowGhostState = GhostState.Other;
            } else {
                m_NowGhostState = (GhostState)nextState;
            }
            OnShowGhost(m_NowGhostState);
        } else {
            totalDeath++;
            m_GameLife--;
            OnSetDeathRecord();
            if (IsGameOver()) {
                m_MainUI.OnDisplayLifeCount();
                OnGameOver();
                return;
            }
            m_StageManager.OnMainCameraZoom(true);
            StartCoroutine(ieCountDown(m_gDeadUI, 5, () => {
                OnContinue();
            }));
        }
        // Runs after each branch above except a normal game over. The countdown or delayed
        // callbacks started above later clear the pause.
        m_CharacterManager.OnResetSpTime();
        m_gDeadUI.SetActive(true);
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Music_005);
        m_MainUI.OnDisplayLifeCount();
        isGamePause = true;
    }

    /// <summary>
    /// Revives after a death. It clears the death flag and UI, unpauses, shows the main UI, revives
    /// the player and restores camera follow. If the player is not on the NavMesh, it places them
    /// back on it, and finally it reopens every fall control.
    /// </summary>
    public void OnContinue() {
        m_isPlayDead = false;
        m_StageManager.OnMainCameraZoom(false);
        m_gDeadUI.SetActive(false);
        m_gGameOverUI.SetActive(false);
        isGamePause = false;
        m_MainUI.OnSetActive(true, true);
        m_CharacterManager.player.OnRelive();
        if (isGhostChapter && m_StageManager.m_IsBossShown) {
            OnRemoveGhost();
        }
        m_StageManager.m_camera.IsFollow = true;
        UnityEngine.AI.NavMeshHit hit;
        // Looks for a NavMesh point within 1 unit in area mask 1. If none is found, the player is
        // moved.
        if (!UnityEngine.AI.NavMesh.SamplePosition(m_CharacterManager.player.transform.position, out hit, 1f, 1)) {
            // Starts from the first fall control's fall position, so the stage must have at least
            // one.
            var pos = MyGameTools.BackNavMesh(m_StageManager.FallControlList[0].FallPos, 4f, 25f);
            // Casts a sphere slightly wider than the player downward from half the model height
            // above the point, up to twice the model height, against the Floor layer only, to
            // check there is ground under it.
            if (Physics.SphereCast(new Ray {
                origin = pos + m_CharacterManager.player.transform.up * m_CharacterManager.player.fModelHigh / 2,
                direction = -transform.up,
            }, m_CharacterManager.player.fModelRadius + 0.1f, m_CharacterManager.player.fModelHigh * 2, LayerMask.GetMask("Floor"), QueryTriggerInteraction.Ignore)) {
                m_CharacterManager.player.transform.position = pos;
            } else {
                // With no ground found, the player goes to the NavMesh point next to the bridge
                // fall position of the fall control closest to the first candidate. If no control
                // has a bridge position, the candidate is used as is.
                FallControl bridge = null;
                List<FallControl> closeFall = new List<FallControl>();
                for (int i = 0; i < m_StageManager.FallControlList.Count; i++) {
                    if (m_StageManager.FallControlList[i].BridgeFallPos != null) {
                        closeFall.Add(m_StageManager.FallControlList[i]);
                    }
                }
                float dist = float.MaxValue;
                for (int i = 0; i < closeFall.Count; i++) {
                    var distance = Vector3.Distance(pos, closeFall[i].transform.position);
                    if (distance < dist) {
                        bridge = closeFall[i];
                        dist = distance;
                    }
                }
                if (bridge == null) {
                    m_CharacterManager.player.transform.position = pos;
                } else {
                    m_CharacterManager.player.transform.position = MyGameTools.BackNavMesh(bridge.BridgeFallPos.position, 4f, 25f);
                }
            }
        }

        List<FallControl> fallControls = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.FallControlList;
        foreach (var fall in fallControls) {
            fall.IsOpen = true;
        }
    }

    /// <summary>
    /// Reloads the stage section. Passing true also clears the chapter save first. The run is
    /// logged as not complete before the reload, and only the first call takes effect.
    /// </summary>
    public void OnRetry(bool isClearSaveInfo = false) {
        if (isReloading) {
            return;
        }
        if (isClearSaveInfo) {
            PlayerSaveData.s_PlayerData.OnClearChapterSaved((int)PlayerSaveData.s_PlayerData.NowChapterID);
        }
        isReloading = true;
        OnGameRecord(false);
        m_SceneManager.ReloadSection();
    }

    #endregion

    #region Complete / Over

    #region Complete
    /// <summary>
    /// Ends the stage with a win. The background music stops even if the call is then ignored
    /// because the game is paused. Otherwise it marks the run complete, pauses, sends the record,
    /// logs it and starts the completion sequence.
    /// </summary>
    public void OnGameComplete() {
        MyPoolSoundManage.m_MyPoolSoundManage.OnStopBGM(true);
        if (isGamePause) {
            return;
        }
        isGameComplete = true;
        OnPauseGame();
        PlayerSaveData.s_PlayerData.OnSendRecord((int)PlayerSaveData.s_PlayerData.NowChapterID);
        OnGameRecord(true);

        StartCoroutine(IGameComplete());
    }

    /// <summary>
    /// Plays the completion sequence. It waits a chapter-dependent time, fades, swaps the player
    /// and boss for a demo model holding the chapter's weapon, and plays the complete jingle and
    /// UI. It then advances progress and shows either the story end page and the ending scene or
    /// the complete menu, and finally restores the scene and destroys the demo model.
    /// </summary>
    IEnumerator IGameComplete() {
        string WeaponId = "Weapon_002";
        int ChapterID = (int)PlayerSaveData.s_PlayerData.NowChapterID;
        // Chapters not listed keep Weapon_002.
        if (ChapterID == (int)GameAllStageChapter.Chapter1) {
            WeaponId = "Weapon_002";
        } else if (ChapterID == (int)GameAllStageChapter.Chapter2) {
            WeaponId = "Weapon_003";
        } else if (ChapterID == (int)GameAllStageChapter.Chapter3) {
            WeaponId = "Weapon_004";
        } else if (ChapterID == (int)GameAllStageChapter.Chapter4) {
            WeaponId = "Weapon_005";
        } else if (ChapterID == (int)GameAllStageChapter.Chapter5) {
            WeaponId = "Weapon_006";
        } else if (ChapterID == (int)GameAllStageChapter.Chapter6) {
            WeaponId = "Weapon_007";
        }
        m_MainUI.OnSetActive(false, false);
        m_MainUI.OnSetKeyItemTip(false);
        // Pause before the fade: 7.5 s for Chapter1, 1 s for Chapter6, and 16 s for the others.
        switch (ChapterID) {
            case (int)GameAllStageChapter.Chapter1:
                yield return new WaitForSeconds(7.5f);
                break;
            case (int)GameAllStageChapter.Chapter6:
                yield return new WaitForSeconds(1.0f);
                break;
            default:
                yield return new WaitForSeconds(16.0f);
                break;
        }

        Camera curCamera = Camera.main;
        m_SceneManager.FadeinBlackPage();
        yield return new WaitForSeconds(0.2f);
        string DemoName;
        // Chapter4 always uses the Char_004 model. Other chapters use the prefab for the current
        // character, and "_Demo" is appended in both cases.
        if (ChapterID == (int)GameAllStageChapter.Chapter4) {
            DemoName = "Char_004";
        } else {
            DemoName = m_CharacterManager.GetCharPrefabName(ChapterID, m_CharacterManager.GetNowCharacterTag);
        }
        DemoName += "_Demo";
        // The demo model is hidden with its Animator disabled until the fade-out, so its animation
        // starts only after it becomes visible.
        var go = MyGameTools.AddChild(MyGameTools.GetAsset(DemoName, "Model", true), transform, false);
        go.transform.position = m_StageManager.m_trDemoPos.position;
        go.SetActive(false);
        go.GetComponent<Animator>().enabled = false;
        m_CharacterManager.player.gameObject.SetActive(false);
        m_StageManager.OnShowAndHideBoss(false);
        yield return Yielders.GetWaitForSeconds(0.7f);

        if (m_CharacterManager.player.m_chTag == CharacterManagerControl.CharacterTag.Saltoo) {
            MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio301);
        } else if (m_CharacterManager.player.m_chTag == CharacterManagerControl.CharacterTag.Shiya) {
            MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio305);
        }

        var weapon = MyGameTools.FindAllChild(go, WeaponId);
        weapon.gameObject.SetActive(true);
        curCamera.gameObject.SetActive(false);
        m_SceneManager.FadeOutBlackPage();
        go.SetActive(true);
        yield return Yielders.GetWaitForSeconds(0.2f);
        go.GetComponent<Animator>().enabled = true;

        yield return ieShowComplete(ChapterID);

        bool isStoryEnd = StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].IsFinal == 1;
        if (!PlayerSaveData.s_PlayerData.IsCompleteStoryI || PlayerSaveData.s_PlayerData.IsDemo) {
            PlayerSaveData.s_PlayerData.OnUpdateRecord(StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Next, true);
            PlayerSaveData.s_PlayerData.NowChapterID = PlayerSaveData.s_PlayerData.ProgressChapterID;
        }
        if (isStoryEnd) {
            if (StageStaticData.s_StageMap[ChapterID].Story == 1) {
                PlayerSaveData.s_PlayerData.IsCompleteStoryI = true;
            }
            m_SceneManager.m_CanvasStoryEndUI.transform.Find("ImageMsg")
                .Find("ContentText").GetComponent<LocalizeUI>().SetKey(77645);
            m_SceneManager.FadeInOutStoryEndPage(true);
            yield return new WaitForSeconds(3.5f);
            m_SceneManager.FadeInOutStoryEndPage(false);
            m_MenuUI.OnBtnLoadEndingScene();
        } else {
            m_MenuUI.OpenMenuGameComplete();
        }
        yield return new WaitForSeconds(1.2f);
        m_StageManager.OnShowAndHideBoss(true);

        curCamera.gameObject.SetActive(true);
        m_CharacterManager.player.gameObject.SetActive(true);
        Destroy(go);
    }

    /// <summary>
    /// Takes 6 seconds: the complete music starts after 1 s and the complete UI appears at 4.5 s.
    /// </summary>
    IEnumerator ieShowComplete(int ChapterID) {
        yield return new WaitForSeconds(1f);
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayBMGSound(MyBGM.Music_004, false);
        yield return new WaitForSeconds(3.5f);
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_gGameCompleteUI.SetActive(true);
        yield return new WaitForSeconds(1.5f);
    }
    #endregion
    #region FB Share Confinement
    private string GetChapterShareDesc(int stageID) {
        int desc = 0;
        if (stageID == (int)GameAllStageChapter.Chapter1) {
            desc = 77536;
        } else if (stageID == (int)GameAllStageChapter.Chapter2) {
            desc = 77537;
        } else if (stageID == (int)GameAllStageChapter.Chapter3) {
            desc = 77538;
        } else if (stageID == (int)GameAllStageChapter.Chapter4) {
            desc = 77539;
        } else if (stageID == (int)GameAllStageChapter.Chapter5) {
            desc = 77540;
        } else if (stageID == (int)GameAllStageChapter.Chapter6) {
            desc = 77541;
        } else {
            return string.Empty;
        }
        return MyLocalization.Get(desc);
    }
    private string GetChapterName(int stageID) {
        int name = 0;
        if (stageID == (int)GameAllStageChapter.Chapter1) {
            name = 77501;
        } else if (stageID == (int)GameAllStageChapter.Chapter2) {
            name = 77502;
        } else if (stageID == (int)GameAllStageChapter.Chapter3) {
            name = 77503;
        } else if (stageID == (int)GameAllStageChapter.Chapter4) {
            name = 77504;
        } else if (stageID == (int)GameAllStageChapter.Chapter5) {
            name = 77505;
        } else if (stageID == (int)GameAllStageChapter.Chapter6) {
            name = 77506;
        } else {
            return string.Empty;
        }
        return MyLocalization.Get(name);
    }
    #endregion

    /// <summary>
    /// 開啟遊戲結束/重來面板
    /// </summary>
    public void OnGameOver() {
        if (isGamePause) {
            return;
        }
        OnPauseGame();
        m_MainUI.OnSetActive(false, true);
        m_CharacterManager.OnResetSpTime();
        if (!m_CharacterManager.player.animCharacter.BasicLayer.IsName("DeadFall")) {
            m_CharacterManager.player.animCharacter.animDie();
        }
        m_StageManager.OnMainCameraZoom(true);
        // ieCountDown hides the panel at the end of the countdown, so the callback shows it again
        // before adding the options.
        StartCoroutine(ieCountDown(m_gGameOverUI, 5, () => {
            m_gGameOverUI.SetActive(true);
            if (PlayerSaveData.s_PlayerData.IsLinkInternet && !isFBShareGetLife) {
                MsgControlUI.s_MsgControlUI.setMsg("77574", true, (bool isShare) => {
                    if (isShare) {
                        MyGameEventManager.s_MyGameEventManager.PushFB(MyLocalization.Get(77577), (bool success) => {
                            if (success) {
                                m_MainUI.OnSetActive(true, true);
                                OnAddGameLife(true);
                                OnContinue();
                            } else {
                                m_GameOverOption.OnDisplayGameOverOption();
                            }
                            isFBShareGetLife = true;
                        });
                    } else {
                        m_GameOverOption.OnDisplayGameOverOption();
                    }
                }, false, true);
                MsgControlUI.s_MsgControlUI.setBtn(77576, 77575);
            } else {
                m_GameOverOption.OnDisplayGameOverOption();
            }
        }));
        MyGameTools.ShowLog("GameOver!");
    }

    /// <summary>
    /// Asks whether to retry. Yes reloads without clearing the save, and No loads the Menu scene.
    /// </summary>
    public void OnOpenRetryUI() {
        MsgControlUI.s_MsgControlUI.setMsg("75039", true, (b) => {
            if (b) {
                OnRetry(false);
            } else {
                m_SceneManager.OnLoadOtherScene("Menu");
            }
        }, false, true);
    }

    /// <summary>
    /// 倒數計時
    /// </summary>
    IEnumerator ieCountDown(GameObject ui, int time, System.Action callback) {
        ui.SetActive(true);
        Text textCD = ui.GetComponentInChildren<Text>();
        var wait = MyLocalization.Get(77638);
        textCD.text = wait + "... " + time;
        while (time > 0) {
            textCD.text = wait + "... " + time;
            time--;
            yield return new WaitForSeconds(1f);
        }
        textCD.text = string.Empty;
        ui.SetActive(false);
        callback();
    }
    #endregion

    #region Boss Trigger

    /// <summary>
    /// Decides from the stage's chapter type whether the key item can be used now. Types 1 and 4
    /// depend on the boss being shown (type 4 also needs Saltoo dead), types 2, 3, 5 and 6 use the
    /// stage's key item trigger, and any other type gives false. The result also drives the UI tip.
    /// </summary>
    public void OnUpdateKeyItemTiming() {
        int type = StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Chapter;
        bool result = false;
        switch (type) {
            case 1:
                result = m_StageManager.m_IsBossShown;
                break;
            case 2:
            case 3:
                result = m_StageManager.m_IsKeyItemTriggerOn;
                break;
            case 4:
                result = m_StageManager.m_IsBossShown && !m_CharacterManager.Saltoo.IsAlive;
                break;
            case 5:
            case 6:
                result = m_StageManager.m_IsKeyItemTriggerOn;
                break;
        }
        m_CanUseKeyItem = result;
        MyGameTools.ShowLog("Check KeyItem Use Bool" + result);
        m_MainUI.OnSetKeyItemTip(result);
    }

    /// <summary>
    /// Plays the use effect for a key item, then applies that item's effect when the effect
    /// finishes. The effect starts at the player's hurt point, or at the obstacle or trigger object
    /// for some items. An ID not listed plays the effect with no result.
    /// </summary>
    public void OnKeyItemEffect(int KeyItemID) {
        int KeyItem01 = 10013;
        int KeyItem02 = 10015;
        int KeyItem03 = 10003;
        int KeyItem04 = 10014;
        int KeyItem05 = 10004;
        int KeyItem06 = 10002;
        Vector3 fx_Pos = m_CharacterManager.player.animCharacter.AnimEvent.GetFXPos(FXPosition.Hurt).position;
        if (KeyItemID == KeyItem02) {
            fx_Pos = m_StageManager.m_StageSetting.m_gObstacle.transform.position;
        } else if (KeyItemID == KeyItem03) {
            fx_Pos = m_StageManager.m_StageSetting.m_gKeyItemTrigger.transform.position;
        } else if (KeyItemID == KeyItem05) {
            fx_Pos = m_StageManager.m_StageSetting.m_gKeyItemTrigger.transform.position;
        } else if (KeyItemID == KeyItem06) {
            fx_Pos = m_StageManager.m_StageSetting.m_gKeyItemTrigger.transform.position;
        }
        StartCoroutine(MyGameTools.UseItemFX(new MyGameItem(KeyItemID, 1), fx_Pos, m_CharacterManager.player.ch_HpInfo.transform.parent.rotation, (obj) => {
            GameItemUI itemUI = obj as GameItemUI;
            MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseGamObject(itemUI.transform, 0.08f);
            if (KeyItemID == KeyItem01) {
                m_CharacterManager.player.CharacterStatus.fightAbi.addSpAbiblty(SpAbilityType.WaterDeffence);
            } else if (KeyItemID == KeyItem02) {
                m_StageManager.OnRemoveObstacle();
            } else if (KeyItemID == KeyItem03) {
                m_StageManager.OnLeaveFireTime();
                m_StageManager.OnRemoveObstacle();
            } else if (KeyItemID == KeyItem04) {
                OnContinue();
            } else if (KeyItemID == KeyItem05) {
                m_StageManager.OnRemoveObstacle();
            } else if (KeyItemID == KeyItem06) {
                m_StageManager.m_BossTalkEvent.OnStartTriggerEvent();
            }
        }));
    }

    /// <summary>
    /// Checks whether an event starts the boss. The key item button is hidden on every call. The
    /// check only proceeds before the boss event has fired and when the type matches the stage's
    /// type. It then saves progress, with Chapter4 using the fixed save.
    /// </summary>
    public void OnCheckBossTrigger(BossTrigger type, int id) {
        m_MainUI.OnShowKeyItem(false);
        if (m_BossEventTrigger) {
            return;
        }
        if (m_BossEventType == BossTrigger.None) {
            return;
        }
        if (m_BossEventType != type) {
            return;
        }
        int bossEvent = StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].BossEventID;
        if (m_BossEventType == BossTrigger.Item) {
            // Indexes the bag directly, so the item must already be in it. For example, if the
            // stack size is 3 and the bag holds 2, the boss does not start.
            var itemNum = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag[id].itemNumber;
            var stackNum = GameItemStaticDate.s_GameItemMap[id].ItemStack;
            m_BossEventTrigger = id != bossEvent ? false : itemNum >= stackNum;
        } else {
            m_BossEventTrigger = id == bossEvent;
        }
        if (m_BossEventTrigger) {
            Debug.Log(string.Format("完成Boss啟動: {0}->{1}", m_BossEventType.ToString(), id));
            if ((int)PlayerSaveData.s_PlayerData.NowChapterID == (int)GameAllStageChapter.Chapter4) {
                OnSavePointFixed((int)GameAllStageChapter.Chapter4);
            } else {
                OnSavePoint();
            }
        }
    }
    /// <summary>
    /// Saves chapter progress. This happens only after the game has started and at least five tasks
    /// are finished. It stores the character, position, rotation, lives, clock, HP and power, plus
    /// the finished task IDs joined by '#'.
    /// </summary>
    public void OnSavePoint() {
        if (!isGameStart) {
            return;
        }
        if (MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.FinishedTasks.Count < 5) {
            return;
        }
        PlayerSaveData.s_PlayerData.IsNowChapterSaved = true;
        PlayerSaveData.s_PlayerData.NowChapIsSaltooSaved = m_CharacterManager.GetNowCharacterTag == CharacterManagerControl.CharacterTag.Saltoo;
        PlayerSaveData.s_PlayerData.NowChapPositionSaved = m_CharacterManager.player.transform.position;
        PlayerSaveData.s_PlayerData.NowChapRotationSaved = m_CharacterManager.player.transform.rotation.eulerAngles;
        PlayerSaveData.s_PlayerData.NowChapLifeSaved = m_GameLife;
        PlayerSaveData.s_PlayerData.NowChapterTimeSaved = m_fGameTime;
        PlayerSaveData.s_PlayerData.NowChapSaltooHpSaved = m_CharacterManager.Saltoo.CharacterStatus.fightAbi.hp;
        if (m_CharacterManager.Shiya != null && m_CharacterManager.IsShiyaChapter) {
            PlayerSaveData.s_PlayerData.NowChapShiyaHpSaved = m_CharacterManager.Shiya.CharacterStatus.fightAbi.hp;
        }
        m_CharacterManager.OnSavePower();
        var AllTasks = "";
        foreach (var task in MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.FinishedTasks) {
            AllTasks += task + "#";
        }
        // The substring drops the trailing '#'. For example, tasks 1, 2, 3, 4 and 5 give
        // "1#2#3#4#5", which OnCheckSavePoint splits back into IDs.
        PlayerSaveData.s_PlayerData.NowChapterQuestSaved = AllTasks.Substring(0, AllTasks.Length - 1);
        Debug.Log("章節已儲存");
    }

    /// <summary>
    /// Chapter4-only variant of OnSavePoint. It always saves 3 lives, and saves Saltoo's HP as the
    /// base HP of the next stage's player from the ability table instead of the current HP.
    /// </summary>
    public void OnSavePointFixed(int stageID) {
        if (stageID != (int)GameAllStageChapter.Chapter4) {
            return;
        }
        if (!isGameStart) {
            return;
        }
        if (MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.FinishedTasks.Count < 5) {
            return;
        }
        PlayerSaveData.s_PlayerData.IsNowChapterSaved = true;
        PlayerSaveData.s_PlayerData.NowChapIsSaltooSaved = m_CharacterManager.GetNowCharacterTag == CharacterManagerControl.CharacterTag.Saltoo;
        PlayerSaveData.s_PlayerData.NowChapPositionSaved = m_CharacterManager.player.transform.position;
        PlayerSaveData.s_PlayerData.NowChapRotationSaved = m_CharacterManager.player.transform.rotation.eulerAngles;
        PlayerSaveData.s_PlayerData.NowChapLifeSaved = 3;
        PlayerSaveData.s_PlayerData.NowChapterTimeSaved = m_fGameTime;
        int playerId = StageStaticData.s_StageMap[StageStaticData.s_StageMap[stageID].Next].Player;
        PlayerSaveData.s_PlayerData.NowChapSaltooHpSaved = AbilityStaticData.s_AbilityMap[playerId].HP;
        if (m_CharacterManager.Shiya != null && m_CharacterManager.IsShiyaChapter) {
            PlayerSaveData.s_PlayerData.NowChapShiyaHpSaved = m_CharacterManager.Shiya.CharacterStatus.fightAbi.hp;
        }
        m_CharacterManager.OnSavePower();
        var AllTasks = "";
        foreach (var task in MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.FinishedTasks) {
            AllTasks += task + "#";
        }
        PlayerSaveData.s_PlayerData.NowChapterQuestSaved = AllTasks.Substring(0, AllTasks.Length - 1);
        Debug.Log("章節已儲存");
    }
    /// <summary>
    /// 過度階段鬼魂生成
    /// </summary>
    private void OnShowGhost(GhostState state) {
        if (state == GhostState.SaltooDeath0 || state == GhostState.SaltooDeath1) {
            OnAddGhost(gameObject);
            StartCoroutine(MyGameTools.IDelay(5f, () => {
                m_MainUI.OnSetActive(true, true);
                m_MainUI.OnBtnUseKeyItem();
            }));
        } else if (state == GhostState.SaltooDeath2) {
            OnAddGhost(gameObject);
            StartCoroutine(MyGameTools.IDelay(3f, () => {
                m_MainUI.OnSetActive(true, true);
                m_gDeadUI.SetActive(false);
                m_MainUI.OnChangeAvatar(true);
                m_StageManager.m_StageSetting.m_gDeadSaltoo.SetActive(true);
                m_StageManager.m_StageSetting.m_gDeadSaltoo.transform.position = m_CharacterManager.Saltoo.transform.position;
                m_StageManager.m_StageSetting.m_gDeadSaltoo.transform.rotation = m_CharacterManager.Saltoo.transform.rotation;
            }));
        } else if (state == GhostState.ShiyaDeath) {
            StartCoroutine(MyGameTools.IDelay(5f, () => {
                m_StageManager.OnShowBossEvent();
            }));
        } else {
            m_StageManager.OnMainCameraZoom(true);
            StartCoroutine(ieCountDown(m_gDeadUI, 5, () => {
                OnContinue();
            }));
        }
    }
    /// <summary>
    /// Reacts to a double-life death. When one character falls, its death talk event runs, and
    /// after 3 s control switches to the other character, which is unpaused. The fallen character's
    /// body is placed where it stood. Other uses the normal countdown revive.
    /// </summary>
    private void OnDoubleLifeDead(DoubleLifeState state) {
        MyGameTools.ShowLog(state.ToString() + ": RemainLife=" + m_GameLife);
        if (state == DoubleLifeState.SaltooDeath) {
            m_StageManager.m_TalkEventSaltooDie.OnStartTriggerEvent();
            StartCoroutine(MyGameTools.IDelay(3f, () => {
                m_MainUI.OnSetActive(true, true);
                isGamePause = false;
                m_isPlayDead = false;
                m_gDeadUI.SetActive(false);
                m_CharacterManager.OnChangeMainCharacter(true);

                m_StageManager.m_StageSetting.m_gDeadSaltoo.SetActive(true);
                m_StageManager.m_StageSetting.m_gDeadSaltoo.transform.position = m_CharacterManager.Saltoo.transform.position;
                m_StageManager.m_StageSetting.m_gDeadSaltoo.transform.rotation = m_CharacterManager.Saltoo.transform.rotation;
            }));
        } else if (state == DoubleLifeState.ShiyaDeath) {
            m_StageManager.m_TalkEventShiyaDie.OnStartTriggerEvent();
            StartCoroutine(MyGameTools.IDelay(3f, () => {
                m_MainUI.OnSetActive(true, true);
                isGamePause = false;
                m_isPlayDead = false;
                m_gDeadUI.SetActive(false);
                m_CharacterManager.OnChangeMainCharacter(true);


                m_StageManager.m_StageSetting.m_gDeadShiya.SetActive(true);
                m_StageManager.m_StageSetting.m_gDeadShiya.transform.position = m_CharacterManager.Shiya.transform.position;
                m_StageManager.m_StageSetting.m_gDeadShiya.transform.rotation = m_CharacterManager.Shiya.transform.rotation;
            }));
        } else {
            m_StageManager.OnMainCameraZoom(true);
            StartCoroutine(ieCountDown(m_gDeadUI, 5, () => {
                OnContinue();
            }));
        }
    }

    /// <summary>
    /// After 1.5 s, replaces the current ghost with a new effect at the player's hurt point. The
    /// old one is destroyed immediately so only one ghost exists at a time.
    /// </summary>
    private void OnAddGhost(GameObject parent) {
        StartCoroutine(MyGameTools.IDelay(1.5f, () => {
            if (m_gGhost != null) {
                DestroyImmediate(m_gGhost);
            }
            var fx = MyGameTools.GetAsset("TestFX_Ghost", "Particle", true);
            m_gGhost = MyGameTools.AddChild(fx, parent.transform, m_CharacterManager.player.animCharacter.AnimEvent.GetFXPos(FXPosition.Hurt).position, false);
        }));
    }

    private void OnRemoveGhost() {
        if (m_gGhost != null) {
            Destroy(m_gGhost);
        }
    }
    #endregion

    #region Game Record
    /// <summary>
    /// Keeps the running maximum of the damage values reported to it.
    /// </summary>
    public void OnSetDmgRecord(int dmg) {
        if (dmg > highestDamage) {
            highestDamage = dmg;
        }
    }
    /// <summary>
    /// Appends the current run time in whole seconds and a comma. The "null" placeholder is
    /// replaced on the first write. For example, 75.6 s appends "76,".
    /// </summary>
    public void OnSetQuestRecord() {
        if (questRecord == "null") {
            questRecord = string.Empty;
        }
        questRecord += totalTime.ToString("F0", System.Globalization.CultureInfo.InvariantCulture) + ",";
    }
    /// <summary>
    /// Same format as the quest record. Called from the normal and fall death paths only.
    /// </summary>
    private void OnSetDeathRecord() {
        if (deathRecord.Contains("null")) {
            deathRecord = string.Empty;
        }
        deathRecord += totalTime.ToString("F0", System.Globalization.CultureInfo.InvariantCulture) + ",";
    }

    /// <summary>
    /// 依關卡寫入遊戲記錄 最後為結算累加記錄
    /// </summary>
    private void OnGameRecord(bool isComplete = false) {
        var stageID = (int)PlayerSaveData.s_PlayerData.NowChapterID;
        // HP left as a fraction of maximum. It is shown as a percentage in the log line.
        float hpRate = (float)m_CharacterManager.player.CharacterStatus.fightAbi.hp / (float)m_CharacterManager.player.CharacterStatus.fightAbi.max_hp;

        PlayerSaveData.s_PlayerData.SetChpaterBestTime(stageID, (int)totalTime);


        PlayerPrefs.SetFloat(stageID + "-" + "TotalTime", totalTime);
        PlayerPrefs.SetInt(stageID + "-" + "HighestDmg", highestDamage);
        PlayerPrefs.SetInt(stageID + "-" + "UseEnergy", m_CharacterManager.GetTotalUseEnergy);
        var S1 = PlayerPrefs.GetInt(85001.ToString(), 0);
        var S2 = PlayerPrefs.GetInt(85002.ToString(), 0);
        var S3 = PlayerPrefs.GetInt(85003.ToString(), 0);
        var S4 = PlayerPrefs.GetInt(85004.ToString(), 0);
        var S5 = PlayerPrefs.GetInt(85005.ToString(), 0);
        var dmgSum = !m_CharacterManager.IsShiyaChapter ? m_CharacterManager.Saltoo.GetMyTotalDamage : m_CharacterManager.Saltoo.GetMyTotalDamage + m_CharacterManager.Shiya.GetMyTotalDamage;
        var healSum = !m_CharacterManager.IsShiyaChapter ? m_CharacterManager.Saltoo.GetMyTotalHeal : m_CharacterManager.Saltoo.GetMyTotalHeal + m_CharacterManager.Shiya.GetMyTotalHeal;
        string recordStr = string.Format("遊戲記錄>> 總耗時{0}秒, 最高傷害輸出{1}, 怒氣總消耗{2}次({3}點), 共使用{4}次爆氣, 承受傷害量{7}, 總治療量{8}, 剩餘血量{5}, 共死亡{6}次, ",
            totalTime, highestDamage, m_CharacterManager.GetTotalUseEnergyCount, m_CharacterManager.GetTotalUseEnergy, m_CharacterManager.GetTotalUseAnger, hpRate.ToString("P"), totalDeath, dmgSum, healSum);
        string skillRecord = string.Format("[{0}, {1}, {2}, {3}, {4}]", S1, S2, S3, S4, S5);
        recordStr += string.Format("; 關卡歷程記錄>> 技能使用次數分別為{0}(次), 死亡時間點分別為第{1}秒, 階段任務通關時間點分別為第{2}秒", skillRecord, "[" + deathRecord + "]", "[" + questRecord + "]");
        recordStr += string.Format("; 消費資訊>> 爆氣藥水x{0}, 能量瓶x{1}, 密令時間x{2}", buyAnger, buyEnergy, buyLifeTime);

        Debug.Log(recordStr);

        GameLog gameLog = GetGameLog(isComplete);
        string json = JsonUtility.ToJson(gameLog);
        Debug.Log("Json::: " + json);
        Debug.Log("字串長度: " + json.Length);
        bool isSaveLog = true;
        if (highestDamage == 0) {
            isSaveLog = false;
        }
        if (isSaveLog) {
            PlayerPrefs.SetString("GameLog", json);
        }
        if (isComplete) {
            MyGameEventManager.s_MyGameEventManager.m_MyRankManager.OnSetRank(gameLog);
        }
    }
    private void OnReRecord() {
        string getStr = PlayerPrefs.GetString("GameLog", "null");
        if (getStr == "null") {
            return;
        }
    }

    /// <summary>
    /// Builds the GameLog for this run from the counters, the skill-use PlayerPrefs and the parsed
    /// quest and death records.
    /// </summary>
    private GameLog GetGameLog(bool isComplete) {
        float hpRate = (float)m_CharacterManager.player.CharacterStatus.fightAbi.hp / (float)m_CharacterManager.player.CharacterStatus.fightAbi.max_hp;
        int S1 = PlayerPrefs.GetInt("85001", 0);
        int S2 = PlayerPrefs.GetInt("85002", 0);
        int S3 = PlayerPrefs.GetInt("85003", 0);
        int S4 = PlayerPrefs.GetInt("85004", 0);
        int S5 = PlayerPrefs.GetInt("85005", 0);
        int index = 0;
        List<int> questTimeList = new List<int>();
        // The record "12,40,95," splits into "12", "40", "95" and an empty string, giving [12, 40,
        // 95]. Empty entries are skipped, a "null" placeholder stops the parse, and at most six
        // times are kept.
        string[] questArray = questRecord.Split(',');
        foreach (var record in questArray) {
            if (record == null || record == string.Empty) {
                continue;
            } else if (record == "null") {
                break;
            }
            if (index > 5) {
                break;
            }
            index++;
            questTimeList.Add(int.Parse(record));
        }

        index = 0;
        List<int> deathTimeList = new List<int>();
        string[] deathArray = deathRecord.Split(',');
        foreach (var record in deathArray) {
            if (record == null || record == string.Empty) {
                continue;
            } else if (record == "null") {
                break;
            }
            if (index > 5) {
                break;
            }
            index++;
            deathTimeList.Add(int.Parse(record));
        }


        GameLog result = new GameLog();
        result.ChapterID = (int)PlayerSaveData.s_PlayerData.NowChapterID;
        result.IsComplete = isComplete;
        // Platform is always written as "Android".
        result.Platform = "Android";


        result.TotalTime = (int)totalTime;
        result.BossTime = (int)bossTime;
        result.HighestDamage = highestDamage;
        result.UseEnergy = m_CharacterManager.GetTotalUseEnergy;
        result.UseEnergyCount = m_CharacterManager.GetTotalUseEnergyCount;
        result.UseAnger = m_CharacterManager.GetTotalUseAnger;
        result.TotalDeath = totalDeath;
        // For example, an hpRate of 0.45678 becomes 45.678.
        result.RemainHpPercent = System.Math.Round((hpRate * 100), 3);
        var dmgSum = !m_CharacterManager.IsShiyaChapter ? m_CharacterManager.Saltoo.GetMyTotalDamage : m_CharacterManager.Saltoo.GetMyTotalDamage + m_CharacterManager.Shiya.GetMyTotalDamage;
        var healSum = !m_CharacterManager.IsShiyaChapter ? m_CharacterManager.Saltoo.GetMyTotalHeal : m_CharacterManager.Saltoo.GetMyTotalHeal + m_CharacterManager.Shiya.GetMyTotalHeal;
        result.MyTotalDamage = dmgSum;
        result.MyTotalHeal = healSum;
        result.BuyAnger = buyAnger;
        result.BuyEnergy = buyEnergy;
        result.BuyTime = buyLifeTime;
        result.UseSkill = new int[] { S1, S2, S3, S4, S5 };
        result.QuestRecord = questTimeList.ToArray();
        result.DeathRecord = deathTimeList.ToArray();
        return result;
    }
    /// <summary>
    /// Per-run log serialized with JsonUtility in OnGameRecord and passed to the rank manager. The
    /// public field names become the JSON keys.
    /// </summary>
    public struct GameLog {
        public int ChapterID;
        public bool IsComplete;
        public string Platform;
        public int TotalTime;
        public int BossTime;
        public int HighestDamage;
        public int UseEnergy;
        public int UseEnergyCount;
        public int UseAnger;
        public int TotalDeath;
        public double RemainHpPercent;
        public int MyTotalDamage;
        public int MyTotalHeal;
        public int BuyAnger;
        public int BuyEnergy;
        public int BuyTime;
        public int[] UseSkill;
        public int[] QuestRecord;
        public int[] DeathRecord;
    }
    #endregion
    #endregion
}
