/*
 * Opens a scroll panel that pauses the game, hides the main UI and shows localized text, then
 * closes it again. The objects passed to OpenMagicScroll are kept until CloseMagicScroll turns
 * them back on. The close button becomes usable only 5 seconds after opening.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 魔法卷轴UI控制
/// </summary>
public class MagicScrollUIControl : MonoBehaviour 
{
    public Text       Content;
    public LocalizeUI Localize;
    public Button     CloseBut;

    private GameObject[] ObjectList;

    /// <summary>
    /// 打开魔法卷轴
    /// </summary>
    /// <param name="Key">卷轴文本键值</param>
    /// <param name="objects">需要关闭的UI键值</param>
    public void OpenMagicScroll(int Key,GameObject[] objects)
    {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnPauseGame();
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(false, true);
        
        ObjectList = objects;
        // The panel is activated before StartCoroutine, because Unity cannot start a coroutine on
        // an inactive object.
        gameObject.SetActive(true);
        Localize.SetKey(Key);
        StartCoroutine(MyGameTools.IDelay(5f, () =>
       {
           CloseBut.interactable = true;
       }));
    }

    /// <summary>
    /// 关闭魔法卷轴
    /// </summary>
    public void CloseMagicScroll()
    {
        // Disabling the button again makes the next opening wait the full 5 seconds as well.
        CloseBut.interactable = false;
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnResumeGame();
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(true, true);
        // Null entries are skipped.
        for (int i = 0; i < ObjectList.Length; i++)
        {
            if (ObjectList[i] != null)
                ObjectList[i].SetActive(true);
        }
        gameObject.SetActive(false);
    }
}
