/*
 * Runs the game-over menu. Start finds the game manager, hides the menu and shows each button's TV
 * hint text only when the saved data marks TV mode. Displaying the menu offers either a retry from
 * the save or a return to the menu, depending on whether the current chapter is saved. Each button
 * hides the menu before asking the game manager to retry or to load the Menu scene.
 */
using UnityEngine;

public class GameOverOption : MonoBehaviour
{
    private GameManagerControl m_GameManager;
    [SerializeField]
    private GameObject m_gGameOverOption;
    [SerializeField]
    private GameObject m_gBtnRetryFromStart;
    [SerializeField]
    private GameObject m_gBtnRetryFromSave;
    [SerializeField]
    private GameObject m_gBtnToMenu;

    private GameObject m_textBtnRestart;
    private GameObject m_textBtnContinue;
    private GameObject m_textBtnToMap;
    void Start()
    {
        m_GameManager = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl;
        m_gGameOverOption.SetActive(false);

        m_textBtnRestart = m_gBtnRetryFromStart.transform.Find("Text_tv_btn").gameObject;
        m_textBtnContinue = m_gBtnRetryFromSave.transform.Find("Text_tv_btn").gameObject;
        m_textBtnToMap = m_gBtnToMenu.transform.Find("Text_tv_btn").gameObject;

        m_textBtnRestart.SetActive(PlayerSaveData.s_PlayerData.IsTV);
        m_textBtnContinue.SetActive(PlayerSaveData.s_PlayerData.IsTV);
        m_textBtnToMap.SetActive(PlayerSaveData.s_PlayerData.IsTV);
    }

    public void OnDisplayGameOverOption()
    {
        m_gGameOverOption.SetActive(true);
        m_gBtnToMenu.SetActive(!PlayerSaveData.s_PlayerData.IsNowChapterSaved);
        m_gBtnRetryFromSave.SetActive(PlayerSaveData.s_PlayerData.IsNowChapterSaved);
    }

    public void OnBtnRetryFromStart()
    {
        m_gGameOverOption.SetActive(false);
        // Passing true retries from the stage start; passing false retries from the save.
        m_GameManager.OnRetry(true);
    }

    public void OnBtnRetryFromSave()
    {
        m_gGameOverOption.SetActive(false);
        m_GameManager.OnRetry(false);
    }

    public void OnBtnToMenu()
    {
        m_gGameOverOption.SetActive(false);
        m_GameManager.m_SceneManager.OnLoadOtherScene("Menu");
    }
}
