// Stage session: start page and clock, death and continue, game over and retry,
// free trial, completion with progress saved, save point restored.
using System.Globalization;

namespace Game.Tests
{
    public class SessionTests
    {
        /// <summary>
        /// Both properties are evaluated on each access, never cached, so they read whatever
        /// instance the singletons hold at that moment.
        /// </summary>
        static SceneManagerControl Scenes { get { return MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl; } }
        static PlayerSaveData Save { get { return PlayerSaveData.s_PlayerData; } }

        static string Text(string name)
        {
            GameObject go = Host.Commands.Find(name);
            // A null from Find gives a null text instead of an exception, so callers can assert on
            // labels that may be absent.
            return go == null ? null : go.GetComponent<Text>().text;
        }

        /// <summary>The hero's HP brought to 0 by the code's TestDamage, which sends his graph no "is hit": OnDie called as its death state would.</summary>
        static void Die(GameManagerControl gm)
        {
            // HP must already be 0 after TestDamage. The 0.1 s wait after the manual OnDie lets
            // the death handling bring up its page.
            gm.m_StageManager.TestDamage();
            Assert.False(gm.m_CharacterManager.player.IsAlive);
            gm.m_CharacterManager.player.OnDie();
            World.Wait(0.1f);
        }

        [Fact]
        public void TheStartPageStartsTheClockWhichShowsMinutesAndSecondsRegeneratesEnergyAndStopsWhilePaused()
        {
            GameManagerControl gm = World.ToStage(120001);
            // Before the start page is dismissed the timer reads 00:00, and a second of waiting
            // adds nothing to GameTime.
            Assert.Equal("00:00", Text("TimerText"));
            Assert.False(gm.IsGameStart);
            World.Wait(1);
            Assert.Equal(0f, gm.GameTime);

            World.Click("BtnClickToStart");
            Assert.True(gm.IsGameActive());
            Assert.False(World.Shown("BtnClickToStart"));
            // Energy must start at 100 for the 10 spent to leave 90. After 3.2 s it has regained 1
            // point and the timer reads 00:03.
            gm.m_CharacterManager.OnAddSpEnergy(-10);
            Assert.Equal(90f, Save.GameEnergy);
            World.Wait(3.2f);
            Assert.Equal(91f, Save.GameEnergy);
            Assert.Equal("00:03", Text("TimerText"));
            // Adding 60 s and waiting one more second puts the clock at about 64 s, shown as 01:04
            // in minutes and seconds.
            gm.OnAddGameTime(60);
            World.Wait(1);
            Assert.Equal("01:04", Text("TimerText"));

            // The OpenMenu command pauses the game, and GameTime stays frozen for 3 s. Hiding the
            // system UI resumes it, so 2 s later it has moved by 2 within precision 1.
            Host.Commands.Run("button OpenMenu", TextWriter.Null);
            Assert.True(gm.IsGamePause);
            float paused = gm.GameTime;
            World.Wait(3);
            Assert.Equal(paused, gm.GameTime);
            gm.m_SystemUI.SetActive(false);
            World.Wait(2);
            Assert.False(gm.IsGamePause);
            Assert.Equal(paused + 2, gm.GameTime, 1);
        }

        [Fact]
        public void OnAStageWithAHeroChoiceTheChosenHeroStarts()
        {
            // Stage 120003 opens a hero choice. Its OK button stays disabled and the ordinary
            // start button does nothing until a hero is picked.
            GameManagerControl gm = World.ToStage(120003);
            Assert.True(World.Shown("StartRolePage"));
            Button ok = GameObject.Find("StartRoleOKBtn").GetComponent<Button>();
            Assert.False(ok.interactable);
            World.Click("BtnClickToStart");
            Assert.False(gm.IsGameStart);

            World.Click("StartRoleShiya");
            Assert.True(ok.interactable);
            World.Click("StartRoleOKBtn");
            // Confirming starts the game with the chosen tag, and 1.2 s later both start pages are
            // hidden.
            Assert.True(gm.IsGameStart);
            Assert.Equal(CharacterManagerControl.CharacterTag.Shiya, gm.m_CharacterManager.player.m_chTag);
            World.Wait(1.2f);
            Assert.False(World.Shown("StartRolePage"));
            Assert.False(World.Shown("BtnClickToStart"));
        }

        [Fact]
        public void AHeroAtZeroHpCostsALifeShowsTheFiveSecondCountdownAndRevives()
        {
            GameManagerControl gm = World.ToStage(120001);
            World.Click("BtnClickToStart");
            World.Wait(2);
            Die(gm);
            // Three lives minus one death leaves 2, shown in LifeText. The dead page starts
            // counting from 5 with the game paused.
            Assert.Equal(2f, gm.GameLife);
            Assert.Equal("2", Text("LifeText"));
            Assert.True(World.Shown("DeadUI"));
            Assert.EndsWith("5", Text("CountDown"));
            Assert.True(gm.IsGamePause);
            float time = gm.GameTime;

            // At 4.5 s the countdown ends in 1 and game time has not moved. 0.6 s more closes the
            // page and revives the hero at full HP, within 1 unit of a navigation-mesh point.
            World.Wait(4.5f);
            Assert.EndsWith("1", Text("CountDown"));
            Assert.Equal(time, gm.GameTime);
            World.Wait(0.6f);
            Assert.False(World.Shown("DeadUI"));
            Assert.True(gm.IsGameActive());
            IGameCharacter hero = gm.m_CharacterManager.player;
            Assert.True(hero.IsAlive);
            Assert.Equal(hero.CharacterStatus.fightAbi.max_hp, hero.CharacterStatus.fightAbi.hp);
            UnityEngine.AI.NavMeshHit hit;
            Assert.True(UnityEngine.AI.NavMesh.SamplePosition(hero.transform.position, out hit, 1f, 1));
        }

        /// <summary>Three deaths (5 s countdowns between): the game over page, then its share offer declined.</summary>
        static void GameOver(GameManagerControl gm)
        {
            // The loop stops at one life, so the Die after it is the one that reaches 0. Each
            // earlier death gets 5.1 s so its countdown ends before the next.
            while (gm.GameLife > 1)
            {
                Die(gm);
                World.Wait(5.1f);
            }
            Die(gm);
            Assert.Equal("0", Text("LifeText"));
            Assert.True(World.Shown("GameOverUI"));
            Assert.True(gm.IsGamePause);
            World.Wait(5.1f);
            Assert.Equal("Share on Facebook to get one more life?", World.MessageText());
            World.Click("MsgCancel");
        }

        [Fact]
        public void GameOverOffersRetryFromStartOrTheMenuAndEachWorks()
        {
            GameManagerControl gm = World.ToStage(120001);
            World.Click("BtnClickToStart");
            World.Wait(2);
            GameOver(gm);
            // A run with no save point offers retry from start and To Menu, but no retry from
            // save.
            Assert.True(World.Shown("BtnRetryFromStart") && World.Shown("BtnToMenu"));
            Assert.False(World.Shown("BtnRetryFromSave"));

            World.Click("BtnRetryFromStart");
            // World.Loaded returns the new stage, and the old one compares equal to null as
            // destroyed. The new run starts at 3 lives on its start page.
            GameManagerControl again = World.Loaded();
            Assert.True(gm == null);
            Assert.Equal("scene01", SceneManager.GetActiveScene().name);
            Assert.Equal(3f, again.GameLife);
            Assert.False(again.IsGameStart);
            Assert.True(World.Shown("BtnClickToStart"));

            // The one task manager kept across scenes counts the retried stage's kills and pickups once.
            World.Click("BtnClickToStart");
            // The first emitter's enemy is reported dead twice and item 10016 added once. The
            // logged completion lines for tasks 100001 and 100002 must each appear exactly once.
            GameObject goblin = GameObject.Find("Emitter01").GetComponent<MonsterEmitter>().ListEnemy[0].gameObject;
            string log = EffectsTests.Logged(() =>
            {
                MyGameEventManager.s_MyGameEventManager.NotifyGameEvent(MyGameEventType.EnemyDead, goblin);
                MyGameEventManager.s_MyGameEventManager.NotifyGameEvent(MyGameEventType.EnemyDead, goblin);
                MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(10016, 1, false);
            });
            Assert.Single(log.Split('\n'), l => l.StartsWith("任務完成 ID: 100001"));
            Assert.Single(log.Split('\n'), l => l.StartsWith("任務完成 ID: 100002"));
            // A second game over, from the retried run, then To Menu must be in the Menu scene
            // within 3 s.
            GameOver(again);
            World.Click("BtnToMenu");
            World.Wait(3);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.True(World.Shown("BtnChapter1"));
        }

        [Fact]
        public void ASavePointKeepsPositionLivesTimeHpAndQuestsForALaterLoadAndForARetryFromIt()
        {
            // A fresh prefs file keeps earlier save points out, and the same file is reused below
            // for the later launch.
            string prefs = World.NewPrefsFile();
            GameManagerControl gm = World.ToStage(120001, prefs);
            World.Click("BtnClickToStart");
            World.Wait(2);
            // One death and revival leaves 2 lives, then 120 damage brings HP to the 380 the save
            // point must hold.
            Die(gm);
            World.Wait(5.1f);
            ((CharacterControl)gm.m_CharacterManager.player).TestDamage(120);
            World.Wait(1);
            Host.Commands.Run("button OpenMenu", TextWriter.Null);
            float time = gm.GameTime;
            // OnBtnQuickPass from the paused menu writes the save point: lives, HP, time, the
            // position and the finished quest ids joined by '#'.
            gm.m_SystemUI.OnBtnQuickPass();
            Assert.True(Save.IsNowChapterSaved);
            Assert.Equal(2, (int)Save.NowChapLifeSaved);
            Assert.Equal(380, (int)Save.NowChapSaltooHpSaved);
            Assert.Equal(time, (float)Save.NowChapterTimeSaved);
            Assert.Equal("100001#100002#100003#100020#100021#100022#100026#100027", (string)Save.NowChapterQuestSaved);
            Assert.Equal(new Vector3(0, 0, 40), (Vector3)Save.NowChapPositionSaved);

            // A later start of the game loads the stage from the menu at its save point.
            World.Reset(prefs);
            // Reset with the same prefs file, then a new start against the same server, plays a
            // later launch. Loading chapter 1 from the menu must restore the save point.
            Host.Scenes.Start(World.Server.Url);
            World.MenuShown();
            World.Click("BtnChapter1");
            World.Wait(0.6f);
            World.Click("BtnLoadStage");
            gm = World.Loaded();
            World.Wait(3);
            AssertRestored(gm, time);

            // A game over offers the retry from the save point, which restores it again.
            World.Click("BtnClickToStart");
            GameOver(gm);
            // With a save point, game over offers retry from save instead of To Menu, and that
            // retry restores the same values again.
            Assert.True(World.Shown("BtnRetryFromSave"));
            Assert.False(World.Shown("BtnToMenu"));
            World.Click("BtnRetryFromSave");
            gm = World.Loaded();
            World.Wait(3);
            AssertRestored(gm, time);
        }

        static void AssertRestored(GameManagerControl gm, float time)
        {
            IGameCharacter hero = gm.m_CharacterManager.player;
            Assert.Equal(new Vector3(0, 0, 40), hero.transform.position);
            Assert.Equal(2f, gm.GameLife);
            Assert.Equal("2", Text("LifeText"));
            Assert.Equal(time, gm.GameTime);
            Assert.Equal(380, hero.CharacterStatus.fightAbi.hp);
            // Eight finished tasks match the eight saved quest ids, and the next unfinished task
            // is 100028.
            Assert.Equal(8, MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.FinishedTasks.Count);
            Assert.Equal(100028, MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.UnfinishedTasks[0].TaskID);
        }

        [Fact]
        public void TheLastQuestCompletesTheStageRecordsTheRunAdvancesProgressAndOpensTheNextStage()
        {
            GameManagerControl gm = World.ToStage(120001);
            World.Click("BtnClickToStart");
            World.Wait(2);
            Host.Commands.Run("button OpenMenu", TextWriter.Null);
            // Quick pass and 3 s bring the run up to the boss. The boss is then summoned by
            // calling OnSummon directly.
            gm.m_SystemUI.OnBtnQuickPass();
            World.Wait(3);
            // The level's boss event summons the boss; the hero's blow kills it.
            gm.m_StageManager.m_BossEmitter.OnSummon();
            World.Wait(1);
            IGameCharacter hero = gm.m_CharacterManager.player;
            EnemyControl boss = gm.m_StageManager.GetBoss();
            Assert.NotNull(boss);

            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                // A million damage kills the boss at once. 6.5 s later all tasks are done and the
                // game is complete, but progress has not yet moved past 120001.
                boss.OnHit((CharacterControl)hero, 1000000f);
                Assert.False(boss.IsAlive);
                World.Wait(6.5f);
                Assert.Empty(MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.UnfinishedTasks);
                Assert.True(gm.IsGameComplete);
                Assert.Equal(120001, (int)Save.ProgressChapterID);
                // The extra 20 s run the whole completion sequence. The captured log must show the
                // chapter and rank uploads, and the game must have returned to the menu at chapter
                // 2.
                World.Wait(20);
            }
            finally
            {
                Console.SetOut(console);
            }
            string lines = log.ToString();
            Assert.Contains("methodName: set_user_chapter", lines);
            Assert.Contains("methodName: update_rank_data", lines);
            Assert.Contains("API Success: 上傳紀錄", lines);
            Assert.DoesNotContain("Exception", lines);
            // The run's total time is stored in PlayerPrefs under a key built from the chapter id.
            Assert.True(PlayerPrefs.HasKey("120001-TotalTime"));
            Assert.Equal(120002, (int)Save.ProgressChapterID);
            Assert.Equal(120002, (int)Save.NowChapterID);
            Assert.Equal("Chapter 2: The Old Bridge", Text("StageName"));
        }

        [Fact]
        public void AFallIntoAPitCostsALifeAndTheRecoveredHeroHasTheHudBack()
        {
            GameManagerControl gm = World.ToStage(120001);
            World.Click("BtnClickToStart");
            World.Wait(4);
            IGameCharacter hero = gm.m_CharacterManager.player;
            CanvasGroup hud = gm.m_MainUI.GetComponent<CanvasGroup>();
            // Moving the hero onto PitZone costs a life within 0.5 s and disables the HUD. After
            // the 5 s countdown the hero is alive and the HUD interactable again.
            hero.transform.position = GameObject.Find("PitZone").transform.position;
            World.Wait(0.5f);
            Assert.Equal(2f, gm.GameLife);
            Assert.True(World.Shown("DeadUI"));
            Assert.False(hud.interactable);
            World.Wait(5);
            Assert.False(World.Shown("DeadUI"));
            Assert.True(gm.IsGameActive());
            Assert.True(hero.IsAlive);
            Assert.True(hud.interactable);
        }

        [Fact]
        public void ARunOfOverAThousandSecondsKeepsItsDeathTimesInTheGameLogUnderAnyCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // Under de-DE, N0 writes 1234 as 1.234, so culture-dependent formatting would
                // break the JSON numbers checked below.
                Assert.Equal("1.234", 1234f.ToString("N0"));
                GameManagerControl gm = World.ToStage(120001);
                World.Click("BtnClickToStart");
                // totalTime is set to 1233.9 so that the death recorded right after falls at 1234
                // s.
                Host.Build.Set(gm, "totalTime", 1233.9f);
                gm.OnSetDmgRecord(50);
                Die(gm);
                World.Wait(5.1f);
                gm.m_SystemUI.OnBtnRetry();
                Assert.NotNull(World.Loaded());
                Assert.True(gm == null);
                // The GameLog is read after the retry has reloaded the stage. TotalTime and
                // DeathRecord must both hold 1234 as plain JSON numbers.
                string log = PlayerPrefs.GetString("GameLog", "");
                Assert.Contains("\"TotalTime\":1234", log);
                Assert.Contains("\"DeathRecord\":[1234]", log);
            }
            finally
            {
                // The culture is restored in finally so later tests do not run under de-DE.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AFreeTrialEndsAfterSixtySecondsAndUnpaidGoesBackToTheMenu()
        {
            World.ToStage(120001);
            // Progress and story progress are raised to 120002 by hand so that chapter 2 can be
            // loaded as a free trial straight away.
            Save.ProgressChapterID = 120002;
            Save.Story1ProgressID = 120002;
            Scenes.OnLoadScene(120002, true);
            GameManagerControl gm = World.Loaded();
            World.Click("BtnClickToStart");
            // With totalTime at 59, no message is up after 0.5 s but one is after 1.1 s, so the
            // trial ends at 60 s and pauses the game.
            Host.Build.Set(gm, "totalTime", 59f);
            World.Wait(0.5f);
            Assert.Null(World.MessageText());
            World.Wait(0.6f);
            Assert.True(gm.IsGamePause);
            Assert.Equal("The trial has ended.", World.MessageText());
            ACancelledPurchaseEndsTheTrial(gm);
        }

        /// <summary>At the trial's end: Buy, which billing cancels, then the trial's complete menu (the map), the game paused.</summary>
        internal static void ACancelledPurchaseEndsTheTrial(GameManagerControl gm)
        {
            // The trial-end message leads to a buy offer that billing cancels. After the cancel
            // message the map fades in fully with chapter 2 shown, while the game stays paused.
            World.Click("MsgOK");
            Assert.Equal("Buy the full chapter to keep playing?", World.MessageText());
            World.Click("MsgOK");
            Assert.Equal("Purchase cancelled.", World.MessageText());
            World.Click("MsgOK");
            World.Wait(2);
            Assert.Equal(1f, gm.m_MenuUI.m_thisCanvasGroup.alpha);
            Assert.True(World.Shown("BtnChapter2"));
            Assert.True(gm.IsGamePause);
        }
    }
}
