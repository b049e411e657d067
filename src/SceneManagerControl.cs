/*
 * Drives scene changes for the game: returning to the menu, loading a stage together with its game
 * manager, stage prefab and monster emitters, swapping in a stage's second area, and loading other
 * named scenes. The load paths close the sound and object pools first, fade in a loading canvas,
 * unload unused assets, and load the scene asynchronously while turning its progress into a
 * percentage label. They then re-enable the pools and fade the canvas out. The fade helpers tween
 * canvas alpha and audio volume with LeanTween, and two coroutines poll asset bundle downloads. A
 * purchase-success panel and a bind callback share flags that decide when a bought stage may load.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// 處理Scene的管理
/// </summary>
public class SceneManagerControl : MonoBehaviour
{
    /// <summary>
    /// 要監聽的遊戲物件列表
    /// </summary>
    public List<IMyGameObject> m_listMonster = new List<IMyGameObject>();
    /// <summary>
    /// Filled by SetSection from the objects tagged Section in the loaded stage; OpenSection walks
    /// it to show one section and hide the rest.
    /// </summary>
    public List<SectionControl> m_listSection = new List<SectionControl>();

    /// <summary>
    /// Replaced by InstantiateGameManager on each stage load; ILoadScene, ITo2ndPoint and the
    /// purchase flow read its managers, so it is only usable after a stage has loaded.
    /// </summary>
    public GameManagerControl m_GameManager;

    private MenuUI m_Menu;

    [SerializeField]
    private GameObject m_gBuySuccessUI;

    /// <summary>
    /// Instance of the stage's first-area prefab; LoadStage destroys it before instantiating the
    /// second area.
    /// </summary>
    private GameObject m_NowStageScene;
    /// <summary>
    /// Instance of the second-area prefab, created by InstantiateBoss.
    /// </summary>
    private GameObject m_NowBossScene;
    /// <summary>
    /// Set from the stage table's Chapter by OnLoadScene(bool).
    /// </summary>
    public int m_NowChapter;

    [Header("起始頁")]
    public CanvasGroup m_CanvasStartPageUI;
    /// <summary>
    /// Shows the download percentage from DownloadAssetBundleProgress and is reset to 0% by
    /// FadeinStartPage.
    /// </summary>
    public Text m_StartPageText;

    public GameObject m_StartPageStoryI;
    public GameObject m_StartPageStoryII;
    public Animator m_StartPageAnim;

    [Header("Loading畫面")]
    public CanvasGroup m_CanvasLoadingUI;
    /// <summary>
    /// Percentage text written by ILoadMenu and ILoadScene; ILoadOtherScene leaves it untouched.
    /// </summary>
    public Text m_LoadingPageText;
    /// <summary>
    /// Enabled only once the loading canvas has fully faded in, and disabled once it has fully
    /// faded out.
    /// </summary>
    public Animator m_LoadingAnim;

    /// <summary>
    /// LoadingPage在動畫結束後的停留時間
    /// </summary>
    public float m_LoadingDelay;

    [Header("單純黑畫面")]
    public CanvasGroup m_CanvasBlackUI;

    [Header("部曲通關畫面")]
    public CanvasGroup m_CanvasStoryEndUI;


    [SerializeField]
    private GameObject m_reporter;

    /// <summary>
    /// True while a stage entered as a trial runs; a retry keeps it, while a fresh load or a
    /// completed purchase clears it.
    /// </summary>
    public bool IsFreeTrialStage { get; private set; }

    /// <summary>
    /// Scene load operation shared by ILoadMenu, ILoadScene and ILoadOtherScene; each call
    /// overwrites it.
    /// </summary>
    private AsyncOperation asy;

    #region 暫時因應
    public AudioSource themeBGM;

    /// <summary>
    /// Static, so the value is shared by all instances and survives scene loads.
    /// </summary>
    public static int characterDetermination = 0;
    #endregion
    #region 綁定FB Callback處理

    /// <summary>
    /// Set when a purchase succeeds and cleared by OnBindFBCallback; while it and isShowNameUI are
    /// both true, OnBtnBuySuccessLoadScene returns early.
    /// </summary>
    bool isWaitProcess = false;
    bool isShowNameUI = false;
    /// <summary>
    /// Stage to load once the purchase-success panel is confirmed.
    /// </summary>
    int m_BuyStageID;

    #endregion

    /// <summary>
    /// FadeinStartPage raises themeBGM volume over 1 / this value seconds, so the default 3 gives a
    /// third of a second.
    /// </summary>
    public float themeBGMFadeSpeed = 3;

    /// <summary>
    /// Registers this controller with the event manager singleton, then shows the reporter only
    /// when the stored IsShowLog preference is 1; the default of 0 keeps it hidden.
    /// </summary>
    private void Awake()
    {
        MyGameEventManager.s_MyGameEventManager.SetManager(this);
        MyGameEventManager.s_MyGameEventManager.m_Reporter = m_reporter;
        MyGameEventManager.s_MyGameEventManager.m_Reporter.SetActive(PlayerPrefs.GetInt("IsShowLog",0) == 1);
        
    }

    void Update()
    {
        // Escape (also the Android back button) opens a confirm dialog: the localized key 77630 is
        // used when the table has it, otherwise the literal Exit? text, and the app quits only
        // when the dialog returns true.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (MyLocalization.s_LocalizationMap.ContainsKey(77630))
            {
                MsgControlUI.s_MsgControlUI.setMsg("77630", true, (obj) =>{
                    if (obj)
			            Application.Quit();
		            },true,true);
            }else{
                MsgControlUI.s_MsgControlUI.setMsg("Exit?", true, (obj) =>{
                    if (obj)
			            Application.Quit();
		            },true,false);
            }
           
              
        }

    }

    /// <summary>
    /// 設置主選單物件的關聯
    /// </summary>
    /// <param name="menu"></param>
    /// <returns></returns>
    public SceneManagerControl OnSetMenu(MenuUI menu)
    {
        this.m_Menu = menu;
        // Returns this so the call can be chained.
        return this;
    }

    /// <summary>
    /// Records the bought stage and shows the success panel; isWaitProcess stays set until
    /// OnBindFBCallback clears it.
    /// </summary>
    public void OnBuyStageSuccess(int stage)
    {
        m_BuyStageID = stage;
        isWaitProcess = true;
        m_gBuySuccessUI.SetActive(true);
    }

    /// <summary>
    /// Logs whether binding finished, clears the waiting flag either way, then runs the same
    /// confirm step the panel uses; that step returns early if the panel is already closed.
    /// </summary>
    public void OnBindFBCallback(bool isDone)
    {
        if (isDone) {
            MyGameTools.ShowLog("設定暱稱和綁定FB:FB綁定完成");
        } else {
            MyGameTools.ShowLog("設定暱稱和綁定FB：FB未綁定");
        }
        isWaitProcess = false;

        OnBtnBuySuccessLoadScene();
    }

    public void OnBtnBuySuccessLoadScene()
    {
        if (m_gBuySuccessUI.activeInHierarchy == false) return;

        // Holds the load back while the bind is still pending and the name UI is showing.
        if (isWaitProcess == true && isShowNameUI == true) return;

        MyGameTools.ShowLog("購買成功頁=>確認：繼續或載入關卡 >> stageID: " + m_BuyStageID);

        // A purchase made during a trial resumes the running stage and its main UI instead of
        // reloading; otherwise the bought stage loads fresh and not as a trial.
        if (IsFreeTrialStage == true)
        {
            IsFreeTrialStage = false;

            m_GameManager.OnResumeGame();
            m_GameManager.m_MainUI.OnSetActive(true, true);
        }
        else
        {
            OnLoadScene(m_BuyStageID, false);
        }

        m_gBuySuccessUI.SetActive(false);
    }

    /// <summary>
    /// 非同步呼叫回主選單
    /// 資源釋放
    /// 
    /// 主選單調用部曲選擇
    /// </summary>
    public AsyncOperation OnLoadMenuAsync(int story)
    {
        // The pools are closed here and re-enabled in ILoadMenuAsync once the Menu scene has
        // loaded.
        MyPoolSoundManage.m_MyPoolSoundManage.OnCloseAll();
        MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseAll();

        Resources.UnloadUnusedAssets();
        GC.Collect();

        AsyncOperation menuAsy = SceneManager.LoadSceneAsync("Menu");
        // With activation held back, the load stops at 0.9 progress and isDone stays false until
        // the caller, who receives this operation, sets allowSceneActivation to true.
        menuAsy.allowSceneActivation = false;
        PlayerSaveData.s_PlayerData.InGame = false;
        MyGameTools.ShowLog("開始載入主選單");

        StartCoroutine(ILoadMenuAsync(story, menuAsy));

        return menuAsy;
    }

    /// <summary>
    /// Polls once per frame until activation is allowed and the load completes, then re-enables the
    /// pools and, for a non-zero story, asks the new menu to open that story's selection.
    /// </summary>
    IEnumerator ILoadMenuAsync(int story, AsyncOperation menuAsy)
    {
        while (!menuAsy.isDone)
        {
            yield return null;
        }

        MyPoolSoundManage.m_MyPoolSoundManage.PoolEnabled = true;
        MyPoolGameObjectManage.s_MyPoolGameObjectManage.PoolEnabled = true;

        MenuUI menu = GameObject.Find("CanvasMenuUI").GetComponent<MenuUI>();
        // A story of 0 means no selection is opened.
        if (story != 0 && menu != null)
        {
            menu.OnBtnOpenStroy(story);
        }
    }

    /// <summary>
    /// 回主選單
    /// 資源釋放
    /// 
    /// 主選單調用部曲選擇
    /// </summary>
    public void OnLoadMenu(int story = 0)
    {
        MyPoolSoundManage.m_MyPoolSoundManage.OnCloseAll();
        MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseAll();

        // The rest runs in ILoadMenu, which fades in the loading page before anything is unloaded.
        StartCoroutine(ILoadMenu(story));
    }

    IEnumerator ILoadMenu(int story)
    {

        // Waits one frame, then fades in and waits a second so the 0.7 s fade finishes before the
        // unload and load begin.
        yield return null;
        FadeinLoadingPage();
        yield return Yielders.GetWaitForSeconds(1);

        Resources.UnloadUnusedAssets();
        GC.Collect();

        asy = SceneManager.LoadSceneAsync("Menu");
        PlayerSaveData.s_PlayerData.InGame = false;
        MyGameTools.ShowLog("開始載入主選單");

        float Progress = 0;
        while (Progress < 1)
        {
            yield return null;
            // Lerps the shown value toward the load progress, using that progress as the factor,
            // so it moves slowly early and reaches 1 only when the load does; from 0 with progress
            // 0.5 it shows 0.25, or 25%.
            Progress = Mathf.Lerp(Progress, asy.progress, (asy.progress));
            m_LoadingPageText.text = (Progress * 100).ToString("#0") + "%";
        }

        MyPoolSoundManage.m_MyPoolSoundManage.PoolEnabled = true;
        MyPoolGameObjectManage.s_MyPoolGameObjectManage.PoolEnabled = true;


        MenuUI menu = GameObject.Find("CanvasMenuUI").GetComponent<MenuUI>();
        if (story != 0 && menu != null)
        {
            menu.OnBtnOpenStroy(story);
        }

        // The loading page fades out half a second after the menu is asked to open the story.
        yield return Yielders.GetWaitForSeconds(0.5f);
        FadeOutLoadingPage();
    }

    /// <summary>
    /// Retries the current stage: the trial flag is kept and the story card is skipped.
    /// </summary>
    public void ReloadSection(){
        OnLoadScene(true);
    }

    /// <summary>
    /// 重新載入場景全部資源
    /// </summary>
    public void OnLoadScene(bool isRe = false)
    {
        MyPoolSoundManage.m_MyPoolSoundManage.OnCloseAll();
        MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseAll();

        //關卡狀態
        
        int StageID = PlayerSaveData.s_PlayerData.NowChapterID;
        // Both the chapter and the stage ID come from the saved current stage.
        m_NowChapter = StageStaticData.s_StageMap[StageID].Chapter;
        // A reload (a retry) keeps a free trial's limit.
        if (!isRe) IsFreeTrialStage = false;

        StartCoroutine(ILoadScene(StageID, isRe));
    }

    /// <summary>
    /// Saves stageID as the current stage so later retries and To2ndPoint use it, and counts a
    /// trial use before loading when isTrial is set.
    /// </summary>
    public void OnLoadScene(int stageID, bool isTrial = false)
    {
        PlayerSaveData.s_PlayerData.NowChapterID = stageID;
        MyPoolSoundManage.m_MyPoolSoundManage.OnCloseAll();
        MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseAll();

        if(isTrial) {
            PlayerSaveData.s_PlayerData.OnAddStageTrialCount(stageID);
        }

        IsFreeTrialStage = isTrial;

        StartCoroutine(ILoadScene(stageID, false));
    }

    /// <summary>
    /// The percentage runs in two halves: the scene load fills 0–50% and monster emitter setup
    /// fills 50–100%.
    /// </summary>
    public IEnumerator ILoadScene(int stageID, bool isRe)
    {
        // Sound and loading page fade together; the one-second wait lets the 0.5 s sound fade and
        // the 0.7 s page fade finish before unloading.
        OnFadeOutSound();
        FadeinLoadingPage();
        yield return Yielders.GetWaitForSeconds(1);

        string SceneName = StageStaticData.s_StageMap[stageID].Scene;
        Resources.UnloadUnusedAssets();
        GC.Collect();
        
        asy = SceneManager.LoadSceneAsync(SceneName);
        // InGame stays false for the whole load and turns true only at the very end.
        PlayerSaveData.s_PlayerData.InGame = false;
        MyGameTools.ShowLog("開始載入場景:" + SceneName);

        m_LoadingPageText.text = "0%";

        float Progress = 0;
        while (Progress < 1)
        {
            yield return null;
            Progress = Mathf.Lerp(Progress, asy.progress, (asy.progress));
            // Scaled by 50 so the scene load covers only the first half of the bar.
            m_LoadingPageText.text = (Progress * 50).ToString("#0") + "%";
        }

        MyPoolSoundManage.m_MyPoolSoundManage.PoolEnabled = true;
        MyPoolGameObjectManage.s_MyPoolGameObjectManage.PoolEnabled = true;

        //載入GameManager
        yield return StartCoroutine(MyGameTools.GetAssetAsync(SceneName + "_GameManager", SceneName, true, InstantiateGameManager));
        // The game manager is instantiated before the stage prefab; the emitter lookup and OnInit
        // below read m_GameManager.
        yield return null;
        //載入場景1
        yield return StartCoroutine(LoadStage(SceneName, 1));
        yield return null;

        // Runs after the stage prefab exists, because SetSection finds sections by tag in the
        // loaded scene.
        SetSection(stageID);


        yield return null;

        MonsterEmitter[] Emitters = m_GameManager.GetComponentsInChildren<MonsterEmitter>();

        // Each emitter gets an equal share of the second half: with 5 emitters each adds 10, so
        // the text reads 60%, 70%, 80%, 90%, 100%. With none, the loop is skipped and the text
        // jumps to 100%.
        float progressPerEmitter = 50f / Emitters.Length;
        for (int i = 0; i < Emitters.Length; i++)
        {
            Emitters[i].Init();
            // Emitter initialization is spread out, 0.075 s apart.
            yield return Yielders.GetWaitForSeconds(0.075F);
            m_LoadingPageText.text = (((i + 1) * progressPerEmitter + 50).ToString("#0") + "%");
        }

        yield return null;
        m_LoadingPageText.text = ((100.0F).ToString("#0") + "%");

        //遊戲物件初始化
        if (m_GameManager != null)
            m_GameManager.OnInit();

        //開啟部曲介紹
        if (!isRe)
        {
            // Only a fresh load opens the chapter's story card; a retry skips it.
            MyGameEventManager.s_MyGameEventManager.m_MyFungusManager.OpenTalk(TalkType.StoryCard, StageStaticData.s_StageMap[stageID].Chapter);
        }

        yield return Yielders.GetWaitForSeconds(2);
        // The area trigger is switched on only after OnInit, the story card and a two-second wait.
        m_GameManager.m_StageManager.AreaTirgger.SetActive(true);
        MyGameTools.UnLoadAsset();
        OnFadeInSound();
        FadeOutLoadingPage();
        yield return Yielders.GetWaitForSeconds(0.7f);
        // The 0.7 s wait matches the loading page fade-out, so InGame turns true once the page has
        // gone.
        PlayerSaveData.s_PlayerData.InGame = true;
    }

    /// <summary>
    /// 設置任務
    /// </summary>
    /// <param name="stageID"></param>
    public void SetSection(int stageID)
    {
        // The list is rebuilt from scratch on each stage load.
        m_listSection.Clear();
        List<int> questList = new List<int>();
        // The stage's Quest field is a '#'-separated list of integer IDs, so 3#5 gives [3, 5]; a
        // non-numeric entry makes int.Parse throw.
        string[] quests = StageStaticData.s_StageMap[stageID].Quest.Split('#');
        for (int i = 0; i < quests.Length; i++)
        {
            questList.Add(int.Parse(quests[i]));
        }
        MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.OnResetTask(questList);
        // Each tagged section is kept in the list. Section number 1 is left as it is, and the
        // others are hidden until OpenSection reveals them.
        GameObject[] sections = GameObject.FindGameObjectsWithTag("Section");
        foreach (GameObject sectionObject in sections)
        {
            SectionControl section = sectionObject.GetComponent<SectionControl>();
            if (section.m_number != 1)
            {
                section.SetActive(false);
            }

            m_listSection.Add(section);
        }
    }

    /// <summary>
    /// Activates the section after the given number and hides all others, so OpenSection(2) shows
    /// section 3; 0 leaves everything unchanged.
    /// </summary>
    public void OpenSection(int number)
    {
        if (number == 0)
        {
            return;
        }
        for (int i = 0; i < m_listSection.Count; i++)
        {
            
            if (m_listSection[i].m_number == number + 1)
            {
                m_listSection[i].SetActive(true);
            }
            else
            {
                m_listSection[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Moves the player into the current stage's second area; MoonIsTo2nd decides whether Moon
    /// joins there.
    /// </summary>
    public void To2ndPoint(bool MoonIsTo2nd)
    {
        int stageID = PlayerSaveData.s_PlayerData.NowChapterID;
        StartCoroutine(ITo2ndPoint(stageID, MoonIsTo2nd));
    }

    public IEnumerator ITo2ndPoint(int stageID, bool MoonIsTo2nd)
    {
        // The area trigger is off during the swap and comes back on only after the player has been
        // placed.
        m_GameManager.m_StageManager.AreaTirgger.SetActive(false);
        FadeinLoadingPage();
        yield return Yielders.GetWaitForSeconds(1);

        string SceneName = StageStaticData.s_StageMap[stageID].Scene;
        // LoadStage with 2 destroys the first-area instance before instantiating the second.
        yield return StartCoroutine(LoadStage(SceneName, 2));

        yield return Yielders.GetWaitForSeconds(0.5f);
        // Half a second after the new area appears, the player is placed at the stage manager's
        // boss position and rotation.
        m_GameManager.m_CharacterManager.player.transform.position = m_GameManager.m_StageManager.m_trBossPos.position;
        m_GameManager.m_CharacterManager.player.transform.rotation = m_GameManager.m_StageManager.m_trBossPos.rotation;
        if (m_GameManager.m_CharacterManager.Moon != null)
        {
            if (MoonIsTo2nd)
            {
                // OnJoinTeam runs while Moon is inactive, and Moon is activated again afterwards;
                // when MoonIsTo2nd is false, Moon is simply left inactive.
                m_GameManager.m_CharacterManager.Moon.gameObject.SetActive(false);
                m_GameManager.m_CharacterManager.Moon.OnJoinTeam();
                m_GameManager.m_CharacterManager.Moon.gameObject.SetActive(true);
            }
            else
            {
                m_GameManager.m_CharacterManager.Moon.gameObject.SetActive(false);
            }
        }
        m_GameManager.m_StageManager.AreaTirgger.SetActive(true);
        yield return Yielders.GetWaitForSeconds(1);
        FadeOutLoadingPage();
    }

    /// <summary>
    /// Only stage numbers 1 and 2 load anything, and any other number just waits one frame. The
    /// callbacks store the new instance in m_NowStageScene or m_NowBossScene.
    /// </summary>
    public IEnumerator LoadStage(string SceneName, int stageNumber)
    {
        if (stageNumber == 1)
        {
            yield return StartCoroutine(MyGameTools.GetAssetAsync(SceneName + "_Stage01", SceneName, true, InstantiateStage));
        }
        else if (stageNumber == 2)
        {
            if (m_NowStageScene != null)
            {
                Destroy(m_NowStageScene);
            }
        
            yield return StartCoroutine(MyGameTools.GetAssetAsync(SceneName + "_Stage02", SceneName, true, InstantiateBoss));
        }
        yield return null;
    }

    void InstantiateStage(GameObject AssetGo)
    {
        // Placed at the world origin with no rotation, as is the boss area.
        m_NowStageScene = Instantiate(AssetGo, Vector3.zero, Quaternion.identity);
    }

    void InstantiateBoss(GameObject AssetGo)
    {
        m_NowBossScene = Instantiate(AssetGo, Vector3.zero, Quaternion.identity);
    }

    void InstantiateGameManager(GameObject AssetGo)
    {
        GameObject go = Instantiate(AssetGo);
        // Replaces the reference the rest of the load uses.
        m_GameManager = go.GetComponent<GameManagerControl>();
    }

    /// <summary>
    /// 非同步
    /// 其他場景列表:載入Menu/Sandbox用的
    /// 避免資源直接釋放
    /// </summary>
    public void OnLoadOtherScene(string scene)
    {
        MyPoolSoundManage.m_MyPoolSoundManage.OnCloseAll();
        MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseAll();

        StartCoroutine(ILoadOtherScene(scene));
    }

    /// <summary>
    /// Unlike the other loaders, this one never writes to the loading text.
    /// </summary>
    public IEnumerator ILoadOtherScene(string scene)
    {

        FadeinLoadingPage();
        yield return Yielders.GetWaitForSeconds(1);
        Resources.UnloadUnusedAssets();
        GC.Collect();

        asy = SceneManager.LoadSceneAsync(scene);
        PlayerSaveData.s_PlayerData.InGame = false;
        Debug.Log("開始載入場景");

        float Progress = 0;
        while (Progress < 0.9f)
        {
            yield return null;
            // The target is progress minus 0.09, so the value can pass 0.9 only once load progress
            // reaches 0.99; in practice that happens when the load reports 1 and the value jumps
            // to 0.91.
            Progress = Mathf.Lerp(Progress, asy.progress - 0.09f, (asy.progress));
        }

        MyPoolSoundManage.m_MyPoolSoundManage.PoolEnabled = true;
        MyPoolGameObjectManage.s_MyPoolGameObjectManage.PoolEnabled = true;

        // The last step from 0.9 to 1 takes m_LoadingDelay seconds. With a delay of 2, Timer grows
        // by deltaTime / 2 each frame and reaches 1 after about two seconds; a delay of 0 ends it
        // in one frame.
        float Timer = 0.0F;
        while (Progress < 1)
        {
            if (m_LoadingDelay != 0)
            {
                Timer += Time.deltaTime / m_LoadingDelay;
            }
            else
            {
                Timer = 1;
            }
            Progress = Mathf.Lerp(0.9F, 1F, Timer);
            yield return null;
        }

        yield return null;
        FadeOutLoadingPage();
    }

    /// <summary>
    /// 非同步
    /// </summary>
    public AsyncOperation OnLoadOpeningSceneAsync()
    {

        Resources.UnloadUnusedAssets();
        GC.Collect();

        AsyncOperation ao = SceneManager.LoadSceneAsync("OPMV");
        // As in OnLoadMenuAsync, activation is held back until the caller allows it, and the
        // screen is kept awake.
        ao.allowSceneActivation = false;
        PlayerSaveData.s_PlayerData.InGame = false;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        return ao;
    }

    /// <summary>
    /// Fades the global AudioListener volume, which scales all audio, from 1 to 0; when the player
    /// is muted the listener is left untouched.
    /// </summary>
    private void OnFadeOutSound(float time = 0.5f)
    {
        if (PlayerSaveData.s_PlayerData.IsMute)
            return;

        LeanTween.value(gameObject, 1, 0, time).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((obj) =>
        {
            AudioListener.volume = obj;
        });
        MyGameTools.ShowLog("LoadScene: Sound FadeOut");
    }

    /// <summary>
    /// Restores the listener volume from 0 to 1 at the end of ILoadScene, undoing OnFadeOutSound;
    /// it is skipped when muted, as the fade-out is.
    /// </summary>
    private void OnFadeInSound(float time = 0.5f)
    {
        if (PlayerSaveData.s_PlayerData.IsMute)
            return;

        LeanTween.value(gameObject, 0, 1, time).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((obj) =>
        {
            AudioListener.volume = obj;
        });
        MyGameTools.ShowLog("LoadScene: Sound FadeIn");
    }

    #region Page
    public void FadeinStartPage()
    {
        // themeBGM starts silent and rises while the start page canvas fades in over 0.7 s; the
        // page animator is enabled only when that fade completes.
        m_StartPageText.text = "0%";
        m_CanvasStartPageUI.gameObject.SetActive(true);
        themeBGM.volume = 0;
        LeanTween.value(gameObject, 0, 1, 1f / themeBGMFadeSpeed).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((obj) =>
        {
            themeBGM.volume = obj;
        });
        LeanTween.value(gameObject, 0, 1, 0.7f).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((obj) =>
        {
            m_CanvasStartPageUI.alpha = obj;
        }).setOnComplete(() =>
        {
            m_StartPageAnim.enabled = true;
        });
    }

    /// <summary>
    /// Alpha goes to 0, but the canvas object stays active, unlike the black and loading pages.
    /// </summary>
    public void FadeOutStartPage()
    {
        LeanTween.value(gameObject, 1, 0, 0.7f).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((obj) =>
        {
            m_CanvasStartPageUI.alpha = obj;
        }).setOnComplete(() =>
        {
            m_StartPageAnim.enabled = false;
        });
    }

    public void FadeinBlackPage()
    {
        // The black canvas is activated before its 0.25 s fade-in and deactivated only at the end
        // of FadeOutBlackPage.
        m_CanvasBlackUI.gameObject.SetActive(true);
        LeanTween.value(gameObject, 0, 1, 0.25f).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((obj) =>
        {
            m_CanvasBlackUI.alpha = obj;
        });
    }

    public void FadeOutBlackPage()
    {
        LeanTween.value(gameObject, 1, 0, 0.25f).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((obj) =>
        {
            m_CanvasBlackUI.alpha = obj;
        }).setOnComplete(() =>
        {
            m_CanvasBlackUI.gameObject.SetActive(false);
        });
    }

    public void FadeinLoadingPage()
    {
        // Raycast blocking starts at once, so input beneath the page is stopped for the whole
        // fade-in.
        m_CanvasLoadingUI.blocksRaycasts = true;
        m_CanvasLoadingUI.gameObject.SetActive(true);
        LeanTween.value(gameObject, 0, 1, 0.7f).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((obj) =>
        {
            m_CanvasLoadingUI.alpha = obj;
        }).setOnComplete(() =>
        {
            m_LoadingAnim.enabled = true;
        });
    }

    public void FadeOutLoadingPage()
    {
        LeanTween.value(gameObject, 1, 0, 0.7f).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((obj) =>
        {
            m_CanvasLoadingUI.alpha = obj;
        }).setOnComplete(() =>
        {

            // Switched off only when the fade ends, so the page keeps blocking input while it
            // fades out.
            m_LoadingAnim.enabled = false;
            m_CanvasLoadingUI.blocksRaycasts = false;
            m_CanvasLoadingUI.gameObject.SetActive(false);

            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        });
    }

    public void FadeInOutStoryEndPage(bool isFadeIn)
    {
        // The canvas is activated in both directions so a fade-out starts visible; it is
        // deactivated only when a fade-out completes.
        m_CanvasStoryEndUI.gameObject.SetActive(true);

        float init = !isFadeIn ? 1f : 0f;
        float destination = !isFadeIn ? 0f : 1f;

        LeanTween.value(gameObject, init, destination, 0.25f).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((obj) =>
        {
            m_CanvasStoryEndUI.alpha = obj;
        }).setOnComplete(() =>
        {
            if (!isFadeIn)
                m_CanvasStoryEndUI.gameObject.SetActive(false);
        });
    }

    #endregion

    #region Assetbundle

    /// <summary>
    /// 下載進度控制
    /// </summary>
    /// <param name="AssetBundleNameList"></param>
    /// <returns></returns>
    public IEnumerator DownloadAssetBundleProgress(string[] AssetBundleNameList)
    {
        yield return null;

        List<string> assetBundles = new List<string>();

        foreach (string item in AssetBundleNameList)
        {
            // Downloads for every name, with the .assetBundle suffix added, are started before any
            // waiting.
            DownloadManager.Instance.StartDownload(item + ".assetBundle");
            assetBundles.Add(item + ".assetBundle");
        }

        //See if all files scenes is succeed downlaoded.
        bool assetBundleSucceed = false;
        float Progress = 0;
        float max_progres = 100;
        do
        {
            // Repeats each frame until every bundle has a WWW object; download errors are not
            // checked here, unlike in DownloadAssetBundle.
            assetBundleSucceed = true;
            foreach (string item in AssetBundleNameList)
            {
                if (DownloadManager.Instance.GetWWW(item + ".assetBundle") == null)
                {
                    assetBundleSucceed = false;
                }
            }
            float process_of_scenes = DownloadManager.Instance.ProgressOfBundles(assetBundles.ToArray());
            // Uses the same progress-weighted lerp as the scene loaders: from 0 with combined
            // progress 0.4 it shows 16%.
            Progress = Mathf.Lerp(Progress, process_of_scenes, (process_of_scenes));
            m_StartPageText.text = (Progress * max_progres).ToString("#0") + "%";
            yield return null;
        } while (assetBundleSucceed == false);

        Debug.Log("DownloadAsset 完成");
    }

    /// <summary>
    /// 只下載檔案沒有防呆
    /// </summary>
    /// <param name="AssetBundleNameList"></param>
    /// <returns></returns>
    public IEnumerator DownloadAssetBundle(string[] AssetBundleNameList)
    {
        yield return null;

        List<string> assetBundles = new List<string>();

        foreach (string item in AssetBundleNameList)
        {
            DownloadManager.Instance.StartDownload(item + ".assetBundle");
            assetBundles.Add(item + ".assetBundle");
        }

        //See if all files scenes is succeed downlaoded.
        bool assetBundleSucceed = false;

        do
        {
            // A bundle with an error counts as unfinished and shows the network error UI. Polling
            // continues each frame until every bundle has a WWW object with no error, and only
            // then is that UI closed.
            assetBundleSucceed = true;
            foreach (string item in assetBundles)
            {
                if (DownloadManager.Instance.GetWWW(item) == null)
                {
                    assetBundleSucceed = false;
                }
                else
                {
                    if (!string.IsNullOrEmpty(DownloadManager.Instance.GetWWW(item).error))
                    {
                        Debug.LogError(DownloadManager.Instance.GetWWW(item).error);
                       
                        assetBundleSucceed = false;
                     
                        MyAPIManager.s_MyAPIManager.ShowNatErrorUI();
                    }
                }
            }
            yield return null;
        } while (assetBundleSucceed == false);

        yield return null;

        Debug.Log("DownloadAsset 完成");
        MyAPIManager.s_MyAPIManager.CloseNatErrorUI();
    }
    #endregion
}
