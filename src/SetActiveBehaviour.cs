/*
 * Shows or hides named children of the animated object at set points of a state. Each entry fires
 * once when normalizedTime passes its DelayTimer: it searches the Animator's object for Name and
 * calls SetActive with IsActive. Entries run one per frame in array order and reset on state exit.
 */
using UnityEngine;

/// <summary>
/// 設定開啟物件隱藏
/// </summary>
public class SetActiveBehaviour : StateMachineBehaviour
{
    private bool m_IsTrigger;
    private int m_Count;

    public SetActiveBehaviourParameter[] Parameter;

    /// <summary>
    /// 當狀態結束時
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="stateInfo"></param>
    /// <param name="layerIndex"></param>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_IsTrigger = false;
        m_Count = 0;
    }

    /// <summary>
    /// 當狀態更新時
    /// </summary>
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_IsTrigger)
        {
            return;
        }

        if (stateInfo.normalizedTime > Parameter[m_Count].DelayTimer)
        {
            Transform tr = MyGameTools.FindAllChild(animator.gameObject, Parameter[m_Count].Name);
            // A name that matches nothing is skipped, but its entry is still consumed.
            if (tr != null)
            {
                tr.gameObject.SetActive(Parameter[m_Count].IsActive);
            }

            m_Count += 1;
            if (m_Count >= Parameter.Length)
            {
                m_IsTrigger = true;
            }
        }
    }
}

[System.Serializable]
public class SetActiveBehaviourParameter
{
    [Header("延遲時間")]
    [Range(0f, 1f)]
    public float DelayTimer;

    [Header("開啟或是關閉")]
    public bool IsActive;

    [Header("要開啟或關閉")]
    public string Name = string.Empty;
}
