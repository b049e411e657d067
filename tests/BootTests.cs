/*
 * Tests the game's start-up from outside, booting through World and then checking what each boot
 * leaves behind. The checks cover the loaded static tables, the start and register pages, and a
 * guest registration that leads to the opening scene and then to Menu. They also cover a refused
 * login's message, progress and settings kept across a reboot, the theme music volume, premium
 * builds, and how chapter progress is recorded. Two boots that share one prefs file from
 * World.NewPrefsFile act as two runs of one install, so the second boot reads what the first one
 * saved.
 */
namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootLoadsTheTablesAndShowsTheStartAndRegisterPages()
        {
            World.Boot();
            // The waits advance game time until the start page is up; the checks below look for
            // the loaded tables, the version text and the register page's guest button.
            World.Wait(2);
            Assert.True(StageStaticData.s_StageMap.ContainsKey(120001));
            Assert.True(SkillStaticData.s_SkillMap.Count > 0);
            Assert.True(MyLocalization.s_LocalizationMap.Count > 0);
            Assert.Equal("1.0.0", GameObject.Find("VersionText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(World.Shown("StartPageText"));
            Assert.True(World.Shown("BtnGuest"));
        }

        [Fact]
        public void GuestRegistersWatchesTheOpeningAndLogsInOnTheNextStart()
        {
            string prefs = World.NewPrefsFile();
            World.Boot(prefs);
            World.Wait(2);
            Assert.True(World.Click("BtnGuest"));
            World.Wait(2);
            string account = PlayerSaveData.s_PlayerData.UserAccount;
            // A guest click must produce a non-empty account, which the second boot below compares
            // against.
            Assert.NotEqual("", account);
            Assert.True(Soomla.Store.SoomlaStore.Initialized);
            Assert.Equal("OPMV", SceneManager.GetActiveScene().name);
            // Seventy-five more units of wait let the OPMV opening run to its end, after which the
            // game should be in Menu.
            World.Wait(75);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);

            // Same prefs file, so the saved account logs in by itself: the guest button stays
            // hidden, the account is unchanged and Menu loads.
            World.Boot(prefs);
            World.Wait(4);
            Assert.False(World.Shown("BtnGuest"));
            Assert.Equal(account, (string)PlayerSaveData.s_PlayerData.UserAccount);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ALoginTheServerRefusesShowsTheGamesMessage()
        {
            World.Reset();
            // Credentials are written straight into the save data before the scenes start against
            // World.Server, so the login sends these values.
            PlayerSaveData.s_PlayerData.UserAccount = "nobody";
            PlayerSaveData.s_PlayerData.UserPassword = "wrong";
            Host.Scenes.Start(World.Server.Url);
            World.Wait(3);
            Assert.Equal("Error: Server Data Not Found", World.MessageText());
            Assert.NotEqual("Menu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ProgressAndSettingsWrittenByTheGameSurviveARestart()
        {
            string prefs = World.NewPrefsFile();
            World.Boot(prefs);
            World.Wait(2);
            PlayerSaveData.s_PlayerData.IsMute = true;
            PlayerSaveData.s_PlayerData.OnUpdateRecord(120002);
            // No wait after this reboot: the values must already be read back from prefs, and
            // Language, never set here, comes back as English.
            World.Boot(prefs);
            Assert.True(PlayerSaveData.s_PlayerData.IsMute);
            Assert.Equal(120002, (int)PlayerSaveData.s_PlayerData.ProgressChapterID);
            Assert.Equal("English", PlayerSaveData.s_PlayerData.Language);
        }

        [Fact]
        public void TheThemeMusicFadesInWithTheStartPage()
        {
            World.Boot();
            World.Wait(2);
            // Two units of wait should bring themeBGM to full volume, compared to two decimal
            // places.
            Assert.Equal(1f, MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.themeBGM.volume, 2);
        }

        // A premium build registers its own account on a fresh install, then logs in with it.
        [Fact]
        public void AFreshPremiumInstallRegistersAndLogsInWithoutTheRegisterPage()
        {
            MyGameLogin login = World.Boot();
            // The build flag is set on the login object right after Boot and before any wait, so
            // the start-up that follows sees it.
            Host.Build.Set(login, "m_isFullVerFaith", true);
            World.Wait(3);
            Assert.False(World.Shown("BtnGuest"));
            Assert.NotEqual("", (string)PlayerSaveData.s_PlayerData.UserAccount);
            Assert.Equal("OPMV", SceneManager.GetActiveScene().name);
        }

        // An account with no chapter on the server starts at the first chapter of the build's story.
        [Fact]
        public void ANewAccountOnTheSecondStorysBuildStartsAtItsFirstChapter()
        {
            string prefs = World.NewPrefsFile();
            World.Boot(prefs);
            World.Wait(2);
            World.Click("BtnGuest");
            World.Wait(2);
            MyGameLogin login = World.Boot(prefs);
            // Both flags are set on the second boot's login before waiting; the chapter then read
            // for the guest account is expected to be 120007.
            Host.Build.Set(login, "m_isFullVerTraitor", true);
            Host.Build.Set(login, "m_isLoadChapter", true);
            World.Wait(3);
            Assert.Equal(120007, (int)PlayerSaveData.s_PlayerData.ProgressChapterID);
        }

        // A replayed earlier chapter keeps the furthest progress; a later clear still moves it on.
        [Fact]
        public void AReplayedChapterKeepsTheFurthestProgress()
        {
            World.ToMenu(120003);
            // A lower chapter, 120002, leaves progress at 120003, while 120004 raises both
            // ProgressChapterID and Story1ProgressID.
            PlayerSaveData.s_PlayerData.OnUpdateRecord(120002, true);
            Assert.Equal(120003, (int)PlayerSaveData.s_PlayerData.ProgressChapterID);
            PlayerSaveData.s_PlayerData.OnUpdateRecord(120004, true);
            Assert.Equal(120004, (int)PlayerSaveData.s_PlayerData.ProgressChapterID);
            Assert.Equal(120004, (int)PlayerSaveData.s_PlayerData.Story1ProgressID);
        }
    }
}
