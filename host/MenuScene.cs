// The "Menu" scene as the host builds it: the chapter map (CanvasMenuUI with MenuUI), its stage
// info panel (MenuStageInfoUI with one StageInfo per chapter), the book and the UI manager.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// Builds the Menu scene's objects under one root that stays inactive until every reference is
    /// wired. Create builds the chapter map through Canvas, links the book to the map's stage info
    /// panel, points the UI manager at the map, adds click sounds to all buttons, and only then
    /// activates the root. Canvas, which other scenes can also call, builds the stage info panel
    /// first so that each chapter button can target it. Each chapter button and its StageInfo come
    /// from the same row of the Chapters table.
    /// </summary>
    public static class MenuScene
    {
        /// <summary>The chapters on the map: stage id, title and description localization keys.</summary>
        static readonly int[,] Chapters =
        {
            // stage,  title, desc
            { 120001, 77501, 77511 },
            { 120002, 77502, 77512 },
            { 120003, 77503, 77513 },
            { 120004, 77504, 77514 },
            { 120005, 77505, 77515 },
            { 120006, 77506, 77516 },
        };

        public static void Create()
        {
            GameObject root = Obj("MenuRoot");
            // Components added while the root is inactive don't get Awake or OnEnable until the
            // root is activated at the end, after every field has been set.
            root.SetActive(false);
            Transform r = root.transform;

            MenuUI menu = Canvas(r);
            BookUI book = Add<BookUI>("CanvasBookUI", r);
            book.m_thisUI = book.gameObject.AddComponent<CanvasGroup>();
            // The book shares the map's stage info panel, so Canvas must run before this line.
            book.m_MenuStageInfoUI = menu.m_StageInfo;
            StageItems.Book(book);
            MenuBook.Create(book);
            UIManager ui = Add<UIManager>("UIManager", r);
            ui.MenuUI = menu;
            // This runs after all buttons under the root exist, because a button added later would
            // get no click sound.
            StageEffects.ButtonSounds(r);

            root.SetActive(true);
        }

        /// <summary>The chapter map page, "CanvasMenuUI" (in the Menu scene and in each stage's managers).</summary>
        public static MenuUI Canvas(Transform parent)
        {
            MenuUI menu = Add<MenuUI>("CanvasMenuUI", parent);
            Transform m = menu.transform;
            menu.m_thisCanvasGroup = menu.gameObject.AddComponent<CanvasGroup>();
            menu.m_thisCanvasGroup.alpha = 0;
            menu.m_CloseButton = Btn("BtnCloseMenu", m, menu.CloseMenuPage).gameObject;
            menu.m_SettingButton = Btn("BtnSetting", m, menu.OnBtnOpenSetting).gameObject;
            menu.m_MapAnim = Add<Animator>("Map", m);
            menu.m_MapIIAnim = Add<Animator>("MapII", m);
            menu.m_version = Label("Version", m);
            menu.m_StageClearText = Obj("StageClearText", m);
            menu.m_StageClearEnd = Btn("BtnEnding", m, menu.OnBtnLoadEndingScene).gameObject;
            menu.m_StageClearEnd.SetActive(false);
            // Each story button calls OnBtnOpenStroy with its own number, from 1 to 3.
            menu.m_ToStory1Btn = Btn("BtnStory1", m, menu, "OnBtnOpenStroy", 1).gameObject;
            menu.m_ToStory2Btn = Btn("BtnStory2", m, menu, "OnBtnOpenStroy", 2).gameObject;
            menu.m_ToStory3Btn = Btn("BtnStory3", m, menu, "OnBtnOpenStroy", 3).gameObject;
            Set(menu, "m_storyScroll", Add<Scrollbar>("StoryScroll", m));
            Set(menu, "isTraitorAvailable", true);
            Set(menu, "isRevengeAvailable", true);

            // The panel is built before the loop because every chapter button is bound to its
            // OpenStageInfo.
            MenuStageInfoUI info = StageInfoPanel(m, menu);
            menu.m_StageInfo = info;
            // With the six table rows, n is 6. At i = 0, button "BtnChapter1" opens stage 120001,
            // and its StageInfo carries title key 77501 and description key 77511.
            int n = Chapters.GetLength(0);
            menu.m_StageButtonArray = new Button[n];
            menu.m_StageClearArray = new GameObject[n];
            StageInfo[] infos = new StageInfo[n];
            for (int i = 0; i < n; i++)
            {
                int stage = Chapters[i, 0];
                menu.m_StageButtonArray[i] = Btn("BtnChapter" + (i + 1), m, info, "OpenStageInfo", stage);
                // The chapter buttons and the "Clear" marks start hidden.
                menu.m_StageButtonArray[i].gameObject.SetActive(false);
                menu.m_StageClearArray[i] = Obj("Clear" + (i + 1), m);
                menu.m_StageClearArray[i].SetActive(false);
                infos[i] = new StageInfo
                {
                    ID = stage, titlekey = Chapters[i, 1], descID = Chapters[i, 2],
                    encounterWhite = new Sprite(), encounterBlack = new Sprite(),
                    weaponWhite = new Sprite(), weaponBlack = new Sprite(),
                };
            }
            // The infos are in the same order as the buttons, so index i describes the chapter of
            // button i.
            Set(info, "m_infos", infos);
            return menu;
        }

        /// <summary>The stage detail panel with its labels, images and buttons.</summary>
        static MenuStageInfoUI StageInfoPanel(Transform parent, MenuUI menu)
        {
            MenuStageInfoUI info = Add<MenuStageInfoUI>("StageInfo", parent);
            Transform s = info.transform;
            info.gameObject.AddComponent<CanvasGroup>();
            info.m_MenuUI = menu;
            info.m_panel = Add<Image>("Panel", s);
            info.m_Weapon = Add<Image>("Weapon", s);
            info.m_Weapon2 = Add<Image>("Weapon2", s);
            info.m_Weapon1Name = Localized("Weapon1Name", s);
            info.m_Weapon2Name = Localized("Weapon2Name", s);
            info.m_StageName = Localized("StageName", s);
            info.m_Content = Localized("Content", s);
            info.m_Encounters = Add<Image>("Encounters", s);
            // The AlphaTween must exist before Blink runs, because Blink finds it with
            // GetComponent and sets its values.
            info.m_Encounters.gameObject.AddComponent<AlphaTween>();
            info.m_Encounters_Color = Add<Image>("EncountersColor", s);
            info.m_Encounters_Color.gameObject.AddComponent<AlphaTween>();
            StageEffects.Blink(info);
            info.m_LoadButton = Btn("BtnLoadStage", s, info.LoadScene);
            info.m_CloseButton = Btn("BtnCloseStageInfo", s, info.CloseStargInfo);
            // This switch button gets no click handler here.
            info.m_switchButton = Btn("BtnSwitch", s);
            // The left arrow is at index 0 and the right arrow at index 1.
            info.m_Arrow = new[] { Obj("ArrowLeft", s), Obj("ArrowRight", s) };
            return info;
        }

        static LocalizeUI Localized(string name, Transform parent)
        {
            // Returns a Label object that also carries a LocalizeUI component.
            return Label(name, parent).gameObject.AddComponent<LocalizeUI>();
        }
    }
}
