/*
 * After DelayTime seconds from Start, applies the buff for SkillID to the current player when
 * IsTargetNowPlayer is set, and otherwise does nothing.
 */
using UnityEngine;

public class CreateBuff : MonoBehaviour
{
	public int SkillID;
	public float DelayTime;
	public bool IsTargetNowPlayer;

	void Start()
	{
		StartCoroutine(MyGameTools.IDelay(DelayTime, delegate
		{
			if (IsTargetNowPlayer)
			{
				// The player must be a CharacterControl; the as cast yields null otherwise.
				var ch = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player as CharacterControl;
				ch.OnCreateBuff(SkillID);
			}
		}));
	}
}
