/*
 * Runs a stage's scripted flow in a Unity scene. It aims the camera at the start point, holds back
 * registered triggers until the game starts, and drives the boss reveal. OnShowBossEvent pauses
 * play, hides the main camera, UI and player, and enables the boss-camera object. OnBossAnimEvent
 * or OnBossCameraAnimEvent then fade to black, restore what was hidden, fade back and call
 * OnAfterAnimEvent, which does per-chapter setup once. The shared flags isInDrama, isShowBossEvent
 * and isAfterAnimEventDone gate these steps, so drama dialogues and repeated calls do not redo
 * them. Other members handle save-point reloads, obstacle removal, BGM volume, and objects grouped
 * by area number.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*管理關卡*/
public class StageManagerControl : MonoBehaviour
{
    /// <summary>
    /// Central reference used for pausing and resuming, the main UI, the characters and the scene
    /// loader; nearly every method dereferences it.
    /// </summary>
    public GameManagerControl m_GameManager;
    /// <summary>
    /// The camera follows this point from Awake until OnSetFollowingCamera retargets it;
    /// OnToStartPoint also teleports the player here.
    /// </summary>
    public Transform m_trStartPos;
    public Transform m_trBossPos;
    /// <summary>
    /// Used only by OnToBossPos2, which copies its position and local rotation onto the player.
    /// </summary>
    public Transform m_trSavePointPos;
    /// <summary>
    /// Fixed camera look-at point during the boss reveal; OnSetBossShown replaces it with the boss
    /// transform once a boss is found.
    /// </summary>
    public Transform m_trLookatBossPos;
    /// <summary>
    /// The player is placed here while hidden in OnShowBossEvent, and again after the fade, so it
    /// reappears next to the boss.
    /// </summary>
    public Transform m_trNearBossPos;
    public Transform m_trDemoPos;
    public MyFunctionTrigger m_StartTalkEvent;
    /// <summary>
    /// Can be replaced through OnSetBossTalkEvent and is set to null by OnTriggerResumeGame and
    /// OnTriggerContinuePlay; OnDramaAnimatorStart and OnDramaAnimatorEnd dereference it, so it
    /// must be set again before those run.
    /// </summary>
    public MyFunctionTrigger m_BossTalkEvent;

    public MyFunctionTrigger m_TalkEventSaltooDie;
    public MyFunctionTrigger m_TalkEventShiyaDie;

    [Header("跟隨Camera")]
    public CameraFollow m_camera;
    /// <summary>
    /// Cached when the boss event hides the camera. Camera.main does not return a deactivated
    /// camera, so the fade coroutines reactivate it through this reference.
    /// </summary>
    private Camera m_maincamera;
    [Header("動畫物件(自動播放)")]
    public GameObject m_gShowBossCamera;

    [Header("Boss是否在第二張地形上")]
    [SerializeField]
    private bool isBossAt2ndStage = true;

    [Tooltip("封閉BossStage的路障(含collider)")]
    public GameObject m_gBossStageGate;

    [Header("是否在切換BossCamera時視為Boss出現")]
    [SerializeField]
    private bool isShowBossWhenSwitchCamera;
    [Tooltip("Boss生產器(編關的Boss)")]
    public MonsterEmitter m_BossEmitter;
    /// <summary>
    /// Lazily filled by GetBoss from the emitter's children.
    /// </summary>
    EnemyControl m_StageBoss;
    Transform originLookAtObj;
    float originFOV;
    /// <summary>
    /// Grayscale effect found on, or added to, the main camera on first use by OnMainCameraZoom.
    /// </summary>
    UnityStandardAssets.ImageEffects.Grayscale m_GrayCamera;
    bool isDoZoom;
    bool isNowZoomIn;

    /// <summary>
    /// True from OnTriggerPauseGame until OnTriggerResumeGame or OnTriggerContinuePlay. While it is
    /// set, the fade coroutines leave the player and UI hidden, and OnAfterAnimEvent only ends the
    /// boss talk event.
    /// </summary>
    public bool isInDrama { get; private set; }
    /// <summary>
    /// Set only in OnAfterAnimEvent, so OnShowBossEvent can run again until the after-animation
    /// setup has happened.
    /// </summary>
    bool isShowBossEvent;
    /// <summary>
    /// One-shot guard so the per-chapter setup in OnAfterAnimEvent runs once; it is never reset.
    /// </summary>
    bool isAfterAnimEventDone;

    /// <summary>
    /// Ensures the main BGM is started only once; m_MainBGM keeps the returned source for later
    /// volume changes.
    /// </summary>
    bool isPlayMainBGM;
    AudioSource m_MainBGM;

    /// <summary>
    /// One-shot guard for OnRemoveObstacle; it is never cleared.
    /// </summary>
    bool isRemovingObstacle;

    public MyStageParameter m_StageSetting;

    [SerializeField]
    private GameObject m_DisableObjectWhenSave;

    List<FallControl> m_FallControlList = new List<FallControl>();

    public GameObject AreaTirgger;

    /// <summary>
    /// Triggers registered before the game starts; they are kept inactive until OnGameStart enables
    /// them.
    /// </summary>
    List<GameObject> m_triggerList = new List<GameObject>();

    public bool m_IsBossShown { get; private set; }
    public bool m_IsKeyItemTriggerOn { get; private set; }
    /// <summary>
    /// True only for the S120003 stage type; OnLeaveFireTime checks it.
    /// </summary>
    private bool isFireTimeChapter { get { return (m_StageSetting.m_StageType == MyStageType.S120003); } }

    public List<FallControl> FallControlList { get { return m_FallControlList; } }

    /// <summary>
    /// Maps an area number to the objects toggled together by OpenArea and CloseArea. Lists are
    /// created on the first AddArea for that number and stay in the map even when emptied.
    /// </summary>
    Dictionary<int, List<GameObject>> m_AreaMap = new Dictionary<int, List<GameObject>>();

    public Dictionary<int, List<GameObject>> AreaMap { get { return m_AreaMap; } }

    void Awake()
    {
        m_camera.target = m_trStartPos;
    }

    void Start ()
    {
        if (m_gBossStageGate != null)
        {
            // The boss gate starts hidden and is enabled later by OnSetBossShown or
            // OnCloseStageEntry.
            m_gBossStageGate.SetActive(false);
        }
    }

    public void OnAddTriggerDelay(GameObject trigger)
    {
        // Once the game has started, a trigger is not deferred and keeps its current active state.
        if (m_GameManager.IsGameStart)
        {
            return;
        }

        // Duplicates are ignored, so each trigger is listed once.
        if (m_triggerList.Contains(trigger))
        {
            return;
        }
        m_triggerList.Add(trigger);
        trigger.SetActive(false);
    }

    /// <summary>
    /// 用來讓沒有直接UI Transition功能的TriggerObject被叫出來
    /// </summary>
    public void OnGameStart()
    {
        // Chapter 6 starts its own BGM when play begins.
        if ((int)PlayerSaveData.s_PlayerData.NowChapterID == (int)GameAllStageChapter.Chapter6)
        {
            MyPoolSoundManage.m_MyPoolSoundManage.OnPlayBMGSound(MyBGM.Music_011, false);
        }
        // The list is not cleared, so another call enables every stored trigger again.
        foreach (var trigger in m_triggerList)
        {
            trigger.SetActive(true);
        }
    }

    public void OnSetFollowingCamera()
    {
        m_camera.target = m_GameManager.m_CharacterManager.player.transform;
    }

    public EnemyControl GetBoss()
    {
        // Unity's overloaded null check treats a destroyed boss as null, so a destroyed boss falls
        // through to a fresh lookup.
        if (m_StageBoss != null)
        {
            return m_StageBoss;
        }
        // This can be null before the emitter has summoned anything; OnSetBossShown retries in
        // that case.
        m_StageBoss = m_BossEmitter.GetComponentInChildren<EnemyControl>();
        return m_StageBoss;
    }

    public void OnMainCameraZoom(bool isZoomIn)
    {
        // Camera.main is re-read on each call, so the main camera must be active when this runs.
        m_maincamera = Camera.main;
        if (m_GrayCamera==null)
        {
            m_GrayCamera = m_maincamera.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>();
            if (m_GrayCamera == null)
            {
                m_GrayCamera = m_maincamera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Grayscale>();
            }    
        }
        // Grayscale is enabled exactly when isZoomIn is true.
        m_GrayCamera.enabled = isZoomIn;
    }

    /// <summary>
    /// 利亞斜月離開隊伍
    /// </summary>
    public void OnLeaveMoon(Transform pos = null)
    {
        m_GameManager.m_CharacterManager.Moon.OnLeaveTeam(pos);
    }

    /// <summary>
    /// 顯示發狂變身按鈕
    /// </summary>
    public void OnShowAngerButton()
    {
        m_GameManager.m_MainUI.m_SuperModeBtn.gameObject.SetActive(true);
        m_GameManager.m_MainUI.OnShowAngerTip(true);
    }

    public void OnShowAvatarButton()
    {
        m_GameManager.m_MainUI.m_ChangeAvatarBtn.gameObject.SetActive(true);
        m_GameManager.m_MainUI.m_SwitchAvatarImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// 新手教學時顯示綁定FB與否
    /// </summary>
    public void OnShowMsgBindFB()
    {
        // The prompt is shown only to players whose IsLinkFacebook flag is set and who have no
        // FBUserID yet.
        if (!PlayerSaveData.s_PlayerData.IsLinkFacebook)
        {
            return;
        }
        if (PlayerSaveData.s_PlayerData.FBUserID != string.Empty)
        {
            Debug.Log("已綁定FB, 跳過此步驟");
            return;
        }
        // The callback's bool chooses the branch: true opens the FB flow through the system UI,
        // and false resumes the game.
        MsgControlUI.s_MsgControlUI.setMsg("75028",true, (b) =>
        {
            if (b)
            {
                m_GameManager.m_SystemUI.OnBtnFB();
            }
            else
            {
                m_GameManager.OnResumeGame();
            }
        },true,true);
    }

    public void OnSetKeyItemTrigger(bool isOn)
    {
        // The flag is stored before OnUpdateKeyItemTiming runs, so the game manager reads the new
        // value.
        m_IsKeyItemTriggerOn = isOn;
        m_GameManager.OnUpdateKeyItemTiming();
    }

    public void OnShowAndHideBoss(bool isShow)
    {
        m_StageSetting.m_gMonsters.SetActive(isShow);
    }

    public void OnShowBossEvent()
    {
        if (isShowBossEvent)
        {
            return;
        }
        // The camera is cached before it is deactivated, because Camera.main cannot find it once
        // it is inactive.
        m_GameManager.OnPauseGame();
        m_maincamera = Camera.main;
        m_maincamera.gameObject.SetActive(false);
        m_GameManager.m_MainUI.gameObject.SetActive(false);

        {
            //  boss出現時，角色移至 //Editor/boss_pos/Point
            m_GameManager.m_CharacterManager.player.gameObject.SetActive(false);
            // The player is moved while inactive, so it appears at the new spot when the fade
            // coroutines reactivate it.
            m_GameManager.m_CharacterManager.player.transform.position = m_trNearBossPos.position;
            m_GameManager.m_CharacterManager.player.transform.rotation = m_trNearBossPos.rotation;
        }
        // 把越接近boss越多的怪物藏起來
        if (m_StageSetting.m_gMonsters != null)
        {
            m_StageSetting.m_gMonsters.SetActive(false);
        }
        if (m_StageSetting.m_gFakeBoss != null)
        {
            m_StageSetting.m_gFakeBoss.SetActive(false);
        }
        m_gShowBossCamera.SetActive(true);
    }

    /// <summary>
    /// Boss出現的鏡頭
    /// </summary>
    public void OnSwitchBossCamera()
    {
        // Starts the boss BGM and camera mode, then looks at the fixed point rather than setting a
        // follow target.
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayBMGSound(MyBGM.Destiny_Boss_BGM, false);
        m_camera.OnSetBossCamera();
        //  設定camera lookat boss

        m_camera.lookat = m_trLookatBossPos;//不設target的原因在於LookatTarget設定為boss
        if (m_StageSetting.m_gAnimTrigger!=null)
        {
            m_StageSetting.m_gAnimTrigger.SetActive(true);
        }
        //切換時是否顯示HP
        if (isShowBossWhenSwitchCamera)
        {
            // Shows the HP bar and closes the gate through OnSetBossShown; otherwise only the gate
            // is closed.
            OnSetBossShown();
        }
        //非前綴八王公關卡都是AnimTrigger 觸發鏡頭切換 而不是以 被kill 為觸發條件
        else
        {
            OnCloseStageEntry();
        }
    }

    public void OnBossCameraAnimEvent()
    {
        // Unity's overloaded == makes a destroyed component equal null, so this stops
        // StartCoroutine from being called on a destroyed object.
        if (this == null)
        {//因為boss若死亡會destory() gameObject 所以就不要啟動讓他報錯了
            return;
        }
        StartCoroutine(ieBossCameraAnimEvent());
    }
    public void OnBossAnimEvent()
    {
        if (this == null)
        {//因為boss若死亡會destory() gameObject 所以就不要啟動讓他報錯了
            return;
        }
        StartCoroutine(ieBossAnimEvent());
    }

    /// <summary>
    /// Fades in (0.7 s), restores the player, UI and monsters unless a drama is running, and
    /// notifies BOSS_ANIM_NOTIFY. It then fades out, waits one frame and runs the after-animation
    /// setup. Unlike ieBossCameraAnimEvent, it neither switches the camera or BGM nor calls
    /// OnSetBossShown.
    /// </summary>
    IEnumerator ieBossAnimEvent()
    {
        yield return ieFadeInBlack();
        if (!isInDrama)
        {
            m_GameManager.m_MainUI.gameObject.SetActive(true);
            m_GameManager.m_CharacterManager.player.gameObject.SetActive(true);
            m_GameManager.m_CharacterManager.player.transform.position = m_trNearBossPos.position;
            m_GameManager.m_CharacterManager.player.transform.rotation = m_trNearBossPos.rotation;
            if (m_StageSetting.m_gMonsters != null)
            {
                m_StageSetting.m_gMonsters.SetActive(true);
            }
        }
        if (m_gShowBossCamera != null)
        {
            m_gShowBossCamera.SetActive(false);
        }
        if (m_maincamera != null)
        {
            m_maincamera.gameObject.SetActive(true);
        }

        MyGameEventManager.s_MyGameEventManager.NotifyTriggerEvent(MyGameEventManager.EventType.BOSS_ANIM_NOTIFY);

        // The callback runs at the start of the fade-out, so play resumes while the cover is still
        // fading.
        yield return ieFadeOutBlack(() => 
        {
            if (isInDrama)
            {
                return;
            }
            m_GameManager.OnResumeGame();
            m_GameManager.m_MainUI.OnSetActive(true, true);
        });
        yield return null;
        OnAfterAnimEvent();
        m_GameManager.OnUpdateKeyItemTiming();
        
    }

    IEnumerator ieBossCameraAnimEvent()
    {
        yield return ieFadeInBlack();
        if (!isInDrama)
        {
            m_GameManager.m_MainUI.gameObject.SetActive(true);
            m_GameManager.m_CharacterManager.player.gameObject.SetActive(true);
            m_GameManager.m_CharacterManager.player.transform.position = m_trNearBossPos.position;
            m_GameManager.m_CharacterManager.player.transform.rotation = m_trNearBossPos.rotation;
            if (m_StageSetting.m_gMonsters != null)
            {
                m_StageSetting.m_gMonsters.SetActive(true);
            }
        }
        if (m_gShowBossCamera != null)
        {
            m_gShowBossCamera.SetActive(false);
        }
        if (m_maincamera != null)
        {
            m_maincamera.gameObject.SetActive(true);
        }

        MyGameEventManager.s_MyGameEventManager.NotifyTriggerEvent(MyGameEventManager.EventType.BOSS_ANIM_NOTIFY);

        // The boss camera and BGM are applied while the screen is black, so the switch is hidden.
        m_camera.OnSetBossCamera();
        //  BGM開始換成Boss戰了
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayBMGSound(MyBGM.Destiny_Boss_BGM, false);

        yield return ieFadeOutBlack(() => 
        {
            if (isInDrama)
            {
                return;
            }
            m_GameManager.OnResumeGame();
            m_GameManager.m_MainUI.OnSetActive(true, true);
        });
        // Set after play resumes; OnSetBossShown, two lines later, overrides it with the boss
        // transform if one is found.
        m_camera.lookat = m_trLookatBossPos;


        yield return null;
        OnSetBossShown();
        OnAfterAnimEvent();
        m_GameManager.OnUpdateKeyItemTiming();
    }

    /// <summary>
    /// The alpha goes from 0 to 1 over 0.5 s, and the wait is 0.7 s, so the cover is opaque before
    /// the caller continues; blocksRaycasts blocks UI input behind it.
    /// </summary>
    IEnumerator ieFadeInBlack()
    {
        CanvasGroup cover = m_GameManager.m_SceneManager.m_CanvasBlackUI;
        cover.gameObject.SetActive(true);
        cover.blocksRaycasts = true;
        LeanTween.value(gameObject, 0, 1, 0.5f).setLoopOnce().setEase(LeanTweenType.linear)
                .setOnUpdate((float alpha) =>
                {
                    cover.alpha = alpha;
                });
        yield return new WaitForSeconds(0.7f);
    }

    IEnumerator ieFadeOutBlack(Action callback)
    {
        // The callback runs before the tween starts. The caller waits only 0.3 s of the 0.5 s
        // fade, and the cover is deactivated and stops blocking input only when the tween
        // completes.
        callback();
        CanvasGroup cover = m_GameManager.m_SceneManager.m_CanvasBlackUI;
        LeanTween.value(gameObject, 1, 0, 0.5f).setLoopOnce().setEase(LeanTweenType.linear)
                .setOnUpdate((float alpha) =>
                {
                    cover.alpha = alpha;
                })
                .setOnComplete(() =>
                {
                    cover.blocksRaycasts = false;
                    cover.gameObject.SetActive(false);
                });
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Black in, then out; the caller's callback runs about 0.7 s after the start.
    /// </summary>
    IEnumerator ieFadeInOutBlack(Action callback)
    {
        yield return ieFadeInBlack();
        yield return ieFadeOutBlack(callback);
    }

    public void OnFadeInOutBlack(Action callback)
    {
        StartCoroutine(ieFadeInOutBlack(callback));
    }


    /// <summary>
    /// During a drama this only ends the current talk event, and it does not consume the one-shot
    /// flag.
    /// </summary>
    public void OnAfterAnimEvent()
    {
        if (isInDrama)
        {
            m_BossTalkEvent.OnEventEnd();
            return;
        }
        if (isAfterAnimEventDone)
        {
            return;
        }

        isAfterAnimEventDone = true;

        // Marks the reveal as done, so later OnShowBossEvent calls return at once.
        isShowBossEvent = true;

        switch ((int)PlayerSaveData.s_PlayerData.NowChapterID)
        {
            // Chapter 1 only attaches the HP bar and closes the gate.
            case (int)GameAllStageChapter.Chapter1:
                OnSetBossShown();
                break;
            case (int)GameAllStageChapter.Chapter2:
                {
                    if (m_StageSetting.m_EventTrigger!=null)
                    {
                        m_StageSetting.m_EventTrigger.SetActive(true);
                    }
                    OnSummonBoss();
                    OnSetBossShown();
                    m_StageSetting.m_gEffect.SetActive(true);
                }
                break;
            case (int)GameAllStageChapter.Chapter3:
                {
                    // Chapter 3 restores the monsters and summons the boss, but neither shows the
                    // HP bar nor closes the gate here.
                    m_StageSetting.m_gMonsters.SetActive(true);
                    OnSummonBoss();
                }
                break;
            case (int)GameAllStageChapter.Chapter4:
                {
                    // Starts the main BGM if it is not already playing, then raises its volume by
                    // up to 0.25, capped at 0.5.
                    OnSoundMainBGM();

                    OnTriggerVolumeUpMainBGM(null);

                    m_StageSetting.m_gDeadShiya.SetActive(false);
                    m_StageSetting.m_gDeadSaltoo.SetActive(false);
                    m_StageSetting.m_gDeadShiya.SetActive(false);
                    if (m_GameManager.m_CharacterManager.player.m_chTag == CharacterManagerControl.CharacterTag.Shiya)
                    {
                        m_GameManager.m_MainUI.OnChangeAvatar(true);
                    }
                    m_GameManager.m_CharacterManager.OnSaltooUpgrade();
                    // The fake boss is hidden before OnSetBossShown, because that method picks the
                    // fake boss while it is active; hiding it makes the HP bar track the summoned
                    // one.
                    m_StageSetting.m_gFakeBoss.SetActive(false);
                    OnSummonBoss();
                    OnSetBossShown();
                    OnTriggerShiyaLeave(null);
                    // Three passes, each adding a life only while GameLife is below 3; for
                    // example, GameLife 1 gets calls on the first two passes and none on the
                    // third.
                    for (int i = 0; i < 3; i++)
                    {
                        if (m_GameManager.GameLife < 3)
                        {
                            m_GameManager.OnAddGameLife(true);
                        }
                    }
                    m_GameManager.OnContinue();
                    OnTriggerContinuePlay(null);
                }
                break;
            case (int)GameAllStageChapter.Chapter5:
                {
                    OnSummonBoss();
                    OnSetBossShown();
                }
                break;
            case (int)GameAllStageChapter.Chapter6:
                {
                    // Chapter 6 only shows the key item UI.
                    m_GameManager.m_MainUI.OnShowKeyItem(true);
                }
                break;
            default:
                break;
        }

    }

    void OnSoundMainBGM()
    {
        if (isPlayMainBGM)
        {
            return;
        }
        isPlayMainBGM = true;
        // The returned AudioSource is kept so OnTriggerVolumeUpMainBGM can adjust it.
        m_MainBGM = MyPoolSoundManage.m_MyPoolSoundManage.OnPlayBMGSound(MyBGM.Destiny_Main_BGM, false);
    }

    public void OnSetBossTalkEvent(MyFunctionTrigger talkEvent)
    {
        m_BossTalkEvent = talkEvent;
    }

    public void OnNotifyBossAnimEvent(MyFunctionTrigger arg)
    {
        MyGameEventManager.s_MyGameEventManager.NotifyTriggerEvent(MyGameEventManager.EventType.BOSS_ANIM_NOTIFY);
    }

    /// <summary>
    /// Boss死亡時在暫停遊戲並關閉UI之前，會先觸發一次此function
    /// </summary>
    /// <param name="script"></param>
    public void OnTriggerPauseGame(MyFunctionTrigger script)
    {
        // isInDrama is set first, so a fade coroutine finishing later keeps the player and UI
        // hidden.
        isInDrama = true;
        m_GameManager.OnPauseGame();
        m_GameManager.m_MainUI.OnSetActive(false, true);
    }

    /// <summary>
    /// Boss被打死，對話後會觸發一次此function
    /// </summary>
    /// <param name="script"></param>
    public void OnTriggerResumeGame(MyFunctionTrigger script)
    {
        isInDrama = false;
        // Cleared here, so a later OnDramaAnimatorStart needs OnSetBossTalkEvent to be called
        // first.
        m_BossTalkEvent = null;
        m_GameManager.OnResumeGame();
        m_GameManager.m_MainUI.OnSetActive(true, true);
    }

    public void OnTriggerEnablePlayer(MyFunctionTrigger script)
    {
        m_GameManager.m_CharacterManager.player.gameObject.SetActive(true);
    }

    public void OnTriggerDisablePlayer(MyFunctionTrigger script)
    {
        m_GameManager.m_CharacterManager.player.gameObject.SetActive(false);
    }

    public void OnTriggerContinuePlay(MyFunctionTrigger script)
    {
        isInDrama = false;
        m_BossTalkEvent = null;
        // Same as OnTriggerResumeGame, plus OnContinue before resuming.
        m_GameManager.OnContinue();
        m_GameManager.OnResumeGame();
        m_GameManager.m_MainUI.OnSetActive(true, true);
    }

    public void OnTriggerPlayMainBGM(MyFunctionTrigger script)
    {
        OnSoundMainBGM();
    }

    public void OnTriggerVolumeUpMainBGM(MyFunctionTrigger script)
    {
        // There is nothing to raise if the main BGM was never started.
        if (m_MainBGM==null)
        {
            return;
        }
        if (m_MainBGM.volume>0.5f)
        {
            return;
        }
        // Tweens the volume up by 0.25 over 1 s, clamped at 0.5. For example, 0.1 ends at 0.35,
        // and 0.4 stops at 0.5 instead of 0.65; above 0.5, nothing changes.
        LeanTween.value(gameObject, m_MainBGM.volume, m_MainBGM.volume+0.25f, 1).setLoopOnce().setEase(LeanTweenType.linear)
            .setOnUpdate((float f)=>
            {
                if (f>0.5f)
                {
                    f= 0.5f;
                }
                m_MainBGM.volume = f;
            });
    }

    public void OnTriggerShiyaLeave(MyFunctionTrigger script)
    {
        // Locks role switching and hides the avatar switch image.
        m_GameManager.m_MainUI.OnFreezeChangeRole(true, 0);
        m_GameManager.m_MainUI.m_SwitchAvatarImage.gameObject.SetActive(false);
    }

    public void OnTriggerBossTalkEnd(MyFunctionTrigger script)
    {
        MyGameTools.ShowLog("todo:打完Boss對話完的程序");
    }

    public void OnDramaAnimatorStart()
    {
        // Goes through OnTriggerPauseGame so isInDrama is set before the talk event starts.
        OnTriggerPauseGame(m_BossTalkEvent);
        m_BossTalkEvent.OnStartTriggerEvent();
    }

    public void OnDramaAnimatorEnd()
    {
        MyGameTools.ShowLog("Animator Done: " + m_BossTalkEvent.name);
        m_BossTalkEvent.OnEventEnd();
    }

    public void OnTriggerKillAllEnemy(MyFunctionTrigger script)
    {
        // Creates the KillAll weapon set owned by the player and starts every weapon returned.
        List<Weapon> weaponList = Weapon.CreateWeapon((int)WeaponStaticData.WeaponID.KillAll_atk00,
                                                      m_GameManager.m_CharacterManager.player,
                                                      null, m_GameManager.m_CharacterManager.player.gameObject,
                                                      false);
        for (int i = 0; i < weaponList.Count; i++)
        {
            weaponList[i].StartWeapon();
        }
    }

    public void OnTriggerDisableUI(MyFunctionTrigger script)
    {
        OnSetActiveUI(false);
        // The dead UI is also hidden; OnTriggerEnableUI does not re-enable it.
        m_GameManager.m_gDeadUI.SetActive(false);
    }

    public void OnTriggerEnableUI(MyFunctionTrigger script)
    {
        OnSetActiveUI(true);
    }

    private void OnSetActiveUI(bool isOn)
    {
        //宣告找Boss血條的人不同
        m_GameManager.m_MainUI.transform.parent.gameObject.SetActive(isOn);
    }

    public void OnSetBossShown()
    {
        EnemyControl boss = GetBoss();
        // In chapter 4, while the fake boss is active in the hierarchy, the HP bar tracks the fake
        // boss.
        if ((int)PlayerSaveData.s_PlayerData.NowChapterID==(int)GameAllStageChapter.Chapter4 && m_StageSetting.m_gFakeBoss.activeInHierarchy)
        {
            boss = m_StageSetting.m_gFakeBoss.GetComponentInChildren<EnemyControl>();
        }
        if (boss==null)
        {
            // Retries every 0.1 s until a boss exists. The gate step below still runs on each
            // attempt.
            StartCoroutine(MyGameTools.IDelay(0.1f, OnSetBossShown));
        }
        else
        {
            m_IsBossShown = true;
            m_GameManager.m_MainUI.m_BossHpInfo.Init(boss,true);
            if ((int)PlayerSaveData.s_PlayerData.NowChapterID==(int)GameAllStageChapter.Chapter4)
            {
                // Chapter 4 saves the remaining lives and locks role switching when the boss
                // appears.
                m_GameManager.OnSaveRemainLife();
                m_GameManager.m_MainUI.OnFreezeChangeRole(true, 75024);
            }
            m_camera.lookat = boss.transform;
        }
        // With no gate assigned, only a warning is logged.
        if (m_gBossStageGate == null)
        {
            MyGameTools.ShowLog("Warn:: 沒有設定Boss關卡的氣牆");
            return;
        }
        m_gBossStageGate.SetActive(true);
    }

    public void OnCloseStageEntry()
    {
        // Chapter 5 has no gate to close.
        if ((int)PlayerSaveData.s_PlayerData.NowChapterID==(int)GameAllStageChapter.Chapter5)
        {//關136此沒有關卡氣牆
            return;
        }
        // Requires m_gBossStageGate to be assigned for every chapter other than chapter 5.
        m_gBossStageGate.SetActive(true);
    }

    private void OnSummonBoss()
    {
        if (m_BossEmitter != null)
        {
            m_BossEmitter.OnSummon();
        }
    }

    public void OnRemoveObstacle()
    {
        // The flag is set right after StartCoroutine and is never cleared, so the obstacle is
        // removed once per stage.
        if (isRemovingObstacle)
        {
            return;
        }
        StartCoroutine(ieRemoveObstacle());
        isRemovingObstacle = true;
    }

    IEnumerator ieRemoveObstacle()
    {
        // Stops the particles and plays the Close trigger. After 1.5 s it deactivates the object
        // holding the first BoxCollider found, so the path opens once the animation has had time
        // to play.
        var particles = m_StageSetting.m_gObstacle.GetComponentsInChildren<ParticleSystem>();
        foreach (var item in particles)
        {
            item.Stop();
        }
        var anim = m_StageSetting.m_gObstacle.GetComponentInChildren<Animator>();
        if (anim!=null)
        {
            anim.SetTrigger("Close");
        }
        yield return new WaitForSeconds(1.5f);
        m_StageSetting.m_gObstacle.GetComponentInChildren<BoxCollider>().gameObject.SetActive(false);
    }

    public void OnToStartPoint()
    {
        m_GameManager.m_CharacterManager.player.transform.position = m_trStartPos.position;
        m_GameManager.m_CharacterManager.player.transform.rotation = m_trStartPos.rotation;
    }

    /// <summary>
    /// 取消存點讀檔(122級特殊)
    /// </summary>
    public void OnToSavePoint()
    {
        StartCoroutine(ieToSavePoint());
    }

    /// <summary>
    /// Hides the scene behind the loading page, optionally reloads the stage, and restores the
    /// saved position and UI. It then waits the loading delay before re-enabling the area trigger,
    /// and fades out before enabling the key item trigger.
    /// </summary>
    IEnumerator ieToSavePoint()
    {

        // The area trigger stays off while the player is relocated and is turned back on only
        // after the loading delay.
        m_GameManager.m_StageManager.AreaTirgger.SetActive(false);
        m_GameManager.m_SceneManager.FadeinLoadingPage();
        if (m_DisableObjectWhenSave != null)
        {
            m_DisableObjectWhenSave.SetActive(false);
        }
        yield return Yielders.GetWaitForSeconds( 0.7f);
        // The scene name comes from the stage map entry of the current chapter.
        string SceneName = StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Scene;
        
        if (isBossAt2ndStage)//解決123級存點重複輸入首都的bug
            yield return StartCoroutine(m_GameManager.m_SceneManager.LoadStage(SceneName,2));

       
        m_GameManager.m_CharacterManager.player.transform.position = PlayerSaveData.s_PlayerData.NowChapPositionSaved;
        // The saved rotation is stored as Euler angles and applied as a local rotation.
        m_GameManager.m_CharacterManager.player.transform.localRotation = Quaternion.Euler(PlayerSaveData.s_PlayerData.NowChapRotationSaved);


        if (m_GameManager.m_CharacterManager.Moon != null)
        {
            m_GameManager.m_CharacterManager.Moon.gameObject.SetActive(false);
        }
        m_GameManager.m_MainUI.m_SuperModeBtn.gameObject.SetActive(true);
        // The avatar button and image are shown only when the stage's Chapter value is above 1;
        // Chapter 1 hides them.
        m_GameManager.m_MainUI.m_ChangeAvatarBtn.gameObject.SetActive(StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Chapter > 1);
        m_GameManager.m_MainUI.m_SwitchAvatarImage.gameObject.SetActive(StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Chapter > 1);
        // Shiya's departure is reapplied only when chapter 4 has a save and is the current
        // chapter.
        if (PlayerSaveData.s_PlayerData.GetChapterSaved((int)GameAllStageChapter.Chapter4) && (int)PlayerSaveData.s_PlayerData.NowChapterID==(int)GameAllStageChapter.Chapter4)
        {
            OnTriggerShiyaLeave(null);
        }
        yield return Yielders.GetWaitForSeconds( m_GameManager.m_SceneManager.m_LoadingDelay);
        m_GameManager.m_StageManager.AreaTirgger.SetActive(true);
        yield return Yielders.GetWaitForSeconds( 1f);
        m_GameManager.m_SceneManager.FadeOutLoadingPage();
        yield return Yielders.GetWaitForSeconds( 0.7f);
        if (m_StageSetting.m_gKeyItemTrigger!=null)
        {
            m_StageSetting.m_gKeyItemTrigger.SetActive(true);
        }
    }

    public void OnToBossPos2()
    {
        m_GameManager.m_CharacterManager.player.transform.position = m_trSavePointPos.position;
        m_GameManager.m_CharacterManager.player.transform.localRotation = m_trSavePointPos.localRotation;
    }

    //s120003//

    public void OnStartFireTime()
    {
        // Each of these characters needs a child named Pointlight_120003, because Find returns
        // null and .gameObject would throw.
        m_GameManager.m_CharacterManager.Saltoo.transform.Find("Pointlight_120003").gameObject.SetActive(true);
        m_GameManager.m_CharacterManager.Shiya.transform.Find("Pointlight_120003").gameObject.SetActive(true);

        MyGameTools.ShowLog("進入密室，開始火把時間");
    }

    public void OnEndFireTime()
    {    
        m_GameManager.m_CharacterManager.Saltoo.transform.Find("Pointlight_120003").gameObject.SetActive(false);
        m_GameManager.m_CharacterManager.Shiya.transform.Find("Pointlight_120003").gameObject.SetActive(false);
     

    }

    public void OnLeaveFireTime()
    {
        // Turns the lights off only in the S120003 stage; OnEndFireTime turns them off without
        // this check.
        if (!isFireTimeChapter)
        {
            return;
        }
        m_GameManager.m_CharacterManager.Saltoo.transform.Find("Pointlight_120003").gameObject.SetActive(false);
        m_GameManager.m_CharacterManager.Shiya.transform.Find("Pointlight_120003").gameObject.SetActive(false);
        MyGameTools.ShowLog("通過密室，結束火把時間");
    }

    public void AddFallControl(FallControl fall)
    {
        // No duplicate check; the same FallControl can be added twice.
        m_FallControlList.Add(fall);
    }

    public void AddArea(int number, GameObject go)
    {
        // Appends to the existing list for this number, or creates the list on first use.
        if (m_AreaMap.ContainsKey(number))
        {
            var list = m_AreaMap[number];
            list.Add(go);
        }
        else
        {
            var list = new List<GameObject>();
            list.Add(go);
            m_AreaMap.Add(number, list);
        }
    }

    public void RemoveArea(int number, GameObject go)
    {
        // An unknown number is ignored; an emptied list stays in the map.
        if (!m_AreaMap.ContainsKey(number))
        {
            return;
        }
        var list = m_AreaMap[number];
        list.Remove(go);
    }

    public void OpenArea(int number)
    {
        if (!m_AreaMap.ContainsKey(number))
        {
            return;
        }
        var list = m_AreaMap[number];
        foreach (GameObject go in list)
        {
            // Destroyed entries compare equal to null under Unity's overload and are skipped.
            if (go != null)
            {
                go.SetActive(true);
            }
        }
    }

    public void CloseArea(int number)
    {
        if (!m_AreaMap.ContainsKey(number))
        {
            return;
        }
        var list = m_AreaMap[number];
        foreach (GameObject go in list)
        {
            if (go != null)
            {
                go.SetActive(false);
            }
        }
    }


    /// <summary>
    /// 紫靛獲得稱號時，有個小動畫
    /// </summary>
    public IEnumerator ShiyaStage02Animation()
    {
        // Must be run with StartCoroutine. It pauses play, hides the UI, plays the animation
        // object for 5.5 s, and swaps to the other avatar. Moon leaves and is hidden, Shiya's
        // appearance skill is triggered, and play resumes.
        m_GameManager.OnPauseGame();
        m_GameManager.m_MainUI.OnSetActive(false, true);
       

        m_StageSetting.shiyaAnimation.SetActive(true);
        yield return new WaitForSeconds(5.5f);
        m_StageSetting.shiyaAnimation.SetActive(false);

        m_GameManager.m_MainUI.OnChangeAvatar(true);

        if (m_GameManager.m_CharacterManager.Moon != null)
        {
            m_GameManager.m_CharacterManager.Moon.OnLeaveTeam();
        }

        if (m_GameManager.m_CharacterManager.Moon != null)
        {
            m_GameManager.m_CharacterManager.Moon.gameObject.SetActive(false);
        }
        m_GameManager.m_CharacterManager.ShiyaAppearanceSkill((int)WeaponStaticData.WeaponID.NormalAtkOfMoon3, 8);

        m_GameManager.OnResumeGame();
        m_GameManager.m_MainUI.OnSetActive(true, true);
    }

    public void TestDamage()
    {
        (m_GameManager.m_CharacterManager.player as CharacterControl).TestDamage(500);
    }

    public void TestAddKeyItem()
    {
        // Looks up the current stage's key item and adds one only if the item table knows that ID.
        int keyItem = StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].KeyItemID;
        if (GameItemStaticDate.s_GameItemMap.ContainsKey(keyItem))
        {
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(keyItem, 1, false);
        }
    }
}
