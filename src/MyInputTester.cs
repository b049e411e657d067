/*
 * Debug panel that reads the same Input Manager axes and buttons as the gameplay input code each
 * frame. It writes them as "name: value" lines into the Text children of Grid, in a fixed order.
 * Showing the panel pauses the game and hides the main UI, and hiding it resumes both.
 */
using UnityEngine;
using UnityEngine.UI;


public class MyInputTester : MonoBehaviour {
    public float horizontal_L; //左 X
    public float vertical_L; //左 Y
    public float horizontal_R; //右 X
    public float vertical_R; //右 Y

    public bool isButtonA;
    public bool isButtonB;
    public bool isButtonX;
    public bool isButtonY;

    public float RT;
    public float LT;
    public bool isRT;
    public bool isLT;
    public bool isRB;
    public bool isLB;

    public float DPAD_U2D; //方向按钮 Y
    public float DPAD_L2R; //方向按钮 X

    /// <summary>
    /// Filled once in Start from Unity's joystick list and not refreshed afterwards.
    /// </summary>
    public string[] InputDeviceList;

    public bool isJoystick1Button0;
    public bool isKeyCodeButton0;

    public GameObject Grid = null;
    /// <summary>
    /// Collected once in Start; their order in the hierarchy decides which reading each Text shows.
    /// </summary>
    Text[] inputDisplayList = null;

    private void Start()
    {
        // Grid must be assigned in the Inspector, and its Text children must exist by the time
        // Start runs.
        inputDisplayList = Grid.GetComponentsInChildren<Text>();
        InputDeviceList = Input.GetJoystickNames();
    }

    void Update()
    {
        // index counts the Text slots used so far, and each display call returns it advanced by
        // one. There are 14 readings. Example: with 10 Text children, RT, LT, RB and LB are
        // dropped and index stays at 10.
        int index = 0;

        horizontal_L = Input.GetAxis("AxisX");
        index = OnDisplayInputSignal(index, "horizontal_L", horizontal_L);

        vertical_L = Input.GetAxis("AxisY");
        index = OnDisplayInputSignal(index, "vertical_L", vertical_L);

        horizontal_R = Input.GetAxis("Axis3");
        index = OnDisplayInputSignal(index, "horizontal_R", horizontal_R);

        vertical_R = Input.GetAxis("Axis4");
        index = OnDisplayInputSignal(index, "vertical_R", vertical_R);

        isButtonA = Input.GetButton("A");
        index = OnDisplayInputSignal(index, "ButtonA", isButtonA);

        isButtonB = Input.GetButton("B");
        index = OnDisplayInputSignal(index, "ButtonB", isButtonB);

        isButtonX = Input.GetButton("X");
        index = OnDisplayInputSignal(index, "ButtonX", isButtonX);

        isButtonY = Input.GetButton("Y");
        index = OnDisplayInputSignal(index, "ButtonY", isButtonY);

        DPAD_U2D = Input.GetAxis("DPAD_U2D");
        DPAD_L2R = Input.GetAxis("DPAD_L2R");
        index = OnDisplayInputSignal(index, "DPAD_U2D", DPAD_U2D);
        index = OnDisplayInputSignal(index, "DPAD_L2R", DPAD_L2R);

        RT = Input.GetAxis("RT");
        LT = Input.GetAxis("LT");
        isRB = Input.GetButton("RB");
        isLB = Input.GetButton("LB");

        index = OnDisplayInputSignal(index, "RT", RT);
        index = OnDisplayInputSignal(index, "LT", LT);
        index = OnDisplayInputSignal(index, "RB", isRB);
        index = OnDisplayInputSignal(index, "LB", isLB);

        // These readings and the key states below are stored in public fields but never written to
        // the grid.
        isRT = Input.GetButton("RT");
        isLT = Input.GetButton("LT");

        isKeyCodeButton0 = Input.GetKey(KeyCode.JoystickButton0);

        U = Input.GetKey(KeyCode.UpArrow);
        D = Input.GetKey(KeyCode.DownArrow);
        R = Input.GetKey(KeyCode.RightArrow);
        L = Input.GetKey(KeyCode.LeftArrow);
    }

    private int OnDisplayInputSignal(int index, string name, bool value)
    {
        // Once every Text is in use, the index stops growing and the value is not shown.
        if (index >= inputDisplayList.Length)
            return index;

        inputDisplayList[index].text = name + ": " + value.ToString();
        return ++index;
    }

    /// <summary>
    /// Float overload of the same routine; the value prints in its default ToString form.
    /// </summary>
    private int OnDisplayInputSignal(int index, string name, float value)
    {
        if (index >= inputDisplayList.Length)
            return index;

        inputDisplayList[index].text = name + ": " + value.ToString();
        return ++index;
    }

    public bool U = false;
    public bool D = false;
    public bool R = false;
    public bool L = false;

    public void BtnClose()
    {
        // Asks for confirmation through MsgControlUI. Only a true result deactivates the panel,
        // and deactivating it runs OnDisable, which resumes the game.
        MsgControlUI.s_MsgControlUI.setMsg("BackToGame", true, (obj) =>
        {
            if (obj)
            {
                gameObject.SetActive(false);
            }
        }, false, false);
    }

    private void OnEnable()
    {
        // With no game controller, for example on a menu scene, the panel opens without pausing
        // anything.
        if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl == null)
            return;

        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnPauseGame();
        // Hides the main UI while the panel is up; OnDisable shows it again with OnSetActive(true,
        // true).
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(false, true);
    }

    private void OnDisable()
    {
        if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl == null)
            return;

        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnResumeGame();
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(true, true);
    }
}
