/*
 * Plays a UI effect sound chosen by the audioName string set on the object.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class UIButtonSound : MonoBehaviour {

	public string audioName;

	public void OnClickUIButtonSound() {
		
		// Names match MyEffectSound members; any other name, including null, plays
		// MyEffectSound.None.
		switch (audioName) {
		case "AudioUI001":
			MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound (MyEffectSound.AudioUI001);
			break;
		case "AudioUI002":
			MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound (MyEffectSound.AudioUI002);
			break;
		default:
			MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound (MyEffectSound.None);
			break;
		}
	}

}
