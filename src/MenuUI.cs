/*
 * Drives the menu map: it fades the menu canvas in, shows the stage buttons the player has
 * unlocked, and hands a chosen stage to MenuStageInfoUI. Start registers with the scene manager
 * through OnSetMenu, whose returned SceneManagerControl is used for the later scene loads and for
 * the theme music. OpenMenuPage and CloseMenuPage act as a pair: they show or hide the canvas,
 * switch the menu music, toggle the buttons through SetStageButton, and pause or resume the game.
 * The remaining handlers scroll between story sections, open settings, and run test-version-only
 * actions gated by press counters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class MenuUI : MonoBehaviour
{
    #region new...
    public CanvasGroup m_thisCanvasGroup;

    public GameObject m_CloseButton,m_SettingButton;

    #region Map
    public Animator m_MapAnim, m_MapIIAnim;

    public MenuStageInfoUI m_StageInfo;

    public UnityEngine.UI.Button[] m_StageButtonArray;
    public GameObject[] m_StageClearArray;
    public GameObject m_StageClearText, m_StageClearEnd, m_ToStory2Btn, m_ToStory1Btn, m_ToStory3Btn;

    /// <summary>
    /// When a flag is false, OnBtnOpenStroy falls back to an earlier story, and the matching Story
    /// 2 or Story 3 button stays hidden.
    /// </summary>
    [SerializeField]
    private bool isTraitorAvailable, isRevengeAvailable;

    private int m_chapter;
    public int Chapter
    {
        get { return m_chapter; }
    }

    private bool m_isLoadSceneBut;
    public bool IsLoadSceneBut
    {
        get { return m_isLoadSceneBut; }
    }
    #endregion Map

    #endregion new...

    public Text m_version;

    private bool isAllStageFree;
    private FBSociety m_FB;
    private SceneManagerControl m_SceneManager;
    ScrollRect m_stroyScrollview;
    [SerializeField] private Scrollbar m_storyScroll;
    /// <summary>
    /// LeanTween id of the running story scroll, or -1 when no scroll is running.
    /// </summary>
    int m_scrollAction = -1;

    public void Start()
    {
        // The stage panel starts hidden; only OpenStageInfo shows it.
        m_StageInfo.gameObject.SetActive(false);

        #region OpenPage

        if (SceneManager.GetActiveScene().name == "Menu")
        {
            m_CloseButton.SetActive(false);
            float delay = 0.9f;
            // After a 0.9 s delay the canvas fades linearly from 0 to 1 over 0.7 s, then the page
            // opens without auto-opening the stage info and without the close button.
            LeanTween.value(this.gameObject, 0.0f, 1f, 0.7f).setLoopOnce().setEase(LeanTweenType.linear).setDelay(delay).setOnUpdate(
                (float obj) => {
                    m_thisCanvasGroup.alpha = obj;
                }
                ).setOnComplete(() => {
                    OpenMenuPage(false, false);
                });
        }

        #endregion
        m_version.text = "v " + PlayerSaveData.s_PlayerData.Version;
        m_FB = MyAPIManager.s_MyAPIManager.GetComponent<FBSociety>();
        // OpenMenuPage reads m_SceneManager.themeBGM, so this assignment must run before the page
        // opens.
        m_SceneManager = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnSetMenu(this);

        m_MapIIAnim.SetTrigger("Stage_01");
        isAllStageFree = PlayerSaveData.s_PlayerData.IsCompleteStoryI && PlayerSaveData.s_PlayerData.IsEndingI;
    }

    /// <summary>
    /// Same fade as Start but after a 1 s delay, and it then auto-opens the current stage's info.
    /// </summary>
    public void OpenMenuGameComplete()
    {
        m_CloseButton.SetActive(false);
        float delay = 1f;
        LeanTween.value(this.gameObject, 0.0f, 1f, 0.7f).setLoopOnce().setEase(LeanTweenType.linear).setDelay(delay).setOnUpdate(
            (float obj) => {
                m_thisCanvasGroup.alpha = obj;
            }
            ).setOnComplete(() => {
                OpenMenuPage(true, false);
            });
    }

    public void OpenMenuPage(bool isAutoOpenInfo = false, bool isShowCloseBtn = true)
    {
        m_SceneManager.themeBGM.Stop();
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayBMGSound(MyBGM.Destiny_Menu_BGM,true);
        m_thisCanvasGroup.alpha = 1;
        m_thisCanvasGroup.interactable = true;
        m_thisCanvasGroup.blocksRaycasts = true;

        SetStageButton(true);

        if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl != null)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnPauseGame();
        }

        #region debugSettingTest
        if (m_SettingButton != null) { m_SettingButton.SetActive(false); }
        m_CloseButton.SetActive(isShowCloseBtn);
        ClearDataCount = 0;
        TestButtonCount = 0;
        #endregion

        // The canvas stays non-interactable during the wait (0.5 s in the Menu scene, 2.5 s
        // elsewhere). After the wait, the info for Story1ProgressID opens and input is restored.
        if (isAutoOpenInfo)
        {
            m_thisCanvasGroup.interactable = false;
            bool isMenu = SceneManager.GetActiveScene().name == "Menu";
            float delay = isMenu ? 0.5f : 2.5f;
            
            StartCoroutine(MyGameTools.IDelay(delay, () => {

                m_StageInfo.OpenStageInfo(PlayerSaveData.s_PlayerData.Story1ProgressID);
                m_thisCanvasGroup.interactable = true;
            }));
        }
    }

    public void CloseMenuPage()
    {
        // The menu will not close while the stage panel is visible.
        if (m_StageInfo.gameObject.activeInHierarchy)
        { return; }
        MyPoolSoundManage.m_MyPoolSoundManage.OnStopBGM(true);

        m_thisCanvasGroup.alpha = 0;
        m_thisCanvasGroup.interactable = false; 
        m_thisCanvasGroup.blocksRaycasts = false;

        SetStageButton(false);

        #region Resume

        if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl != null)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnResumeGame();
        }

        #endregion Resume
    }

    private void SetStageButton(bool isOn)
    {
        if (isOn)
        {
            // The chapter comes from Story1ProgressID. For example, chapter 3 shows buttons 0 to 2
            // and clear marks 0 to 1. m_StageClearArray needs at least as many entries as the
            // buttons, and index 5 is also used below.
            m_chapter = StageStaticData.s_StageMap[PlayerSaveData.s_PlayerData.Story1ProgressID].Chapter;
            for (int i = 0; i < m_StageButtonArray.Length; i++)
            {
                if (isAllStageFree) { m_StageButtonArray[i].gameObject.SetActive(true); }
                else { m_StageButtonArray[i].gameObject.SetActive(i < m_chapter); }

                m_StageClearArray[i].SetActive(i < m_chapter - 1);
            }

            // Chapter 1 plays Stage_01. A completed story plays CompleteGame and sets clear mark
            // 5. Otherwise the footprint trigger for the previous chapter plays; for example,
            // chapter 3 gives FootPrint_02 and focuses the third button.
            if (m_chapter == 1) 
            {
                m_MapAnim.SetTrigger("Stage_01");
                EventSystem.current.SetSelectedGameObject(m_StageButtonArray[0].gameObject);
            } 
            else if (PlayerSaveData.s_PlayerData.IsCompleteStoryI)
            {
                EventSystem.current.SetSelectedGameObject(m_StageButtonArray[0].gameObject);
                m_MapAnim.SetTrigger("CompleteGame");
                m_StageClearArray[5].SetActive(true);
                if (PlayerSaveData.s_PlayerData.IsEndingI) { m_StageClearEnd.SetActive(true); }
                else { EventSystem.current.SetSelectedGameObject(m_StageClearEnd); }
            }
            else
            {
                m_MapAnim.SetTrigger("FootPrint_0" + (m_chapter-1));
                EventSystem.current.SetSelectedGameObject(m_StageButtonArray[m_chapter - 1].gameObject);
            }
            m_ToStory1Btn.SetActive(PlayerSaveData.s_PlayerData.IsCompleteStoryI||isAllStageFree);
            m_ToStory2Btn.SetActive((PlayerSaveData.s_PlayerData.IsCompleteStoryI || isAllStageFree) && isTraitorAvailable);
            m_ToStory3Btn.SetActive(PlayerSaveData.s_PlayerData.IsCompleteStoryII && isRevengeAvailable);
        }
        else
        {
            // Hides every map control, locks the stage panel's buttons and resets the chapter to
            // 0.
            for (int i = 0; i < m_StageButtonArray.Length; i++)
            {
                m_StageButtonArray[i].gameObject.SetActive(false);
                m_StageClearArray[i].SetActive(false);
            }
            m_ToStory2Btn.SetActive(false);
            m_ToStory1Btn.SetActive(false);
            m_ToStory3Btn.SetActive(false);
            m_CloseButton.SetActive(false);
            m_StageInfo.m_LoadButton.interactable = false;
            m_StageInfo.m_CloseButton.interactable = false;
            m_StageInfo.gameObject.SetActive(false);
            m_chapter = 0;
        }
    }

    public void OnBtnOpenStroy(int story)
    {
        if (!m_thisCanvasGroup.interactable) { return; }
        float from = m_storyScroll.value;
        float to = 0.0f;

        // Story 2 without the traitor flag falls back to 1. Story 3 without the revenge flag falls
        // back to 2 when the traitor flag is set, or to 1 otherwise.
        if (story == 2) { if (!isTraitorAvailable) { story = 1; } }
        else if (story == 3) { if (!isRevengeAvailable) { if (!isTraitorAvailable) { story = 1; } else { story = 2; } } }

        // Story 1 scrolls to 0.0 and story 2 to 0.5. Any higher story that remains, for example
        // story 3 with both flags set, only shows message 77573.
        if (story <= 1) { to = 0.0f; }
        else if (story == 2) { to = 0.5f; }
        else if (story > 2) { MsgControlUI.s_MsgControlUI.setMsg("77573"); return; }


        // A running scroll is cancelled so the new 0.35 s tween starts from the current scrollbar
        // value.
        if (m_scrollAction != -1) { LeanTween.cancel(m_scrollAction); m_scrollAction = -1; }

        m_scrollAction = LeanTween.value(gameObject, from, to, 0.35f).setLoopOnce().setOnUpdate((f) => { m_storyScroll.value = f; }).id;

    }

    #region OnBtnOpenSetting()
    public void OnBtnOpenSetting()
    {
        // While the stage panel is open, CloseMenuPage returns early, but settings still opens.
        CloseMenuPage();
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnBtnOpenSetting();
    }
    #endregion

    #region OnBtnOpenShiya()
    public void OnBtnOpenShiya()
    {
        if (!PlayerSaveData.s_PlayerData.IsTestVersion) { return; }
        m_SceneManager.OnLoadOtherScene("Shiya");
    }
    #endregion

    #region OnBtnClearData()
    int ClearDataCount;
    public void OnBtnClearData()
    {
        if (!PlayerSaveData.s_PlayerData.IsTestVersion) { return; }
        // On the eighth press, a confirmation opens; confirming deletes all PlayerPrefs and
        // reloads the menu with 0. The count resets here and in OpenMenuPage.
        ClearDataCount++;

        if (ClearDataCount > 7)
        {
            MsgControlUI.s_MsgControlUI.setMsg("是否清除玩家記錄？", true, (obj) =>
            {
                if (obj)
                {
                    PlayerPrefs.DeleteAll();
                    m_SceneManager.OnLoadMenu(0);
                }

            }, false, false);
            ClearDataCount = 0;
        }
    }
    #endregion

    int TestButtonCount;
    #region OnBtnOpenSettingButton()
    public void OnBtnOpenSettingButton(GameObject Next)
    {
        if (!PlayerSaveData.s_PlayerData.IsTestVersion) { return; }
        // Each press activates Next, and the fifth press also reveals the setting button.
        Next.SetActive(true);
        TestButtonCount++;

        if (TestButtonCount > 4)
        {
            if (m_SettingButton != null) { m_SettingButton.SetActive(true); }
            TestButtonCount = 0;
        }
    }
    #endregion

    public void OnBtnLoadEndingScene()
    {
        if (!PlayerSaveData.s_PlayerData.IsCompleteStoryI) { return; }

        m_SceneManager.OnLoadOtherScene("EndMV");
        // The 30.5 s delay runs as a coroutine on m_SceneManager rather than on this component.
        m_SceneManager.StartCoroutine(MyGameTools.IDelay(30.5f, () =>
        {
            PlayerSaveData.s_PlayerData.IsEndingI = true;
            m_SceneManager.OnLoadMenu(2);//直接跳轉至選單
        }));

    }
}
