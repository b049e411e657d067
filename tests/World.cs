// Test support: a fresh engine, save file and game statics for each test, the host's boot, and
// the usual ways to a menu and a stage. The usings below serve every test file.
global using System;
global using System.Collections.Generic;
global using System.IO;
global using System.Linq;
global using UnityEngine;
global using UnityEngine.SceneManagement;
global using UnityEngine.UI;
global using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class World
    {
        static GameServer.Server s_Server;

        // The game takes its language from the machine's UI culture: every test runs as on a
        // machine without one (English), unless it sets its own.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void NoMachineLanguage()
        {
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
        }

        /// <summary>The stand-in server, started once for the test run.</summary>
        public static GameServer.Server Server
        {
            get { return s_Server ?? (s_Server = GameServer.Server.Start()); }
        }

        /// <summary>Empties the engine, the save file and the game's static tables and managers.</summary>
        public static void Reset(string prefsFile = null)
        {
            Engine.Reset();
            PlayerPrefs.FilePath = prefsFile ?? NewPrefsFile();
            PlayerPrefs.Reload();
            MyLocalization.s_LocalizationMap.Clear();
            GameItemStaticDate.s_GameItemMap.Clear();
            TaskStaticDate.s_TaskMap.Clear();
            SkillStaticData.s_SkillMap.Clear();
            AbilityStaticData.s_AbilityMap.Clear();
            StageStaticData.s_StageMap.Clear();
            DramaStaticData.s_DramaMap.Clear();
            MyGameEventManager.s_MyGameEventManager = (MyGameEventManager)Activator.CreateInstance(typeof(MyGameEventManager), true);
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.Reset();
            Soomla.Store.SoomlaStore.Reset();
            Facebook.Unity.FB.SetSignedInUser(null);
            Facebook.Unity.FB.LogOut();
            Application.isQuitRequested = false;
        }

        /// <summary>A new, empty server, so the test sees no other test's accounts or runs.</summary>
        public static void NewServer()
        {
            if (s_Server != null)
            {
                s_Server.Stop();
                s_Server = null;
            }
        }

        public static string NewPrefsFile()
        {
            return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");
        }

        /// <summary>Resets, then starts the game as the host does; returns the login object.</summary>
        public static MyGameLogin Boot(string prefsFile = null)
        {
            Reset(prefsFile);
            return Host.Scenes.Start(Server.Url);
        }

        public static void Wait(float seconds)
        {
            Host.Commands.Wait(seconds);
        }

        public static bool Click(string name)
        {
            return Host.Commands.Click(name, TextWriter.Null);
        }

        public static bool Shown(string name)
        {
            return Host.Commands.Find(name) != null;
        }

        public static string MessageText()
        {
            GameObject panel = GameObject.Find("MsgText");
            return panel == null ? null : panel.GetComponent<UnityEngine.UI.Text>().text;
        }

        static PlayerSaveData Save { get { return PlayerSaveData.s_PlayerData; } }

        static SceneManagerControl Scenes { get { return MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl; } }

        /// <summary>A returning player's save (opening seen) at that story progress, booted to the login page.</summary>
        public static void ToLoginPage(int progress = 120001, string prefsFile = null, bool tv = false)
        {
            Reset(prefsFile);
            Save.IsOpening = true;
            Save.Story1ProgressID = Math.Max(progress, (int)Save.Story1ProgressID);
            Save.ProgressChapterID = Math.Max(progress, (int)Save.ProgressChapterID);
            Save.NowChapterID = progress;
            Host.Scenes.Start(Server.Url);
            // What the login's Awake sets in a TV build.
            Save.IsTV = tv;
            Wait(2);
        }

        /// <summary>Waits (up to 20 s) for the menu's chapter map.</summary>
        public static void MenuShown()
        {
            for (int i = 0; i < 100 && !Shown("BtnChapter1"); i++)
            {
                Wait(0.2f);
            }
        }

        /// <summary>ToLoginPage, then a guest login, on the chapter map.</summary>
        public static MenuUI ToMenu(int progress, string prefsFile = null, bool tv = false)
        {
            ToLoginPage(progress, prefsFile, tv);
            Click("BtnGuest");
            MenuShown();
            Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            return GameObject.Find("CanvasMenuUI").GetComponent<MenuUI>();
        }

        /// <summary>ToMenu at that stage, then the stage loaded (a free trial when trial); returns its game manager.</summary>
        public static GameManagerControl ToStage(int stage, string prefsFile = null, bool trial = false, bool tv = false)
        {
            ToMenu(stage, prefsFile, tv);
            Scenes.OnLoadScene(stage, trial);
            return Loaded();
        }

        /// <summary>Waits for a stage load (begun or about to begin) to end (InGame); returns its game manager.</summary>
        public static GameManagerControl Loaded()
        {
            for (int i = 0; i < 100 && Save.InGame; i++)
            {
                Wait(Host.Commands.Frame);
            }
            for (int i = 0; i < 400 && !Save.InGame; i++)
            {
                Wait(Host.Commands.Frame);
            }
            Assert.True(Save.InGame);
            return Scenes.m_GameManager;
        }

        /// <summary>Starts the loaded stage: on a hero choice Saltoo, else the start page; returns gm.</summary>
        public static GameManagerControl Started(GameManagerControl gm)
        {
            if (Shown("StartRolePage"))
            {
                Click("StartRoleSaltoo");
                Click("StartRoleOKBtn");
                Wait(1f);
            }
            else
            {
                Click("BtnClickToStart");
            }
            return gm;
        }

        /// <summary>ToStage, its story card skipped when skipStory, started, and half a second played.</summary>
        public static GameManagerControl Playing(int stage, bool skipStory = false, bool trial = false)
        {
            GameManagerControl gm = ToStage(stage, null, trial);
            if (skipStory && Shown("BtnSkipStory"))
            {
                Click("BtnSkipStory");
            }
            Started(gm);
            Wait(0.5f);
            Assert.True(gm.IsGameActive());
            return gm;
        }
    }
}
