// The stage objects the managers prefab holds: chapter 4's boss intro
// with the stage setting's fake boss and dead heroes, chapter 6's boss talk and its end with the
// story end page.
namespace Game.Tests
{
    public class StageObjectsTests
    {
        static PlayerSaveData Save { get { return PlayerSaveData.s_PlayerData; } }

        /// <summary>
        /// A returning player's menu at that chapter, the chapter marked paid by this test (the item
        /// a paid order adds; billing itself answers unpaid), then loaded from the chapter's page.
        /// </summary>
        internal static GameManagerControl PaidStage(int chapter)
        {
            // Stage keys are 120000 plus the chapter, so chapter 4 gives 120004 and chapter 6
            // gives 120006, the same key the end-of-chapter test reads its quest list from.
            int stage = 120000 + chapter;
            World.ToMenu(stage);
            // The stage's RequireItem is added once straight to the item manager, so the chapter
            // counts as paid before its button is clicked.
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(StageStaticData.s_StageMap[stage].RequireItem, 1, false);
            World.Click("BtnChapter" + chapter);
            // The one-second wait lets the chapter page open before its load button is clicked.
            World.Wait(1);
            World.Click("BtnLoadStage");
            return World.Started(World.Loaded());
        }

        [Fact]
        public void TheChapterFourBossIntroUpgradesSaltooInPlaceOfTheFakeBossAndSummonsTheBoss()
        {
            GameManagerControl gm = PaidStage(4);
            StageManagerControl stage = gm.m_StageManager;
            GameObject fake = stage.m_StageSetting.m_gFakeBoss;
            // The fake boss's enemy has 900 max HP, the same figure Saltoo's max HP is checked
            // against once the intro has run.
            Assert.Equal(900, fake.GetComponentInChildren<EnemyControl>().EnemyStatus.fightAbi.max_hp);
            // Placing the player on BossZone is what starts the intro.
            gm.m_CharacterManager.player.transform.position = GameObject.Find("BossZone").transform.position;
            // Polls in 0.1 s steps for up to about 10 s and stops as soon as the boss camera is
            // active; the assertion after the loop reports a timeout.
            for (int i = 0; i < 100 && !stage.m_gShowBossCamera.activeSelf; i++)
            {
                World.Wait(0.1f);
            }
            Assert.True(stage.m_gShowBossCamera.activeSelf);
            Assert.False(fake.activeSelf);

            // The boss camera clip's event ends the intro.
            World.Wait(5);
            // After the intro Saltoo is the played character, with ability 90005 and the fake
            // boss's max HP, and both dead-hero props are hidden.
            SaltooCharacterControl saltoo = gm.m_CharacterManager.Saltoo;
            Assert.Same(saltoo, gm.m_CharacterManager.player);
            Assert.Equal(90005, saltoo.AbilityID);
            Assert.Equal(900, saltoo.CharacterStatus.fightAbi.max_hp);
            Assert.False(stage.m_StageSetting.m_gDeadSaltoo.activeSelf || stage.m_StageSetting.m_gDeadShiya.activeSelf);
            Assert.True(stage.m_IsBossShown);
            // The real boss is spawned as a child of the stage's boss emitter.
            Assert.Same(stage.m_BossEmitter.transform, stage.GetBoss().transform.parent);
            Assert.True(gm.IsGameActive());
        }

        [Fact]
        public void TheAncientBookUsedAtItsPointPlaysTheBossTalkThenPlayGoesOn()
        {
            GameManagerControl gm = PaidStage(6);
            // Item 10002 is added before the hero reaches the point, so the key item button has
            // something to use there.
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(10002, 1, false);
            gm.m_CharacterManager.player.transform.position = GameObject.Find("KeyItemPoint").transform.position;
            // The half-second wait lets the point's trigger react before the button is clicked.
            World.Wait(0.5f);
            // The log text gathered while this block runs is searched afterwards for the trigger's
            // end line and for any exception.
            string log = EffectsTests.Logged(() =>
            {
                Assert.True(World.Click("gBtnKeyItem"));
                // About 2.5 s after the click the drama is running and play is paused; 3.5 s more
                // gives it time to end.
                World.Wait(2.5f);
                Assert.True(gm.m_StageManager.isInDrama);
                Assert.False(gm.IsGameActive());
                World.Wait(3.5f);
            });
            Assert.Contains("FunctionTrigger end: BossTalkEvent", log);
            Assert.DoesNotContain("Exception", log);
            Assert.False(gm.m_StageManager.isInDrama);
            Assert.True(gm.IsGameActive());
        }

        [Fact]
        public void TheEndOfChapterSixShowsTheStoryEndPlaysTheEndingAndTheMenuThenOffersIt()
        {
            GameManagerControl gm = PaidStage(6);
            // The Quest field is a '#'-separated list of task IDs, for example "100001#100002"
            // gives two tasks, and completing every one of them completes the game.
            foreach (string quest in StageStaticData.s_StageMap[120006].Quest.Split('#'))
            {
                MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.CompleteTask(int.Parse(quest));
            }
            Assert.True(gm.IsGameComplete);
            // After 9 s the story-complete flag is saved and the story end page shows its text.
            World.Wait(9);
            Assert.True(Save.IsCompleteStoryI);
            Assert.Equal("The story goes on...", Host.Commands.Find("ContentText").GetComponent<Text>().text);
            // Five seconds later the ending scene is active, but the ending flag stays unset until
            // the ending has played through.
            World.Wait(5);
            Assert.Equal("EndMV", SceneManager.GetActiveScene().name);
            Assert.False(Save.IsEndingI);

            // After 30 s more the menu is back, the ending flag is saved and the ending button is
            // offered.
            World.Wait(30);
            World.MenuShown();
            Assert.True(Save.IsEndingI);
            Assert.True(World.Shown("BtnEnding"));
        }
    }
}
