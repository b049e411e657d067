/*
 * Groups the scene objects and the talk ID that one stage needs; [Serializable] lets Unity show
 * and save it as a nested block in a component's inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class MyStageParameter
{
	[Tooltip("關卡ID")] 
	public MyStageType m_StageType = MyStageType.none;
	[Tooltip("動畫或演武時要隱藏")]
	public GameObject m_gMonsters = null;
	[Tooltip("非編關的Boss")]
	public GameObject m_gFakeBoss = null;
	[Tooltip("Boss場景特效")]
	public GameObject m_gEffect = null;
	[Tooltip("含Collider, 特效")]
	public GameObject m_gObstacle = null;
	[Tooltip("使用關鍵道具對應地點Trigger")]
	public GameObject m_gKeyItemTrigger = null;
	[Tooltip("觸動頌雅點燃祭壇火的動畫trigger")]
	public GameObject m_gAnimTrigger = null;
	[Tooltip("動畫結束後開啟的事件Trigger")]
	public GameObject m_EventTrigger = null;
	[Tooltip("Shiya出場動畫")]
	public GameObject shiyaAnimation = null;
	[Tooltip("關卡完成後要跑的對話ID")]
	public int m_GameCompleteTalkID = 0;
	[Tooltip("假的薩爾圖(死掉動作)")]
	public GameObject m_gDeadSaltoo = null;
	public GameObject m_gDeadShiya = null;
}
