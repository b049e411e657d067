using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
#pragma warning disable 0649

/// <summary>
/// The quest list: one row per quest, the finished ones first, then the open ones in order.
/// </summary>
public class TaskPageControlUI : MonoBehaviour {

	public RectTransform m_Grid;
	[Header("任務的Prefab")]
	public GameObject m_TaskItemUI;

	public void ShowTasks(List<int> finished, List<Task> unfinished) {
		MyGameTools.RemoveAllChildObject(m_Grid);
		foreach (int id in finished) {
			MyGameTools.AddChild<TaskItemUI>(m_TaskItemUI, m_Grid, false).SetTask(id, null);
		}
		foreach (Task task in unfinished) {
			MyGameTools.AddChild<TaskItemUI>(m_TaskItemUI, m_Grid, false).SetTask(task.TaskID, task);
		}
	}
}
