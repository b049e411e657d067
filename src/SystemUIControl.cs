/*
 * In-game system menu: it pauses the game while open and holds the option toggles, the menu, intro
 * and test button groups with their sub-pages, the Facebook binding flow and several test
 * shortcuts. Start fetches the Facebook component and runs OnInit once to load the toggles and
 * language options from PlayerSaveData. OnEnable runs on every show and resets the view to the
 * main menu. SiteDiscrimination is set by the clause page handlers and read by
 * OnOpenTermsOfServicePage. Binding goes OnBtnFB, then Login, then OnBindFBAccount and a server
 * call, and ends in OnBindingFinished, which resumes play and reports the result to the scene
 * manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.ObscuredTypes;
#pragma warning disable 0649

/// <summary>
/// Implements IFBSociety so that OnBtnFB can register this object as m_FB.impl and receive fbLogin
/// when a login fails.
/// </summary>
public class SystemUIControl : MonoBehaviour, IFBSociety {

	/// <summary>
	/// Used to pause, resume, add lives, retry and reach the stage manager; only OnModifyKeyboard
	/// checks it for null.
	/// </summary>
	public GameManagerControl m_GameManager;
	/// <summary>
	/// Set in Start from the MyAPIManager singleton, so OnBtnFB needs Start to have run first.
	/// </summary>
	private FBSociety m_FB;

	[SerializeField] private Toggle m_FastToggle;
	[SerializeField] private Toggle m_LogToggle;
	[SerializeField] private Toggle m_TestModeToggle;
	[SerializeField] private Toggle m_KeyboardToggle;
	[SerializeField] private Toggle m_SoundToggle;
	[SerializeField] private Button m_RankButton;
	[SerializeField] private Button m_FBButton;
	[SerializeField] private Text m_FBBtnText;

	[SerializeField] private LocalizeUI m_Title;
	[SerializeField] private GameObject m_MenuPage;
	[SerializeField] private GameObject m_SynopsisPage;
	[SerializeField] private GameObject m_GamePlayDescriptionPage;
	[SerializeField] private GameObject m_ClauseStatementPage;
	[SerializeField] private GameObject m_CustomerServicePage;
	[SerializeField] private LocalizeUI m_SynopsisContent;
	[SerializeField] private LocalizeUI m_ClauseStatementContent;

	[SerializeField] private GameObject m_LanguagePage;

	/// <summary>
	/// Index order is shared with OnInit and OnSetLangauge: 0 English, 1 Traditional Chinese, 2
	/// Simplified Chinese, 3 Portuguese, 4 Spanish, 5 French, 6 Italian, 7 German.
	/// </summary>
	[Header("語系選項")]
	[SerializeField] private Toggle[] LangOptions;
	/// <summary>
	/// Shown only when IsTestVersion is set (see OnInit).
	/// </summary>
	[Header("測試選項")]
	[SerializeField] private GameObject[] TestOptions;
	/// <summary>
	/// Shown only when IsDemo is set (see OnInit).
	/// </summary>
	[Header("DEMO選項")]
	[SerializeField] private GameObject[] DemoOptions;


	[SerializeField] private GameObject MenuButtons;//一般效果
	[SerializeField] private GameObject IntroButtons;//遊戲介紹
	[SerializeField] private GameObject TestButtons;//測試選項
	/// <summary>
	/// When true, OnEnable opens the language page in place of the menu page.
	/// </summary>
	[SerializeField] private bool m_isUseForLanguage;//SystemUIControl 是否只用在語系page

	private int iDefaultMoveRange = 70;
	public GameObject SiteButton;
	/// <summary>
	/// A value of 0 makes the terms button do nothing; OnOpenClauseStatementPage and
	/// OnSetClauseStatement set it.
	/// </summary>
	public int SiteDiscrimination = 0;	// 0 default, 1 terms , 2 policy;
	private int jumplevel = 0;
	/// <summary>
	/// Set after the first quick pass; after that OnBtnQuickPass only closes the menu. Nothing in
	/// this class clears it.
	/// </summary>
	private bool isJumped = false;
	/// <summary>
	/// Replaced in OnInit by the saved language, and in OnSetLangauge by the player's choice.
	/// </summary>
	private MyLanguage m_lang = MyLanguage.English;	
	/// <summary>
	/// The first pair is used when the app identifier contains "zalnonia", the second pair for any
	/// other identifier.
	/// </summary>
	private string url_zalnonia_terms = "http://www.north-publisher.example/terms.html";
	private string url_zalnonia_policy = "http://www.north-publisher.example/privacy-policy.html";
	private string url_galrorix_terms = "http://www.south-publisher.example/terms_of_service.html";
	private string url_galrorix_policy = "http://www.south-publisher.example/privacy_policy.html";

	/// <summary>
	/// Runs once, after the first OnEnable, so OnInit loads the toggles after the pages have
	/// already been reset.
	/// </summary>
	void Start () {
		m_FB = MyAPIManager.s_MyAPIManager.GetComponent<FBSociety>();
		OnInit();
		if(SiteButton != null)
		{
			SiteButton.SetActive(false);
		}
		// Starts with the terms button idle until a clause page sets a site.
		SiteDiscrimination = 0;
	}

	/// <summary>
	/// Runs each time the menu is shown, including through SetActive(true), and always starts on
	/// the main button group with every sub-page hidden.
	/// </summary>
	void OnEnable() {
		m_MenuPage.SetActive(true);
		MenuButtons.SetActive(true);
		TestButtons.SetActive(false);
		IntroButtons.SetActive(false);

		// Brings back the account name, since OnOpenIntroButtons replaces the title with a
		// localized key.
		if (m_Title.theText != null) {
			m_Title.theText.text = PlayerSaveData.s_PlayerData.UserAccount;
		}

		m_SynopsisPage.SetActive(false);
		m_GamePlayDescriptionPage.SetActive(false);
		m_ClauseStatementPage.SetActive(false);
		m_CustomerServicePage.SetActive(false);
		m_LanguagePage.SetActive(false);
		// In language-only mode the menu page is swapped for the language page after the general
		// reset.
		if (m_isUseForLanguage)
		{
			m_MenuPage.SetActive(false);
			m_LanguagePage.SetActive(true);			
		}
	}

	/// <summary>
	/// Copies saved settings into the toggles. Setting Toggle.isOn raises onValueChanged when the
	/// value changes, so any handler wired to a toggle also runs here.
	/// </summary>
	void OnInit() {
		m_FastToggle.isOn = false;
		m_KeyboardToggle.isOn = Application.isEditor;
		m_TestModeToggle.isOn = PlayerSaveData.s_PlayerData.IsTestMode;
		// A missing IsShowLog key reads as 0, so the log toggle starts off.
		m_LogToggle.isOn = PlayerPrefs.GetInt("IsShowLog") == 1;
		m_SoundToggle.isOn = !PlayerSaveData.s_PlayerData.IsMute;
		m_RankButton.interactable = PlayerSaveData.s_PlayerData.IsLinkInternet;
		// Offline, the whole rank row is hidden, not just disabled.
		m_RankButton.transform.parent.gameObject.SetActive(PlayerSaveData.s_PlayerData.IsLinkInternet);
		m_FBButton.interactable = PlayerSaveData.s_PlayerData.IsLinkFacebook;

		bool isBind = PlayerSaveData.s_PlayerData.IsBindFB;
		// Replaces the value set just above: the button is enabled only when the account is not
		// bound, the player is online and Facebook is linked.
		m_FBButton.interactable = (!isBind && PlayerSaveData.s_PlayerData.IsLinkInternet && PlayerSaveData.s_PlayerData.IsLinkFacebook);
		m_FBBtnText.text = (!isBind) ? MyLocalization.Get(77569) : "Facebook Connected";// 已連結 Facebook
		

		//測試選項
		for (int i = 0; i < TestOptions.Length; i++) {
			TestOptions [i].SetActive (PlayerSaveData.s_PlayerData.IsTestVersion);
		}
		//DEMO版選項
		for (int i = 0; i < DemoOptions.Length; i++) {
			DemoOptions [i].SetActive (PlayerSaveData.s_PlayerData.IsDemo);
		}

		bool isDesktopEditor = ((Application.platform==RuntimePlatform.OSXEditor || Application.platform==RuntimePlatform.WindowsEditor));
		// The keyboard row appears only in a macOS or Windows editor running a test version.
		m_KeyboardToggle.transform.parent.gameObject.SetActive(isDesktopEditor && PlayerSaveData.s_PlayerData.IsTestVersion);

		bool isChineseVer = PlayerSaveData.s_PlayerData.IsChineseVer;
		// The fallback passed to ToEnum depends on the build: Traditional Chinese for the Chinese
		// version, English otherwise.
		m_lang = PlayerSaveData.s_PlayerData.Language.ToEnum(isChineseVer ? MyLanguage.TraditionalChinese : MyLanguage.English);
		
		// Options 1 and 2 show only on the Chinese version and all the others only on other
		// versions; a Chinese build with eight options shows just the two Chinese ones.
		for (int i = 0; i < LangOptions.Length; i++) {
			if(i == 1 || i == 2)
			{
				LangOptions[i].transform.parent.gameObject.SetActive (isChineseVer);
			}
			else
			{
				LangOptions[i].transform.parent.gameObject.SetActive (!isChineseVer);
			}
		}
		//初始化選項，勾選
		if(m_lang == MyLanguage.English){
			LangOptions[0].isOn = true;
		}else if(m_lang == MyLanguage.TraditionalChinese){
			LangOptions[1].isOn = true;
		}else if(m_lang == MyLanguage.SimplifiedChinese){
			LangOptions[2].isOn = true;
		}else if(m_lang == MyLanguage.Portuguese){
			LangOptions[3].isOn = true;
		}else if(m_lang == MyLanguage.Spanish){
			LangOptions[4].isOn = true;
		}else if(m_lang == MyLanguage.French){
			LangOptions[5].isOn = true;
		}else if(m_lang == MyLanguage.Italian){
			LangOptions[6].isOn = true;
		}else if(m_lang == MyLanguage.German){
			LangOptions[7].isOn = true;
		}
	}
	/// <summary>
	/// Opening pauses the game after the object activates, so OnEnable has already reset the pages;
	/// closing resumes it.
	/// </summary>
	public void SetActive(bool isOpen) {
		this.gameObject.SetActive(isOpen);
		if (isOpen) {
			m_GameManager.OnPauseGame();
		} else 	{
			m_GameManager.OnResumeGame();
		}
	}
	public void OnOpenTestButtons()
	{
		MenuButtons.SetActive(false);
		TestButtons.SetActive(true);
		IntroButtons.SetActive(false);
	}

	public void OnModifyJoyStick() {
	}

	public void OnModifyShowEnemyInfo() {
	}

	/// <summary>
	/// Changes the global Time.timeScale, so everything driven by scaled time runs 2.5 times faster
	/// while this is on.
	/// </summary>
	public void OnFastMode() {
		bool isOpen = m_FastToggle.isOn;
		Time.timeScale = (isOpen) ? 2.5f : 1f;
	}

	public void OnModifyTestMode() {
		bool isOn = m_TestModeToggle.isOn;
		PlayerSaveData.s_PlayerData.IsTestMode = isOn;
	}

	/// <summary>
	/// Saves the choice for OnInit and toggles the reporter. If an object named CanvesTestUse
	/// exists, it drives the ShowFPS on that object's first child and clears the FPS text when
	/// logging is turned off.
	/// </summary>
	public void OnModifyShowLog() {
		bool isOpen = m_LogToggle.isOn;
		PlayerPrefs.SetInt("IsShowLog", (isOpen)?1:0);
		MyGameEventManager.s_MyGameEventManager.m_Reporter.SetActive(isOpen);
		GameObject testCanvas = GameObject.Find("CanvesTestUse");
		if(testCanvas != null)
		{
			ShowFPS showFPS = testCanvas.transform.GetChild(0).GetComponent<ShowFPS>();
			showFPS.isOpen = isOpen;
			if(!isOpen)
			{
				showFPS.m_Text.text = null;
			}
		}
	}

	/// <summary>
	/// The toggle means "sound on", so its value is inverted into IsMute and applied through the
	/// global listener volume of 0 or 1.
	/// </summary>
	public void OnModifySound() {
		bool isMute = !m_SoundToggle.isOn;
		PlayerSaveData.s_PlayerData.IsMute = isMute;
		AudioListener.volume = (isMute) ? 0f : 1f;
	}

	public void OnModifyKeyboard() {
		bool isOpen = m_KeyboardToggle.isOn;
		if ( m_GameManager == null ) {
			return;
		}
		m_GameManager.m_MainUI.IsUseKeyboard = isOpen;
	}

	/// <summary>
	/// Does nothing unless this is a TV build.
	/// </summary>
	public void OnOpenInputTestPage() {
		if (!PlayerSaveData.s_PlayerData.IsTV) {
			return;
		}
		MyGameEventManager.s_MyGameEventManager.m_MyInputManager.OnOpenInputTest();
	}

	public void OnBtnAddLife() {
		m_GameManager.OnAddGameLife(false);
	}

	public void OnBtnRetry() {
		m_GameManager.OnRetry (false);
	}

	/// <summary>
	/// Closes the menu first, which resumes the game, and then opens the rank UI.
	/// </summary>
	public void OnBtnOpenRank() {
		SetActive (false);
		MyGameEventManager.s_MyGameEventManager.m_MyRankManager.OnBtnOpenRankUI ();
	}

	/// <summary>
	/// Loads menu scene 0 only when the player confirms the dialog.
	/// </summary>
	public void OnBtnOpenMenu() {
		MsgControlUI.s_MsgControlUI.setMsg("77652", true, (obj) => {
			if(obj){
				MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadMenu(0);
			}
		}, false, true);
    }

	/// <summary>
	/// Sets both chapter IDs to Chapter3, clears chapter saves and story flags, and grants the key
	/// item tied to the Chapter4 stage when that item exists in the item map. It then asks to
	/// return to the menu.
	/// </summary>
	public void OnBtnResetRecord() {
		PlayerSaveData.s_PlayerData.ProgressChapterID = (int)GameAllStageChapter.Chapter3;
		PlayerSaveData.s_PlayerData.NowChapterID = (int)GameAllStageChapter.Chapter3;

		PlayerSaveData.s_PlayerData.OnClearAllChapterSaved ();
		PlayerSaveData.s_PlayerData.IsCompleteStoryI = false;
		PlayerSaveData.s_PlayerData.IsEndingI = false;

		int keyItemID = StageStaticData.s_StageMap[(int)GameAllStageChapter.Chapter4].KeyItemID;
		if (GameItemStaticDate.s_GameItemMap.ContainsKey(keyItemID)) {
			MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem (keyItemID, 1, false);
		}
		OnBtnOpenMenu ();
        
    }

	/// <summary>
	/// On the first use it completes a fixed task list for the current chapter (the chapter is
	/// looked up through the stage map from NowChapterID), grants the stage key item, hides
	/// direction hints and moves the player to the save point. A chapter outside 1–6 completes no
	/// tasks but still runs the remaining steps. For example, chapter 3 completes seven tasks.
	/// </summary>
	public void OnBtnQuickPass() {
		List<int> taskIDs = new List<int>();
		int chapter = StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Chapter;
		if (!isJumped){
		if (chapter == 1) {
			taskIDs.AddRange (new int[8]{ 100001, 100002, 100003, 100020, 100021, 100022, 100026, 100027 });
		}else if(chapter == 2){
			// In chapter 2 the main character is switched when the player is currently Saltoo.
			if (m_GameManager.m_CharacterManager.player.m_chTag == CharacterManagerControl.CharacterTag.Saltoo){
				m_GameManager.m_CharacterManager.OnChangeMainCharacter(true);
			}			
			taskIDs.AddRange (new int[8]{ 100004, 100005, 100006, 100023, 100029, 100030, 100031,100032});			
		}else if(chapter == 3){
			taskIDs.AddRange (new int[7]{ 100007, 100008, 100009,100010, 100034, 100035, 100036});			
		}else if(chapter == 4){
			taskIDs.AddRange (new int[7]{ 100011, 100012, 100013, 100024, 100039, 100040, 100041 });			
			//補足死掉的次數
			for(int i=0; i < m_GameManager.GameLifeLimit;i++){
				m_GameManager.OnAddGameLife(true);
			}
		}else if(chapter == 5){
			taskIDs.AddRange (new int[7]{ 100014, 100015, 100016, 100044, 100045, 100046, 100047 });			
		}else if(chapter == 6){
			taskIDs.AddRange (new int[7]{ 100017, 100018, 100019, 100025, 100050, 100051, 100052 });
		}

		//直接送任務獎勵
		m_GameManager.m_StageManager.TestAddKeyItem();

		foreach(int task in taskIDs){
			MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.CompleteTask(task, true);
		}

		//Hide direction page
		MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnDisableDirection();
		m_GameManager.m_StageManager.OnShowAngerButton();
		//Set Save Point
		PlayerSaveData.s_PlayerData.NowChapPositionSaved = m_GameManager.m_StageManager.m_trSavePointPos.position;
		PlayerSaveData.s_PlayerData.NowChapRotationSaved = m_GameManager.m_StageManager.m_trSavePointPos.rotation.eulerAngles;		
		m_GameManager.m_StageManager.OnToSavePoint();

		isJumped = true;
		}
		// Runs even after a quick pass has been used, so the button still closes the menu and
		// resumes play.
		this.SetActive (false);
	}

	/// <summary>
	/// Pauses and hides the HUD only when a game manager exists. OnBindFBAccount is passed to
	/// Login, and a failed login comes back through fbLogin.
	/// </summary>
	public void OnBtnFB() {
		if ( MyGameEventManager.s_MyGameEventManager.m_GameManagerControl != null ) {
			MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnPauseGame();
			MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(false, true);
		}
		m_FB.impl = this;
		m_FB.Login(OnBindFBAccount);
	}

	/// <summary>
	/// A failed or cancelled login ends the binding: the game resumes and the HUD returns.
	/// </summary>
	public void fbLogin(bool success, string id) {
		if (!success) {
			OnBindingFinished(false);
		}
	}

	/// <summary>
	/// Sends the Facebook user ID to the server. ERROR_0011 opens a yes/no dialog: yes runs
	/// OnUnbindFB, no logs out. Otherwise obj.b decides between saving IsBindFB with a success
	/// message and logging out with a failure message; both end in OnBindingFinished once the
	/// dialog closes.
	/// </summary>
	void OnBindFBAccount() {
		//綁定FB流程
		MyAPIManager.s_MyAPIManager.Call (true, "save_fb_user_id", obj=>{
			if(obj.HasField("error") && obj.GetField("error").str == "ERROR_0011")
			{
				MsgControlUI.s_MsgControlUI.setMsg("75030", true, (bool b) => {
					if(b){
						OnUnbindFB();
					}else{
						m_FB.Logout();
					}
				}, false, true);

				// Keeps the error response from also reaching the obj.b branch below.
				return;
			}
			if(obj.b){
				PlayerSaveData.s_PlayerData.IsBindFB = true;
				MsgControlUI.s_MsgControlUI.setMsg("75031", false, (bool b) => {
					OnBindingFinished(true);
				}, false, true);
			}else{
				MsgControlUI.s_MsgControlUI.setMsg("77632", false, (bool b) => {
					OnBindingFinished(false);
				}, false, true);	
				m_FB.Logout ();
			}
		}, PlayerSaveData.s_PlayerData.FBUserID);
	}

	/// <summary>
	/// Same shape as OnBindFBAccount but calls Unbind_fb_user_id; ERROR_0013 shows its own message,
	/// logs out and ends with false.
	/// </summary>
	void OnUnbindFB() {
		//解除關連
		MyAPIManager.s_MyAPIManager.Call (true, "Unbind_fb_user_id", obj=>{
			if(obj.HasField("error") && obj.GetField("error").str == "ERROR_0013")
			{
				MsgControlUI.s_MsgControlUI.setMsg("75032", false, (bool b) => {
					OnBindingFinished(false);
				}, false, true);	
				m_FB.Logout ();
				return;
			}
			if(obj.b){
				PlayerSaveData.s_PlayerData.IsBindFB = true;
				MsgControlUI.s_MsgControlUI.setMsg("75031", false, (bool b) => {
					OnBindingFinished(true);
				}, false, true);
			}else{
				MsgControlUI.s_MsgControlUI.setMsg("77632", false, (bool b) => {
					OnBindingFinished(false);
				}, false, true);	
				m_FB.Logout ();
			}
		}, PlayerSaveData.s_PlayerData.FBUserID);
	}

	/// <summary>
	/// Undoes what OnBtnFB did when a game manager exists, then always reports the result to the
	/// scene manager.
	/// </summary>
	void OnBindingFinished(bool isDone = false) {
		if ( MyGameEventManager.s_MyGameEventManager.m_GameManagerControl != null ) {
			MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnResumeGame();
			MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(true, true);
		}
		MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnBindFBCallback(isDone);
	}


	public void OnOpenIntroButtons()
	{
		MenuButtons.SetActive(false);
		TestButtons.SetActive(false);
		IntroButtons.SetActive(true);
		// The title shows a localized key until OnEnable or OnBtnReturnOrClose restores the
		// account name.
		m_Title.SetKey(77578);
	}

	public void OnOpenSynopsisPage() {
		m_MenuPage.SetActive(false);
		m_SynopsisPage.SetActive(true);
	}

	public void OnOpenGamePlayDescriptionPage() {
		m_MenuPage.SetActive(false);
		m_GamePlayDescriptionPage.SetActive(true);
	}

	/// <summary>
	/// Opens on the first clause, matching OnSetClauseStatement(1); the site button appears only
	/// when online.
	/// </summary>
	public void OnOpenClauseStatementPage() {
		m_MenuPage.SetActive(false);
		m_ClauseStatementPage.SetActive(true);
		m_ClauseStatementContent.SetKey(77589);
		// 增加條目
		SiteButton.SetActive(PlayerSaveData.s_PlayerData.IsLinkInternet);
		SiteDiscrimination = 1;
	}

	public void OnOpenCustomerServicePage() {
		m_MenuPage.SetActive(false);
		m_CustomerServicePage.SetActive(true);
	}

	public void OnOpenLanguagePage() {
		m_MenuPage.SetActive(false);
		m_LanguagePage.SetActive(true);
	}
	/// <summary>
	/// SiteDiscrimination 1 opens terms and 2 opens the policy; any other value does nothing.
	/// </summary>
	public void OnOpenTermsOfServicePage() {
		// 條目 TERMS OF SERVICE / CLAUSE STATEMAMENT
		if (SiteDiscrimination == 1)
		{
			Application.OpenURL(GetURLTerms);
		}
		else if (SiteDiscrimination == 2)
		{
			Application.OpenURL(GetURLPolicy);
		}
	}
	private string GetURLTerms {
		get {
			if(Application.identifier.Contains("zalnonia"))
			{
				return url_zalnonia_terms;
			}
			else
			{
				return url_galrorix_terms;
			}
		}
	}

	private string GetURLPolicy{
		get {
			if(Application.identifier.Contains("zalnonia"))
			{
				return url_zalnonia_policy;
			}
			else
			{
				return url_galrorix_policy;
			}
		}

	}

	public void OnOpenFacebookPage() {
		
	}

	/// <summary>
	/// Moves the EventSystem selection to this object, goes back to the intro group and hides the
	/// site button and every sub-page. SiteDiscrimination keeps its last value.
	/// </summary>
	public void OnBtnReturnIntroButtons()
	{
		m_MenuPage.SetActive(true);
		EventSystem.current.SetSelectedGameObject(this.gameObject);
		OnOpenIntroButtons();
		SiteButton.SetActive(false);
		m_SynopsisPage.SetActive(false);
		m_GamePlayDescriptionPage.SetActive(false);
		m_ClauseStatementPage.SetActive(false);
		m_CustomerServicePage.SetActive(false);
	}

	/// <summary>
	/// Inside the intro group or on the language page this returns to the main menu and restores
	/// the title; anywhere else it closes the whole menu and resumes the game.
	/// </summary>
	public void OnBtnReturnOrClose() {
		if (IntroButtons.activeInHierarchy || m_LanguagePage.activeInHierarchy) {
			m_MenuPage.SetActive (true);
			MenuButtons.SetActive (true);
			TestButtons.SetActive (false);
			IntroButtons.SetActive (false);
			m_LanguagePage.SetActive (false);
			if (m_Title.theText != null) {
				m_Title.theText.text = PlayerSaveData.s_PlayerData.UserAccount;
			}
		} else {
			SetActive (false);
		}
	}

    /// <summary>
    /// Indices other than 1–3 leave the synopsis text unchanged.
    /// </summary>
    public void OnSetSynopsis(int index) {
        if (index == 1) {
            m_SynopsisContent.SetKey(77584);
		} else if (index == 2) {
            m_SynopsisContent.SetKey(77594);
		}else if(index==3){
			m_SynopsisContent.SetKey(0);
		}
	}

	/// <summary>
	/// Index 1 selects terms and 2 the policy, both with the site button shown only when online.
	/// Index 3 hides the button and resets SiteDiscrimination to 0. Any other index hides the
	/// button and keeps SiteDiscrimination as it was.
	/// </summary>
	public void OnSetClauseStatement(int index) {
		if (index == 1) {
			m_ClauseStatementContent.SetKey(77589);
			// 增加條目
			SiteButton.SetActive(PlayerSaveData.s_PlayerData.IsLinkInternet);
			SiteDiscrimination = 1;
		} else if (index == 2) {
			m_ClauseStatementContent.SetKey(77590);
			// 增加條目
			SiteButton.SetActive(PlayerSaveData.s_PlayerData.IsLinkInternet);
			SiteDiscrimination = 2;
		} else if (index == 3) {
			m_ClauseStatementContent.SetKey(77591);
			// 增加條目
			SiteButton.SetActive(false);
			SiteDiscrimination = 0;
		} else {
			// 增加條目
			SiteButton.SetActive(false);
		}
	}

	/// <summary>
	/// Selects the firstOption of the parent's FirstOptionTool; without that component nothing
	/// changes.
	/// </summary>
	void OnEventSysSelectOption(GameObject parent) {
		FirstOptionTool tool = parent.GetComponent<FirstOptionTool>();
		if ( tool == null ) {
			return;
		}
		EventSystem.current.SetSelectedGameObject(tool.firstOption);
	}

	/// <summary>
	/// Uses the same index mapping as LangOptions. An index outside 0–7 keeps the previous m_lang,
	/// but SetLanguage is still called with it.
	/// </summary>
	public void OnSetLangauge(int index) {
        if (index == 0) {
            m_lang = MyLanguage.English;
		} else if (index == 1) {
			m_lang = MyLanguage.TraditionalChinese;
		} else if (index == 2) {
			m_lang = MyLanguage.SimplifiedChinese;
		} else if (index == 3) {
			m_lang = MyLanguage.Portuguese;
		} else if (index == 4) {
			m_lang = MyLanguage.Spanish;
		} else if (index == 5) {
			m_lang = MyLanguage.French;
		} else if (index == 6) {
			m_lang = MyLanguage.Italian;
		} else if (index == 7) {
			m_lang = MyLanguage.German;
		}

		Debug.Log(index + "index");
		MyLocalization.SetLanguage (m_lang);
	}
}
