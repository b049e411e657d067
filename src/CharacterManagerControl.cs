/*
 * Runs the hero party for a stage. It spawns and places the lead hero and the optional allies,
 * tracks which hero the player controls, and keeps the energy and rage meters that skills and rage
 * mode spend. Init must run before anything else, because it fills nowCharacter and
 * m_listCharacter, which every later call reads. OnInitEnergy and OnInitSuperMode then bind the UI
 * bars that OnAddSpEnergy and OnAddAnger write to. Spending goes through IsEnergyEnough and
 * OnUseSuperMode, which deduct and then may start an item request to the server; its callback adds
 * the item's ChangeValue, and one wait flag per meter blocks overlapping requests. Swapping
 * between Saltoo and Shiya is gated by OnCheckChangeCharacterTiming, which reads the fight list
 * that enemies register into.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class CharacterManagerControl : MonoBehaviour
{
    /// <summary>
    /// Selects a hero for GetCharPrefabName, which maps each named value to a stage-table column;
    /// None leaves the ability id there at 0.
    /// </summary>
    public enum CharacterTag
    {
        None,
        Saltoo,
        Shiya,
        Moon,
    };
    public GameManagerControl m_GameManager;
    /// <summary>
    /// Init and OnSaltooUpgrade append every hero they spawn or reactivate, and nothing in this
    /// class removes entries. Calling Init again therefore lists the same objects twice, and after
    /// an upgrade both the hidden old Saltoo and the new one are listed.
    /// </summary>
    private List<IMyGameObject> m_listCharacter = new List<IMyGameObject>();
    public List<IMyGameObject> ListCharacter
    {
        get { return m_listCharacter; }
    }

    /// <summary>
    /// The controlled hero, assigned by Init, OnChangeMainCharacter and OnSaltooUpgrade; rage-mode
    /// and timing checks act on whichever hero this holds at call time.
    /// </summary>
    private IGameCharacter nowCharacter;
    public IGameCharacter player
    {
        get { return nowCharacter; }
    }

    /// <summary>
    /// These may be assigned in the inspector; any left null is instantiated by Init from the
    /// current stage's prefab.
    /// </summary>
    public SaltooCharacterControl Saltoo;
    public ShiyaCharacterControl Shiya;
    public MoonCharacterControl Moon;

    /// <summary>
    /// Can exceed ch_spEnergyMax: refills call OnAddSpEnergy with isOverfloat left true. For
    /// example, energy 15 plus a ChangeValue of 100 gives 115 against a bar maximum of 100.
    /// </summary>
    private int ch_spEnergy = 0;
    private int ch_spEnergyMax = 100;
    private SliderBarUI ch_spEnergyBar;

    private int ch_spAnger = 0;
    private int ch_spAngerMax = 100;
    private SliderBarUI ch_spAngerBar;
    private SliderBarUI ch_spTimeBar;

    /// <summary>
    /// Remaining rage duration; 0 means rage is off, and OnModifySpTime ignores calls while it is
    /// 0.
    /// </summary>
    private float ch_spTime = 0;
    public float SuperTime { get { return this.ch_spTime; } }

    private int totalUseAnger = 0; //統計使用爆氣
    private int totalUseEnergy = 0; //統計使用能量
    private int totalUseEnergyCount = 0; //統計使用能量次數

    /// <summary>
    /// Refills start only while a meter is strictly below its threshold. AngerCost is also the
    /// divisor that turns total rage into a use count in OnAngerCountDisplay.
    /// </summary>
    private int AutoRefillEnergyThreshold = 20; //能量補充閥值
    private int AutoRefillAngerThreshold = 35; //爆氣補充閥值
    private int AngerCost = 25; //爆氣使用量
    private int AngerTime = 8; //爆氣時間

    /// <summary>
    /// Written and read only inside OnChangeMainCharacter, from either the timing check or the
    /// force flag.
    /// </summary>
    private bool CanChangeCharacter = false;
    /// <summary>
    /// While true, OnCheckChangeCharacterTiming refuses swaps. A forced swap sets it, and only
    /// OnChangeCharacterLock clears it.
    /// </summary>
    private bool IsChangeCharacterLocked = false;
    private CharacterTag NowCharacterTag = CharacterTag.Saltoo;

    /// <summary>
    /// Set before the server item request and cleared in its callback. A second refill attempt
    /// while one is pending returns false instead of using another item.
    /// </summary>
    private bool isWaitToFillEnergy = false; //等待回應使用道具行為
    private bool isWaitToFillAnger = false; //等待回應使用道具行為

    public void OnResetSpTime() // 測試用
    {
        // Subtracts one full activation's time. If several activations have stacked, for example
        // 12 remaining becomes 4, rage stays on for the remainder.
        this.OnModifySpTime(-AngerTime);
    }

    /// <summary>
    /// Shifts the remaining rage time by value, e.g. -1 per tick. Once it reaches zero or below it
    /// is clamped to 0 and rage mode is switched off on the current hero.
    /// </summary>
    public void OnModifySpTime(float value)
    {
        // Without this early return, every tick after rage ended would call
        // OnActiveSuperMode(false) again. It also means a positive value cannot start rage from 0.
        if (this.ch_spTime == 0)
            return;

        this.ch_spTime += value;
        if (this.ch_spTime <= 0)
        {
            this.ch_spTime = 0;
            this.OnActiveSuperMode(false);
        }
    }

    /// <summary>
    /// These ids key both the item bag and GameItemStaticDate. There, ChangeValue serves as both
    /// the meter maximum and the amount one item refills.
    /// </summary>
    private int EnergyItemID { get { return GameManagerControl.EnergyItemID; } }
    private int AngerItemID { get { return GameManagerControl.AngerItemID; } }

    public int AngerBuffSpeedPercent { get { return 25; } }
    public float AngerBuffAtkRange { get { return 1f; } }

    /// <summary>
    /// The last computed number of rage uses affordable from current rage plus stock.
    /// OnAngerCountDisplay compares against it to show an indicator when the count rises.
    /// </summary>
    int m_angerUseCount = 0; //計算可以使用爆氣的次數

    /// <summary>
    /// 離開關卡統計
    /// </summary>
    public int GetTotalUseAnger { get { return this.totalUseAnger; } }
    public int GetTotalUseEnergy { get { return this.totalUseEnergy; } }
    public int GetTotalUseEnergyCount { get { return this.totalUseEnergyCount; } }


    //關卡是否有幫手
    public bool IsShiyaChapter { get; private set; }

    /// <summary>
    /// The only member that can release the lock a forced swap sets.
    /// </summary>
    public void OnChangeCharacterLock(bool isLocked)
    {
        this.IsChangeCharacterLocked = isLocked;
    }

    public CharacterTag GetNowCharacterTag { get { return NowCharacterTag; } }





    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// 離開關卡儲存
    /// </summary>
    public void OnSavePower()
    {
        // Item counts come from the bag, and a missing entry is saved as 0; both meters are saved
        // at their current values. One local is reused for both items.
        int nowRefilItemSaved = 0;
        if (MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey(EnergyItemID))
        {
            MyGameItem mgiEnergy = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag[EnergyItemID];
            nowRefilItemSaved = mgiEnergy.itemNumber;
        }
        else
        {
            nowRefilItemSaved = 0;
        }
        PlayerSaveData.s_PlayerData.NowChapEnergyItemSaved = nowRefilItemSaved;
        PlayerSaveData.s_PlayerData.NowChapEnergySaved = ch_spEnergy;


        if (MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey(AngerItemID))
        {
            MyGameItem mgiAnger = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag[AngerItemID];
            nowRefilItemSaved = mgiAnger.itemNumber;
        }
        else
        {
            nowRefilItemSaved = 0;
        }
        PlayerSaveData.s_PlayerData.NowChapAngerItemSaved = nowRefilItemSaved;
        PlayerSaveData.s_PlayerData.NowChapAngerSaved = ch_spAnger;
    }

    public void Init()
    {
        // ChapterID serves both as the stage-table key and as the suffix of the light child looked
        // up by SetCharacterLight.
        int ChapterID = (int)PlayerSaveData.s_PlayerData.NowChapterID;

        Transform trStartPos = m_GameManager.m_StageManager.m_trStartPos;

        #region Saltoo
        // A missing Saltoo is loaded from the stage's prefab and parented beside this object. Its
        // manager reference is set before Init runs.
        if (Saltoo == null)
        {
            GameObject goPrefab_Saltoo = MyGameTools.GetAsset(GetCharPrefabName(ChapterID, CharacterTag.Saltoo), "Model", true);
            Saltoo = MyGameTools.AddChild(goPrefab_Saltoo, this.transform.parent, false).GetComponent<SaltooCharacterControl>();
            Saltoo.m_CharacterManager = this;
        }
        Saltoo.Init();

        m_listCharacter.Add(Saltoo);

        Saltoo.transform.position = trStartPos != null ? trStartPos.position : Vector3.zero;
        Saltoo.transform.rotation = trStartPos != null ? trStartPos.rotation : Quaternion.identity;

        // A saved chapter overrides the start transform, so a resumed chapter puts the hero back
        // where it was saved.
        if (PlayerSaveData.s_PlayerData.IsNowChapterSaved)
        {
            Saltoo.transform.position = PlayerSaveData.s_PlayerData.NowChapPositionSaved;
            Saltoo.transform.rotation = Quaternion.Euler(PlayerSaveData.s_PlayerData.NowChapRotationSaved);
        }

        // Must be set before the Moon block, which reads nowCharacter's follow point for its spawn
        // and follow target.
        this.nowCharacter = Saltoo;

        NowCharacterTag = CharacterTag.Saltoo;

        m_GameManager.m_MainUI.m_MainHpInfo.Init(Saltoo);

        SetCharacterLight(Saltoo.transform, ChapterID);

        #endregion

        #region  Moon
        // A nonzero Ally01 brings Moon into the stage.
        if (StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Ally01 != 0)
        {
            Vector3 fDirFollow = -Saltoo.transform.forward;
            Vector3 fPos = nowCharacter.m_trFollowPos.position;
            // RandomCirclePoint is given the direction opposite Saltoo's facing, the follow point
            // and a radius of 2.5. A zero-vector result falls back to the follow point itself.
            Vector3 fStartPos = MyGameTools.RandomCirclePoint(fDirFollow, fPos, 2.5f, 0, 90, 1);

            if (Moon == null)
            {
                GameObject goPrefab_Moon = MyGameTools.GetAsset(GetCharPrefabName(ChapterID, CharacterTag.Moon), "Model", true);
                Moon = MyGameTools.AddChild(goPrefab_Moon, this.transform.parent, false).GetComponent<MoonCharacterControl>();
                Moon.m_CharacterManager = this;
            }
            else
            {
                Moon.gameObject.SetActive(true);
            }

            m_listCharacter.Add(Moon);

            Moon.Init();

            //initialize pos and rot
            Moon.transform.position = fStartPos != Vector3.zero ? fStartPos : nowCharacter.m_trFollowPos.position;
            // Moon always takes the stage start rotation, even when Saltoo was restored from a
            // saved rotation.
            Moon.transform.rotation = trStartPos != null ? trStartPos.rotation : Quaternion.identity;
            // Moon follows the active hero's follow point; OnChangeMainCharacter and
            // OnSaltooUpgrade retarget it when the hero changes.
            Moon.OnSetFollowTarget(nowCharacter.m_trFollowPos);

        }
        else
        {
            // A Moon kept from earlier is hidden, not destroyed, in stages without this ally.
            if (Moon != null)
                Moon.gameObject.SetActive(false);
        }
        #endregion

        #region Shiya
        // A nonzero Ally02 makes this a two-hero stage. Shiya is spawned, posed like Saltoo, and
        // then hidden so a later swap can reveal her.
        if (StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Ally02 != 0)
        {
            IsShiyaChapter = true;
            if (Shiya == null)
            {
                GameObject goPrefab_Shiya = MyGameTools.GetAsset(GetCharPrefabName(ChapterID, CharacterTag.Shiya), "Model", true);
                Shiya = MyGameTools.AddChild(goPrefab_Shiya, this.transform.parent, false).GetComponent<ShiyaCharacterControl>();
                Shiya.m_CharacterManager = this;
            }
            else
            {
                Shiya.gameObject.SetActive(true);
            }

            m_listCharacter.Add(Shiya);

            Shiya.Init();

            Shiya.transform.position = trStartPos != null ? trStartPos.position : Vector3.zero;
            Shiya.transform.rotation = trStartPos != null ? trStartPos.rotation : Quaternion.identity;

            if (PlayerSaveData.s_PlayerData.IsNowChapterSaved)
            {
                Shiya.transform.position = PlayerSaveData.s_PlayerData.NowChapPositionSaved;
                Shiya.transform.rotation = Quaternion.Euler(PlayerSaveData.s_PlayerData.NowChapRotationSaved);
            }

            // Saltoo is always the hero active after Init, so Shiya starts hidden; her light is
            // still set up on the inactive object.
            Shiya.gameObject.SetActive(false);


            SetCharacterLight(Shiya.transform, ChapterID);
        }
        else
        {
            IsShiyaChapter = false;
            if (Shiya != null)
                Shiya.gameObject.SetActive(false);
        }
        #endregion
        m_GameManager.m_StageManager.OnSetFollowingCamera();

        // Shiya is already hidden at this point, so hiding the active hero and Moon leaves no hero
        // visible.
        if (m_GameManager.isStartRole)
        {
            if (Moon != null)
                Moon.gameObject.SetActive(false);
            this.player.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Picks the stage column for the hero (Player, Ally02 or Ally01), then returns that ability's
    /// Mod name. An ability id not in s_AbilityMap yields an empty string, which callers pass
    /// straight to GetAsset.
    /// </summary>
    public string GetCharPrefabName(int stageID, CharacterTag t)
    {
        int abilityID = 0;
        if (t == CharacterTag.Saltoo)
        {
            abilityID = StageStaticData.s_StageMap[stageID].Player;
        }
        else if (t == CharacterTag.Shiya)
        {
            abilityID = StageStaticData.s_StageMap[stageID].Ally02;
        }
        else if (t == CharacterTag.Moon)
        {
            abilityID = StageStaticData.s_StageMap[stageID].Ally01;
        }

        if (AbilityStaticData.s_AbilityMap.ContainsKey(abilityID))
            return AbilityStaticData.s_AbilityMap[abilityID].Mod;
        else
            return string.Empty;
    }

    /// <summary>
    /// Invokes the callback at once, with no check; a null callback throws.
    /// </summary>
    public void OnCheckNewBieItem(System.Action callback)
    {
        callback.Invoke();
    }

    #region  Energy

    /// <summary>
    /// 初始化能量
    /// </summary>
    public void OnInitEnergy()
    {
        // The bar is bound first because a refill callback writes to it through OnAddSpEnergy. The
        // maximum equals one item's ChangeValue, so one item fills an empty bar.
        ch_spEnergyBar = m_GameManager.m_MainUI.m_EnergyDisplayUI;
        ch_spEnergyMax = (int)GameItemStaticDate.s_GameItemMap[EnergyItemID].ChangeValue;
        ch_spEnergy = (int)PlayerSaveData.s_PlayerData.GameEnergy;

        OnTryRefillEnergy();

        ch_spEnergyBar.SetMaxValue(ch_spEnergyMax);
        ch_spEnergyBar.SetValue(ch_spEnergy);

        OnEnergyItemDisplay();
    }

    /// <summary>
    /// 確認玩家能量是否可使用技能
    /// </summary>
    /// <param name="cost"></param>
    /// <returns></returns>
    public bool IsEnergyEnough(int cost)
    {
        // On success this also deducts and records statistics. When energy is short it still
        // succeeds if a refill request was started, so energy can go negative until the callback
        // lands. For example, 10 energy and a cost of 30 with stock gives -20, and a ChangeValue
        // of 100 then brings it to 80.
        if ((ch_spEnergy - cost) < 0 && !OnTryRefillEnergy())
        {
            Debug.Log("能量瓶不足，請購買");
            return false;
        }
        OnAddSpEnergy(-cost);

        totalUseEnergy += cost;
        totalUseEnergyCount++;

        // If a refill is already pending from the shortage branch, the wait flag makes this second
        // attempt return false.
        if (ch_spEnergy < AutoRefillEnergyThreshold)
        {
            OnTryRefillEnergy();
        }

        return true;
    }

    /// <summary>
    /// 增加能量
    /// </summary>
    /// <param name="value"></param>
    public void OnAddSpEnergy(int value, bool isOverfloat = true)
    {
        // With isOverfloat false the value is clamped to the maximum, and it is dropped entirely
        // when energy is already above the maximum. For example, max 100, energy 90 and +30 gives
        // 100. The catch logs a missing bar; by then the meter and save have already been updated,
        // since SetValue comes last.
        try
        {
            if (!isOverfloat) //沒有溢位(補充能量用)
            {
                if (ch_spEnergy > ch_spEnergyMax)
                {
                    return;
                }
                else if (ch_spEnergy + value > ch_spEnergyMax)
                {
                    ch_spEnergy = ch_spEnergyMax;
                    PlayerSaveData.s_PlayerData.GameEnergy = ch_spEnergy;
                    ch_spEnergyBar.SetValue(ch_spEnergy);
                    return;
                }
            }

            ch_spEnergy += value;
            PlayerSaveData.s_PlayerData.GameEnergy = ch_spEnergy;
            ch_spEnergyBar.SetValue(ch_spEnergy);

        }
        catch (System.NullReferenceException e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// 增加能量道具數量 (包含購買與獎勵)
    /// </summary>
    public void OnAddEnergyItem(int num)
    {
        // When energy is low, the refill callback refreshes the item count; otherwise the count is
        // refreshed here directly.
        MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(EnergyItemID, num, false);

        if (ch_spEnergy < AutoRefillEnergyThreshold)
        {
            OnTryRefillEnergy();
        }
        else
        {
            OnEnergyItemDisplay();
        }
    }

    /// <summary>
    /// 嘗試補充能量
    /// </summary>
    bool OnTryRefillEnergy()
    {
        // Returns true once a request is sent, not once energy arrives. The checks run in order:
        // pending request, threshold, then stock. An empty bag and a failed request show the same
        // message, and the flag is cleared either way.
        if (isWaitToFillEnergy)
            return false;

        if (ch_spEnergy >= AutoRefillEnergyThreshold)
            return false;

        bool isEmpty = false;
        if (MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey(EnergyItemID) &&
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag[EnergyItemID].itemNumber > 0)
        {
            isEmpty = false;
        }
        else
        {
            isEmpty = true;
        }

        if (isEmpty)
        {
            m_GameManager.m_MainUI.OnSetTempMsg(MyLocalization.Get(75014), false);
            return false;
        }

        this.isWaitToFillEnergy = true;

        MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.CallServerUseItem(
            EnergyItemID, 1, (bool isSuccess) =>
            {
                if (isSuccess)
                {
                    OnAddSpEnergy((int)GameItemStaticDate.s_GameItemMap[EnergyItemID].ChangeValue);
                    OnEnergyItemDisplay();
                }
                else
                {
                    m_GameManager.m_MainUI.OnSetTempMsg(MyLocalization.Get(75014), false);
                }
                this.isWaitToFillEnergy = false;
            });
        return true;
    }

    public void OnEnergyItemDisplay()
    {
        int iItemNum = 0;

        if (MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey(EnergyItemID))
        {
            MyGameItem mgiEnergy = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag[EnergyItemID];
            iItemNum = mgiEnergy.itemNumber;
        }
        else
        {
            iItemNum = 0;
        }

        m_GameManager.m_MainUI.m_EnergyItemNumText.text = iItemNum.ToString();
        // The buy button is hidden on every refresh, whatever the count.
        m_GameManager.m_MainUI.m_gBtnOpenBuyEnergy.SetActive(false);

    }
    #endregion

    #region  Super

    /// <summary>
    /// 初始化爆氣
    /// </summary>
    public void OnInitSuperMode()
    {
        // Rage time is reset on each initialization. The bar is bound before the refill attempt
        // for the same reason as in OnInitEnergy.
        ch_spTime = 0;
        ch_spAngerBar = m_GameManager.m_MainUI.m_SuperModeDisplayUI;
        ch_spAnger = (int)PlayerSaveData.s_PlayerData.GameAnger;
        ch_spAngerMax = (int)GameItemStaticDate.s_GameItemMap[AngerItemID].ChangeValue;

        OnTryRefillAnger();

        ch_spAngerBar.SetMaxValue(ch_spAngerMax);
        ch_spAngerBar.SetValue(ch_spAnger);

        OnAngerItemDisplay();
    }

    public void OnAngerItemDisplay()
    {
        int iItemNum = 0;

        if (MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey(AngerItemID))
        {
            MyGameItem mgiAnger = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag[AngerItemID];
            iItemNum = mgiAnger.itemNumber;
        }
        else
        {
            iItemNum = 0;
        }

        m_GameManager.m_MainUI.m_SuperModeNumText.text = iItemNum.ToString();
        OnAngerCountDisplay(iItemNum);
    }

    /// <summary>
    /// The shortage test uses AngerCost, while the deduction uses cost; the only caller passes
    /// AngerCost, so both are 25. As with energy, it succeeds when a refill was merely requested.
    /// </summary>
    private bool IsAngerEnough(int cost)
    {
        if ((ch_spAnger - AngerCost) < 0 && !OnTryRefillAnger())
        {
            return false;
        }
        OnAddAnger(-1 * cost);

        if (ch_spAnger < AutoRefillAngerThreshold)
        {
            OnTryRefillAnger();
        }

        return true;
    }

    /// <summary>
    /// Each use adds AngerTime, so two uses stack to 16 remaining. The sound choice reads
    /// characterDetermination, which swaps set to 0 for Saltoo and 1 for Shiya.
    /// </summary>
    public void OnUseSuperMode()
    {
        if (!IsAngerEnough(AngerCost)) //確認是否夠使用
        {
            Debug.Log("爆氣不足");
            m_GameManager.m_MainUI.OnSetTempMsg(MyLocalization.Get(75013), false);
            return;
        }
        else
        {
            totalUseAnger++;

            OnAddSuperModeTime(AngerTime);

            this.OnActiveSuperMode(true);

            if (SceneManagerControl.characterDetermination == 0)
            {
                MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio301);
            }
            else if (SceneManagerControl.characterDetermination == 1)
            {
                MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio304);
            }
            Debug.Log("已成功使用爆氣");
        }
    }

    /// <summary>
    /// 給予持續時間與設置遊戲狀態
    /// </summary>
    /// <param name="value"></param>
    private void OnAddSuperModeTime(int value)
    {
        // The extra-damage flag goes on whenever time is positive; the swap timing check and
        // OnClearAngerBuff read it.
        ch_spTime += value * 1f;

        player.CharacterStatus.fightAbi.isSpExtraDmg = ch_spTime > 0;
    }

    /// <summary>
    /// 設定角色爆氣狀態
    /// </summary>
    /// <param name="isOn"></param>
    void OnActiveSuperMode(bool isOn)
    {
        // Reaches only the hero active at this moment.
        player.OnActiveSuperMode(isOn);
    }

    private void OnClearAngerBuff()
    {
        // Acts only when the active hero carries the flag. A forced swap calls it so rage ends
        // before the hero changes.
        if (!player.CharacterStatus.fightAbi.isSpExtraDmg)
            return;
        
        ch_spTime = 0;
        OnActiveSuperMode(false);
    }

    /// <summary>
    /// 增加爆氣
    /// </summary>
    /// <param name="value"></param>
    public void OnAddAnger(int value, bool isOverfloat = true)
    {

        // Same clamping rules as OnAddSpEnergy. Only the unclamped path refreshes the rage use
        // count; the clamped branch returns before it.
        try
        {
            if (!isOverfloat) //沒有溢位(補充能量用)
            {
                if (ch_spAnger > ch_spAngerMax)
                {
                    return;
                }
                else if (ch_spAnger + value > ch_spAngerMax)
                {
                    ch_spAnger = ch_spAngerMax;
                    PlayerSaveData.s_PlayerData.GameAnger = ch_spAnger;
                    ch_spAngerBar.SetValue(ch_spAnger);
                    return;
                }
            }

            ch_spAnger += value;
            PlayerSaveData.s_PlayerData.GameAnger = ch_spAnger;
            ch_spAngerBar.SetValue(ch_spAnger);

            OnAngerCountDisplay();

        }
        catch (System.NullReferenceException e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// 嘗試補充爆氣
    /// </summary>
    bool OnTryRefillAnger()
    {
        // Same flow as OnTryRefillEnergy, but it shows no message when stock is empty or the
        // request fails.
        if (isWaitToFillAnger)
            return false;

        if (ch_spAnger >= AutoRefillAngerThreshold)
            return false;

        bool isEmpty = false;
        if (MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey(AngerItemID) &&
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag[AngerItemID].itemNumber > 0)
        {
            isEmpty = false;
        }
        else
        {
            isEmpty = true;
        }

        if (isEmpty)
        {
            return false;
        }

        this.isWaitToFillAnger = true;

        MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.CallServerUseItem(
            AngerItemID, 1, (bool isSuccess) =>
            {
                if (isSuccess)
                {
                    OnAddAnger((int)GameItemStaticDate.s_GameItemMap[AngerItemID].ChangeValue);
                    OnAngerItemDisplay();

                    Debug.Log("爆氣不足，已自動填充");
                }
                this.isWaitToFillAnger = false;
            });
        return true;
    }

    /// <summary>
    /// Reads the stock from the bag, with a missing entry counted as 0, and then recomputes the use
    /// count.
    /// </summary>
    void OnAngerCountDisplay()
    {
        int nowCount = 0;
        
        if (MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey(AngerItemID))
        {
            MyGameItem mgiAnger = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag[AngerItemID];
            nowCount = mgiAnger.itemNumber;
        }
        else
        {
            nowCount = 0;
        }
        
        OnAngerCountDisplay(nowCount);
        
    }

    void OnAngerCountDisplay(int itemNum)
    {
        // 依道具庫存來驗證剩餘爆氣能量
        int totalAnger = (int)PlayerSaveData.s_PlayerData.GameAnger + (itemNum * (int)GameItemStaticDate.s_GameItemMap[AngerItemID].ChangeValue);

        // Integer division already floors the value. For example, rage 30 plus 2 items with a
        // ChangeValue of 100 gives 230 / 25 = 9.
        int nextCount = Mathf.FloorToInt(totalAnger / AngerCost);

        // The indicator shows only when the count rose since the last computation; an equal or
        // lower count hides it.
        bool isAddTime = nextCount > m_angerUseCount;

        m_GameManager.m_MainUI.m_AddSuperCountImage.gameObject.SetActive(isAddTime);

        m_angerUseCount = nextCount;

        m_GameManager.m_MainUI.m_SuperCountText.text = m_angerUseCount.ToString();
        m_GameManager.m_MainUI.m_gBtnOpenBuyAnger.SetActive(false);
    }

    #endregion

    #region 自動轉移角色 & 自動能量爆氣補充

    /// <summary>
    /// 讓手動切下一位角色失效，直到戰鬥結束
    /// </summary>
    List<EnemyControl> m_FightList = new List<EnemyControl>();

    /// <summary>
    /// Duplicates and dead enemies are ignored on add, and removing an absent enemy does nothing. A
    /// non-empty list blocks manual swaps.
    /// </summary>
    public void OnSetFightList(EnemyControl em, bool isAdd)
    {
        if (isAdd)
        {
            if (!m_FightList.Contains(em) && em.IsAlive)
                m_FightList.Add(em);
        }
        else
        {
            if (m_FightList.Contains(em))
                m_FightList.Remove(em);
        }
    }

    /// <summary>
    /// Runs after nowCharacter has changed, so enemies chasing the hero who left retarget to the
    /// one who arrived. Enemies targeting anything else are left alone.
    /// </summary>
    void OnChangeFightListAggro()
    {
        foreach (EnemyControl enemy in m_FightList)
        {
            if (enemy != null && enemy.IsAlive)
            {
                if (enemy.GetAISys.GetAttackObject == Saltoo)
                {
                    enemy.GetAISys.OnSetAggroAttackObj(Shiya);
                }
                else if (enemy.GetAISys.GetAttackObject == Shiya)
                {
                    enemy.GetAISys.OnSetAggroAttackObj(Saltoo);
                }
            }
        }
    }

    /// <summary>
    /// 用來檢查目前所處環境是否適合轉換角色
    /// </summary>
    public bool OnCheckChangeCharacterTiming()
    {
        bool bRet = true;

        // Destroyed entries are purged first so they cannot block swaps forever; this mutates the
        // list even though the method reads as a check.
        int removeNum = m_FightList.RemoveAll(MyGameTools.IsScriptEmpty);
        if (removeNum > 0)
        {
            Debug.Log("m_FightList移除空物件x" + removeNum.ToString());
        }

        // Any one condition blocks the swap: a current attack target, listed enemies, active rage,
        // a dead hero, or the lock.
        if (player.GetAttackObject != null)
        {
            bRet = false;
        }
        else if (m_FightList.Count > 0)
        {
            bRet = false;
        }
        else if (player.CharacterStatus.fightAbi.isSpExtraDmg)
        {
            bRet = false;
        }
        else if (!player.IsAlive)
        {
            bRet = false;
        }
        else if (IsChangeCharacterLocked)
        {
            bRet = false;
        }
        return bRet;
    }

    public void OnShowMainCharacter(CharacterTag c)
    {
        // Passing Saltoo sets the tag to Shiya so the forced toggle lands on Saltoo. In stages
        // without Shiya the swap refuses, so the tag is reset and the current hero is shown
        // directly.
        if (c.Equals(CharacterTag.Saltoo))
        {
            this.NowCharacterTag = CharacterTag.Shiya;
        }

        OnChangeMainCharacter(true);

        if (!IsShiyaChapter)
        {
            this.NowCharacterTag = CharacterTag.Saltoo;
            this.nowCharacter.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// 角色切換器
    /// </summary>
    /// <returns></returns>
    public bool OnChangeMainCharacter(bool isForceTo = false)
    {
        // A forced swap clears rage first and overrides the timing check; it still refuses when
        // the stage has no Shiya.
        if (isForceTo)
            OnClearAngerBuff();


        CanChangeCharacter = OnCheckChangeCharacterTiming() ? true : isForceTo;
         
        //關卡沒有紗雅
        if (!IsShiyaChapter || !CanChangeCharacter)
        {
            m_GameManager.m_MainUI.OnSetTempMsg(75024);
            return false;
        }

        // After a forced swap, manual swaps stay blocked until OnChangeCharacterLock(false) is
        // called.
        if (isForceTo)
            IsChangeCharacterLocked = true;

        // The game is paused for the swap. The outgoing hero's buffs are reset before nowCharacter
        // is reassigned, so they do not carry over.
        m_GameManager.OnPauseGame();

        nowCharacter.m_BuffContinue.OnResetAllBuff();

        if (NowCharacterTag == CharacterTag.Saltoo)
        {
            NowCharacterTag = CharacterTag.Shiya;
            nowCharacter = Shiya;
            // The incoming hero copies the outgoing pose and is activated before the outgoing one
            // is hidden.
            nowCharacter.transform.position = Saltoo.transform.position;
            nowCharacter.transform.rotation = Saltoo.transform.rotation;
            nowCharacter.gameObject.SetActive(true);
            Saltoo.gameObject.SetActive(false);

            MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio308);

            // The static characterDetermination records the active hero for OnUseSuperMode's sound
            // choice.
            SceneManagerControl.characterDetermination = 1;
        }
        else if (NowCharacterTag == CharacterTag.Shiya)
        {
            NowCharacterTag = CharacterTag.Saltoo;
            nowCharacter = Saltoo;
            nowCharacter.transform.position = Shiya.transform.position;
            nowCharacter.transform.rotation = Shiya.transform.rotation;
            nowCharacter.gameObject.SetActive(true);
            Shiya.gameObject.SetActive(false);

            MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio307);

            SceneManagerControl.characterDetermination = 0;
        }

        // After the swap, the camera, HP panel, avatar, Moon's follow target, skill UI and enemy
        // aggro are all pointed at the new hero before play resumes.
        m_GameManager.m_StageManager.OnSetFollowingCamera();

        m_GameManager.m_MainUI.m_MainHpInfo.m_Character = nowCharacter;

        m_GameManager.m_MainUI.OnChangeAvatarImage(NowCharacterTag, false);

        if (Moon != null)
        {
            Moon.OnSetFollowTarget(nowCharacter.m_trFollowPos);
        }

        if (nowCharacter == Saltoo)
        {
            Saltoo.OnSetMySkillAtUI(true);
        }
        else if (nowCharacter == Shiya)
        {
            Shiya.OnSetMySkillAtUI(true);
        }
        OnChangeFightListAggro();

        if (nowCharacter == Saltoo)
        {
            Saltoo.animCharacter.AnimEvent.OnBuffFX(3002);
        }
        else if (nowCharacter == Shiya)
        {
            Shiya.animCharacter.AnimEvent.OnBuffFX(3003);
        }



        m_GameManager.OnResumeGame();
        Debug.Log((isForceTo ? "[系統強制]" : string.Empty) + "切換角色成功 =>" + NowCharacterTag.ToString());
        return true;
    }
    #endregion

    #region  Saltoo Upgrade

    /// <summary>
    /// Makes the upgrade one-shot per manager.
    /// </summary>
    private bool isSaltooUpgradeDone = false;

    public void OnSaltooUpgrade()
    {
        // Next, read from the current chapter, names the stage whose Player column supplies the
        // new model and stats. A missing entry logs and changes nothing.
        int nextLevel = StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Next;
        if (isSaltooUpgradeDone)
            return;
        if (!StageStaticData.s_StageMap.ContainsKey(nextLevel))
        {
            Debug.LogError("沒有可升級的關卡角色");
            return;
        }

        // The old Saltoo is hidden, not destroyed, and stays listed. The new one spawns at its
        // position but does not take its rotation.
        SaltooCharacterControl sc_Pre = this.Saltoo;
        sc_Pre.gameObject.SetActive(false);

        GameObject goPrefab_Player = MyGameTools.GetAsset(GetCharPrefabName(nextLevel, CharacterTag.Saltoo), "Model", true);
        Saltoo = MyGameTools.AddChild(goPrefab_Player, this.transform.parent, sc_Pre.transform.position, false).GetComponent<SaltooCharacterControl>();

        Saltoo.m_CharacterManager = this;
        Saltoo.Init(StageStaticData.s_StageMap[nextLevel].Player);

        m_listCharacter.Add(Saltoo);

        nowCharacter = Saltoo;

        m_GameManager.m_MainUI.m_MainHpInfo.Init(Saltoo);
        m_GameManager.m_StageManager.OnSetFollowingCamera();

        if (Moon != null)
            Moon.OnSetFollowTarget(nowCharacter.m_trFollowPos);

        // Every living enemy in the fight list is pointed at the new Saltoo, whatever its previous
        // target.
        foreach (EnemyControl enemy in m_FightList)
        {
            if (enemy != null && enemy.IsAlive)
            {
                enemy.GetAISys.OnSetAggroAttackObj(this.Saltoo);
            }
        }

        // Clearing this blocks all further swaps.
        IsShiyaChapter = false; //對話完自動消失

        isSaltooUpgradeDone = true; //Saltoo升級完成

        Debug.Log("角色升級完成(外觀&能力值)");
    }

    /// <summary>
    /// (角色有自己發光裝備)設置角色發光 
    /// </summary>
    /// <param name="nowStageID">目前關卡ID</param>
    void SetCharacterLight(Transform character, int nowStageID)
    {
        // The light child is named after the stage id. The Chapter3 stage is skipped, and a
        // missing child is ignored.
        if (nowStageID == (int)GameAllStageChapter.Chapter3) //台錢幣不設定
            return;

        Transform tLight = character.Find("Pointlight_" + nowStageID.ToString());
        if (tLight != null)
        {
            tLight.gameObject.SetActive(true);
        }
    }

    #endregion


    public void ShiyaAppearanceSkill(int SkillID, int count)
    {
        StartCoroutine(IShiyaAppearanceSkill(SkillID, count));
    }

    /// <summary>
    /// Waits one frame, then creates count waves of weapons 0.2 seconds apart; for example, count 3
    /// fires at the next frame, +0.2 and +0.4 seconds. A count of 0 or less only waits that frame.
    /// </summary>
    IEnumerator IShiyaAppearanceSkill(int SkillID, int count)
    {
        yield return null;
        while(count > 0)
        {
            // ValidType 1 parents the weapons to Shiya; any other value parents them to the scene
            // manager's object.
            GameObject parent = SkillStaticData.s_SkillMap[SkillID].ValidType == 1 ?
            Shiya.gameObject : MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.gameObject;
            List<Weapon> weaponList = Weapon.CreateWeapon(SkillID, Shiya, null, parent);
            for (int i = 0; i < weaponList.Count; i++)
            {
                weaponList[i].StartWeapon();
            }

            count--;
            yield return Yielders.GetWaitForSeconds(0.2f);

        }
    }
}
