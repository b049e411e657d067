/*
 * Runs the in-game heads-up display. Each frame it updates the timer, reads start-page, keyboard
 * and cross-platform input, and passes movement, attack, jump, skill, menu and skill-wheel presses
 * to the game manager, the main character and the skill buttons. OnInit picks either the
 * click-to-start page or the role-choice page. The role toggles, OK button and start coroutine
 * then set which character the game starts with. m_IsUiEnable and isPauseByTip gate most input,
 * and OnSetActive flips m_IsUiEnable together with the CanvasGroup. The rest handles timed
 * messages, the key-item button and its pulsing tip, short scale "shake" pulses clamped in
 * LateUpdate, and the avatar-switch animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;
using Fungus;
using UnityEngine.UI;

public class MainUIControl : MonoBehaviour
{
    public GameManagerControl m_GameManager;
    public CharacterHpInfoUI m_MainHpInfo;
    public EnemyInfoUI m_BossHpInfo;

    public SliderBarUI m_EnergyDisplayUI;
    public Text m_EnergyItemNumText;

    public SliderBarUI m_GameLifeDisplayUI;
    public Text m_LifeText;
    public Text m_TimerText;
    /// <summary>
    /// Start overwrites this with the timer text's colour as set in the scene.
    /// </summary>
    Color m_TimerOriginColor = Color.white;

    public SliderBarUI m_SuperModeDisplayUI;
    public Text m_SuperModeNumText;
    public Text m_SuperCountText;
    public Image m_AddSuperCountImage;
    public GameObject m_SuperModeTip;
    public GameObject m_ChangeAvatarTip;

    [SerializeField]
    GameObject m_gTempMsg;
    [SerializeField]
    Text m_TempMsgText;
    [SerializeField]
    GameObject m_gKeepGoingMsg;
    [SerializeField]
    GameObject m_gDirectionR;
    [SerializeField]
    GameObject m_gDirectionL;
    [SerializeField]
    GameObject m_gDirectionT;
    [SerializeField]
    CanvasGroup m_Bottom;
    [SerializeField]
    CanvasGroup m_Top;
    /// <summary>
    /// Fetched in Start. OnSetActive drives its alpha, interactable and blocksRaycasts flags.
    /// </summary>
    CanvasGroup m_MainUIAlpha;

    public GameObject m_StartRolePage;

    public GameObject m_StartPage;
    public Image m_StartRoleSaltoo;
    public Image m_StartRoleShiya;
    public Button m_StartRoleOKBtn;
    public Text m_StartRoleText;


    [SerializeField]
    Joystick m_JoyStickScript;

    public Button m_SuperModeBtn;
    public Button m_ChangeAvatarBtn;
    public GameObject m_gBtnOpenBuyEnergy;
    public GameObject m_gBtnOpenBuyAnger;

    public Skill m_AttackBtn;

    public Skill m_SkillBtn1;
    public Skill m_SkillBtn2;
    public Skill m_SkillBtn3;
    public Skill m_SkillBtn4;
    public Skill m_SkillBtn5;

    [SerializeField]
    GameObject m_gClickToStartPage;
    public SelectSkillUI m_SelectSkillUI;

    bool isPauseByTip = false;
    /// <summary>
    /// Holds the last on/off value passed to the anger or change-character tip. OnBtnUseSuperMode
    /// closes the anger tip when this or isPauseByTip is set. The delayed hide in
    /// OnChangeAvatarImage only fires while it is still true.
    /// </summary>
    bool isShowTip = false;

    /// <summary>
    /// Combines both gates. Update and the button handlers mostly test the two fields separately.
    /// </summary>
    public bool IsUiEnable
    {
        get { return m_IsUiEnable && !isPauseByTip; }
    }

    bool m_IsUiEnable = true;

    /// <summary>
    /// Stays true until a role is toggled. OnBtnClickToStart refuses to start from the role page
    /// while it is set, and uses it to choose between the plain start and the role-start coroutine.
    /// </summary>
    bool m_isUnchoosed = true;
    /// <summary>
    /// Defaults to true, so a start that skips the role page passes true to OnGameStart.
    /// </summary>
    bool m_isStartRoleSaltoo = true;
    /// <summary>
    /// Each shake flag blocks a new pulse of its panel until one second after that panel's previous
    /// pulse has finished.
    /// </summary>
    bool m_isShakeHpUI = true;
    bool m_isShakeLifeUI = true;
    bool m_isShakeEnergyUI = true;
    bool m_isShakeSuperUI = true;
    /// <summary>
    /// Peak scale of every shake pulse, and the upper bound LateUpdate clamps to.
    /// </summary>
    Vector3 m_scale = new Vector3(1.2f, 1.2f, 1.2f);

    //Key item
    public Image m_HpFill;
    public Image m_HpBackgroud;
    public Transform m_KeyItemTips;
    public Image m_SwitchAvatarImage;

    /// <summary>
    /// The getter re-reads the manager's player on every access, so it follows whichever character
    /// the manager currently holds.
    /// </summary>
    IGameCharacter m_MainPlayer { get { return m_GameManager.m_CharacterManager.player; } }

    /// <summary>
    /// Acts only before the game has started. The role page is shown when the stage asks for a
    /// start role and the current chapter is not saved. In that case the top and bottom bars are
    /// hidden and the two toggles are fetched, which BtnStartRoleSaltoo and BtnStartRoleShiya
    /// depend on.
    /// </summary>
    public void OnInit ()
    {
        m_gClickToStartPage.SetActive (!m_GameManager.IsGameStart);

        if (!m_GameManager.IsGameStart)
        {
            bool isShowStartRolePage = m_GameManager.isStartRole && !PlayerSaveData.s_PlayerData.IsNowChapterSaved;

            m_StartPage.SetActive (!isShowStartRolePage);
            m_StartRolePage.SetActive (isShowStartRolePage);
            m_Bottom.alpha = isShowStartRolePage ? 0 : 1;
            m_Top.alpha = isShowStartRolePage ? 0 : 1;

            if (isShowStartRolePage)
            {
                m_SaltooToggle = m_StartRoleSaltoo.GetComponent<Toggle> ();
                m_ShiyaToggle = m_StartRoleShiya.GetComponent<Toggle> ();
            }
        }
    }

    /// <summary>
    /// Button visibility follows the chapter number of the current stage. Chapter 1 shows neither
    /// button, chapter 2 shows the super-mode button, and chapter 3 or later also shows the avatar
    /// button and switch image. A saved chapter always shows super mode and shows the avatar button
    /// from chapter 2 on.
    /// </summary>
    void Start ()
    {
        m_MainUIAlpha = GetComponent<CanvasGroup> ();

        m_TimerOriginColor = m_TimerText.color;

        m_SuperModeBtn.gameObject.SetActive( ( StageStaticData.s_StageMap[ ( int )PlayerSaveData.s_PlayerData.NowChapterID ].Chapter > 1 ) );
        m_ChangeAvatarBtn.gameObject.SetActive( ( StageStaticData.s_StageMap[ ( int )PlayerSaveData.s_PlayerData.NowChapterID ].Chapter > 2 ) );
        m_SwitchAvatarImage.gameObject.SetActive(( StageStaticData.s_StageMap[ ( int )PlayerSaveData.s_PlayerData.NowChapterID ].Chapter > 2 ));

        // Before Chapter3 the role change is frozen with message id 0, so the change button
        // refuses silently.
        if ((int)PlayerSaveData.s_PlayerData.NowChapterID < (int)GameAllStageChapter.Chapter3)
            OnFreezeChangeRole(true);
        if (PlayerSaveData.s_PlayerData.IsNowChapterSaved)
        {
            m_SuperModeBtn.gameObject.SetActive(true);
            m_ChangeAvatarBtn.gameObject.SetActive((StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Chapter > 1));
        }

        // The on-screen joystick is hidden on TV; the keyboard flag is copied from the save data.
        m_JoyStickScript.gameObject.SetActive(!PlayerSaveData.s_PlayerData.IsTV);
        IsUseKeyboard = PlayerSaveData.s_PlayerData.IsUseKeyboard;
    }

    void Update ()
    {
        if (m_GameManager == null)
            return;

        // The clock keeps updating even while the UI is disabled or paused; all input handling
        // below is gated.
        OnShowGameTime ();

        if (!m_IsUiEnable)
            return;

        if (isPauseByTip)
            return;

        // On the role page, StartRole confirms and AxisLeft or AxisRight picks a character.
        // Otherwise Start only works while the click-to-start page is visible.
        if(m_StartRolePage.activeInHierarchy)
        {
            if(CrossPlatformInputManager.GetButtonDown("StartRole"))
            {
                OnBtnClickToStart();
            }
            else if (CrossPlatformInputManager.GetButtonDown("AxisLeft"))
            {
                BtnStartRoleSaltoo ();
            }
            else if (CrossPlatformInputManager.GetButtonDown("AxisRight"))
            {
                BtnStartRoleShiya ();
            }
        }
        else 
        {
            if (CrossPlatformInputManager.GetButtonDown("Start") && m_gClickToStartPage.activeInHierarchy)
            {
                OnBtnClickToStart();
            }
        }

        // Everything from here on is gameplay input, so it is ignored until the game has started
        // and while it is paused.
        if (!m_GameManager.IsGameStart)
            return;
        if (m_GameManager.IsGamePause)
            return;

        //鍵盤
        string buttonName = "";
        // W is checked before S and A before D, so W wins over S and A wins over D. For W+D, up =
        // 1 and right = 1 give axes (1, 1). These values are written into the shared axes, so the
        // reads below see the keyboard in place of the joystick.
        if (IsUseKeyboard && !m_GameManager.IsGamePause)
        {
            float up = 0;
            float down = 0;
            float left = 0;
            float right = 0;
            if (Input.GetKey(KeyCode.W))
            {
                up = 1;
            }
            else if (Input.GetKey(KeyCode.S))
            {
                down = -1;
            }
            if (Input.GetKey(KeyCode.A))
            {
                left = -1;
            }
            else if (Input.GetKey(KeyCode.D))
            {
                right = 1;
            }

            // Rotates the joystick's direction image from a downward rest vector (0,-1) toward the
            // pressed direction.
            m_JoyStickScript.GetImgDirection.transform.rotation = Quaternion.FromToRotation(new Vector3(0, -1, 0), new Vector3(left + right, up + down	, 0));

            // With no key held, the arrow is hidden and both axes are set to 0.
            bool isShowDirectionUI = left != 0 || right != 0 || up != 0 || down != 0;
            m_JoyStickScript.GetImgDirection.gameObject.SetActive(isShowDirectionUI);

            CrossPlatformInputManager.SetAxis("Horizontal", left + right);
            CrossPlatformInputManager.SetAxis("Vertical", up + down);
        }

        float joyStickH = CrossPlatformInputManager.GetAxis("Horizontal");
        float joyStickV = CrossPlatformInputManager.GetAxis("Vertical");

		//加上m_IsUiEnable限制
        bool isAxisH = Mathf.Abs(joyStickH) > 0 && m_MainPlayer.animCharacter.canMove && m_IsUiEnable;
        bool isAxisV = Mathf.Abs(joyStickV) > 0 && m_MainPlayer.animCharacter.canMove && m_IsUiEnable;

        m_GameManager.m_StageManager.m_camera.OnMovementOffset (isAxisH, joyStickH, isAxisV, joyStickV);

        // Normal attack fires on press. It is blocked by the button cooldown, by dizziness or by
        // the normal-attack buff flag, and the cooldown only starts when the attack actually goes
        // through.
        buttonName = "NmlAttack";
        if (CrossPlatformInputManager.GetButtonDown(buttonName) && !ButtonCDManager.IsBtnCD(buttonName))
        {
            if (m_MainPlayer.IsDizzy)
            {
                Debug.Log ("主要角色暈眩中，無法使用技能");
            }
            else if (m_MainPlayer.m_BuffContinue.IsNmlAttack)
            {
                Debug.Log ("主要角色debuff中，無法使用普攻");
            }
            else
            {
                ButtonCDManager.OnActiveBtnCD(buttonName);
                m_MainPlayer.OnNmlAttack();

                // The pooled effect is parented to the attack button, centred on it and starts at
                // zero scale.
                Transform buttonEffect = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject (MyPoolGameObjectManage.ButtonEffect, m_AttackBtn.transform);
                if (buttonEffect != null)
                {
                    buttonEffect.localPosition = Vector3.zero;
                    buttonEffect.localScale = Vector3.zero;
                }
            }
        }

        // Jump has its own cooldown but no dizziness or buff check.
        buttonName ="Jump";
        if (CrossPlatformInputManager.GetButtonDown(buttonName) && !ButtonCDManager.IsBtnCD(buttonName))
        {
            ButtonCDManager.OnActiveBtnCD(buttonName);
            m_MainPlayer.OnAnimJump ();
        }

        // Skills fire on release, not press. OnUseSkill then applies the dizziness, paralysis,
        // cooldown and energy checks.
        buttonName = "Skill1";
        if (CrossPlatformInputManager.GetButtonUp(buttonName) && !ButtonCDManager.IsBtnCD(buttonName))
        {
            OnUseSkill (m_SkillBtn1);
        }

        buttonName = "Skill2";
        if (CrossPlatformInputManager.GetButtonUp(buttonName) && !ButtonCDManager.IsBtnCD(buttonName))
        {
            OnUseSkill (m_SkillBtn2);
        }

        buttonName = "Skill3";
        if (CrossPlatformInputManager.GetButtonUp(buttonName) && !ButtonCDManager.IsBtnCD(buttonName))
        {
            OnUseSkill (m_SkillBtn3);
        }

        buttonName = "Skill4";
        if (CrossPlatformInputManager.GetButtonUp(buttonName) && !ButtonCDManager.IsBtnCD(buttonName))
        {
            OnUseSkill (m_SkillBtn4);
        }

        buttonName = "Skill5";
        if (CrossPlatformInputManager.GetButtonUp(buttonName) && !ButtonCDManager.IsBtnCD(buttonName))
        {
            OnUseSkill (m_SkillBtn5);
        }

        // The settings menu cannot be opened in the demo build.
        if (CrossPlatformInputManager.GetButtonUp ("OpenMenu") && !PlayerSaveData.s_PlayerData.IsDemo)
        {
            OnBtnOpenSetting ();
        }

        // Right rotation is tested first, so if both are released in the same frame only the right
        // rotation happens.
        if (CrossPlatformInputManager.GetButtonUp ("TurnSkillR"))
        {
            m_SelectSkillUI.RotateSkillUI (true);
        }
        else if (CrossPlatformInputManager.GetButtonUp ("TurnSkillL"))
        {
            m_SelectSkillUI.RotateSkillUI (false);
        }

        // Holding Delete and pressing A wipes every PlayerPrefs key, including the per-skill use
        // counters written by OnUseSkill.
        if (Input.GetKey(KeyCode.Delete) && Input.GetKeyDown(KeyCode.A))
        {
            Debug.Log("DeleteAll");
            PlayerPrefs.DeleteAll();
        }
    }

    public void OnSetActive (bool? isOpen = null, bool isShow = true, bool isHideExp = false)
    {
        // Without isOpen, isShow opens or closes both; isHideExp has no element to hide yet.
        bool open = isOpen ?? isShow;
        // Closing also resets the joystick and zeroes both axes through OnPauseMainUI.
        if (open)
            OnResumeMainUI ();
        else
            OnPauseMainUI ();

        // A closed UI stays visible unless isShow is false. For example, OnSetActive(false) gives
        // open = false and isActive = true, so alpha is 1 but the UI is not interactive and lets
        // raycasts through.
        bool isActive = open ? true : isShow;
		m_MainUIAlpha.alpha = isActive ? 1 : 0;
		m_MainUIAlpha.interactable = open;
		m_MainUIAlpha.blocksRaycasts = open;
    }

    void OnShowGameTime ()
    {
        //畫面計時
        int minutes = (int)(m_GameManager.GameTime) / 60;
        // Minutes and seconds are split from GameTime, e.g. 125.7 gives minutes = 2 and seconds =
        // (int)(125.7 - 120) = 5, shown as "02:05".
        int seconds = ( int )( m_GameManager.GameTime - ( 1f * minutes * 60 ) );
        m_TimerText.text = string.Format("{0}:{1}", minutes.ToString("00"), seconds.ToString("00"));
		// In a free-trial stage the countdown shown is FreeTrialTime minus GameTime, truncated to
		// whole seconds; other stages hide it.
		if(m_GameManager.m_SceneManager.IsFreeTrialStage)
			OnDisplayTrialCD((int)(m_GameManager.FreeTrialTime - m_GameManager.GameTime));
		else
			m_TrialCDMsg.SetActive(false);
	}

    public void OnDisplayLifeCount()
    {
        m_LifeText.text = m_GameManager.GameLife.ToString();
    }

    //call by GameManager
    public void OnOtherUIPause (bool isPause)
    {
        if (isPause)
            m_GameManager.OnPauseGame ();
        else
            m_GameManager.OnResumeGame ();
    }

    /// <summary>
    /// Zeroing the joystick and both axes stops the last stick or keyboard input from carrying over
    /// while input is gated off.
    /// </summary>
    void OnPauseMainUI ()
    {
        m_IsUiEnable = false;
        m_JoyStickScript.OnReset ();
        CrossPlatformInputManager.SetAxisZero ("Horizontal");
        CrossPlatformInputManager.SetAxisZero ("Vertical");
    }

    void OnResumeMainUI ()
    {
        m_IsUiEnable = true;
    }

    /// <summary>
    /// The false-then-true pair resets the joystick and axes and then leaves the UI enabled and
    /// fully shown before the tip is toggled.
    /// </summary>
    public void OnShowAngerTip (bool isOn)
    {
        isShowTip = isOn;
        OnSetActive (false);
        OnSetActive (true);
        m_SuperModeTip.SetActive (isOn);
    }

    public void OnShowChangeCharacterTip(bool isOn)
    {
        isShowTip = isOn;
        OnSetActive(false);
        OnSetActive(true);
        m_ChangeAvatarTip.SetActive(isOn);
    }

    //提示訊息
    public void OnSetTempMsg (string str, bool isKeepGoing = false)
    {
		//增加為能量卡及中繼點的顯示
		if(m_gTempMsg.activeInHierarchy)
			CancelInvoke("OnDisableTempMsg");

        // isKeepGoing picks which of the two panels shows. The same text field is filled either
        // way, and both panels are hidden together after three seconds.
        m_gTempMsg.SetActive (!isKeepGoing);
        m_gKeepGoingMsg.SetActive (isKeepGoing);
        m_TempMsgText.text = str;

        Invoke("OnDisableTempMsg", 3);
    }

    /// <summary>
    /// Looks up the localized string for the id and shows it as a normal, non-keep-going message.
    /// </summary>
    public void OnSetTempMsg (int id)
    {
        OnSetTempMsg (MyLocalization.Get(id), false);
    }

    void OnDisableTempMsg ()
    {
        m_gTempMsg.SetActive (false);
        m_gKeepGoingMsg.SetActive (false);
    }

    //方向提示訊息
    public void OnSetDirectionTip (string dir = "L")
    {
        m_gDirectionL.SetActive (dir == "L");
        m_gDirectionR.SetActive (dir == "R");
        m_gDirectionT.SetActive (dir == "T");

        Invoke("OnDisableDirection", 5);
    }

    public void OnDisableDirection ()
    {
        m_gDirectionL.SetActive (false);
        m_gDirectionR.SetActive (false);
        m_gDirectionT.SetActive (false);
    }

    [SerializeField]
    GameObject m_TrialCDMsg;
    [SerializeField]
    Text m_TrialCDText;

    /// <summary>
    /// The panel stays visible while time is -1 or more and hides below that, and negative times
    /// are shown as 0. For example, -1 shows "0", while -2 hides the panel although its text is
    /// still set to 0.
    /// </summary>
    void OnDisplayTrialCD (int time)
    {
        m_TrialCDMsg.SetActive (true);
        if ( time < -1 )
        {
            m_TrialCDMsg.SetActive (false);
        }
        if (time <= 0)
            time = 0;
        m_TrialCDText.text = string.Format(MyLocalization.Get(77606), time);
	}

    //KeyItem
    public Button m_gBtnKeyItem;
    public Button m_gBtnKeyItemBook;
    int KeyItemID;
    bool isKeyItemUsed = false;
    /// <summary>
    /// A KeyItemID of 0 means the stage has no key item, so both buttons are hidden. Otherwise the
    /// book button shows only in chapter 5, and the key-item button gets its sprite from the item's
    /// picture name under "Sprite/".
    /// </summary>
    public void OnInitKeyItem ()
    {
        KeyItemID = StageStaticData.s_StageMap [(int)PlayerSaveData.s_PlayerData.NowChapterID].KeyItemID;
        if (KeyItemID == 0)
        {
            m_gBtnKeyItem.gameObject.SetActive(false);
            m_gBtnKeyItemBook.gameObject.SetActive(false);
        }
        else
        {
            m_gBtnKeyItemBook.gameObject.SetActive(StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Chapter == 5);
            m_gBtnKeyItem.targetGraphic.GetComponent<Image>().sprite = MyGameTools.GetSprite("Sprite/" + GameItemStaticDate.s_GameItemMap [KeyItemID].ItemPicture);

            OnShowKeyItem ();
        }
    }

    /// <summary>
    /// The book branch runs in chapters 4 and 5 when the bag holds item ID 10002. It runs before
    /// the KeyItemID check, so it applies even on stages without a key item.
    /// </summary>
    public void OnShowKeyItem (bool isUsed = false)
    {
        bool withBtnbook = StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Chapter == 4 || StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Chapter == 5;
        bool isHadBook = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey(10002);
        if (isHadBook)
        {
            if (withBtnbook)
                OnGetMagicBook ();
        }

        // The used flag only ever turns on. After one use, the button stays hidden for the rest of
        // this component's life even if more of the item is collected.
        if (isUsed)
            isKeyItemUsed = isUsed;

        if (KeyItemID == 0)
            return;

        // The button is shown and clickable only if the bag has the item, its count is above zero
        // and it has not been used.
        bool isHad = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey (KeyItemID);
        if (isHad)
            isHad = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag [KeyItemID].itemNumber > 0 && !isKeyItemUsed;

        m_gBtnKeyItem.gameObject.SetActive (isHad);
        m_gBtnKeyItem.interactable = isHad;

        m_GameManager.OnUpdateKeyItemTiming ();
    }

    public void OnGetMagicBook ()
    {        
        m_gBtnKeyItemBook.gameObject.SetActive (true);
        m_gBtnKeyItem.interactable = false;
    }

    float tipAlpha;
    /// <summary>
    /// Handle to the looping alpha pulse, kept so it can be paused when the tip turns off or the
    /// item is gone.
    /// </summary>
    LTDescr tipAlphaScript;
    /// <summary>
    /// This is a no-op when the item has no static data. A completed game, or an item that is
    /// missing or used, stops the pulse, restores white and hides the tips.
    /// </summary>
    public void OnSetKeyItemTip (bool isOn)
    {
        if (!GameItemStaticDate.s_GameItemMap.ContainsKey(KeyItemID))   return;
        if (m_GameManager.IsGameComplete)
        {
            if (tipAlphaScript != null)
                tipAlphaScript.pause ();
            m_gBtnKeyItem.targetGraphic.GetComponent<Image> ().color = Color.white;
            m_KeyItemTips.gameObject.SetActive (false);
            return;
        }

        bool isHad = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey (KeyItemID);
        if (isHad)
            isHad = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag [KeyItemID].itemNumber > 0 && !isKeyItemUsed;

        if (!isHad)
        {
            if (tipAlphaScript != null)
                tipAlphaScript.pause ();
            m_gBtnKeyItem.targetGraphic.GetComponent<Image> ().color = Color.white;
            m_KeyItemTips.gameObject.SetActive (false);
            return;
        }

        // With the tip on, the base keeps the plain picture and the tip image uses the "_1"
        // variant. For example, picture "x" gives base "Sprite/x" and tip "Sprite/x_1". With the
        // tip off, both use "Sprite/x_1".
        string pic = GameItemStaticDate.s_GameItemMap[KeyItemID].ItemPicture + (!isOn ? "_1" : string.Empty);
        string tip = GameItemStaticDate.s_GameItemMap [KeyItemID].ItemPicture + "_1";
        Image keyBase = m_gBtnKeyItem.targetGraphic.GetComponent<Image> ();
        Image keyTip = m_gBtnKeyItem.GetComponent<Image> ();
        keyBase.sprite = MyGameTools.GetSprite ("Sprite/" + pic);
        keyTip.sprite = MyGameTools.GetSprite ("Sprite/" + tip);

        if (isOn)
        {
            // Fades the base image to 0.3 alpha over 0.5 s and back, repeating until paused.
            tipAlphaScript = LeanTween.alpha (keyBase.rectTransform, 0.3f, 0.5f).setLoopPingPong ();
            m_KeyItemTips.gameObject.SetActive (true);
        }
        else
        {
            if (tipAlphaScript != null)
                tipAlphaScript.pause ();
            keyBase.color = Color.white;       
            m_KeyItemTips.gameObject.SetActive (false);
        }
    }

    //skills
    void OnUseSkill (Skill skillBtn)
    {
        if (m_MainPlayer.IsDizzy)
        {
            MyGameTools.ShowLog("主要角色暈眩中，無法使用技能");
        }
        else if (m_MainPlayer.m_BuffContinue.IsParalysis)
        {
            MyGameTools.ShowLog("主要角色麻痺中，無法使用技能");
        }
        else if (skillBtn.IsCD || m_MainPlayer.IsUsingSkill ())
        {
            MyGameTools.ShowLog(skillBtn.IsCD ? "技能CD中" : "技能使用中");
        }
        else if (!m_GameManager.m_CharacterManager.IsEnergyEnough (SkillStaticData.s_SkillMap [skillBtn.SkillID].CostPower))
        {
            MyGameTools.ShowLog("能量不足，需要購買");
        }
        else    //use skill
        {
            // The area effect, the attack range and the button's chant-and-cast sequence all start
            // in the same frame.
            m_MainPlayer.OnShowAE (skillBtn.SkillID);
            m_MainPlayer.OnSetAttackRange (skillBtn.SkillID);
            skillBtn.OnChantAndSkill ();

            Transform buttonEffect = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject (MyPoolGameObjectManage.ButtonEffect, skillBtn.transform);
            if (buttonEffect != null)
            {
                buttonEffect.localPosition = Vector3.zero;
                buttonEffect.localScale = Vector3.zero;
            }
           
            // Counts each successful cast in PlayerPrefs under the skill ID as the key. For
            // example, skill 12 with a stored 4 becomes 5.
            int count = PlayerPrefs.GetInt(skillBtn.SkillID.ToString(), 0);
            PlayerPrefs.SetInt(skillBtn.SkillID.ToString(), count + 1);
        }
    }

    /// <summary>
    /// From the role page nothing happens until a role has been picked. OnGameStart receives the
    /// chosen character, which defaults to true when the role page was skipped.
    /// </summary>
    public void OnBtnClickToStart ()
    {
        //開始遊戲計時、音樂等等相關
        if (m_isUnchoosed && m_StartRolePage.activeInHierarchy)
            return;

        m_GameManager.OnGameStart (m_isStartRoleSaltoo);

        // Without a role choice, the click page hides at once and the skill wheel turns once.
        // After a choice, the role coroutine hides the page after its animation.
        if (m_isUnchoosed)
        {
			m_gClickToStartPage.SetActive (false);
            m_SelectSkillUI.RotateSkillUI (true);
        }
        else
            StartCoroutine(ieStartRole(m_isStartRoleSaltoo));

        m_Bottom.alpha = 1;
        m_Top.alpha = 1;
    }

    /// <summary>
    /// Shrinks both portraits to zero over 0.25 s and hides the page. It then moves the chosen
    /// character's particle to the FX target over 0.7 s before hiding the click-to-start page.
    /// </summary>
    IEnumerator ieStartRole(bool isSaltoo)
    {
        LeanTween.scale(m_StartRoleSaltoo.rectTransform, Vector3.zero, 0.25f).setLoopOnce();
        LeanTween.scale(m_StartRoleShiya.rectTransform, Vector3.zero, 0.25f).setLoopOnce();
        yield return new WaitForSeconds(0.25f);
        m_StartRolePage.SetActive(false);
        if (isSaltoo)
        {
            m_SaltooParticle.gameObject.SetActive(true);
            LeanTween.move(m_SaltooParticle, m_StarRoleFXToPos.anchoredPosition, 0.7f).setLoopOnce();
        }
        else
        {
            m_ShiyaParticle.gameObject.SetActive(true);
            LeanTween.move(m_ShiyaParticle, m_StarRoleFXToPos.anchoredPosition3D, 0.7f).setLoopOnce();
        }
        yield return new WaitForSeconds(0.7f);
        m_gClickToStartPage.SetActive(false);
    }

    /// <summary>
    /// When the manager disallows use, it shows message 75027 and stops. Otherwise it consumes one
    /// item, latches the used flag so the button hides, and turns the tip off.
    /// </summary>
    public void OnBtnUseKeyItem ()
    {
        if (!m_IsUiEnable)
            return;

        if (m_GameManager == null)
            return;

        if (!m_GameManager.CanUseKeyItem)
        {
            OnSetTempMsg (75027);
            return;
        }

        MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.UseGameItem (KeyItemID, 1);
        OnShowKeyItem (true);
        OnSetKeyItemTip (false);
    }

    public void OnBtnOpenSetting()
    {
        m_GameManager.m_SystemUI.SetActive (true);
    }

    /// <summary>
    /// Ignored while SuperTime is still above zero, so super mode cannot be restarted while it is
    /// running.
    /// </summary>
    public void OnBtnUseSuperMode ()
    {
        if (!m_IsUiEnable)
            return;

        if (m_GameManager.m_CharacterManager.SuperTime > 0)
            return;

        m_GameManager.m_CharacterManager.OnUseSuperMode ();

        if (isPauseByTip || isShowTip)
            OnShowAngerTip (false);
    }

    bool isFreezeChangeRole = false;
    int FreezeChangeRoleMsg = 0;
    /// <summary>
    /// A message id of 0 makes the change button refuse silently; any other id is shown as a
    /// temporary message.
    /// </summary>
    public void OnFreezeChangeRole (bool isOn, int freezeChangeRoleMsg = 0)
    {
        isFreezeChangeRole = isOn;
        FreezeChangeRoleMsg = freezeChangeRoleMsg;
    }

    public void OnBtnChangeAvatar()
    {
        if (!m_IsUiEnable)
            return;
	
        if (isFreezeChangeRole)
        {
            if (FreezeChangeRoleMsg != 0)
                OnSetTempMsg(FreezeChangeRoleMsg);
            return;
        }
		
		//換人動作
        m_ChangeAvatarBtn.interactable = false;
        OnChangeAvatar(true);

        StartCoroutine(MyGameTools.IDelay(1.3f, () => {
            m_ChangeAvatarBtn.interactable = true;
        }));
    }

    /// <summary>
    /// isPauseByTip also forces the character change, even when isForce is false.
    /// </summary>
    public void OnChangeAvatar(bool isForce)
    {
        m_GameManager.m_CharacterManager.OnChangeMainCharacter(isForce || isPauseByTip);
    }

    //c1_r4183 add buy
    public void OnBtnOpenBuyEnergyItem ()
    {
        if (!m_IsUiEnable)
            return;

        if (isPauseByTip)
            return;

        m_GameManager.OnOpenBuyEnergyItemUI ();
    }

    public void OnBtnOpenBuyAngerItem ()
    {
        if (!m_IsUiEnable)
            return;

        if (isPauseByTip)
            return;

		m_GameManager.OnOpenBuyAngerItemUI ();
    }

    //Star Role
    [SerializeField]
    RectTransform m_SaltooParticle;
    [SerializeField]
    RectTransform m_ShiyaParticle;
    [SerializeField]
    RectTransform m_StarRoleFXToPos;

    /// <summary>
    /// Assigned in OnInit only when the role page is shown.
    /// </summary>
    Toggle m_SaltooToggle;
    Toggle m_ShiyaToggle;

    /// <summary>
    /// Only used to number the role-choice log lines.
    /// </summary>
    int toggleCount = 0;
    bool isToggleSaltoo = false;
    bool isToggleShiya = false;
    MyTweenPosition m_floatSaltoo;
    MyTweenPosition m_floatShiya;
    LTDescr m_ColorShiya, m_ColorSaltoo, m_ScaleShiya, m_ScaleSaltoo;
    /// <summary>
    /// Clicking the character that is already selected does nothing, so its scale tween is not
    /// restarted.
    /// </summary>
    public void BtnStartRoleSaltoo ()
    {
        if (isToggleSaltoo)
            return;

        OnToggleStartRole (true);
    }

    public void BtnStartRoleShiya ()
    {
        if (isToggleShiya)
            return;

        OnToggleStartRole (false);
    }

    /// <summary>
    /// The selection is exclusive: the chosen portrait scales to 1.2 over 0.25 s and the other
    /// returns to 1. The first choice enables the OK button and its scale tween, and clears
    /// m_isUnchoosed.
    /// </summary>
    void OnToggleStartRole (bool isSaltoo)
    {
        m_SaltooToggle.isOn = isSaltoo;
        m_ShiyaToggle.isOn = !isSaltoo;

        isToggleSaltoo = isSaltoo;
        isToggleShiya = !isSaltoo;

        m_isStartRoleSaltoo = isToggleSaltoo;

        float scaleSize = 1.2f;
        m_ScaleSaltoo = LeanTween.scale (m_StartRoleSaltoo.rectTransform, Vector3.one * ( isToggleSaltoo ? scaleSize : 1 ), 0.25f).setLoopOnce();
        m_ScaleShiya = LeanTween.scale (m_StartRoleShiya.rectTransform, Vector3.one * ( isToggleShiya ? scaleSize : 1 ), 0.25f).setLoopOnce();

        if (m_isUnchoosed)
        {
            m_StartRoleOKBtn.interactable = true;
            m_StartRoleOKBtn.GetComponent<MyTweenScale>().enabled = true;
        }
        m_isUnchoosed = false;

        MyGameTools.ShowLog (( isSaltoo ? "saltoo" : "shiya" ) + ( toggleCount++ ));
    }

    /// <summary>
    /// Pauses any stored tweens and clears the handles so later null checks skip them.
    /// </summary>
    void OnStopSacleRole ()
    {
        if (m_ScaleSaltoo != null)
            m_ScaleSaltoo.pause ();

        if (m_ScaleShiya != null)
            m_ScaleShiya.pause ();


        if (m_ColorSaltoo != null)
            m_ColorSaltoo.pause ();

        if (m_ColorShiya != null)
            m_ColorShiya.pause ();

        m_ColorShiya = m_ScaleSaltoo = m_ScaleShiya = m_ColorSaltoo = null;
    }

    /// <summary>
    /// The Unity null check returns early once this component has been destroyed. The item's
    /// property picks the panel to pulse. The super-mode panel only pulses while its button is
    /// visible.
    /// </summary>
    public void ShakeUI(int ItemID)
    {
        if (this == null)
            return;
        int ItemProperty = GameItemStaticDate.s_GameItemMap[ItemID].ItemProperty;
        if (ItemProperty == (int)GameItemType.Hp)
        {
            if (m_isShakeHpUI)
            {
                m_isShakeHpUI = false;
                RectTransform Tr = m_MainHpInfo.GetComponent<RectTransform>();
                m_RTList.Add(Tr);
                // Scales to m_scale over 0.1 s and back once. The panel stays in m_RTList for the
                // LateUpdate clamp until it finishes, and its flag re-arms one second later.
                LeanTween.scale(Tr.gameObject, m_scale, 0.1f).setEase(LeanTweenType.easeOutCubic).setLoopPingPong(1).setOnComplete(() =>
                {
                    StartCoroutine(MyGameTools.IDelay(1.0f, () => { m_isShakeHpUI = true; }));
                    m_RTList.Remove(Tr);
                });
            }
        }
        else if (ItemProperty == (int)GameItemType.AddLife)
        {
            if (m_isShakeLifeUI)
            {
                m_isShakeLifeUI = false;
                RectTransform Tr = m_GameLifeDisplayUI.GetComponent<RectTransform>();
                m_RTList.Add(Tr);
                LeanTween.scale(Tr.gameObject, m_scale, 0.1f).setEase(LeanTweenType.easeOutCubic).setLoopPingPong(1).setOnComplete(() =>
                {
                    StartCoroutine(MyGameTools.IDelay(1.0f, () => { m_isShakeLifeUI = true; }));
                    m_RTList.Remove(Tr);
                });
            }
        }
        else if (ItemProperty == (int)GameItemType.AddPower)
        {
            if (m_isShakeEnergyUI)
            {
                m_isShakeEnergyUI = false;
                RectTransform Tr = m_EnergyDisplayUI.GetComponent<RectTransform>();
                m_RTList.Add(Tr);
                LeanTween.scale(Tr.gameObject, m_scale, 0.1f).setEase(LeanTweenType.easeOutCubic).setLoopPingPong(1).setOnComplete(() =>
                {
                    StartCoroutine(MyGameTools.IDelay(1.0f, () => { m_isShakeEnergyUI = true; }));
                    m_RTList.Remove(Tr);
                });
            }
        }
        else if (ItemProperty == (int)GameItemType.AddBurstValue)
        {
            if (m_isShakeSuperUI && m_SuperModeBtn.gameObject.activeInHierarchy)
            {
                m_isShakeSuperUI = false;
                RectTransform Tr = m_SuperModeBtn.GetComponent<RectTransform>();
                m_RTList.Add(Tr);
                LeanTween.scale(Tr.gameObject, m_scale, 0.1f).setEase(LeanTweenType.easeOutCubic).setLoopPingPong(1).setOnComplete(() =>
                {
                    StartCoroutine(MyGameTools.IDelay(1.0f, () => { m_isShakeSuperUI = true; }));
                    m_RTList.Remove(Tr);
                });
            }
        }
    }
    /// <summary>
    /// Panels currently pulsing; LateUpdate clamps only these.
    /// </summary>
    List<RectTransform> m_RTList = new List<RectTransform>();

    /// <summary>
    /// If any axis of a pulsing panel overshoots m_scale, the whole scale is set back to m_scale.
    /// For example, an x of 1.25 resets the panel to (1.2, 1.2, 1.2).
    /// </summary>
    void LateUpdate()
    {
        for (int i = 0; i < m_RTList.Count; i++)
        {
            if (Mathf.Abs(m_RTList[i].localScale.x) > Mathf.Abs(m_scale.x) ||
                Mathf.Abs(m_RTList[i].localScale.y) > Mathf.Abs(m_scale.y)||
                Mathf.Abs(m_RTList[i].localScale.z) > Mathf.Abs(m_scale.z))
                m_RTList[i].localScale = m_scale;
        }
    }

    public void OnChangeAvatarImage(CharacterManagerControl.CharacterTag tag, bool IsImmediatelyChange = false)
    {
        // The immediate path shows the tip and swaps the HP frame and fill to the given
        // character's sprites with no animation.
        if (IsImmediatelyChange)
        {
            m_ChangeAvatarTip.gameObject.SetActive(true);
            string pic_1 = string.Empty;
            string pic_2 = string.Empty;
            if (tag == CharacterManagerControl.CharacterTag.Saltoo)
            {
                pic_1 = "com_013_1";
                pic_2 = "com_013_2";
            }
            else
            {
                pic_1 = "com_014_1";
                pic_2 = "com_014_2";
            }

            m_HpBackgroud.sprite = MyGameTools.GetSprite("Sprite/" + pic_1);
            m_HpFill.sprite = MyGameTools.GetSprite("Sprite/" + pic_2);
        }
        else
        {
            // The switch icon is drawn on top, spins 1080 degrees around Y, grows to 1.6 and flies
            // to the HP fill, all linearly over one second.
            OnShowChangeCharacterTip(true);

            Vector2 SwitchAvatarPos = m_SwitchAvatarImage.rectTransform.anchoredPosition;
            m_SwitchAvatarImage.transform.SetAsLastSibling();
            LeanTween.rotateY(m_SwitchAvatarImage.gameObject, 1080, 1f).setLoopOnce().setEase(LeanTweenType.linear);
            LeanTween.scale(m_SwitchAvatarImage.rectTransform, new Vector3(1.6f, 1.6f, 1.6f), 1f).setLoopOnce().setEase(LeanTweenType.linear).setOnComplete(()=>
                {
                    m_SwitchAvatarImage.rectTransform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                });
            LeanTween.move(m_SwitchAvatarImage.gameObject, m_HpFill.transform.position, 1f).setLoopOnce().setEase(LeanTweenType.linear).setOnComplete(() =>
            {
                // Both completion callbacks fire at one second. The icon drops to 0.8 scale and
                // returns to its saved position, the HP bar takes the new character's pair, and
                // the icon shows the other character's fill and is sent behind its siblings.
                m_SwitchAvatarImage.rectTransform.anchoredPosition = SwitchAvatarPos;

                string pic_1 = string.Empty;
                string pic_2 = string.Empty;
                string pic_3 = string.Empty;
                if (tag == CharacterManagerControl.CharacterTag.Saltoo)
                {
                    pic_1 = "com_013_1";
                    pic_2 = "com_013_2";
                    pic_3 = "com_014_2";
                }
                else
                {
                    pic_1 = "com_014_1";
                    pic_2 = "com_014_2";
                    pic_3 = "com_013_2";
                }

                m_HpBackgroud.sprite = MyGameTools.GetSprite("Sprite/" + pic_1);
                m_HpFill.sprite = MyGameTools.GetSprite("Sprite/" + pic_2);
                m_SwitchAvatarImage.sprite = MyGameTools.GetSprite("Sprite/" + pic_3);
                m_SwitchAvatarImage.transform.SetAsFirstSibling();
            });
            // The tip is hidden after 3.3 s only if isShowTip is still set at that moment.
            StartCoroutine(MyGameTools.IDelay(3.3f, () => {
				if (isShowTip)
					m_ChangeAvatarTip.gameObject.SetActive(false);
			}));
        }
    }

    public Image ShiyaAppearanceBlack;
    /// <summary>
    /// Looks up the black image by name the first time, then shows it and the bubble-talk camera.
    /// It fades the image to alpha 150/255 (about 0.59) over time, then activates each non-null
    /// object passed through as the tween's completion parameter.
    /// </summary>
    public void ShiyaAppearance(float time, GameObject[] objectlist)
    {
		if(ShiyaAppearanceBlack == null)
			ShiyaAppearanceBlack = GameObject.Find("ShiyaAppearanceBlack").GetComponent<Image>();
        ShiyaAppearanceBlack.gameObject.SetActive(true);
        MyGameEventManager.s_MyGameEventManager.m_MyFungusManager.m_BubbleTalkCamera.gameObject.SetActive(true);

        LeanTween.alpha(ShiyaAppearanceBlack.rectTransform, 150f/255f, time)
			.setLoopOnce().setEase(LeanTweenType.linear)
			.setOnComplete((obj) => {
				GameObject[] parObj = obj as GameObject[];
                for (int i = 0, cnt = parObj.Length; i < cnt; i++)
                {
                    if (parObj[i] != null)
                        parObj[i].SetActive(true);
                }
			}, objectlist);
	}

    /// <summary>
    /// Set in Start from the save data. While true, Update writes WASD into the shared axes every
    /// frame.
    /// </summary>
    public bool IsUseKeyboard = false;

}
