/*
 * Runs one scripted stage event when the player enters this object's trigger collider, or when
 * other code calls Trigger directly. Start caches the scene and Fungus managers from the
 * MyGameEventManager singleton. OnTriggerEnter filters by trigger mode, game-start state and the
 * Player tag, then calls Trigger. Trigger spends one count and dispatches on
 * MyGameEventParameter.MyGameEventType to a coroutine or handler. Dialogue handlers optionally
 * pause, open a talk, wait for it to end and resume, and most handlers finish by activating every
 * non-null ObjectList entry. After dispatch, a spent box is destroyed or kept depending on its
 * event type and mode.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Fungus;
using UnityEngine;
using System.Collections;

public class MyGameEventTirgger : MonoBehaviour
{
    private SceneManagerControl m_SceneManagerControl;
    private MyFungusManager m_MyFungusManager;

    /// <summary>
    /// Per-instance settings filled in the Inspector; its TirggerNumber is decremented on every
    /// Trigger call and decides when the box counts as spent.
    /// </summary>
    public MyGameEventParameter m_MyGameEventParameter;
    /// <summary>
    /// Optional sibling component: it receives OnStartTriggerEvent for CallFunction events and
    /// OnEventEnd from every ResumeGame call.
    /// </summary>
    private MyFunctionTrigger m_FuncTrigger;

	// Use this for initialization
	void Start ()
    {
        // GetComponent gives null when no MyFunctionTrigger sits on this object, and both uses
        // below check for that.
        m_FuncTrigger = GetComponent<MyFunctionTrigger>();
        this.m_SceneManagerControl = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl;
        this.m_MyFungusManager = MyGameEventManager.s_MyGameEventManager.m_MyFungusManager;

        // OnTriggerEnter ignores this mode, so each listed emitter is handed this trigger instead;
        // the event can only start through the public Trigger method.
        if (this.m_MyGameEventParameter.TriggerMode == MyGameTriggerMode.MonsterEmitterClear)
        {
            //重新綁定觸發器
            for (int a = 0; a < this.m_MyGameEventParameter.EmitterList.Length; a++)
            {
                this.m_MyGameEventParameter.EmitterList[a].SetEventTirgger(this);
            }
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        // Re-reads the scene manager from the singleton while the field is still null, so the
        // checks below do not dereference a null field.
        if (this.m_SceneManagerControl == null)
        {
            this.m_SceneManagerControl = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl;
        }
        
        // MonsterEmitterClear and DramaTrigger modes ignore collisions entirely and are started
        // only by calling Trigger.
        if(this.m_MyGameEventParameter.TriggerMode == MyGameTriggerMode.MonsterEmitterClear)
        {
            return ;
        }

        if (this.m_MyGameEventParameter.TriggerMode == MyGameTriggerMode.DramaTrigger)
        {
            return;
        }

        // Before the game starts, any entering collider, with the Player tag not yet checked,
        // passes this object to the stage manager's OnAddTriggerDelay, and nothing more happens
        // here.
        if (!this.m_SceneManagerControl.m_GameManager.IsGameStart)
        {
            this.m_SceneManagerControl.m_GameManager.m_StageManager.OnAddTriggerDelay(this.gameObject);
            return ;
        }
        
        if (col.CompareTag("Player"))
        {
            this.Trigger();
        }
    }

    /// <summary>
    /// The count is decremented first, so every branch and the tail check see the remaining value:
    /// with the default of 1, the first call leaves 0. Coroutines start on the scene manager, not
    /// on this component, so they keep running when the tail destroys this object in the same call.
    /// </summary>
    public void Trigger()
    {
        this.m_MyGameEventParameter.TirggerNumber--;
        switch (this.m_MyGameEventParameter.MyGameEventType)
        {
            case MyTriggerEventType.BubbleTalk:
                this.m_SceneManagerControl.StartCoroutine(this.IOpentalk());
                break;

            case MyTriggerEventType.To2ndScene:
                this.m_SceneManagerControl.StartCoroutine(this.ITo2ndScene());
                break;

            case MyTriggerEventType.HeadPortraitTalk:
                this.m_SceneManagerControl.StartCoroutine(this.IOpentalk());
                break;

            case MyTriggerEventType.BossAnimEvent:
                this.m_SceneManagerControl.StartCoroutine(this.IShowBoss());
                break;

            case MyTriggerEventType.DirectionTip:
                this.OnDirectionTip();
                break;

            case MyTriggerEventType.SetUserName:

                // The nickname canvas opens only when online and the saved user name is empty;
                // otherwise this event only spends a count.
                if (PlayerSaveData.s_PlayerData.IsLinkInternet)
                {
                    if (PlayerSaveData.s_PlayerData.UserName == string.Empty)
                    {
                        Object.Instantiate(MyGameTools.GetAsset("CanvasNickName", "Prefab"));
                    }
                }
                break;

            case MyTriggerEventType.SetBossCamera:
                this.m_SceneManagerControl.m_GameManager.m_StageManager.OnSwitchBossCamera();
                for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
                {
                    if (this.m_MyGameEventParameter.ObjectList[a] != null)
                    {
                        this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
                    }
                }
                break;

            case MyTriggerEventType.KeyItemTrigger:
                this.m_SceneManagerControl.m_GameManager.m_StageManager.OnSetKeyItemTrigger(true);
                break;

            case MyTriggerEventType.EnterRoom:
                this.m_SceneManagerControl.StartCoroutine(this.IEnterRoom());
                break;

            case MyTriggerEventType.StopMoon:
                this.m_SceneManagerControl.StartCoroutine(this.IStopMoon());
                break;

            case MyTriggerEventType.OpenObject:
                for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
                {
                    if (this.m_MyGameEventParameter.ObjectList[a] != null)
                    {
                        this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
                    }
                }
                this.ResumeGame();
                break;

            case MyTriggerEventType.TriggerAnimtor:
                if (this.m_MyGameEventParameter.AnimatorObject != null)
                {
                    this.m_MyGameEventParameter.AnimatorObject.SetTrigger(this.m_MyGameEventParameter.TriggerName);
                }

                for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
                {
                    if (this.m_MyGameEventParameter.ObjectList[a] != null)
                    {
                        this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
                    }
                }
                break;

            case MyTriggerEventType.OpenMagicScroll:
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MagicScroll.OpenMagicScroll(this.m_MyGameEventParameter.LocalizeID, this.m_MyGameEventParameter.ObjectList);
                break;

            case MyTriggerEventType.FreeTrialEnd:
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnFreeTrialStageEnd();
                break;

            case MyTriggerEventType.ShiyaAppearance:
                this.m_SceneManagerControl.StartCoroutine(this.IShiyaAppearance());
                break;

            case MyTriggerEventType.AddLifeItem:
                // The box collider is disabled at once so the player cannot re-enter it during the
                // fly-to-HUD animation; the coroutine destroys the object itself at the end.
                GetComponent<BoxCollider>().enabled = false;
                this.m_SceneManagerControl.StartCoroutine(GetAddLifeItem());
                break;

            case MyTriggerEventType.PhantomMonster:
                this.OnPhantomMonster();
                break;

            case MyTriggerEventType.ChangeRole:
                this.OnChangeRole();
                break;

            case MyTriggerEventType.SetCameraOffsetAndRot:
                this.OnSetCameraOffsetRot();

                for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
                {
                    if (this.m_MyGameEventParameter.ObjectList[a] != null)
                    {
                        this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
                    }
                }
                break;

            case MyTriggerEventType.CallFunction:
                // The count was already decremented, so adding 1 tests the value before this call.
                // TirggerNumber 1 becomes 0, and 0+1 = 1 passes. A later call leaves -1, and -1+1
                // = 0 returns here, skipping the tail and OnUpdateKeyItemTiming.
                if (m_MyGameEventParameter.TirggerNumber + 1 <= 0) { return; }
                if(m_FuncTrigger != null)
                {
                    m_FuncTrigger.OnStartTriggerEvent();
                    for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
                    {
                        if (this.m_MyGameEventParameter.ObjectList[a] != null)
                        {
                            this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
                        }
                    }
                }
                break;
        }

        //單次觸發事件, 刪除TriggerBox (再次提醒 免費劇情的TriggerBox是把劇情打完才是否要刪除)
        if (m_MyGameEventParameter.TirggerNumber <= 0 && 
            m_MyGameEventParameter.MyGameEventType != MyTriggerEventType.BubbleTalk && 
            m_MyGameEventParameter.MyGameEventType != MyTriggerEventType.AddLifeItem) 
        {
			// Spent BubbleTalk and AddLifeItem boxes never enter this branch. The others are
			// destroyed only when they are neither in DramaTrigger mode nor of CallFunction type.
			if (m_MyGameEventParameter.TriggerMode != MyGameTriggerMode.DramaTrigger && 
				m_MyGameEventParameter.MyGameEventType != MyTriggerEventType.CallFunction)
				{
                Destroy(gameObject);
            }
            // A box whose last count was just used returns here, so it never reaches the log or
            // OnUpdateKeyItemTiming below.
            return;
        }

        // Reached only while counts remain, or by BubbleTalk and AddLifeItem at any count.
        MyGameTools.ShowLog("EventTriggerBox: " + this.m_MyGameEventParameter.MyGameEventType.ToString());

        //在Trigger後更新金鑰進度
        this.m_SceneManagerControl.m_GameManager.OnUpdateKeyItemTiming();
    }

    void OnTriggerExit(Collider col)
    {
        // Leaving a BubbleTalk box clears the stage manager's key-item trigger flag and recomputes
        // timing. Trigger never destroys BubbleTalk boxes, so this still works after their count
        // is spent.
        if (col.CompareTag("Player") && this.m_MyGameEventParameter.MyGameEventType == MyTriggerEventType.BubbleTalk)
        {
            //重設金鑰進度
            this.m_SceneManagerControl.m_GameManager.m_StageManager.OnSetKeyItemTrigger(false);
            this.m_SceneManagerControl.m_GameManager.OnUpdateKeyItemTiming();
        }
    }

    /// <summary>
    /// Shared by BubbleTalk and HeadPortraitTalk. The single yield before the loop leaves one frame
    /// between opening the talk and the first IsTalk check. The loop then polls once per frame
    /// until the talk ends.
    /// </summary>
    IEnumerator IOpentalk()
    {
        PauseGame();

        OnOpenTalk(m_MyGameEventParameter.Talkid);

        yield return null;

        while (this.m_MyFungusManager.IsTalk)
        {
            yield return null;
        }

        ResumeGame();

        //對話結束後的表現
        for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
        {
            if (this.m_MyGameEventParameter.ObjectList[a] != null)
            {
                this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Waits DelayTime seconds and one more frame after opening the dialogue, then waits for the
    /// talk to end. To2ndPoint runs before ResumeGame, so the move happens while the pause, if
    /// IsPause is set, is still in effect.
    /// </summary>
    IEnumerator ITo2ndScene()
    {
        PauseGame();

        OnOpenTalk(m_MyGameEventParameter.Talkid);

        yield return Yielders.GetWaitForSeconds(this.m_MyGameEventParameter.DelayTime);

        yield return null;

        while (this.m_MyFungusManager.IsTalk)
        {
            yield return null;
        }
        this.m_SceneManagerControl.To2ndPoint(this.m_MyGameEventParameter.MoonIsTo2nd);
        ResumeGame();

        //對話結束後的表現
        for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
        {
            if (this.m_MyGameEventParameter.ObjectList[a] != null)
            {
                this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
            }
        }
    }

    /// <summary>
    /// After the talk ends, this calls the stage manager's OnShowBossEvent and then activates
    /// ObjectList. This path does not call ResumeGame.
    /// </summary>
    IEnumerator IShowBoss()
    {
        PauseGame();

        OnOpenTalk(m_MyGameEventParameter.Talkid);

        yield return null;

        while (this.m_MyFungusManager.IsTalk)
        {
            yield return null;
        }

        this.m_SceneManagerControl.m_GameManager.m_StageManager.OnShowBossEvent();

        //對話結束後的表現
        for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
        {
            if (this.m_MyGameEventParameter.ObjectList[a] != null)
            {
                this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Bubble drama types open as a bubble talk, while Book and HeadPortrait both open as
    /// HeadPortrait. IDs missing from the drama map, and any other type, open nothing.
    /// </summary>
    void OnOpenTalk(int talkID)
    {
        if(!DramaStaticData.s_DramaMap.ContainsKey(talkID))
        {
            return;
        }

        if (DramaStaticData.s_DramaMap[talkID].Type == (int)TalkType.Bubble)
        {
            m_MyFungusManager.OpenTalk(TalkType.Bubble, talkID);
        }
        else if (DramaStaticData.s_DramaMap[talkID].Type == (int)TalkType.Book 
            || DramaStaticData.s_DramaMap[talkID].Type == (int)TalkType.HeadPortrait)
        {
            m_MyFungusManager.OpenTalk(TalkType.HeadPortrait, talkID);
        }
    }

    IEnumerator IEnterRoom()
    {
        PauseGame();

        // The stage fire timer starts right after PauseGame and before the dialogue opens.
        this.m_SceneManagerControl.m_GameManager.m_StageManager.OnStartFireTime();

        OnOpenTalk(m_MyGameEventParameter.Talkid);

        yield return null;

        while (this.m_MyFungusManager.IsTalk)
        {
            yield return null;
        }

        ResumeGame();

        //對話結束後的表現
        for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
        {
            if (this.m_MyGameEventParameter.ObjectList[a] != null)
            {
                this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
            }
        }
    }

    IEnumerator IStopMoon()
    {
        // If Moon is not alive, the event ends here with no pause, dialogue or ObjectList
        // activation, though Trigger has already spent a count.
        if (!this.m_SceneManagerControl.m_GameManager.m_CharacterManager.Moon.IsAlive) yield break;

        PauseGame();

        OnOpenTalk(m_MyGameEventParameter.Talkid);

        yield return null;

        while (this.m_MyFungusManager.IsTalk)
        {
            yield return null;
        }

        // Moon is sent to MoonPos after the talk and before the game resumes.
        this.m_SceneManagerControl.m_GameManager.m_StageManager.OnLeaveMoon(this.m_MyGameEventParameter.MoonPos);
        ResumeGame();

        //對話結束後的表現
        for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
        {
            if (this.m_MyGameEventParameter.ObjectList[a] != null)
            {
                this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs synchronously, so pause and resume wrap the UI call within the same frame.
    /// </summary>
    void OnDirectionTip()
    {
        PauseGame();

        // Disable hides the direction tip; any other value reaches the UI as its enum name string.
        if (this.m_MyGameEventParameter.Tips == DirectionTip.Disable)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnDisableDirection();
        }
        else
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetDirectionTip(this.m_MyGameEventParameter.Tips.ToString());
        }

        ResumeGame();

        //對話結束後的表現
        for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
        {
            if (this.m_MyGameEventParameter.ObjectList[a] != null)
            {
                this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Pausing and resuming act only when IsPause is set, and each hides or shows the main UI along
    /// with the game state.
    /// </summary>
    void PauseGame()
    {
        //暫停遊戲流程
        if (this.m_MyGameEventParameter.IsPause)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnPauseGame();
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(false, true);
        }
    }

    void ResumeGame()
    {
        if (this.m_MyGameEventParameter.IsPause)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnResumeGame();
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(true, true);
        }

        // OnEventEnd is sent on every ResumeGame call, whether or not IsPause is set.
        if (m_FuncTrigger != null) { m_FuncTrigger.OnEventEnd(); }
    }

    /// <summary>
    /// Waits one frame and stops the first child's Animator. It then shrinks the object to half
    /// scale over 0.7 s after a 0.3 s delay, and moves it toward viewport point (0.045, 0.935) over
    /// 1 s after a 0.6 s delay.
    /// </summary>
    IEnumerator GetAddLifeItem()
    {
        yield return null;

        transform.GetChild(0).GetComponent<Animator>().enabled = false;

        // The viewport depth is the current camera-to-object distance, so the target lies at the
        // object's own depth rather than on the near plane.
        Vector3 pos = Camera.main.ViewportToWorldPoint(new Vector3(0.045f, 0.935f, Vector3.Distance(Camera.main.transform.position,transform.position)));
        LeanTween.scale(gameObject, new Vector3(0.5f, 0.5f, 0.5f), 0.7f).setLoopOnce().setEase(LeanTweenType.linear).setDelay(0.3f);
        LTDescr lt = LeanTween.move(gameObject, pos, 1f).setLoopOnce().setEase(LeanTweenType.easeInQuint).setDelay(0.6f);

        yield return Yielders.GetWaitForSeconds(0.6f);

        // While the move tween runs, its destination is recomputed each frame so it keeps
        // following the same screen point as the camera moves. The loop ends once isTweening
        // reports false.
        while(lt != null)
        {
            if(LeanTween.isTweening(lt.id))
            {
			    Vector3 target = Camera.main.ViewportToWorldPoint(new Vector3(0.045f, 0.935f, Vector3.Distance(Camera.main.transform.position, transform.position)));
                lt.setTo(target);
            }
            else  
            {
                lt = null;
                break;
            }
            yield return Yielders.EndOfFrame;
        }

        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(MyEffectSound.Audio011);
        // Adds one of this item ID with AddGameItem's default immediate use, so its effect applies
        // two seconds later.
        MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(10017);

        //事件完成後的表現
        for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
        {
            if (this.m_MyGameEventParameter.ObjectList[a] != null)
            {
                this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
            }
        }
        // The object is destroyed here, because Trigger's tail skips AddLifeItem.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Freezes role switching and shows the optional PhantomParticle. It summons the Saltoo or
    /// Shiya emitter list matching the current character; any other character tag summons nothing.
    /// </summary>
    void OnPhantomMonster()
    {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnFreezeChangeRole(true, 77596);

        if (this.m_MyGameEventParameter.PhantomParticle != null)
        {
            this.m_MyGameEventParameter.PhantomParticle.SetActive(true);
        }

        CharacterManagerControl.CharacterTag characterTag = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.GetNowCharacterTag;
        if (characterTag == CharacterManagerControl.CharacterTag.Saltoo)
        {
            for (int a = 0; a < this.m_MyGameEventParameter.SaltooPhantomMonster.Length; a++)
            {
                this.m_MyGameEventParameter.SaltooPhantomMonster[a].OnSummon();
            }
        }
        else if (characterTag == CharacterManagerControl.CharacterTag.Shiya)
        {
            for (int a = 0; a < this.m_MyGameEventParameter.ShiyaPhantomMonster.Length; a++)
            {
                this.m_MyGameEventParameter.ShiyaPhantomMonster[a].OnSummon();
            }
        }

        //事件完成後的表現
        for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
        {
            if (this.m_MyGameEventParameter.ObjectList[a] != null)
            {
                this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Sets role-switch freezing from IsFreezeChangeRole with 0 as the second argument, and hides
    /// PhantomParticle, which OnPhantomMonster shows.
    /// </summary>
    void OnChangeRole()
    {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnFreezeChangeRole(this.m_MyGameEventParameter.IsFreezeChangeRole, 0);

        if (this.m_MyGameEventParameter.PhantomParticle != null)
        {
            this.m_MyGameEventParameter.PhantomParticle.SetActive(false);
        }

        //事件完成後的表現
        for (int a = 0; a < this.m_MyGameEventParameter.ObjectList.Length; a++)
        {
            if (this.m_MyGameEventParameter.ObjectList[a] != null)
            {
                this.m_MyGameEventParameter.ObjectList[a].SetActive(true);
            }
        }
    }

    /// <summary>
    /// After two seconds, switches the avatar image to Shiya and hands BlackTime and ObjectList to
    /// the UI, which receives the objects instead of this method activating them.
    /// </summary>
    IEnumerator IShiyaAppearance()
    {
        yield return Yielders.GetWaitForSeconds(2f);

        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnChangeAvatarImage(CharacterManagerControl.CharacterTag.Shiya, true);
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.ShiyaAppearance(this.m_MyGameEventParameter.BlackTime, this.m_MyGameEventParameter.ObjectList);
    }

    void OnSetCameraOffsetRot()
    {
        // Applies the configured follow offset and Euler angles to the stage camera.
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.m_camera.OnSetOffsetAndRot(m_MyGameEventParameter.cameraOffset, m_MyGameEventParameter.eulerAngles);
    }
}
/// <summary>
/// Serializable so Unity shows it inline on the trigger in the Inspector; many fields apply only to
/// certain event types or modes.
/// </summary>
[System.Serializable]
public class MyGameEventParameter
{
    [Tooltip("觸發的事件")]
    public MyTriggerEventType MyGameEventType = MyTriggerEventType.BubbleTalk;
    /// <summary>
    /// Counts down in Trigger; at 0 or below the box is treated as spent.
    /// </summary>
    [Tooltip("觸發次數")]
    public int TirggerNumber = 1;
    [Tooltip("這個事件完成後要打開的物件")]
    public GameObject[] ObjectList;
    [Tooltip("是否停下遊戲")]
    public bool IsPause = false;
    [Tooltip("對話ID")]
    public int Talkid;
    [Tooltip("開啟方向提示")]
    public DirectionTip Tips;
    [Tooltip("要觸發的動畫")]
    public Animator AnimatorObject;
    [Tooltip("要觸發的Trigger名稱")]
    public string TriggerName;
    [Tooltip("觸發的方式")]
    public MyGameTriggerMode TriggerMode;
    /// <summary>
    /// Used only in MonsterEmitterClear mode, where Start binds each emitter to this trigger.
    /// </summary>
    [Tooltip("那些怪物點被清光後觸發")]
    public MonsterEmitter[] EmitterList;
    [Tooltip("多國語言ID")]
    public int LocalizeID = 0;
    [Tooltip("穆恩是否要跟到第二個場景")]
    public bool MoonIsTo2nd = false;
    [Tooltip("頌雅出場時黑幕要多久時間")]
    public float BlackTime = 0;
    [Tooltip("幻影薩爾圖生怪點")]
    public MonsterEmitter[] SaltooPhantomMonster;
    [Tooltip("幻影頌雅生怪點")]
    public MonsterEmitter[] ShiyaPhantomMonster;
    [Tooltip("生出幻影怪物的特效")]
    public GameObject PhantomParticle;
    [Tooltip("是否凍結換角色功能")]
    public bool IsFreezeChangeRole = false;
    /// <summary>
    /// Seconds ITo2ndScene waits after opening its dialogue, before it polls for the talk to end.
    /// </summary>
    [Tooltip("當轉移到第二個場景的時候要延遲多少時間")]
    public float DelayTime = 0;
    [Tooltip("當穆恩離隊時走到某個定點")]
    public Transform MoonPos;

    [Tooltip("攝影機跟隨的偏移")]
    public Vector3 cameraOffset;
    [Tooltip("攝影機跟隨的角度")]
    public Vector3 eulerAngles;
}
