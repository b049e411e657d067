// Test support: a fresh engine, save file and game statics for each test, and the host's boot.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class World
    {
        static GameServer.Server s_Server;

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
    }
}
