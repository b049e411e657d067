/*
 * Reads a gamepad each frame through Unity's Input axes and buttons, keeps the raw values in
 * public fields, and turns them into presses, releases and axis values on named virtual buttons in
 * CrossPlatformInputManager. Start registers the component with MyGameEventManager and keeps it
 * active only on TV builds or in the editor. In the editor, arrow, shift, Tab, keypad 8 and End
 * keys stand in for pad input. Update runs in stages that can return early: menu buttons are
 * mapped unless a say dialog is showing. After that, game-over, pause and disabled-UI states cut
 * off the gameplay mapping of movement, attacks, skills, items and menus.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using HutongGames.PlayMaker;

public class MyInputSetup : MonoBehaviour {

    private bool isEditor = false;

    //控制器列表
    [SerializeField]
    string[] JoystickNameList = null;

    //设置初始化
    private void Start() {
       // Joystick names are read here only in the editor; on other platforms the list keeps its
       // serialized value until Init is called.
       if(Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor)
        {
            Init();
        }

        // Registration happens before the SetActive call, so the manager holds this reference even
        // when the object is switched off on non-TV builds.
        MyGameEventManager.s_MyGameEventManager.m_MyInputManager = this;
        isEditor = Application.platform == RuntimePlatform.OSXEditor
                              || Application.platform == RuntimePlatform.WindowsEditor;
        // A deactivated GameObject gets no Update calls, so outside the editor none of the mapping
        // below runs unless IsTV is set.
        gameObject.SetActive(PlayerSaveData.s_PlayerData.IsTV || isEditor);
	}

    //初始化
    public void Init()
    {
        JoystickNameList = Input.GetJoystickNames();
    }

    //输入列表
    public float horizontal_L = 0; //左 X
    public float vertical_L = 0; //左 Y
    public float horizontal_R = 0; //右 X
    public float vertical_R = 0; //右 Y

    public bool isButtonA = false;
    public bool isButtonB = false;
    public bool isButtonX = false;
    public bool isButtonY = false;

    /// <summary>
    /// Raw trigger axes; Update treats a value above 0.5 as pressed and anything from 0 to 0.5 as a
    /// release.
    /// </summary>
    public float RT = 0;
    public float LT = 0;
    public bool isPressRT = false;
    public bool isReleaseRT = false;
    public bool isPressLT = false;
    public bool isReleaseLT = false;

    public bool isRB = false;
    public bool isLB = false;

    /// <summary>
    /// Copied from the D-pad axes each frame; only the vertical one is turned into the up and down
    /// flags.
    /// </summary>
    public float DPAD_U2D = 0; //方向按钮 Y
    public float DPAD_L2R = 0; //方向按钮 X
    public bool isDPAD_U = false;
    public bool isDPAD_D = false;

    /// <summary>
    /// Copied back from the AxisLeft and AxisRight virtual buttons at the end of each stick pass,
    /// so the next frame knows a press has already been sent and does not send it again.
    /// </summary>
    public bool isAxisLeft = false;
    public bool isAxisRight = false;
    /// <summary>
    /// Raw arrow-key state, used to keep AxisLeft or AxisRight from being lifted by a centred stick
    /// while the key is held.
    /// </summary>
    public bool isKeyLeft = false;
    public bool isKeyRight = false;

    public bool isAnyKey = false;

    /// <summary>
    /// Input test panel that OnOpenInputTest switches on.
    /// </summary>
    [SerializeField]
    MyInputTester m_TestPage = null;

    void Update() {
        // Each name must exist as an axis or button in the project's Input Manager; Unity throws
        // at read time for a name it does not know.
        horizontal_L = Input.GetAxis("AxisX");
        vertical_L = Input.GetAxis("AxisY");
        horizontal_R = Input.GetAxis("Axis3");
        vertical_R = Input.GetAxis("Axis4");

        isButtonA = Input.GetButton("A");
        isButtonB = Input.GetButton("B");
        isButtonX = Input.GetButton("X");
        isButtonY = Input.GetButton("Y");

        DPAD_U2D = Input.GetAxis("DPAD_U2D");
        DPAD_L2R = Input.GetAxis("DPAD_L2R");

        RT = Input.GetAxis("RT");
        LT = Input.GetAxis("LT");
        isRB = Input.GetButton("RB");
        isLB = Input.GetButton("LB");

        // The D-pad vertical axis counts as up or down only past half its range. For example, 0.7
        // sets isDPAD_U, and -0.3 sets neither flag.
        isDPAD_U = DPAD_U2D > 0.5f;
        isDPAD_D = DPAD_U2D < -0.5f;

        // A trigger above 0.5 counts as a press, and a value in (0, 0.5] counts as a release. At
        // exactly 0 only a still-held press counts as a release, for a trigger let go in one frame.
        isPressLT = LT > 0.5f;
        isReleaseLT = LT > 0 && LT <= 0.5f || LT <= 0 && CrossPlatformInputManager.GetButton("ChangeRole");
        isPressRT = RT > 0.5f;
        isReleaseRT = RT > 0 && RT <= 0.5f || RT <= 0 && CrossPlatformInputManager.GetButton("LimitBreak");

        // Arrow keys are read as held state here, separate from the key-down and key-up events the
        // editor branches below use.
        isKeyLeft = Input.GetKey(KeyCode.LeftArrow);
        isKeyRight = Input.GetKey(KeyCode.RightArrow);
        // The raw readings above are refreshed on every frame. The say-dialog check that follows
        // returns before any virtual button or axis is changed while the dialog is active in the
        // hierarchy.
        isAnyKey = Input.anyKey;

        //滑动输入，替换输入

        if (MyGameEventManager.s_MyGameEventManager.m_MyFungusManager.m_sayDialog.gameObject.activeInHierarchy)
            return;

        // In the editor the arrow keys drive AxisLeft. Otherwise the stick below -0.5 presses it
        // once, guarded by isAxisLeft. It is lifted once the stick is back at -0.5 or above, centre
        // included, unless the arrow key holds it.
        if (Input.GetKeyDown(KeyCode.LeftArrow) && isEditor ) {
            CrossPlatformInputManager.SetButtonDown("AxisLeft");
        } else if (Input.GetKeyUp(KeyCode.LeftArrow) && isEditor) {
                CrossPlatformInputManager.SetButtonUp("AxisLeft");
        } else if (horizontal_L < -0.5f && !isAxisLeft) {
            // Example: the stick moves to -0.8 while isAxisLeft is false, so one press is sent. On
            // later frames this branch is skipped because isAxisLeft has been refreshed to true
            // from the virtual button.
            CrossPlatformInputManager.SetButtonDown("AxisLeft");
        } else if (horizontal_L >= -0.5f && !isKeyLeft && isAxisLeft) {
            CrossPlatformInputManager.SetButtonUp("AxisLeft");
        }

        // Mirror of the left case: the press fires above 0.5, and the lift fires once the stick is
        // at 0.5 or below.
        if (Input.GetKeyDown(KeyCode.RightArrow) && isEditor) {
            CrossPlatformInputManager.SetButtonDown("AxisRight");
        } else if (Input.GetKeyUp(KeyCode.RightArrow) && isEditor) {
            CrossPlatformInputManager.SetButtonUp("AxisRight");
        } else if (horizontal_L > 0.5f && !isAxisRight) {
            CrossPlatformInputManager.SetButtonDown("AxisRight");
        } else if (horizontal_L <= 0.5f && !isKeyRight && isAxisRight) {
            CrossPlatformInputManager.SetButtonUp("AxisRight");
        }
        // Read back after both stick branches, so the flags also pick up presses made with the
        // arrow keys in the editor.
        isAxisLeft = CrossPlatformInputManager.GetButton("AxisLeft");
        isAxisRight = CrossPlatformInputManager.GetButton("AxisRight");

        // A drives four menu-level virtual buttons together, ahead of every game-state check, so
        // they fire on menu scenes as well as in play.
        if (Input.GetButtonDown("A")) {
            CrossPlatformInputManager.SetButtonDown("OK");
            CrossPlatformInputManager.SetButtonDown("Select");
            CrossPlatformInputManager.SetButtonDown("EnterStage");
            CrossPlatformInputManager.SetButtonDown("StartRole");
        }
        else if (Input.GetButtonUp("A")) {
            CrossPlatformInputManager.SetButtonUp("OK");
            CrossPlatformInputManager.SetButtonUp("Select");
            CrossPlatformInputManager.SetButtonUp("EnterStage");
            CrossPlatformInputManager.SetButtonUp("StartRole");
        }
        // B drives the three back-style virtual buttons in the same way as A.
        if (Input.GetButtonDown("B")) {
            CrossPlatformInputManager.SetButtonDown("Cancel");
            CrossPlatformInputManager.SetButtonDown("Return");
            CrossPlatformInputManager.SetButtonDown("Close");
        }
        else if (Input.GetButtonUp("B")) {
            CrossPlatformInputManager.SetButtonUp("Cancel");
            CrossPlatformInputManager.SetButtonUp("Return");
            CrossPlatformInputManager.SetButtonUp("Close");
        }
        // LB and RB drive page and map buttons here; further down in the gameplay section, the
        // same shoulder buttons also drive TurnSkillL and TurnSkillR.
        if (Input.GetButtonDown("LB")) {
            CrossPlatformInputManager.SetButtonDown("PrevPage");
            CrossPlatformInputManager.SetButtonDown("ToMapI");

        }
        else if (Input.GetButtonUp("LB")) {
            CrossPlatformInputManager.SetButtonUp("PrevPage");
            CrossPlatformInputManager.SetButtonUp("ToMapI");
        }
        if (Input.GetButtonDown("RB")) {
            CrossPlatformInputManager.SetButtonDown("NextPage");
            CrossPlatformInputManager.SetButtonDown("ToMapII");
        }
        else if (Input.GetButtonUp("RB")) {
            CrossPlatformInputManager.SetButtonUp("NextPage");
            CrossPlatformInputManager.SetButtonUp("ToMapII");
        }

        // With no game controller registered, only the menu mappings above apply for this frame.
        if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl == null)
            return;

        // Before the game starts, this block only decides the TV Start button, and control then
        // falls through to the movement, attack and skill mapping below. Once the game has
        // started, the game-over, pause and UI checks can return first.
        if (!MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameStart) {

            // The empty branch leaves Start untouched on the frame an AxisLeft or AxisRight press
            // begins, or while the left mouse button is held, so those do not count as any key.
            if (CrossPlatformInputManager.GetButtonDown("AxisLeft")
                    || CrossPlatformInputManager.GetButtonDown("AxisRight")
                    || Input.GetMouseButton(0)) {

            } else {
                 if (PlayerSaveData.s_PlayerData.IsTV) {
                    if (Input.anyKey) {
                        CrossPlatformInputManager.SetButtonDown("Start");
                    } else {
                        CrossPlatformInputManager.SetButtonUp("Start");
                    }
                }
            }
        } else {

            // On game over only three buttons are mapped: X to Restart, and Y to both Continue and
            // ToMap. The movement axes are then zeroed and the method returns.
            if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameOver()) {

                if (Input.GetButtonDown("X")) {
                    CrossPlatformInputManager.SetButtonDown("Restart");
                } else if (Input.GetButtonUp("X")) {
                    CrossPlatformInputManager.SetButtonUp("Restart");
                }
                if (Input.GetButtonDown("Y")) {
                    CrossPlatformInputManager.SetButtonDown("Continue");
                } else if (Input.GetButtonUp("Y")) {
                    CrossPlatformInputManager.SetButtonUp("Continue");
                }

                if (Input.GetButtonDown("Y")) {
                    CrossPlatformInputManager.SetButtonDown("ToMap");
                }
                else if (Input.GetButtonUp("Y")) {
                    CrossPlatformInputManager.SetButtonUp("ToMap");
                }
                // Zeroing keeps the last stick value from lingering in the virtual axes, since
                // SetAxis below is not reached on this path.
                CrossPlatformInputManager.SetAxisZero("Horizontal");
                CrossPlatformInputManager.SetAxisZero("Vertical");
                return;
            }
            // While paused, or while the main UI is disabled, the whole gameplay mapping below is
            // skipped for the frame.
            if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGamePause)
                return;

            if (!MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.IsUiEnable)
                return;
        }

        //移动
        if (PlayerSaveData.s_PlayerData.IsTV) {
            // Stick values pass straight through to the virtual axes, and only on TV.
            CrossPlatformInputManager.SetAxis("Horizontal", horizontal_L);
            CrossPlatformInputManager.SetAxis("Vertical", vertical_L);
        }

        //普攻
        if (Input.GetButtonDown("A")) {
            // On the same frames, A also drives the menu buttons mapped earlier.
            CrossPlatformInputManager.SetButtonDown("NmlAttack");
        } else if (Input.GetButtonUp("A")) {
            CrossPlatformInputManager.SetButtonUp("NmlAttack");
        }
        // X forwards to the virtual button name that GetSkillBtnHandlerName returns for 1; Y uses
        // 2 and B uses 3. An empty name leaves that pad button unmapped for the frame.
        string x = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.m_SelectSkillUI.GetSkillBtnHandlerName(1);
        if (x == string.Empty) {
            x = string.Empty;
        } else if (Input.GetButtonDown("X")) {
            CrossPlatformInputManager.SetButtonDown(x);
        } else if (Input.GetButtonUp("X")) {
            CrossPlatformInputManager.SetButtonUp(x);
        }

        string y = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.m_SelectSkillUI.GetSkillBtnHandlerName(2);
        if (y == string.Empty) {
            y = string.Empty;
        } else if (Input.GetButtonDown("Y")) {
            CrossPlatformInputManager.SetButtonDown(y);
        } else if (Input.GetButtonUp("Y")) {
            CrossPlatformInputManager.SetButtonUp(y);
        }

        string b = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.m_SelectSkillUI.GetSkillBtnHandlerName(3);
        if (b == string.Empty) {
            b = string.Empty;
        } else if (Input.GetButtonDown("B")) {
            CrossPlatformInputManager.SetButtonDown(b);
        } else if (Input.GetButtonUp("B")) {
            CrossPlatformInputManager.SetButtonUp(b);
        }

        //大絕技
        if (Input.GetKeyDown(KeyCode.RightShift) && isEditor) {
            // The chain is exclusive and checked in order: right shift in the editor, then the RT
            // press, then the RT release, then RB. So RB only reaches TurnSkillR on frames when RT
            // is 0 and LimitBreak is not held. For example, with RT at 0.3 the release branch wins
            // and an RB press that frame is not sent.
            CrossPlatformInputManager.SetButtonDown("LimitBreak");
        }
        else if (Input.GetKeyUp(KeyCode.RightShift) && isEditor) {
            CrossPlatformInputManager.SetButtonUp("LimitBreak");
        } else if (isPressRT) {
            // SetButtonDown is repeated on every frame that RT stays above 0.5.
            CrossPlatformInputManager.SetButtonDown("LimitBreak");

        } else if (isReleaseRT) {
            CrossPlatformInputManager.SetButtonUp("LimitBreak");

        } else if (Input.GetButtonDown("RB")) {

            CrossPlatformInputManager.SetButtonDown("TurnSkillR");

        } else if (Input.GetButtonUp("RB")) {

            CrossPlatformInputManager.SetButtonUp("TurnSkillR");
        }

        //角色變身
        if (Input.GetKeyDown(KeyCode.LeftShift) && isEditor) {
            // Same priority as the RT chain: left shift in the editor, then the LT press and
            // release, then LB for TurnSkillL.
            CrossPlatformInputManager.SetButtonDown("ChangeRole");
        }
        else if (Input.GetKeyUp(KeyCode.LeftShift) && isEditor) {
            CrossPlatformInputManager.SetButtonUp("ChangeRole");
        } else if (isPressLT) {

            CrossPlatformInputManager.SetButtonDown("ChangeRole");

        } else if (isReleaseLT) {
            CrossPlatformInputManager.SetButtonUp("ChangeRole");

        } else if (Input.GetButtonDown("LB")) {

            CrossPlatformInputManager.SetButtonDown("TurnSkillL");

        } else if (Input.GetButtonUp("LB")) {

            CrossPlatformInputManager.SetButtonUp("TurnSkillL");
        }
        
        //道具
        if (Input.GetKeyDown(KeyCode.Keypad8 ) && isEditor) {
            CrossPlatformInputManager.SetButtonDown("KeyItem");

        } else if (Input.GetKeyUp(KeyCode.Keypad8 ) && isEditor) {
            CrossPlatformInputManager.SetButtonUp("KeyItem");

        } else if (isDPAD_U) {

            // KeyItem gets SetButtonDown on every frame the D-pad is held up, and SetButtonUp on
            // every other frame without a keypad 8 event.
            CrossPlatformInputManager.SetButtonDown("KeyItem");

        } else {

            CrossPlatformInputManager.SetButtonUp("KeyItem");
        }
        //道具2
        // Released only when held: a release every frame would read as an OpenMenu tap each frame.
        if (isDPAD_D) {
            CrossPlatformInputManager.SetButtonDown("OpenMenu");

        } else if (CrossPlatformInputManager.GetButton("OpenMenu")) {
            CrossPlatformInputManager.SetButtonUp("OpenMenu");
        }

        // This check has no TV condition and is reached both in play and before the game starts,
        // with the same exclusions as the pre-start check.
        if (CrossPlatformInputManager.GetButtonDown("AxisLeft")
               || CrossPlatformInputManager.GetButtonDown("AxisRight")
               || Input.GetMouseButton(0)) {

        } else {
            if (Input.anyKey) {
                CrossPlatformInputManager.SetButtonDown("Start");
            } else {
                CrossPlatformInputManager.SetButtonUp("Start");
            }
        }

        if (isEditor) {
            if (Input.GetKeyDown(KeyCode.Tab) ) {
                CrossPlatformInputManager.SetButtonDown("OpenMenu");
            }
            else if (Input.GetKeyUp(KeyCode.Tab)) {
                CrossPlatformInputManager.SetButtonUp("OpenMenu");
            }

            if (Input.GetKeyDown(KeyCode.End)) {
                // Shows a MsgControlUI message by key and quits only when the callback receives
                // true; Application.Quit has no effect inside the editor.
                MsgControlUI.s_MsgControlUI.setMsg("77630", true
                    , (obj) => {
                        if (obj) {                           
                            Application.Quit();
                        }
                    }, true, true
               );
            }
        }else if(Input.GetKeyDown(KeyCode.Escape)) {
            // Outside the editor, Escape opens the same quit prompt.
            MsgControlUI.s_MsgControlUI.setMsg("77630", true
                    , (obj) => {
                        if (obj) {
                            Application.Quit();
                        }
                    }, true, true
            );
        }

    }

    /// <summary>
    /// Activating the panel runs its OnEnable, which pauses the game when a game controller exists.
    /// </summary>
    public void OnOpenInputTest() {
        this.m_TestPage.gameObject.SetActive(true);
    }
}
