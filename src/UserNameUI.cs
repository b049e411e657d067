/*
 * Nickname entry dialog. While it exists the game is paused and the HUD hidden, and destroying it
 * restores both. Input is trimmed and checked for a length of 1 to 14 before being sent to the
 * server. On success the name is saved and sent to the rank manager, then OnSetNameCallBack either
 * offers Facebook binding or reports the outcome to the scene manager. The default button skips
 * naming and goes straight to that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

#pragma warning disable 0649

public class UserNameUI : MonoBehaviour {

	[SerializeField] private InputField m_inputName;
	/// <summary>
	/// Set only after the server accepts a name; it lets OnSetNameCallBack tell a named exit from a
	/// skipped one.
	/// </summary>
	private bool isSetName;

	void Start() {
		if ( MyGameEventManager.s_MyGameEventManager.m_GameManagerControl == null ) {
			return;
		}
		MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnPauseGame();
		MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(false, true);
	}

	void OnDestroy() {
		if ( MyGameEventManager.s_MyGameEventManager.m_GameManagerControl == null ) {
			return;
		}
		MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnResumeGame();
		MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(true, true);
	}

	public void OnBtnSendMyName() {
		string name = m_inputName.text;
		name = name.Trim();
		if (IsLegalName(name)) {
			OnAPIUserNickName(name);
		}
	}

	public void OnBtnSendDefault() {
		OnSetNameCallBack ();
		// The callback runs first and opens its dialog, and then the destroy triggers OnDestroy's
		// resume.
		Destroy (this.gameObject);
	}

	bool IsLegalName(string s) {
		bool isSensitive = false;

		if (s.Length == 0) {
			MsgControlUI.s_MsgControlUI.setMsg("75037", false, null, true, true);
			return false;
		}

		// A 15-character name is rejected here; exactly 14 characters passes.
		if ( s.Length > 14 ) {
			MsgControlUI.s_MsgControlUI.setMsg("75036", false, null, true, true);
			return false;
		}

		if ( isSensitive ) {
			MsgControlUI.s_MsgControlUI.setMsg("75035", false, null, true, true);
			return false;
		}
		return true;
	}

	void OnAPIUserNickName(string name) {
		bool isExist = false;
		MyAPIManager.s_MyAPIManager.Call (true, "add_user_nick_name", obj => {
			// isExist stops the general failure message from being shown on top of this one.
			if(obj.HasField("error") && obj.GetField("error").str == "ERROR_0012")
			{
				isExist = true;
				MsgControlUI.s_MsgControlUI.setMsg("75038", false, null, true, true);
			}
			if (obj.b) {
				PlayerSaveData.s_PlayerData.UserName = name;
				MyGameEventManager.s_MyGameEventManager.m_MyRankManager.OnSetRankName(name);
				isSetName = true;
				OnSetNameCallBack();
				Destroy(this.gameObject);
			} else {
				if(!isExist)
				{
					MsgControlUI.s_MsgControlUI.setMsg("77632", false, null, true, true);
				}
			}
		}, name);
	}

	//設定暱稱後判斷執行，是否綁定FB
	void OnSetNameCallBack() {
		// An unbound account with Facebook linked is offered binding through the system menu's
		// OnBtnFB. Declining reports false to the scene manager.
		if (!PlayerSaveData.s_PlayerData.IsBindFB && PlayerSaveData.s_PlayerData.IsLinkFacebook) {
			MsgControlUI.s_MsgControlUI.setMsg("75029", true, (bool b) => {
				if(b){
					MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_SystemUI.OnBtnFB();
				}else{
					MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnBindFBCallback(false);
				}
			}, true, true);
		} else if (isSetName) {
			MsgControlUI.s_MsgControlUI.setMsg("77631", false, (bool obj) => {
				MyGameTools.ShowLog("設定暱稱和綁定FB:設定暱稱完成");
				MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnBindFBCallback(true);
			}, true, true);
		} else {
			MyGameTools.ShowLog("設定暱稱和綁定FB:未設定暱稱");
			MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnBindFBCallback(false);
		}
	}
}
