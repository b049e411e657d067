/*
 * Shows the details of one stage picked from the menu map and starts loading it. Awake builds an
 * ID-to-StageInfo lookup from the serialized array. OpenStageInfo stores the viewed ID in
 * nowViewStageID and calls SetStageInfo, which fills the sprites and localized texts, binds the
 * load button to either LoadScene or CloseStargInfo, and starts a looping crossfade between the
 * two weapon images. LoadScene reads the same nowViewStageID and applies edition gating from the
 * save data. It then checks any purchase requirement through OnCheckRequireItem before asking the
 * scene manager to load. Closing the panel moves focus back to the map button of the viewed
 * stage's chapter on the owning MenuUI.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Inspector-authored data for one stage. ID is the lookup key. Each visual has a White and a Black
/// variant: SetStageInfo shows White once the stage counts as completed and Black otherwise. A
/// weapon name ID of 0 hides that weapon's image and label.
/// </summary>
[Serializable]
public class StageInfo
{
    public int ID;
    public int descID;
    public int titlekey;
    public int wea1_nameID;
    public Sprite weaponWhite;
    public Sprite weaponBlack;
    public int wea2_nameID;
    public Sprite weapon2White;
    public Sprite weapon2Black;
    public Sprite encounterWhite;
    public Sprite encounterBlack;
}

public class MenuStageInfoUI : MonoBehaviour
{

    public MenuUI m_MenuUI;

    public Image m_panel;

    public Image m_Weapon;
    public Image m_Weapon2;

    public LocalizeUI m_Weapon1Name;
    public LocalizeUI m_Weapon2Name;
    public LocalizeUI m_StageName;
    public Image m_Encounters;
    public Image m_Encounters_Color;
    public LocalizeUI m_Content;


    public Button m_LoadButton, m_CloseButton, m_switchButton;

    public GameObject[] m_Arrow;

    /// <summary>
    /// One event object is reused for the load button. It is cleared and refilled on every
    /// SetStageInfo, so exactly one handler is bound at a time.
    /// </summary>
    private Button.ButtonClickedEvent m_ButEvent = new Button.ButtonClickedEvent();
    private int m_SelectIndex;

    private AlphaTween m_EncounterAlpha1, m_EncounterAlpha2;

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each entry here needs a distinct ID.
    /// </summary>
    [SerializeField] private StageInfo[] m_infos;
    private Dictionary<int, StageInfo> m_StageInfoList = new Dictionary<int, StageInfo>();

    /// <summary>
    /// Set by OpenStageInfo and read by LoadScene, CloseStargInfo and the trial callback, so all of
    /// them act on the most recently opened stage.
    /// </summary>
    private int nowViewStageID;
    private bool isPause;

    private void Awake()
    {
        OnInitStageInfos();
    }

    void Start()
    {

    }

    private void OnDestroy()
    {

    }

    #region OnInitStageInfos()
    private void OnInitStageInfos()
    {
        // Clearing first lets this run again without Add throwing on keys that are already
        // present.
        m_StageInfoList.Clear();
        foreach (StageInfo item in m_infos)
        {
            m_StageInfoList.Add(item.ID, item);
        }

        // Both encounter images must carry an AlphaTween, because SetStageInfo resets and toggles
        // these cached tweens on every open.
        m_EncounterAlpha1 = m_Encounters.GetComponent<AlphaTween>();
        m_EncounterAlpha2 = m_Encounters_Color.GetComponent<AlphaTween>();

        GetComponent<CanvasGroup>().alpha = 1;
    }
    #endregion

    #region CloseStargInfo

    public void CloseStargInfo()
    {
        // Chapter is 1-based and indexes MenuUI's stage buttons at chapter - 1; for example,
        // chapter 3 selects the third button. Focus is handed back to the map before the panel
        // hides.
        int chapter = StageStaticData.s_StageMap[nowViewStageID].Chapter;
        EventSystem.current.SetSelectedGameObject(m_MenuUI.m_StageButtonArray[chapter - 1].gameObject);
        gameObject.SetActive(false);
    }
    #endregion

    #region LoadScene
    public void LoadScene()
    {
        #region isPlayTime
        // False blocks loading. The TV edition excludes stages 120005 and 120006, and the demo
        // allows only 120003 and 120004. For example, a demo viewing 120005 ends up false.
        bool isPlayTime = true;

        if (PlayerSaveData.s_PlayerData.IsTV && (nowViewStageID == 120005 || nowViewStageID == 120006))
        {
            isPlayTime = false;
        }

        if (PlayerSaveData.s_PlayerData.IsDemo && (nowViewStageID != 120003 && nowViewStageID != 120004))
        {
            isPlayTime = false;
        }

        // When the panel is hidden, nothing happens: no message is shown and no scene is loaded.
        if (!gameObject.activeInHierarchy) return;
        #endregion

        if (!isPlayTime)
        {
            if (PlayerSaveData.s_PlayerData.IsCompleteStoryI || PlayerSaveData.s_PlayerData.IsDemo)
            {
                MsgControlUI.s_MsgControlUI.setMsg("77605", false, null);
            }
            else
            {
                MsgControlUI.s_MsgControlUI.setMsg("77605", false, (obj) =>
                {
                    if (StageStaticData.s_StageMap[nowViewStageID].IsFinal == 1)
                    {
                        PlayerSaveData.s_PlayerData.IsCompleteStoryI = true;
                    }
                    else
                    {
                        int next = StageStaticData.s_StageMap[nowViewStageID].Next;
                        PlayerSaveData.s_PlayerData.NowChapterID = next;
                        PlayerSaveData.s_PlayerData.Story1ProgressID = next;
                    }
                    
                    MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadOtherScene("Menu");
                });
            }

            return;
        }

        if (PlayerSaveData.s_PlayerData.IsDemo) { PlayerSaveData.s_PlayerData.OnClearChapterSaved(nowViewStageID); }//是DEMO版，先初始化關卡資料

        #region loadStage

        string showDebugLog = "測試版本：尙未完成關卡，要跳轉其他關？";

        // True while the task manager still holds unfinished tasks.
        bool isUnfnish = MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.UnfinishedTasks.Count > 0;

        bool isLog = true;

        // The first matching branch wins. Every branch except the last logs its text and then
        // reloads the stage after OnClearChapterSaved, so a current chapter with open tasks
        // restarts from a cleared save. Only the else case falls through to the plain loads below.
        if (isUnfnish && nowViewStageID.Equals((int)PlayerSaveData.s_PlayerData.NowChapterID))
        {
            showDebugLog = "測試版本：重新讀取會遺失目前進度，確定要載入關卡？";
        }
        else if (SceneManager.GetActiveScene().name.Equals("Menu") && !nowViewStageID.Equals((int)PlayerSaveData.s_PlayerData.NowChapterID))
        {
            showDebugLog = "測試版本：進入其他關卡";
        }
        else if (isUnfnish && nowViewStageID.Equals((int)PlayerSaveData.s_PlayerData.ProgressChapterID))
        {
            showDebugLog = "測試版本：尙未完成關卡，要跳轉其他關？";
        }
        else if (PlayerSaveData.s_PlayerData.IsDemo && (int)PlayerSaveData.s_PlayerData.ProgressChapterID == 120004)
        {
            showDebugLog = "DEMO版本：重複進入三四關";
        }
        else
        {
            isLog = false;
        }

        if (isLog)
        {
            MyGameTools.ShowLog(showDebugLog);

            if (OnCheckRequireItem(nowViewStageID))
            {
                // Both buttons are disabled before the load starts, so another press cannot start
                // a second load.
                m_LoadButton.interactable = false;
                m_CloseButton.interactable = false;
                PlayerSaveData.s_PlayerData.OnClearChapterSaved(nowViewStageID);
                MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadScene(nowViewStageID, false);
            }

            return;
        }

        // ID 0 goes through the OnLoadScene overload that takes no stage ID and skips
        // OnCheckRequireItem.
        if (nowViewStageID == 0)
        {
            m_LoadButton.interactable = false;
            m_CloseButton.interactable = false;
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadScene(false);
            return;
        }

        // When this returns false, the purchase prompt is already showing and the buttons stay
        // usable.
        if (OnCheckRequireItem(nowViewStageID))
        {
            m_LoadButton.interactable = false;
            m_CloseButton.interactable = false;
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadScene(nowViewStageID, false);
        }

        #endregion
    }
    #endregion

    #region OpenStageInfo

    public void OpenStageInfo(int id)
    {
        // An unknown ID only logs; nowViewStageID and the panel stay as they were.
        if (!m_StageInfoList.ContainsKey(id))
        {
            MyGameTools.ShowLog("找不到關卡: " + id);
            return;
        }

        if (isPause) {
            MyGameTools.ShowLog("menu pause");
            return;
        }

        nowViewStageID = id;
        gameObject.SetActive(true);

        if (m_StageInfoList == null) OnInitStageInfos();

        // A stage counts as complete when the progress ID is greater than its ID; for example,
        // progress 120004 marks 120003 complete but not 120004.
        SetStageInfo(m_StageInfoList[id], (int)PlayerSaveData.s_PlayerData.ProgressChapterID > id);
    }
    #endregion

    #region SetStageInfo()
    private void SetStageInfo(StageInfo info, bool isComplete)
    {
        m_ButEvent.RemoveAllListeners();

        if (info.ID == (int)PlayerSaveData.s_PlayerData.NowChapterID)
        {
            m_ButEvent.AddListener(LoadScene);
            m_LoadButton.onClick = m_ButEvent;
        }
        else if (MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.UnfinishedTasks.Count == 0 || PlayerSaveData.s_PlayerData.IsCompleteStoryI || PlayerSaveData.s_PlayerData.IsTestVersion) 
        {
            m_ButEvent.AddListener(LoadScene);
            m_LoadButton.onClick = m_ButEvent;
        }
        else
        {
            m_ButEvent.AddListener(CloseStargInfo);
            m_LoadButton.onClick = m_ButEvent;
        }

        m_StageName.SetKey(info.titlekey);


        // The base encounter image stays Black until the stage is complete. The colour overlay is
        // always White, and both fade tweens run only while the stage is incomplete.
        m_Encounters.sprite = !isComplete ? info.encounterBlack : info.encounterWhite;
        m_Encounters_Color.sprite =  info.encounterWhite;

        m_EncounterAlpha1.OnReset();
        m_EncounterAlpha2.OnReset();

        m_EncounterAlpha1.enabled = isComplete ? false : true;
        m_EncounterAlpha2.enabled = isComplete ? false : true;

        m_Weapon1Name.SetKey(info.wea1_nameID);
        m_Weapon2Name.SetKey(info.wea2_nameID);
        m_Weapon.sprite = !isComplete ? info.weaponBlack : info.weaponWhite;
        m_Weapon2.sprite = !isComplete ? info.weapon2Black : info.weapon2White;

        m_Content.SetKey(info.descID);

        // A name ID of 0 means the stage has no such weapon, so its label text and image are both
        // hidden.
        m_Weapon1Name.theText.enabled = info.wea1_nameID == 0 ? false : true;
        m_Weapon2Name.theText.enabled = info.wea2_nameID == 0 ? false : true;

        m_Weapon.enabled = info.wea1_nameID == 0 ? false : true;
        m_Weapon2.enabled = info.wea2_nameID == 0 ? false : true;

        m_LoadButton.interactable = !isComplete || (PlayerSaveData.s_PlayerData.IsCompleteStoryI && PlayerSaveData.s_PlayerData.IsEndingI) || PlayerSaveData.s_PlayerData.IsTestVersion;

        // Once demo progress passes 120004, this flips the rule so that only completed stages can
        // be loaded.
        if(PlayerSaveData.s_PlayerData.IsDemo && (int)PlayerSaveData.s_PlayerData.ProgressChapterID > 120004)
        {
            m_LoadButton.interactable = isComplete;
        }

        m_CloseButton.interactable = true;


        // The computed state is kept while the button stays disabled for 0.5 s. After the delay
        // the state is restored and the button receives focus.
        bool isActive = m_LoadButton.interactable;
        m_LoadButton.interactable = false;
        StartCoroutine(MyGameTools.IDelay(0.5f, () => {
            m_LoadButton.interactable = isActive;
            EventSystem.current.SetSelectedGameObject(m_LoadButton.gameObject);
        }));

        // The reset makes both weapon images transparent and cancels any earlier loop before a new
        // one starts.
        OnStopSwitchWeapon(true);
        OnSwitchWeaponAuto();
    }


    Coroutine switchWeaponAuto;
    /// <summary>
    /// LeanTween ids of the running fade-out and fade-in; -1 means no tween is active.
    /// </summary>
    int weaponAlpha1 = -1, weaponAlpha2 = -1;

    /// <summary>
    /// With one weapon, weapon 1 is shown solid. With two, the visible image fades out over 0.3 s,
    /// the name labels swap, and the other image fades in over 0.3 s. After a 2.5 s wait the method
    /// calls itself, giving a 3.1 s cycle.
    /// </summary>
    void OnSwitchWeaponAuto()
    {
        if (m_Weapon2.sprite == null)
        {
            m_Weapon.color = Color.white;
            m_Weapon2.color = Color.clear;

            m_Weapon1Name.gameObject.SetActive(true);
            m_Weapon2Name.gameObject.SetActive(false);
        }
        else
        {
            OnStopSwitchWeapon();

            var weapon1Color = m_Weapon.color;
            // Only an exactly opaque weapon 1 counts as showing. After the reset both images are
            // clear, so the first pass fades weapon 2 out (already clear) and fades weapon 1 in
            // with its label.
            bool isShowWeapon2 = (weapon1Color.a.Equals(1)) ? true : false;

            Image showImage = isShowWeapon2 ? m_Weapon : m_Weapon2;
            Image enableImage = isShowWeapon2 ? m_Weapon2 : m_Weapon;

            weaponAlpha1 = LeanTween.color(showImage.rectTransform, Color.clear, 0.3f).setLoopOnce().setEase(LeanTweenType.linear).setOnComplete(() =>
            {
                m_Weapon1Name.gameObject.SetActive(!isShowWeapon2);
                m_Weapon2Name.gameObject.SetActive(isShowWeapon2);

                weaponAlpha2 = LeanTween.color(enableImage.rectTransform, Color.white, 0.3f).setLoopOnce().setEase(LeanTweenType.linear).setOnComplete(() =>
                {
                    if (isActiveAndEnabled) { switchWeaponAuto = StartCoroutine(MyGameTools.IDelay(2.5f, OnSwitchWeaponAuto)); }//只在有啟動的情況下使用！！
                }).id;
            }).id;

        }
    }

    /// <summary>
    /// The tweens are cancelled by id rather than completed, so their completion callbacks never
    /// run and the loop cannot restart.
    /// </summary>
    void OnStopSwitchWeapon(bool isReset = false)
    {
        if (isReset)
        {
            m_Weapon.color = Color.clear;
            m_Weapon2.color = Color.clear;
        }

        m_Weapon1Name.gameObject.SetActive(false);
        m_Weapon2Name.gameObject.SetActive(false);

        if (weaponAlpha1 != -1)
        {
            LeanTween.cancel(weaponAlpha1);
            weaponAlpha1 = -1;
        }

        if (weaponAlpha2 != -1)
        {
            LeanTween.cancel(weaponAlpha2);
            weaponAlpha2 = -1;
        }

        if (switchWeaponAuto != null) { StopCoroutine(switchWeaponAuto); }

    }

    #endregion

    #region OnCheckRequireItem()
    /// <summary>
    /// Returns true, meaning the stage may load, when the edition has no payment, for stage 120002
    /// in the Chinese version, when the stage needs no item, or when the item is in the bag.
    /// Otherwise it opens the purchase prompt and returns false. A stageID of 0 falls back to
    /// ProgressChapterID.
    /// </summary>
    private bool OnCheckRequireItem(int stageID = 0)
    {
        if (!PlayerSaveData.s_PlayerData.IsPayment) { return true; }
        if (PlayerSaveData.s_PlayerData.IsChineseVer && stageID == 120002) { return true; }

        if (stageID == 0) stageID = (int)PlayerSaveData.s_PlayerData.ProgressChapterID;
        int requireID = StageStaticData.s_StageMap[stageID].RequireItem;
        if (requireID == 0) { return true; }

        if (MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey(requireID)) { return true; }

        OnShowBuyChapter(stageID, requireID);
        return false;
    }

    private void OnShowBuyChapter(int stage, int itemID)
    {
        bool isOutOfTrialCount = false;

        // A true answer starts the store purchase for the item, passing the stage along. A false
        // answer moves on to the trial offer.
        MsgControlUI.s_MsgControlUI.setMsg("77542", true, (obj) => 
        {
            if (obj)
            {
                MyInAppPurchaseManager.s_IAP.BuyStoreItem(MyInAppPurchaseManager.s_IAP.GetPurchaseID(itemID), stage);
            }
            else if(!isOutOfTrialCount)
            {
                OnShowTrialChapter();
            }
        });

        // Called right after setMsg, so it applies to the dialog just opened.
        MsgControlUI.s_MsgControlUI.setBtn(77543,!isOutOfTrialCount ? 77562 : 77564);
    }

    private void OnShowTrialChapter()
    {
        // Confirming loads the viewed stage with the trial flag; declining does nothing.
        MsgControlUI.s_MsgControlUI.setMsg("77546", false, (obj) =>
        {
            if (obj)
            {
                MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadScene(nowViewStageID, true);//true是試玩
            }
        });
        MsgControlUI.s_MsgControlUI.setBtn(77563, 77564);
    }
    #endregion
}
