/*
 * Drives the game through the shared World helper to check the menu. It checks which chapter
 * buttons and cleared markers a progress chapter shows, and where the story scroll lands. It also
 * checks that interrupted tweens are not left running, how a locked chapter leads to the purchase
 * and free-trial prompts, and what a full stage load sets up. State is global: the singleton event
 * manager, the saved player data and LeanTween's running count are read directly. A test that
 * starts a load must wait on LoadTexts (or its own InGame poll) before it inspects the loaded
 * scene.
 */
namespace Game.Tests
{
    public class MenuTests
    {
        /// <summary>Waits for a stage load to end (InGame), returning each loading text shown.</summary>
        static List<string> LoadTexts()
        {
            // Only changes are collected: a text is added when it is non-empty and differs from
            // the last one added, so a label that stays at 50% for many frames appears once.
            List<string> texts = new List<string>();
            Text loading = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.m_LoadingPageText;
            // At most 400 frames are waited. A load that has not finished by then ends the loop,
            // and the assert below fails instead of the test hanging.
            for (int i = 0; i < 400 && !PlayerSaveData.s_PlayerData.InGame; i++)
            {
                // The frame is advanced before the text is read, so the label shown in the frame
                // where InGame turns true is still captured on the last pass.
                World.Wait(Host.Commands.Frame);
                if (loading.text != "" && (texts.Count == 0 || texts[texts.Count - 1] != loading.text))
                {
                    texts.Add(loading.text);
                }
            }
            Assert.True(PlayerSaveData.s_PlayerData.InGame);
            return texts;
        }

        [Fact]
        public void TheMenuShowsTheUnlockedChaptersTheirClearedMarkersAndTheStoryScroll()
        {
            // Progress 120003 is passed to ToMenu. The asserts expect chapters 1 to 3 unlocked,
            // chapter 4 hidden, and only chapters 1 and 2 marked cleared.
            MenuUI menu = World.ToMenu(120003);
            Assert.True(World.Shown("BtnChapter1") && World.Shown("BtnChapter2") && World.Shown("BtnChapter3"));
            Assert.False(World.Shown("BtnChapter4"));
            Assert.True(World.Shown("Clear1") && World.Shown("Clear2"));
            Assert.False(World.Shown("Clear3"));
            // The menu canvas group must already be fully opaque when ToMenu returns.
            Assert.Equal(1f, menu.m_thisCanvasGroup.alpha);

            Scrollbar scroll = GameObject.Find("StoryScroll").GetComponent<Scrollbar>();
            // OnBtnOpenStroy takes a story number. Story 2 scrolls to the middle (0.5) and story 1
            // back to the start (0), each read after half a second so the scroll has ended. Story
            // 3 shows the coming-soon message instead of scrolling.
            menu.OnBtnOpenStroy(2);
            World.Wait(0.5f);
            Assert.Equal(0.5f, scroll.value, 3);
            menu.OnBtnOpenStroy(1);
            World.Wait(0.5f);
            Assert.Equal(0f, scroll.value, 3);
            menu.OnBtnOpenStroy(3);
            Assert.Equal("Coming soon.", World.MessageText());

            World.Click("BtnChapter2");
            World.Wait(0.6f);
            Assert.Equal("Chapter 2: The Old Bridge", GameObject.Find("StageName").GetComponent<Text>().text);
            // Chapter 2's info opens with its load button disabled, while chapter 3's can be
            // loaded. The 0.6 s waits let each panel open before StageName is read.
            Assert.False(GameObject.Find("BtnLoadStage").GetComponent<Button>().interactable);
            // The info panel is closed before the next chapter is clicked, so the second StageName
            // comes from a newly opened panel.
            World.Click("BtnCloseStageInfo");
            World.Click("BtnChapter3");
            World.Wait(0.6f);
            Assert.Equal("Chapter 3: The Burning Hall", GameObject.Find("StageName").GetComponent<Text>().text);
            Assert.True(GameObject.Find("BtnLoadStage").GetComponent<Button>().interactable);
        }

        /// <summary>
        /// A story press during the scroll and a chapter press during the weapon fade (a stage with
        /// two weapons) end the tween they cut short: none is left behind once the new one is over.
        /// </summary>
        [Fact]
        public void TweensCutShortByAnotherPressAreNotLeftBehind()
        {
            MenuUI menu = World.ToMenu(120003);
            World.Wait(2);
            // idle is the tween count once the menu has settled for 2 s. Every later check
            // compares against it, so a tween cut short and never ended would leave the count
            // above idle.
            int idle = LeanTween.tweensRunning;
            menu.OnBtnOpenStroy(2);
            World.Wait(0.1f);
            menu.OnBtnOpenStroy(1);
            World.Wait(0.5f);
            Assert.Equal(0f, GameObject.Find("StoryScroll").GetComponent<Scrollbar>().value, 3);
            Assert.Equal(idle, LeanTween.tweensRunning);

            // The first chapter's StageInfo is taken from the m_infos array through Host.Build.Get
            // and given a second weapon sprite. Its panel then runs the weapon fade that the
            // second click interrupts 0.1 s in.
            StageInfo chapter1 = ((StageInfo[])Host.Build.Get(menu.m_StageInfo, "m_infos"))[0];
            chapter1.weapon2White = chapter1.weapon2Black = new Sprite();
            World.Click("BtnChapter1");
            World.Wait(0.1f);
            World.Click("BtnChapter1");
            World.Wait(1);
            // After the interrupted fade and a full second, the weapon image must be back to
            // opaque white and the tween count back to idle.
            Assert.Equal(Color.white, menu.m_StageInfo.m_Weapon.color);
            Assert.Equal(idle, LeanTween.tweensRunning);
        }

        /// <summary>The map a stage opens at its end (a chapter 2 trial that ran out, Back to Menu): a chapter button opens its info.</summary>
        [Fact]
        public void TheMapAStageOpensAtItsEndOpensTheInfoOfAChapterClicked()
        {
            // Chapter 2 is started as a trial with its story skipped. Setting totalTime to 60 puts
            // the clock at the trial limit, so the end message is up within half a second.
            GameManagerControl gm = World.Playing(120002, skipStory: true, trial: true);
            Host.Build.Set(gm, "totalTime", 60f);
            World.Wait(0.5f);
            // OK on the trial-end message, then Cancel on the prompt that follows. Five seconds
            // later the map shows with chapter 2's info already open.
            World.Click("MsgOK");
            World.Click("MsgCancel");
            World.Wait(5);
            Assert.Equal("Chapter 2: The Old Bridge", GameObject.Find("StageName").GetComponent<Text>().text);
            // The info is closed and the map given a second before another chapter is pressed,
            // which must then open that chapter's info.
            World.Click("BtnCloseStageInfo");
            World.Wait(1);
            World.Click("BtnChapter1");
            World.Wait(0.6f);
            Assert.Equal("Chapter 1: The Forest Road", GameObject.Find("StageName").GetComponent<Text>().text);
        }

        [Fact]
        public void ALockedStageAsksToBuyIsRefusedByBillingThenLoadsAsAFreeTrial()
        {
            // With progress at 120002, chapter 2 is locked for purchase. Accepting the buy prompt
            // ends in the cancelled message, with no item 20002 in the bag and the scene still
            // Menu.
            World.ToMenu(120002);
            World.Click("BtnChapter2");
            World.Wait(0.6f);
            World.Click("BtnLoadStage");
            Assert.Equal("This chapter is locked. Buy it to go on?", World.MessageText());
            World.Click("MsgOK");
            World.Wait(0.2f);
            Assert.Equal("Purchase cancelled.", World.MessageText());
            Assert.False(MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey(20002));
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);

            // Dismissing the cancel message and pressing load again brings the buy prompt back.
            // Cancel on it turns to the trial offer, and accepting that loads scene02 as a free
            // trial with its countdown message shown.
            World.Click("MsgOK");
            World.Click("BtnLoadStage");
            World.Click("MsgCancel");
            Assert.Equal("Play the trial of this chapter?", World.MessageText());
            World.Click("MsgOK");
            // LoadTexts is used here only to wait for InGame, and its texts are ignored.
            LoadTexts();
            Assert.Equal("scene02", SceneManager.GetActiveScene().name);
            Assert.True(MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.IsFreeTrialStage);
            Assert.True(World.Shown("TrialCDMsg"));
        }

        [Fact]
        public void Stage120001LoadsInFullAndRunsThirtySeconds()
        {
            World.ToMenu(120001);
            World.Click("BtnChapter1");
            World.Wait(0.6f);
            // Console output is captured for the whole load and start. Once restored, the log is
            // checked for the scene name and for any exception.
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                World.Click("BtnLoadStage");
                List<string> texts = LoadTexts();
                // Because LoadTexts drops repeats, these are the first and last distinct progress
                // labels, and 50% must appear somewhere between them.
                Assert.Equal("0%", texts[0]);
                Assert.Equal("100%", texts[texts.Count - 1]);
                Assert.Contains("50%", texts);

                SceneManagerControl scenes = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl;
                GameManagerControl gm = scenes.m_GameManager;
                Assert.Equal("scene01", SceneManager.GetActiveScene().name);
                Assert.False(scenes.IsFreeTrialStage);
                // The stage must be fully set up: two sections, nine unfinished tasks, one enemy
                // at Emitter01, both Saltoo and Moon, an active area trigger and the flowchart
                // shown.
                Assert.Equal(2, scenes.m_listSection.Count);
                Assert.Equal(9, MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.UnfinishedTasks.Count);
                Assert.Single(GameObject.Find("Emitter01").GetComponent<MonsterEmitter>().ListEnemy);
                Assert.NotNull(gm.m_CharacterManager.Saltoo);
                Assert.NotNull(gm.m_CharacterManager.Moon);
                Assert.True(gm.m_StageManager.AreaTirgger.activeSelf);
                Assert.True(World.Shown("flowchart"));

                World.Click("BtnClickToStart");
                World.Wait(30);
                Assert.True(gm.IsGameActive());
                // Precision 0 compares after rounding to whole numbers, so any GameTime from 29.5
                // to 30.5 passes.
                Assert.Equal(30f, gm.GameTime, 0);
            }
            finally
            {
                // Restoring in finally keeps a failed assert from leaving later tests writing into
                // this StringWriter.
                Console.SetOut(console);
            }
            Assert.Contains("scene01", log.ToString());
            Assert.DoesNotContain("Exception", log.ToString());
        }

        [Fact]
        public void ARetryDuringAFreeTrialKeepsTheTrialLimit()
        {
            World.ToMenu(120002);
            SceneManagerControl scenes = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl;
            // OnLoadScene with true loads chapter 2 as a free trial directly, without going
            // through the menu prompts.
            scenes.OnLoadScene(120002, true);
            LoadTexts();
            GameManagerControl first = scenes.m_GameManager;

            first.OnRetry(false);
            World.Wait(1.2f);
            LoadTexts();
            // first == null uses Unity's object equality, which is true once the object is
            // destroyed. The retry therefore replaced the stage manager instead of reusing it, yet
            // IsFreeTrialStage stayed set.
            Assert.True(first == null);
            Assert.NotNull(scenes.m_GameManager);
            Assert.True(scenes.IsFreeTrialStage);
        }
    }
}
