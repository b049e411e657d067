/*
 * Demo-scene buttons return to the menu scene, trigger an attack on the character and camera
 * animators together, and show one of two arrow objects.
 */
using UnityEngine;

public class CharacterDemoUI : MonoBehaviour {

    public Animator m_AnimatorCharacter;
    public Animator m_AnimatorCamera;

    private AnimatorStateInfo m_StateInfo;

    public GameObject m_arrow1;
    public GameObject m_arrow2;

    // Use this for initialization
    void Start()
    {

    }

    public void OnBtnOpenMenu()
    {
        MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadOtherScene("Menu");
    }

    public void OnBtnShowAnim(int i)
    {
        m_StateInfo = m_AnimatorCharacter.GetCurrentAnimatorStateInfo(0);
        // A press is ignored while the character's layer 0 state is tagged "atk" and is in its
        // first half.
        if (m_StateInfo.IsTag("atk") && m_StateInfo.normalizedTime < 0.5f)
        {
            return;
        }

        string triggerName = "Attack01";

        // Button values 1, 2 and 3 map to Attack01, Attack03 and Attack04, and any other value
        // does nothing.
        if (i == 1)
        {
            triggerName = "Attack01";
        }
        else if (i == 2)
        {
            triggerName = "Attack03";
        }
        else if (i == 3)
        {
            triggerName = "Attack04";
        }
        else
        {
            return;
        }
        m_AnimatorCharacter.SetTrigger(triggerName);
        m_AnimatorCamera.SetTrigger(triggerName);
    }

    public void OnShowArrow(int i)
    {
        // Both arrows are hidden first, so any value other than 1 or 2 leaves both hidden.
        m_arrow1.SetActive(false);
        m_arrow2.SetActive(false);

        if (i == 1)
        {
            m_arrow1.SetActive(true);
        }
        else if (i == 2)
        {
            m_arrow2.SetActive(true);
        }
    }
}
