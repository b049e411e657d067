// The stage's objects that its managers prefab "<Scene>_GameManager" holds beside those StageScene
// builds, as the host adds them once every model is registered: the stage setting's objects
// (MyStageParameter: the heroes' dead bodies and the boss not placed by an emitter in scene04, the
// boss scene's effect in scene02), the Main Camera where the stage scene holds it, the book's pages
// and its button on the stage's menu page as the menu scene has them, and the HUD's
// skill pieces: the tips inside their panels, the skill buttons on the wheel with the EventTrigger
// that presses their virtual button, and the wheel's swipe areas. No art.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using static Host.Build;

namespace Host
{
    public static class StageObjects
    {
        /// <summary>The camera's place behind and above the stage's start, looking down at it.</summary>
        static readonly Vector3 CameraPosition = new Vector3(0, 8, -8);
        static readonly Vector3 CameraAngles = new Vector3(45, 0, 0);

        /// <summary>The skill buttons' places on the wheel around the attack button (anchored, pixels).</summary>
        static readonly Vector2[] Wheel =
        {
            new Vector2(-180, 0), new Vector2(-156, 90), new Vector2(-90, 156), new Vector2(0, 180), new Vector2(90, 156),
        };

        /// <summary>Adds the objects to each stage's managers prefab (called after the models are registered).</summary>
        public static void Register()
        {
            for (int i = 1; i <= 6; i++)
            {
                string scene = "scene0" + i;
                GameObject root = Resources.Load<GameObject>("AssetBundle/" + scene + "/" + scene + "_GameManager");
                GameManagerControl gm = root.GetComponent<GameManagerControl>();
                Setting(scene, gm.m_StageManager);
                Transform cam = gm.m_StageManager.m_camera.transform;
                cam.localPosition = CameraPosition;
                cam.localEulerAngles = CameraAngles;
                Hud(root.GetComponentInChildren<UIManager>(true).MainUI);
                MenuBook.Create(root.transform.Find("CanvasBookUI").GetComponent<BookUI>());
            }
        }

        /// <summary>The stage setting's objects that the chapter's code shows and hides.</summary>
        static void Setting(string scene, StageManagerControl stage)
        {
            MyStageParameter setting = stage.m_StageSetting;
            if (scene == "scene02")
            {
                setting.m_gEffect = Obj("BossSceneFX", stage.transform);
                Add<ParticleSystem>("Particle", setting.m_gEffect.transform);
                setting.m_gEffect.SetActive(false);
            }
            if (scene == "scene04")
            {
                setting.m_gDeadSaltoo = DeadBody("DeadSaltoo", stage.transform);
                setting.m_gDeadShiya = DeadBody("DeadShiya", stage.transform);
                // The boss standing in the arena before the intro, a placed monster of the boss's model.
                setting.m_gFakeBoss = Obj("FakeBoss", stage.transform);
                setting.m_gFakeBoss.transform.localPosition = stage.m_trBossPos.localPosition;
                GameObject boss = Object.Instantiate(Resources.Load<GameObject>("AssetBundle/scene04/Boss04"), setting.m_gFakeBoss.transform, false);
                boss.name = "Boss04";
                boss.tag = "Enemy";
                MonsterSetting monster = boss.AddComponent<MonsterSetting>();
                monster.MonsterID = stage.m_BossEmitter.GetComponent<MonsterSetting>().MonsterID;
                monster.type = MonsterType.Boss_主動;
            }
        }

        /// <summary>A hero's body in its death pose, shown where the hero fell.</summary>
        static GameObject DeadBody(string name, Transform parent)
        {
            GameObject body = Obj(name, parent);
            Add<Animator>("Model", body.transform);
            body.SetActive(false);
            return body;
        }

        /// <summary>The tips inside their panels, the skill buttons' places and pointer events, the wheel's swipe areas.</summary>
        static void Hud(MainUIControl main)
        {
            Reparent(main, "m_TempMsgText", "m_gTempMsg");
            Reparent(main, "m_TrialCDText", "m_TrialCDMsg");
            Skill[] skills = { main.m_SkillBtn1, main.m_SkillBtn2, main.m_SkillBtn3, main.m_SkillBtn4, main.m_SkillBtn5 };
            for (int i = 0; i < skills.Length; i++)
            {
                skills[i].GetComponent<RectTransform>().anchoredPosition = Wheel[i];
                Press(skills[i]);
            }
            Press(main.m_AttackBtn);
            Transform wheel = main.m_SelectSkillUI.transform;
            main.m_SelectSkillUI.childTrigger = new[] { SwipeArea("SwipeAreaInner", wheel), SwipeArea("SwipeAreaOuter", wheel) };
        }

        static void Reparent(MainUIControl main, string child, string panel)
        {
            ((Component)Get(main, child)).transform.SetParent(((GameObject)Get(main, panel)).transform, false);
        }

        /// <summary>The button's EventTrigger: a press and a release on it press and release its virtual button.</summary>
        static void Press(Skill button)
        {
            ButtonHandler handler = button.GetComponent<ButtonHandler>();
            EventTrigger trigger = button.gameObject.AddComponent<EventTrigger>();
            trigger.triggers.Add(Entry(EventTriggerType.PointerDown, handler, "SetDownState"));
            trigger.triggers.Add(Entry(EventTriggerType.PointerUp, handler, "SetUpState"));
        }

        static EventTrigger.Entry Entry(EventTriggerType id, ButtonHandler handler, string method)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddPersistentListener(handler, method);
            return entry;
        }

        /// <summary>A clear area over the wheel that takes the swipes.</summary>
        static GameObject SwipeArea(string name, Transform wheel)
        {
            GameObject area = Obj(name, wheel);
            area.AddComponent<RectTransform>().sizeDelta = new Vector2(400, 400);
            area.AddComponent<Image>().color = Color.clear;
            return area;
        }
    }
}
