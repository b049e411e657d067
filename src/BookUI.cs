/*
 * Shows and hides a book-style menu page through its CanvasGroup and switches the sub-panels it
 * links to. Opening or closing the page also turns the character showcase on or off. The switch
 * button swaps between the stage-info and arms panels. The bag and task panels follow the state of
 * their toggles.
 */
using UnityEngine;

public class BookUI : MonoBehaviour
{
    public CanvasGroup m_thisUI;
    public ArmsControlUI m_ArmsControlUI;
    public MenuStageInfoUI m_MenuStageInfoUI;
    public CharacterShowcaseUI m_CharacterShowcaseUI;
    public GameItemBagControlUI m_GameItemBagControlUI;
    public TaskControlUI m_TaskControlUI;


    public void OpenBookPage()
    {
        m_thisUI.alpha = 1;
        m_thisUI.interactable = true;
        m_thisUI.blocksRaycasts = true;
        OnCharacterShowcase(true);
    }

    public void CloseBookPage()
    {
        m_thisUI.alpha = 0;
        m_thisUI.interactable = false;
        m_thisUI.blocksRaycasts = false;
        OnCharacterShowcase(false);
    }

    public void OnCharacterShowcase(bool isOn)
    {
        m_CharacterShowcaseUI.gameObject.SetActive(isOn);
    }

    public void OnClickSwitchButton()
    {
        // If both panels are active, the first branch runs and leaves only the arms panel shown.
        // If neither is active, nothing changes.
        if (m_MenuStageInfoUI.gameObject.activeSelf)
        {
            m_MenuStageInfoUI.gameObject.SetActive(false);
            m_ArmsControlUI.gameObject.SetActive(true);
        }
        else if (m_ArmsControlUI.gameObject.activeSelf)
        { 
            m_MenuStageInfoUI.gameObject.SetActive(true);
            m_ArmsControlUI.gameObject.SetActive(false);
        }
    }

    public void OnClickBagsButton(bool isOn)
    {
        m_GameItemBagControlUI.gameObject.SetActive(isOn);
    }

    public void OnClickTaskButton(bool isOn)
    {
        m_TaskControlUI.gameObject.SetActive(isOn);
    }
}
