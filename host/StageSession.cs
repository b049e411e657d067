// The stage session's pieces of the HUD prefab: the hero choice page's wiring as the inspector
// holds it (a click on a portrait picks that hero, the OK button starts the stage and pulses once
// a hero is picked), and the stage setting's monsters group that intros and the end of a stage hide.
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class StageSession
    {
        /// <summary>Called by StageScene.MainUI after the portraits and the OK button exist.</summary>
        public static void StartRolePage(MainUIControl main)
        {
            main.m_StartRoleSaltoo.gameObject.AddComponent<Button>().onClick.AddListener(main.BtnStartRoleSaltoo);
            main.m_StartRoleShiya.gameObject.AddComponent<Button>().onClick.AddListener(main.BtnStartRoleShiya);
            main.m_StartRoleOKBtn.onClick.AddListener(main.OnBtnClickToStart);
            main.m_StartRoleOKBtn.interactable = false;
            main.m_StartRoleOKBtn.gameObject.AddComponent<MyTweenScale>().enabled = false;
            StageEffects.Pulse(main.m_StartRoleOKBtn.GetComponent<MyTweenScale>());
        }

        /// <summary>The stage setting's group of monsters, hidden during the boss intro and the end-of-stage demo.</summary>
        public static void Monsters(StageManagerControl stage)
        {
            stage.m_StageSetting.m_gMonsters = Obj("Monsters", stage.transform);
        }
    }
}
