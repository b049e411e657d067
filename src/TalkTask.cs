/*
 * Holds a talk ID on a scene object and has no behaviour of its own.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
#pragma warning disable 0649

public class TalkTask : MonoBehaviour {

	public int m_talkID;

	void OnDisable() {
	}
}
