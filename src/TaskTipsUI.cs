using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
#pragma warning disable 0649

/// <summary>
/// The HUD's quest tip: the first open quest, the one the next kill, pickup, use or event
/// advances; hidden when none is open.
/// </summary>
public class TaskTipsUI : MonoBehaviour {

	public GameObject m_Tip;
	public TaskItemUI m_Task;

	void Start() {
		MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.DataChangeCallback += OnTaskChange;
		OnTaskChange();
	}

	void OnDestroy() {
		MyTaskManagerControl tasks = MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl;
		if (tasks != null) {
			tasks.DataChangeCallback -= OnTaskChange;
		}
	}

	void OnTaskChange() {
		List<Task> open = MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.UnfinishedTasks;
		m_Tip.SetActive(open.Count > 0);
		if (open.Count > 0) {
			m_Task.SetTask(open[0].TaskID, open[0]);
		}
	}
}
