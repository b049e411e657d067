using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

#pragma warning disable 0649

/// <summary>
/// Shows the account name once at start and does not track later changes.
/// </summary>
public class userAccountNameUI : MonoBehaviour {

	public Text userAccountName;

	// Use this for initialization
	void Start () {
		userAccountName.text = PlayerSaveData.s_PlayerData.UserAccount;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
