using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The book's quest page: while shown, its page list shows the stage's quests and follows every
/// change of them.
/// </summary>
public class TaskControlUI : MonoBehaviour {

	public TaskPageControlUI m_TaskPage;

	void OnEnable() {
		MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.DataChangeCallback += OnTaskChange;
		OnTaskChange();
	}

	void OnDisable() {
		MyTaskManagerControl tasks = MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl;
		if (tasks != null) {
			tasks.DataChangeCallback -= OnTaskChange;
		}
	}

	void OnTaskChange() {
		MyTaskManagerControl tasks = MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl;
		m_TaskPage.ShowTasks(tasks.FinishedTasks, tasks.UnfinishedTasks);
	}
}
