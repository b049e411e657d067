// The book and the settings page as the host builds them, with the inspector calls their buttons
// and toggles hold: the menu's book (BookUI) with its open and close buttons, the arms page
// (ArmsControlUI with EquipControlUI and its EquipSlotUI slots) that swaps with the stage info
// panel, the character showcase page (CharacterShowcaseUI) and the showcase's own stage
// (MyCharacterShowcaseManager with its camera and a hero's demo model "Model/<Mod>_Demo"); the bag
// and quest pages come from StageItems.Book. The test build's character demo scene "Shiya"
// (CharacterDemoUI). And the stage's settings page (SystemUIControl): its controls in rows under
// their button groups and pages, each wired to its method, and the HUD's button that opens it.
// No art.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class MenuBook
    {
        /// <summary>The hero the showcase shows (abilitytable Mod).</summary>
        const string ShowcaseHero = "Saltoo";

        /// <summary>The book's pages beside its bag and quest pages, and the showcase's stage beside the book.</summary>
        public static void Create(BookUI book)
        {
            Transform b = book.transform;
            Btn("BtnCloseBook", b, book.CloseBookPage);

            MenuStageInfoUI info = book.m_MenuStageInfoUI;
            MenuUI menu = info.m_MenuUI;
            Btn("BtnBook", menu.transform, book.OpenBookPage);
            info.m_switchButton.onClick.AddListener(book.OnClickSwitchButton);
            book.m_ArmsControlUI = ArmsPage(info.transform.parent, book);

            book.m_CharacterShowcaseUI = ShowcasePage(b);
            ShowcaseStage(b.parent);
            Btn("BtnShiya", menu.transform, menu.OnBtnOpenShiya);
        }

        /// <summary>
        /// The test build's "Shiya" scene: CharacterDemoUI with Shiya's demo model and the camera,
        /// their controllers starting in "Idle" with the attack states tagged "atk", the three
        /// attack buttons, the two arrows and the button back to the menu.
        /// </summary>
        public static void DemoScene(string sceneName)
        {
            if (sceneName != "Shiya")
            {
                return;
            }
            GameObject root = Obj("DemoRoot");
            root.SetActive(false);
            Transform r = root.transform;
            GameObject model = Object.Instantiate(Resources.Load<GameObject>("AssetBundle/Model/Shiya_Demo"), r);
            model.name = "Shiya_Demo";
            Animator camera = Add<Animator>("DemoCamera", r);
            camera.gameObject.AddComponent<Camera>();

            CharacterDemoUI demo = Add<CharacterDemoUI>("CanvasDemoUI", r);
            Transform d = demo.transform;
            demo.m_AnimatorCharacter = model.GetComponent<Animator>();
            demo.m_AnimatorCamera = camera;
            foreach (Animator anim in new[] { demo.m_AnimatorCharacter, camera })
            {
                anim.Play("Idle", 0);
                foreach (string state in new[] { "Attack01", "Attack03", "Attack04" })
                {
                    anim.SetStateTag(state, "atk");
                }
            }
            demo.m_arrow1 = Obj("Arrow1", d);
            demo.m_arrow1.SetActive(false);
            demo.m_arrow2 = Obj("Arrow2", d);
            demo.m_arrow2.SetActive(false);
            for (int i = 1; i <= 3; i++)
            {
                Call(Btn("BtnAttack" + i, d).onClick, demo, "OnBtnShowAnim", i);
            }
            Btn("BtnMenu", d, demo.OnBtnOpenMenu);
            root.SetActive(true);
        }

        /// <summary>The arms page in the stage info panel's place, inactive until switched to.</summary>
        static ArmsControlUI ArmsPage(Transform parent, BookUI book)
        {
            GameObject page = Obj("ArmsPage", parent);
            page.SetActive(false);
            ArmsControlUI arms = page.AddComponent<ArmsControlUI>();
            Transform p = page.transform;
            Btn("BtnSwitchBack", p, book.OnClickSwitchButton);

            EquipControlUI equip = Add<EquipControlUI>("Equip", p);
            Transform e = equip.transform;
            equip.m_slotsGrid = Obj("EquipSlotsGrid", e).AddComponent<RectTransform>();
            for (int i = 1; i <= 3; i++)
            {
                Add<EquipSlotUI>("EquipSlot" + i, equip.m_slotsGrid);
            }
            equip.m_select = Obj("EquipSelect", e).AddComponent<RectTransform>();
            equip.m_gameItemDescription = Label("EquipDescription", e).gameObject.AddComponent<LocalizeUI>();
            equip.m_gameItemUI = Resources.Load<GameObject>("Prefab/GameItemSlot");
            return arms;
        }

        /// <summary>The showcase page, inactive until the book opens: the image that shows the showcase camera's view.</summary>
        static CharacterShowcaseUI ShowcasePage(Transform parent)
        {
            GameObject page = Obj("CharacterShowcaseUI", parent);
            page.SetActive(false);
            CharacterShowcaseUI showcase = page.AddComponent<CharacterShowcaseUI>();
            showcase.m_CharacterImage = Add<RawImage>("CharacterImage", page.transform).gameObject;
            showcase.m_Speed = 0.3f;
            return showcase;
        }

        /// <summary>
        /// The showcase's stage, away from the scene: its camera and the demo model before it, the
        /// model's controller starting in "Idle".
        /// </summary>
        static MyCharacterShowcaseManager ShowcaseStage(Transform parent)
        {
            MyCharacterShowcaseManager manager = Add<MyCharacterShowcaseManager>("CharacterShowcase", parent);
            Transform m = manager.transform;
            m.position = new Vector3(0, -100, 0);
            manager.m_Camera = Add<Camera>("ShowcaseCamera", m).gameObject;
            GameObject model = Object.Instantiate(Resources.Load<GameObject>("AssetBundle/Model/" + ShowcaseHero + "_Demo"), m);
            model.name = ShowcaseHero + "_Demo";
            model.transform.localPosition = new Vector3(0, 0, 3);
            model.transform.localRotation = Quaternion.Euler(0, 180, 0);
            manager.m_Model = model;
            manager.m_Anim = model.GetComponent<Animator>();
            manager.m_Anim.Play("Idle", 0);
            return manager;
        }

        /// <summary>
        /// The settings page's layout: the button groups inside the menu page, each control in its
        /// own row (the code hides a row through the control's parent), the detail pages' buttons,
        /// the language toggles in one group, every control wired to its method; and the HUD's
        /// button that opens the page.
        /// </summary>
        public static void SystemMenu(SystemUIControl system, MainUIControl main)
        {
            Transform s = system.transform;
            Transform menuPage = Page(system, "m_MenuPage");
            Transform menuButtons = Page(system, "MenuButtons");
            Transform introButtons = Page(system, "IntroButtons");
            Transform testButtons = Page(system, "TestButtons");
            menuButtons.SetParent(menuPage, false);
            introButtons.SetParent(menuPage, false);
            testButtons.SetParent(menuPage, false);
            Btn("BtnReturn", s).onClick.AddListener(system.OnBtnReturnOrClose);

            Call(Row("SoundOption", menuButtons, system, "m_SoundToggle"), system, "OnModifySound");
            Call(Row("LogOption", menuButtons, system, "m_LogToggle"), system, "OnModifyShowLog");
            Button rank = (Button)Get(system, "m_RankButton");
            Row("RankOption", menuButtons, system, "m_RankButton");
            rank.onClick.AddListener(system.OnBtnOpenRank);
            Button fb = (Button)Get(system, "m_FBButton");
            Row("FBOption", menuButtons, system, "m_FBButton");
            ((Text)Get(system, "m_FBBtnText")).transform.SetParent(fb.transform, false);
            fb.onClick.AddListener(system.OnBtnFB);
            Btn("BtnLanguage", menuButtons, system.OnOpenLanguagePage);
            Btn("BtnIntro", menuButtons, system.OnOpenIntroButtons);
            Btn("BtnRetry", menuButtons, system.OnBtnRetry);
            Btn("BtnBackToMenu", menuButtons, system.OnBtnOpenMenu);
            GameObject testOption = Obj("TestOption", menuButtons);
            Btn("BtnTestButtons", testOption.transform, system.OnOpenTestButtons);
            Set(system, "TestOptions", new[] { testOption });

            Call(Row("FastOption", testButtons, system, "m_FastToggle"), system, "OnFastMode");
            Call(Row("TestModeOption", testButtons, system, "m_TestModeToggle"), system, "OnModifyTestMode");
            Call(Row("KeyboardOption", testButtons, system, "m_KeyboardToggle"), system, "OnModifyKeyboard");
            Btn("BtnQuickPass", testButtons, system.OnBtnQuickPass);
            Btn("BtnAddLife", testButtons, system.OnBtnAddLife);

            Btn("BtnSynopsis", introButtons, system.OnOpenSynopsisPage);
            Btn("BtnGamePlay", introButtons, system.OnOpenGamePlayDescriptionPage);
            Btn("BtnClause", introButtons, system.OnOpenClauseStatementPage);
            Btn("BtnCustomerService", introButtons, system.OnOpenCustomerServicePage);

            Transform synopsis = Page(system, "m_SynopsisPage");
            ((LocalizeUI)Get(system, "m_SynopsisContent")).transform.SetParent(synopsis, false);
            for (int i = 1; i <= 3; i++)
            {
                Call(Btn("BtnSynopsis" + i, synopsis).onClick, system, "OnSetSynopsis", i);
            }
            Btn("BtnBackSynopsis", synopsis, system.OnBtnReturnIntroButtons);
            Btn("BtnBackGamePlay", Page(system, "m_GamePlayDescriptionPage"), system.OnBtnReturnIntroButtons);
            Btn("BtnBackService", Page(system, "m_CustomerServicePage"), system.OnBtnReturnIntroButtons);

            Transform clause = Page(system, "m_ClauseStatementPage");
            ((LocalizeUI)Get(system, "m_ClauseStatementContent")).transform.SetParent(clause, false);
            string[] clauses = { "BtnTerms", "BtnPolicy", "BtnNotice" };
            for (int i = 0; i < clauses.Length; i++)
            {
                Call(Btn(clauses[i], clause).onClick, system, "OnSetClauseStatement", i + 1);
            }
            system.SiteButton.transform.SetParent(clause, false);
            Label("Text", system.SiteButton.transform, "SiteButton");
            Call(system.SiteButton.AddComponent<Button>().onClick, system, "OnOpenTermsOfServicePage");
            Btn("BtnBackClause", clause, system.OnBtnReturnIntroButtons);

            ToggleGroup languages = Page(system, "m_LanguagePage").gameObject.AddComponent<ToggleGroup>();
            Toggle[] options = (Toggle[])Get(system, "LangOptions");
            for (int i = 0; i < options.Length; i++)
            {
                options[i].group = languages;
                Label("Label", options[i].transform, ((MyLanguage)i).ToString());
                Call(options[i].onValueChanged, system, "OnSetLangauge", i);
            }

            Btn("BtnOpenSetting", main.transform.Find("Top"), main.OnBtnOpenSetting);
        }

        /// <summary>The named page or button group (a GameObject field) of the settings page.</summary>
        static Transform Page(SystemUIControl system, string field)
        {
            return ((GameObject)Get(system, field)).transform;
        }

        /// <summary>Puts the control of that field in a row of its own under group; returns its event.</summary>
        static UnityEventBase Row(string name, Transform group, SystemUIControl system, string field)
        {
            Selectable control = (Selectable)Get(system, field);
            control.transform.SetParent(Obj(name, group).transform, false);
            Toggle toggle = control as Toggle;
            return toggle != null ? (UnityEventBase)toggle.onValueChanged : ((Button)control).onClick;
        }

        /// <summary>An inspector call: the method by name on target, with a fixed argument or none.</summary>
        static void Call(UnityEventBase e, Object target, string method, object argument = null)
        {
            e.AddPersistentListener(target, method, argument);
        }
    }
}
