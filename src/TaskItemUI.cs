using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
#pragma warning disable 0649

/// <summary>
/// One quest's row: its description, the progress of each requirement ("1/2"), and the
/// finished mark.
/// </summary>
public class TaskItemUI : MonoBehaviour {

	public Text m_Description;
	public Text m_Progress;
	public GameObject m_Finished;

	/// <summary>A null task is a finished one.</summary>
	public void SetTask(int taskID, Task task) {
		m_Description.text = TaskStaticDate.s_TaskMap[taskID].Description;
		m_Finished.SetActive(task == null);
		m_Progress.text = string.Empty;
		if (task != null) {
			foreach (Require require in task.Require) {
				m_Progress.text += require.Progress + "/" + require.GoalProgress + " ";
			}
			m_Progress.text = m_Progress.text.TrimEnd();
		}
	}
}
