/*
 * Runs the start-scene startup and login sequence. Awake copies inspector switches into the shared
 * PlayerSaveData.s_PlayerData record and picks a language. Start then runs IStart, which may
 * download asset bundles, initializes static data and the API manager, and ends in OnLogin.
 * OnLogin goes one of three ways: premium device registration, account login through CheckAccount,
 * or straight to scene loading. Server replies arrive in callbacks passed to MyAPIManager.Call;
 * these store credentials in PlayerSaveData and finish in CheckVersionNum, which decides whether
 * CheckOpening may load the opening or menu scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class MyGameLogin : MonoBehaviour, IFBSociety
{
	[Header("測試用:帳號密碼")]
	public bool m_isTest;
	/// <summary>
	/// These test credentials reach PlayerSaveData only when m_isTest is set, in which case Awake
	/// overwrites any saved account with them.
	/// </summary>
	public string m_Account;
	public string m_Password;
	public string m_Nickname;
	public string m_TEST_FB;

	[Header("目前版本")]
	public string m_Version;

	[Header("是否下載資源檔")]
	public bool m_isDownload;

	[Header("伺服器選擇")]
    public ServerMode m_serverMode;
    public MyStaticDataManager m_MyStaticDataManager;
    public MyAPIManager m_MyAPIManager;
    public MyInAppPurchaseManager m_MyInAppPurchaseManager;

	[Header("語言選擇")]
    public MyLanguage m_Language;

    [Header("測試用:是否使用連線功能(api,FB)")]
    public bool m_isLogin = true;
    public UnityEngine.UI.Text VersionText;
    public GameObject m_RegisterPage;
    /// <summary>
    /// Assigned in IStart from the GameObject of MyAPIManager.s_MyAPIManager, after static data and
    /// the API manager are initialized. OnBtnByFB, the bind and unbind callbacks all use it.
    /// </summary>
    private FBSociety m_FB;

    [Header("測試:讀取server紀錄")]
    public bool m_isLoadChapter;

    [Header("測試:是否跳過Opening")]
    public bool m_isPassOpening;
    
    [Header("測試:是否顯示測試功能")]
    public bool m_isTestVersion;
    
    /// <summary>
    /// Used with m_TestStageID in IStart to overwrite chapter progress before login. m_TestStageID
    /// is applied only if it is a key of StageStaticData.s_StageMap.
    /// </summary>
    [Header("測試:切換章節(並清除所有章節紀錄)")]
    public bool m_isTestChapter;
    public int m_TestStageID;

    [Header("是否檢查購買")]
    public bool m_isPayment;

    [Header("測試:跳過購買")]
    public bool m_isPassPayment;
    
    bool m_isLinkFB;

    [Header("版本: 中文版")]
    [SerializeField]
	bool m_isChineseVer;

	[Header("測試:TV版本")]
    [SerializeField]
	bool m_isVersionTV;
    [SerializeField]
    bool m_isVersionTV_Demo;

    [Header("版本: PayToDownload or Premium")]
    [SerializeField]
	bool m_isFullVerFaith;
    [SerializeField]
    bool m_isFullVerTraitor;
    [SerializeField]
    bool m_isFullVerRevenge;

    void Awake(){
    	// Disables the device sleep timeout, so the screen stays on through downloads and scene
    	// loads.
    	Screen.sleepTimeout = SleepTimeout.NeverSleep;

		PlayerSaveData.s_PlayerData.IsTV = m_isVersionTV;
		PlayerSaveData.s_PlayerData.IsDemo = m_isVersionTV_Demo;
        // Applies only in the editor, and only when the inspector flag differs from the previously
        // saved one. The saved language is then reset to Traditional Chinese or English to match.
        // In builds the saved language is left alone here.
        if((bool)PlayerSaveData.s_PlayerData.IsChineseVer != m_isChineseVer && Application.isEditor)
        {
            if(m_isChineseVer)
            {
                PlayerSaveData.s_PlayerData.Language = MyLanguage.TraditionalChinese.ToString();
            }
            else
            {
                PlayerSaveData.s_PlayerData.Language = MyLanguage.English.ToString();
            }
        }
        // Stored after the comparison above, so that comparison sees the value saved by the
        // previous run.
        PlayerSaveData.s_PlayerData.IsChineseVer = m_isChineseVer;
        PlayerSaveData.s_PlayerData.Version = m_Version;
		PlayerSaveData.s_PlayerData.IsDownload = m_isDownload;
        PlayerSaveData.s_PlayerData.IsTestVersion = m_isTestVersion;
        PlayerSaveData.s_PlayerData.IsLinkInternet = m_isLogin;
        PlayerSaveData.s_PlayerData.IsLinkFacebook = m_isLinkFB;

        string uid = SystemInfo.deviceUniqueIdentifier;
        Debug.Log("device unique identifier::: " + uid);
        Debug.Log("BundleID:  " + Application.identifier);

		// Language is auto-detected only until the opening has been seen. After that the saved
		// language is kept, unless CheckAccount detects again for a device with no account.
		if(!PlayerSaveData.s_PlayerData.IsOpening)
		{
    		OnDetectLang();
		}
        VersionText.text = m_Version;

        // The saved mute flag maps to a global volume of 0 when muted and 1 otherwise.
        AudioListener.volume = ((bool)PlayerSaveData.s_PlayerData.IsMute)? 0 : 1;
        PlayerSaveData.s_PlayerData.IsUseKeyboard = Application.isEditor;
        PlayerSaveData.s_PlayerData.IsShowEnemyInfo = false;

        PlayerSaveData.s_PlayerData.IsPayment = m_isPayment;
        PlayerSaveData.s_PlayerData.IsPassPayment = m_isPassPayment;
        if(m_isTest)
        {
            PlayerSaveData.s_PlayerData.FBUserID = m_TEST_FB;
            PlayerSaveData.s_PlayerData.UserAccount = m_Account;
            PlayerSaveData.s_PlayerData.UserPassword = m_Password;
            PlayerSaveData.s_PlayerData.UserName = m_Nickname;
        }
        // Marking the opening as seen makes loadScene take its direct-to-menu branch.
        if(m_isPassOpening)
		{
			PlayerSaveData.s_PlayerData.IsOpening = true;
		}
		PlayerSaveData.s_PlayerData.IsDownload = m_isDownload;
    }
	/// <summary>
	/// Maps the device language to a MyLanguage value and saves its enum name as the language
	/// string. Portuguese, Spanish, French, German and Italian are always honoured. Chinese is
	/// honoured only when the saved IsChineseVer is true, and all other languages become English.
	/// In the Chinese version, any system language outside these cases (Japanese, say) matches no
	/// branch. m_Language then keeps its inspector value, which is what gets saved.
	/// </summary>
	void OnDetectLang()
	{
    	SystemLanguage language = Application.systemLanguage;
    	Debug.Log("system language::: " + language.ToString());
        if(language == SystemLanguage.Portuguese)
        {
            m_Language = MyLanguage.Portuguese;
        }
        else if(language == SystemLanguage.Spanish)
        {
            m_Language = MyLanguage.Spanish;
        }
        else if(language == SystemLanguage.French)
        {
            m_Language = MyLanguage.French;
        }
        else if(language == SystemLanguage.German)
        {
            m_Language = MyLanguage.German;
        }
        else if(language == SystemLanguage.Italian)
        {
            m_Language = MyLanguage.Italian;
        }
        else if(PlayerSaveData.s_PlayerData.IsChineseVer)
        {
            if(language == SystemLanguage.ChineseTraditional)
            {
                m_Language = MyLanguage.TraditionalChinese;
            }else if(language == SystemLanguage.ChineseSimplified || language == SystemLanguage.Chinese)
            {
                m_Language = MyLanguage.SimplifiedChinese;
            }
        }
        else
        {
            m_Language = MyLanguage.English;
        }
        PlayerSaveData.s_PlayerData.Language = m_Language.ToString();
	}

    void Start(){
        // Localization is initialized before the coroutine starts, so it is ready before the start
        // page fades in.
        m_MyStaticDataManager.InitLocalization();

        StartCoroutine(IStart());
    }

    IEnumerator IStart(){
        MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.FadeinStartPage();
        // Shows the start-page story object of the active full version. The Revenge branch adds no
        // object.
        if(m_isFullVerFaith)
        {
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.m_StartPageStoryI.SetActive(true);
        }
        else if(m_isFullVerTraitor)
        {
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.m_StartPageStoryII.SetActive(true);
        }
        else if(m_isFullVerRevenge)
        {

        }
        yield return Yielders.GetWaitForSeconds(1f);

        if(m_isDownload)
        {
            // Limits the asset bundle cache to 512 × 1024 × 1024 = 536,870,912 bytes.
            Caching.maximumAvailableDiskSpace = 512L * 1024L * 1024L;
            DownloadManager mDownloadManager = DownloadManager.Instance;
            // Polls once per frame until DownloadManager reports that initialization has finished.
            while(!DownloadManager.IsInitFinished)
            {
                yield return null;
            }
            string[] AssetBundleNameList = new string[]{
                "txt",
                "AudioSource",
                "Model",
                "Particle",
                "scene01",
                "scene02",
                "scene03",
                "scene04",
                "scene05",
                "scene06"
            };
            // Waiting on the nested coroutine means the object and sound pools are initialized
            // only after every listed bundle has gone through the download progress routine. This
            // happens only when downloading is on.
            yield return StartCoroutine(MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.DownloadAssetBundleProgress(AssetBundleNameList));
			MyPoolGameObjectManage.s_MyPoolGameObjectManage.Init();            
			MyPoolSoundManage.m_MyPoolSoundManage.Init();
        }
        // Static data must be loaded before the test-chapter block below, which checks
        // StageStaticData.s_StageMap.
        m_MyStaticDataManager.InitAllStaticData();

        m_MyAPIManager.Init(m_serverMode);
        m_FB = MyAPIManager.s_MyAPIManager.GetComponent<FBSociety>();

    	if(m_isTestChapter)
        {         
            if(m_isFullVerFaith)
            {
                PlayerSaveData.s_PlayerData.OnPatchRecord(120006, true);
                PlayerSaveData.s_PlayerData.NowChapterID = 120006;
                PlayerSaveData.s_PlayerData.IsCompleteStoryI = true;
                PlayerSaveData.s_PlayerData.IsEndingI = true;
                MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.OnAddNewBieItem(new MyGameItem[]{new MyGameItem(10002, 1)}, ()=>{});

            }
            else if(StageStaticData.s_StageMap.ContainsKey(m_TestStageID))
            {
                PlayerSaveData.s_PlayerData.OnPatchRecord(m_TestStageID, true);
                PlayerSaveData.s_PlayerData.NowChapterID = m_TestStageID;
                PlayerSaveData.s_PlayerData.OnClearAllChapterSaved();
                PlayerSaveData.s_PlayerData.IsCompleteStoryI = false;
                PlayerSaveData.s_PlayerData.IsEndingI = false;
                PlayerSaveData.s_PlayerData.StoryCardSkip = new Dictionary<int,bool>();
            }
        }

        // Login starts only at the end of the coroutine, after data and API setup, because every
        // login path calls the API manager.
        OnLogin();
    }
    /// <summary>
    /// Picks the first login step. A full-version build whose device identifier has not yet been
    /// recorded registers first. That registration continues to CheckAccount or CheckOpening
    /// itself, so the return prevents a second path from starting.
    /// </summary>
    void OnLogin(){
    	if(m_isFullVerFaith || m_isFullVerTraitor || m_isFullVerRevenge)
    	{
            if(!PlayerSaveData.s_PlayerData.IsSetUDID)
            {
                OnGuestRegistByPremium();
                return;
            }
    	}
    	if(m_isLogin)
    	{
    		CheckAccount();
    	}
    	else
    	{
    		CheckOpening();
    	}
    }
    /// <summary>
    /// Logs the saved user ID and OS type, then decides between logging in and showing the
    /// registration page. An account counts as existing only when both the account and password
    /// strings are non-empty. Otherwise the language is detected again and m_RegisterPage is shown,
    /// and login continues from the public OnBtnByGuest or OnBtnByFB handlers.
    /// </summary>
    void CheckAccount()
    {
        Debug.Log("玩家ID: " + PlayerSaveData.s_PlayerData.UserID.ToString());
        if(PlayerSaveData.s_PlayerData.UserOsType == 1)
        {
            MyGameTools.ShowLog("作業系統: android");
        }else if(PlayerSaveData.s_PlayerData.UserOsType == 2)
        {
            MyGameTools.ShowLog("作業系統: ios");
        }

    	bool isAccountExist = (PlayerSaveData.s_PlayerData.UserAccount.ToString() != string.Empty && PlayerSaveData.s_PlayerData.UserPassword.ToString() != string.Empty);

		// Only the account name is logged; the password is replaced by asterisks.
		MyGameTools.ShowLog("帳密： " + (string)PlayerSaveData.s_PlayerData.UserAccount + ", ******");
		if(isAccountExist)
		{
			OnAccountLogin();
		}
		else
		{
    		OnDetectLang();
			m_RegisterPage.SetActive(true);
		}
    }

    /// <summary>
    /// Compares dot-separated version numbers part by part, driven by the server's part count. A
    /// missing local part counts as 0, and a non-numeric part makes Convert.ToInt32 throw. Example:
    /// server "1.2.10" against local "1.2.9" gives 1=1, 2=2, then 9&lt;10, so the update message is
    /// shown. Local "1.3" passes at the second part because 3&gt;2. Local "1.2" against server
    /// "1.2.1" is blocked, since the missing part 0 is less than 1. Extra local parts beyond the
    /// server's are ignored.
    /// </summary>
    void CheckVersionNum(string serverVersion)
    {
        if(m_serverMode == ServerMode.ReleaseServer)
        {
            string[] versionServer = serverVersion.Split('.');
            string[] versionLocal = PlayerSaveData.s_PlayerData.Version.Split('.');

            for(int i = 0; i < versionServer.Length; i++)
            {
                int sNum = Convert.ToInt32(versionServer[i].Trim());
                int lNum = i < versionLocal.Length ? Convert.ToInt32(versionLocal[i].Trim()) : 0;
                if(lNum == sNum)
                {
                    continue;
                }
                else if(lNum > sNum)
                {
                    break;
                }
                else if(lNum < sNum)
                {
                    // When the message is closed, the game opens a URL and quits. The return keeps
                    // CheckOpening from running.
                    MsgControlUI.s_MsgControlUI.setMsg("75017",false,(obj) => 
                    {
                        Application.OpenURL("");
                        Application.Quit();
                    },true,true);
                    return;
                }
            }

            CheckOpening();
            return;
        }

        // Test and development servers skip the version check. Any other mode only logs an error,
        // and loading never starts.
        if(m_serverMode == ServerMode.TestServer)
        {
            CheckOpening();
        }
        else if(m_serverMode == ServerMode.DevelopmenServer)
        {
            CheckOpening();
        }
        else
        {
            Debug.LogError("請選擇伺服器");
        }
    }

    void CheckOpening()
    {    	
        // The coroutine runs on the scene manager control rather than on this component. Its
        // lifetime is therefore tied to that object.
        MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.StartCoroutine(loadScene());
    }
    /// <summary>
    /// Loads either the opening followed by the menu, or the menu directly. Both branches wait for
    /// progress to reach 0.9, the point at which Unity holds a load whose allowSceneActivation is
    /// false, and then allow activation.
    /// </summary>
    IEnumerator loadScene(){
        yield return null;
        if(!PlayerSaveData.s_PlayerData.IsOpening)
        {
            AsyncOperation OpeningAsy = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadOpeningSceneAsync();
            while(OpeningAsy.progress < 0.9f){
                yield return null;
            }
            OpeningAsy.allowSceneActivation = true;
            // After the opening activates, the fixed waits are 1.5 s before the start page fades
            // out and 10 s before the menu load begins. Another 59 s pass before the menu can
            // activate, at least 70.5 s in all.
            yield return Yielders.GetWaitForSeconds(1.5f);

            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.FadeOutStartPage();
            yield return Yielders.GetWaitForSeconds(10f);

            AsyncOperation MenuAsy = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadMenuAsync(0);
            yield return new WaitForSeconds(59f);

            // Set before the menu activates, so every later launch takes the direct branch below.
            PlayerSaveData.s_PlayerData.IsOpening = true;
            while(MenuAsy.progress < 0.9f){
                yield return null;
            }
            MenuAsy.allowSceneActivation = true;
        }
        else
        {
            AsyncOperation MenuAsy = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadMenuAsync(0);
            while(MenuAsy.progress < 0.9f){
                yield return null;
            }
            // The start page fades out only once the menu has finished loading, just before it
            // activates.
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.FadeOutStartPage();
            MenuAsy.allowSceneActivation = true;
        }
    }
    //1以遊客登入
    bool isWaitLogin;
    public void OnBtnByGuest()
    {
        if(isWaitLogin)
        {
            return;
        }
        Debug.Log("Guest");
        OnGuestRegist(false);
        isWaitLogin = true;
    }
    public void OnBtnByFB()
    {
        if(isWaitLogin)
        {
            return;
        }
        Debug.Log("FB");
        isWaitLogin = true;
        // Registering this component as impl lets FBSociety report the login result through
        // fbLogin. OnFBLoginCallBack is passed to Login as the continuation.
        m_FB.impl = this;
        m_FB.Login(OnFBLoginCallBack);
    }
    //FB登入失敗或取消: 登入按鈕恢復可用
    public void fbLogin(bool success, string id)
    {
        if(!success)
        {
            isWaitLogin = false;
        }
    }
    /// <summary>
    /// Asks the server for an account bound to the saved FB user ID. An existing account logs in
    /// with the returned credentials; otherwise a new account is registered and then bound to FB.
    /// The busy flag is cleared as soon as the request is issued, not when the reply arrives.
    /// </summary>
    public void OnFBLoginCallBack()
    {
        OnGetAcoountByFB((bool isAccountExist)=>
            {
                if(isAccountExist)
                {
                    OnAccountLogin();
                }
                else
                {
                    OnGuestRegist(true);
                }
            });
        isWaitLogin = false;
    }
    /// <summary>
    /// Sends the saved FBUserID to save_fb_user_id. For ERROR_0011 the player is asked to confirm:
    /// yes calls OnUnbindFB, no logs out of FB. Any other reply is judged by obj.b, and IsBindFB is
    /// set only on success.
    /// </summary>
    void OnBindFBAccount()
    {
        MyAPIManager.s_MyAPIManager.Call(false, "save_fb_user_id",(JSONObject obj)=>{
            if(obj.HasField("error"))
            {
                if(obj.GetField("error").str == "ERROR_0011")
                {
                    MsgControlUI.s_MsgControlUI.setMsg("75030",true,(bool b)=>
                    {
                        if(b)
                        {
                            OnUnbindFB();
                        }
                        else
                        {
                            m_FB.Logout();
                        }
                    },false,true);
                    return;
                }
            }
            if(obj.b)
            {
                PlayerSaveData.s_PlayerData.IsBindFB = true;
                MsgControlUI.s_MsgControlUI.setMsg("75031",false,null,false,true);
            }
            else
            {
                MsgControlUI.s_MsgControlUI.setMsg("77632",false,null,false,true);
                m_FB.Logout();
            }
        },PlayerSaveData.s_PlayerData.FBUserID);        
    }
    /// <summary>
    /// Sends the FB user ID wrapped in a JSON object. On success it calls OnBindFBAccount again, so
    /// a bind that hit ERROR_0011 and was confirmed is retried once the unbind succeeds. ERROR_0013
    /// or a failed result shows a message and logs out of FB.
    /// </summary>
    void OnUnbindFB()
    {
        JSONObject logJSON = new JSONObject();
        logJSON.AddField("fb_user_id", PlayerSaveData.s_PlayerData.FBUserID);
        MyAPIManager.s_MyAPIManager.Call(true, "Unbind_fb_user_id",(JSONObject obj)=>{
            if(obj.HasField("error"))
            {
                if(obj.GetField("error").str == "ERROR_0013")
                {
                    MsgControlUI.s_MsgControlUI.setMsg("75029",false,null,false,true);
                    m_FB.Logout();
                    return;
                }
            }
            if(obj.b)
            {
                OnBindFBAccount();
            }
            else
            {
                MsgControlUI.s_MsgControlUI.setMsg("77632",false,null,false,true);
                m_FB.Logout();
            }
        },logJSON);
    }

    /// <summary>
    /// Calls back with true after storing the credentials from the first returned entry and marking
    /// FB as bound. It calls back with false only for ERROR_0010. A null reply or an empty list
    /// shows an error message, and another error code does nothing, so in those cases the callback
    /// is never invoked.
    /// </summary>
    void OnGetAcoountByFB(Action<bool> callback){
        MyAPIManager.s_MyAPIManager.Call(false, "get_user_account_password",(JSONObject obj)=>{
                if(obj == null)
                {
                    MsgControlUI.s_MsgControlUI.setMsg("Error",false,null,false,true);
                    return;
                }

                if(obj.HasField("error"))
                {
                    if(obj.GetField("error").str == "ERROR_0010")
                    {
                        callback(false);
                    }
                }
                else if(obj.list.Count > 0)
                {
                    PlayerSaveData.s_PlayerData.IsBindFB = true;
                    PlayerSaveData.s_PlayerData.UserAccount = obj.list[0].GetField("user_account").str;
                    PlayerSaveData.s_PlayerData.UserPassword = obj.list[0].GetField("user_password").str;                
                    callback(true);
                }
                else
                {
                    MsgControlUI.s_MsgControlUI.setMsg("Error",false,null,false,true);
                }
                return;
            },PlayerSaveData.s_PlayerData.FBUserID);
    }

    /// <summary>
    /// Registers a new account with the app identifier and stores the returned account, password,
    /// authkey, user ID and OS type. user_id and user_os_type go through int.Parse, so a
    /// non-numeric value throws inside the callback. SetIDandAuthkey is called right after they are
    /// stored and before any follow-up request. On success the account is optionally bound to FB,
    /// IAP and the device identifier are set up, and the version check decides whether loading
    /// starts.
    /// </summary>
    void OnGuestRegist(bool isFB = false){
        int type = 0;
        //參數 0 為Guest, 1 為FB
        type = 1;

        MyAPIManager.s_MyAPIManager.Call(false, "register",(JSONObject obj)=>{
            if(obj.HasField("user_info"))
            {
                PlayerSaveData.s_PlayerData.UserAccount = obj.GetField("user_info").GetField("user_account").str;
                PlayerSaveData.s_PlayerData.UserPassword = obj.GetField("user_info").GetField("user_password").str;
                PlayerSaveData.s_PlayerData.UserAuthkey = obj.GetField("user_info").GetField("user_authkey").str;
                PlayerSaveData.s_PlayerData.UserID = int.Parse(obj.GetField("user_info").GetField("user_id").str);
                PlayerSaveData.s_PlayerData.UserOsType = int.Parse(obj.GetField("user_info").GetField("user_os_type").str);

                m_MyAPIManager.SetIDandAuthkey();
                if(isFB)
                {
                    OnBindFBAccount();
                }

            	m_MyInAppPurchaseManager.Init();
                OnSetUDID();
                CheckVersionNum(obj.GetField("game_android_version").str);
            }
            else
            {
                // On failure, confirming the message quits when IsLinkInternet is set. Otherwise
                // the game goes on to scene loading without an account.
                MsgControlUI.s_MsgControlUI.setMsg("75016",false,(bool isOK)=>
                {
                    if(PlayerSaveData.s_PlayerData.IsLinkInternet)
                    {
                        Application.Quit();
                    }
                    else
                    {
                        CheckOpening();
                    }
                },false,true);
            }
        },type, Application.identifier);
    }
    /// <summary>
    /// Logs in with the saved account and password, then stores the authkey and user ID. On success
    /// it also restores store items, chapter progress and IAP chapters before the version check.
    /// </summary>
    void OnAccountLogin(){        
        MyAPIManager.s_MyAPIManager.Call(false, 
            "login",
            (JSONObject obj)=>{
                if(obj.HasField("user_info"))
                {
                    PlayerSaveData.s_PlayerData.UserAuthkey = obj.GetField("user_info").GetField("user_authkey").str;
                    PlayerSaveData.s_PlayerData.UserID = int.Parse(obj.GetField("user_info").GetField("user_id").str);
                    
                    string fb_id = obj.GetField("user_info").GetField("fb_user_id").str;
                    // A non-empty server FB ID marks the account as bound only if it equals the
                    // locally saved one, and the server value then replaces the local one.
                    // Example: local "A" and server "A" gives true; local empty and server "B"
                    // gives false, and "B" is saved. An empty server value leaves both untouched.
                    if(fb_id != string.Empty)
                    {
                        PlayerSaveData.s_PlayerData.IsBindFB = (ObscuredString)fb_id == PlayerSaveData.s_PlayerData.FBUserID;
                        PlayerSaveData.s_PlayerData.FBUserID = fb_id;
                    }
                
                    m_MyAPIManager.SetIDandAuthkey();
                    m_MyInAppPurchaseManager.Init();
                    OnSetUDID();
                    // Only items whose static ItemType is 6 are pushed to the store item manager
                    // with their server count.
                    foreach (JSONObject userItem in obj.GetField("user_item").list)
                    {
                        int dataID = int.Parse(userItem.GetField("item_id").str);
                        if (GameItemStaticDate.s_GameItemMap[dataID].ItemType == 6) 
                        {
                            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.OnUpdateStoreItem(dataID, int.Parse(userItem.GetField("user_item_num").str));
                        }
                    }

                    // Parsed on every login but applied only with m_isLoadChapter. A known chapter
                    // is patched directly, and 0 falls back to the first chapter of the active
                    // build: 120001 by default or for Faith, 120007 for Traitor, 120013 for
                    // Revenge. An unknown non-zero ID patches nothing.
                    int chapterID = int.Parse(obj.GetField("user_info").GetField("user_latest_chapter").str);
                    if(m_isLoadChapter)
                    {
                        if(StageStaticData.s_StageMap.ContainsKey(chapterID))
                        {
                            if(StageStaticData.s_StageMap[chapterID].Next == 0)
                            {
                                PlayerSaveData.s_PlayerData.OnPatchRecord(chapterID, false);
                            }
                            else
                            {
                                PlayerSaveData.s_PlayerData.OnPatchRecord(chapterID, false);
                            }
                        }
                        else if(chapterID == 0)
                        {
                            int cID = 120001;
                            if(m_isFullVerFaith)
                            {
                                cID = 120001;
                            }
                            else if(m_isFullVerTraitor)
                            {
                                cID = 120007;
                            }
                            else if(m_isFullVerRevenge)
                            {
                                cID = 120013;
                            }
                            PlayerSaveData.s_PlayerData.OnPatchRecord(cID, false);
                        }
                    }
                    OnPatchChapterIAP();
                    CheckVersionNum(obj.GetField("game_android_version").str);
                }
                else
                {
                    if(obj.HasField("error"))
                    {
                        // ERROR_0006 shows a message whose callback does nothing, so login stops
                        // there with no scene load.
                        if(obj.GetField("error").str == "ERROR_0006")
                        {
                            MsgControlUI.s_MsgControlUI.setMsg("Error: Server Data Not Found",false,(bool isOK)=>
                            {
                            },false,true);
                            return;
                        }
                    }
                    MsgControlUI.s_MsgControlUI.setMsg("75016",false,(bool isOK)=>
                    {
                        if(PlayerSaveData.s_PlayerData.IsLinkInternet)
                        {
                            Application.Quit();
                        }
                        else
                        {
                            CheckOpening();
                        }
                    },false,true);
                }
        },(string)PlayerSaveData.s_PlayerData.UserAccount, (string)PlayerSaveData.s_PlayerData.UserPassword);
    }

    /// <summary>
    /// Marks chapter IAP store items as owned, with count 1, on every successful login. Each
    /// full-version build gets its own six IDs: 20001–20006, 20007–20012 or 20013–20018. Other
    /// builds get 20001 and 20007.
    /// </summary>
    void OnPatchChapterIAP()
    {
        List<int> listIAP = new List<int>();
        if(m_isFullVerFaith)
        {
            listIAP.AddRange(new int[]{20001, 20002, 20003, 20004, 20005, 20006});
        }
        else if(m_isFullVerTraitor)
        {
            listIAP.AddRange(new int[]{20007, 20008, 20009, 20010, 20011, 20012});
        }
        else if(m_isFullVerRevenge)
        {
            listIAP.AddRange(new int[]{20013, 20014, 20015, 20016, 20017, 20018});
        }
        else
        {
            listIAP.Add(20001);//faith章節 the end
            listIAP.Add(20007);//traitor章節 the end
        }
        foreach(int IAP_ID in listIAP)
        {
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.OnUpdateStoreItem(IAP_ID, 1);
        }
    }

    /// <summary>
    /// Same register request as OnGuestRegist, but with no FB binding, IAP setup or version check.
    /// It always continues to CheckAccount or CheckOpening, even without user_info. With
    /// credentials stored, CheckAccount then goes on to OnAccountLogin. If registration fails,
    /// IsSetUDID stays false, so the next launch tries this path again.
    /// </summary>
    void OnGuestRegistByPremium(){
        int type = 0;
        //參數 0 為Guest, 1 為FB
        type = 1;
        Debug.Log("regist premium account and set device idendifer::: start");

        MyAPIManager.s_MyAPIManager.Call(false, "register",(JSONObject obj)=>{
            if(obj.HasField("user_info"))
            {
                PlayerSaveData.s_PlayerData.UserAccount = obj.GetField("user_info").GetField("user_account").str;
                PlayerSaveData.s_PlayerData.UserPassword = obj.GetField("user_info").GetField("user_password").str;
                PlayerSaveData.s_PlayerData.UserAuthkey = obj.GetField("user_info").GetField("user_authkey").str;
                PlayerSaveData.s_PlayerData.UserID = int.Parse(obj.GetField("user_info").GetField("user_id").str);
                PlayerSaveData.s_PlayerData.UserOsType = int.Parse(obj.GetField("user_info").GetField("user_os_type").str);
                m_MyAPIManager.SetIDandAuthkey();
                OnSetUDID();
                Debug.Log("regist premium account and set device idendifer::: done");
            }
            if(m_isLogin)
            {
                CheckAccount();
            }
            else
            {
                CheckOpening();
            }
        },type, Application.identifier);
    }

    /// <summary>
    /// Sends the device identifier once. The callback sets IsSetUDID without inspecting the reply,
    /// and once the flag is set, later calls from the registration and login paths return
    /// immediately.
    /// </summary>
    void OnSetUDID(){
        if(PlayerSaveData.s_PlayerData.IsSetUDID)
        {
            return;
        }
        MyAPIManager.s_MyAPIManager.Call(false, "save_device_identifier",(JSONObject obj)=>{
            PlayerSaveData.s_PlayerData.IsSetUDID = true;
        }, SystemInfo.deviceUniqueIdentifier);
    }
}
