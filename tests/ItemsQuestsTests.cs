/*
 * Exercises the item bag, the HUD key item button, the book's bag and quest pages, and the quest
 * chain on stages started through World.Playing, reading results back through the game's
 * singletons and the save data. Helpers reach the item manager and quest control through
 * MyGameEventManager's static instance, walk the hero with the cross-platform input axis, and find
 * UI by object name. Each test starts its stage first, since the accessors and scene lookups need
 * a started stage. Later asserts rely on state left by earlier steps, so step order inside a test
 * matters.
 */
using UnityStandardAssets.CrossPlatformInput;

namespace Game.Tests
{
    /// <summary>Items, the bag, key items and quests on a started stage.</summary>
    public class ItemsQuestsTests
    {
        /// <summary>
        /// Read on every access from the event manager's static instance, so these always point at
        /// the managers of the stage World.Playing last started.
        /// </summary>
        static MyGameItemManager Items { get { return MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager; } }
        static MyTaskManagerControl Quests { get { return MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl; } }

        static int Count(int id)
        {
            // A missing key counts as 0, which is how a fully used or removed item shows up.
            return Items.MyGameItemBag.ContainsKey(id) ? Items.MyGameItemBag[id].itemNumber : 0;
        }

        /// <summary>Walks the hero into the first emitter's area; the enemy it summons.</summary>
        static EnemyControl MeetEnemy(GameManagerControl gm)
        {
            Transform hero = gm.m_CharacterManager.player.transform;
            // The forward axis stays at 1, one frame per pass, until the hero's z reaches 19.6 or
            // 300 frames pass; the cap keeps a blocked hero from hanging the test, and the assert
            // below then fails instead.
            CrossPlatformInputManager.SetAxis("Vertical", 1);
            for (int i = 0; i < 300 && hero.position.z < 19.6f; i++)
            {
                World.Wait(Host.Commands.Frame);
            }
            // Releasing the axis stops the walk; the half-second wait gives the emitter time to
            // summon before its first enemy is read.
            CrossPlatformInputManager.SetAxis("Vertical", 0);
            World.Wait(0.5f);
            EnemyControl enemy = GameObject.Find("Emitter01").GetComponent<MonsterEmitter>().ListEnemy[0];
            Assert.True(enemy.gameObject.activeSelf && enemy.IsAlive);
            return enemy;
        }

        /// <summary>The hero's blows until the enemy dies.</summary>
        static void Kill(GameManagerControl gm, EnemyControl enemy)
        {
            // Up to 100 hits with the hero as attacker, stopping as soon as the enemy dies; the
            // assert after the loop fails if 100 were not enough.
            for (int i = 0; i < 100 && enemy.IsAlive; i++)
            {
                enemy.OnHit((CharacterControl)gm.m_CharacterManager.player, 0);
            }
            Assert.False(enemy.IsAlive);
        }

        static string TempMsg()
        {
            // Gives null while gTempMsg is hidden, so a compare with expected text fails rather
            // than reading stale text from a hidden panel.
            return World.Shown("gTempMsg") ? Host.Commands.Find("TempMsgText").GetComponent<Text>().text : null;
        }

        static void Select(GameItemUI slot)
        {
            // Sends the click straight to the slot through the event system, with no raycast, so
            // the slot's click handler runs even if something covers it.
            UnityEngine.EventSystems.ExecuteEvents.Execute(slot.gameObject, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
        }

        static GameItemUI[] Slots()
        {
            // GetComponentsInChildren skips inactive children by default, so only active slots are
            // returned.
            return GameObject.Find("SlotsGrid").GetComponentsInChildren<GameItemUI>();
        }

        /// <summary>The stage's book, hidden until its button on the stage's menu page opens it.</summary>
        static void OpenBook()
        {
            // Must run before BtnBag or BtnTask can be clicked, since those buttons live in the
            // book.
            GameObject.Find("CanvasBookUI").GetComponent<BookUI>().OpenBookPage();
        }

        /// <summary>The quest page's rows.</summary>
        static TaskItemUI[] Rows()
        {
            // Rows come back in hierarchy order, which the tests treat as the order of open
            // quests.
            return GameObject.Find("TaskGrid").GetComponentsInChildren<TaskItemUI>();
        }

        // ---- in play ----------------------------------------------------------------------

        [Fact]
        public void AnEnemysHerbFliesToTheHudLandsInTheBagAndIsUsedOnPickup()
        {
            GameManagerControl gm = World.Playing(120001);
            CharacterControl hero = (CharacterControl)gm.m_CharacterManager.player;
            // A known start of 300 makes the later 400 show the pickup's heal of 100.
            hero.CharacterStatus.fightAbi.hp = 300;
            EnemyControl enemy = MeetEnemy(gm);
            Kill(gm, enemy);

            // Right after the kill the drop is already in the bag and in the save data, before its
            // flying icon has finished.
            Assert.Equal(1, Count(10016));
            Assert.Contains(PlayerSaveData.s_PlayerData.GameItemBag, i => i.itemID == 10016 && i.itemNumber == 1);
            // The icon spawned under CanvasItemShowUI must move more than one unit within 0.8
            // seconds and be inactive by 1.2 seconds.
            GameItemUI icon = UnityEngine.Object.FindObjectsOfType<GameItemUI>().First(i => i.m_ItemID == 10016);
            Assert.StartsWith("CanvasItemShowUI", icon.name);
            Vector3 from = icon.transform.position;
            World.Wait(0.8f);
            Assert.True(Vector3.Distance(icon.transform.position, from) > 1f);
            World.Wait(0.4f);
            Assert.False(icon.gameObject.activeInHierarchy);

            // A further second lets the on-pickup use run: count 0, hp 400, save entry gone, and
            // the first open quest's first requirement at progress 1.
            World.Wait(1f);
            Assert.Equal(0, Count(10016));
            Assert.Equal(400, hero.CharacterStatus.fightAbi.hp);
            Assert.DoesNotContain(PlayerSaveData.s_PlayerData.GameItemBag, i => i.itemID == 10016);
            Assert.Equal(1, Quests.UnfinishedTasks[0].Require[0].Progress);
        }

        [Fact]
        public void TheKeyItemFromTheHudSaysItIsNotUsableHereAndClearsTheObstacleAtItsPoint()
        {
            GameManagerControl gm = World.Playing(120002);
            // False as the third argument puts the item in the bag without using it, which brings
            // up the key item button.
            Items.AddGameItem(10015, 1, false);
            Assert.True(World.Shown("gBtnKeyItem"));
            // Away from the key item point the click only shows localized message 75027 and keeps
            // the item.
            World.Click("gBtnKeyItem");
            Assert.Equal(MyLocalization.Get(75027), TempMsg());
            Assert.Equal(1, Count(10015));

            // Placing the hero at KeyItemPoint and waiting 0.2 seconds is what turns CanUseKeyItem
            // on.
            gm.m_CharacterManager.player.transform.position = Host.StageItems.KeyItemPoint;
            World.Wait(0.2f);
            Assert.True(gm.CanUseKeyItem);
            // Used here, the single item is consumed and the button hides; the wall is still shown
            // at first and gone within three seconds.
            World.Click("gBtnKeyItem");
            Assert.Equal(0, Count(10015));
            Assert.False(World.Shown("gBtnKeyItem"));
            Assert.True(World.Shown("ObstacleWall"));
            World.Wait(3f);
            Assert.False(World.Shown("ObstacleWall"));
        }

        [Fact]
        public void TheBagListsSelectsUsesAndSortsItems()
        {
            GameManagerControl gm = World.Playing(120001);
            // Energy is lowered before it is read so the use has room to raise it; the assert
            // expects exactly 50 back.
            gm.m_CharacterManager.OnAddSpEnergy(-50);
            int energy = PlayerSaveData.s_PlayerData.GameEnergy;
            int potions = Count(10001);
            OpenBook();
            World.Click("BtnBag");
            GameItemUI[] slots = Slots();
            // Both id lists are sorted, so the check ignores slot order but still needs exactly
            // one slot per bag key and no extra slots.
            Assert.Equal(Items.MyGameItemBag.Keys.OrderBy(k => k), slots.Select(s => s.m_ItemID).OrderBy(k => k));
            Button use = GameObject.Find("BtnUseItem").GetComponent<Button>();
            // With nothing selected the use button stays disabled.
            Assert.False(use.interactable);

            GameItemUI potion = slots.Single(s => s.m_ItemID == 10001);
            Assert.Equal(potions.ToString(), potion.m_textNumber.text);
            Select(potion);
            Assert.True(use.interactable);
            // Selecting moves the Select marker under the chosen slot.
            Assert.True(GameObject.Find("Select").transform.parent == potion.transform);
            World.Click("BtnUseItem");
            Assert.Equal(potions - 1, Count(10001));
            Assert.Equal(energy + 50, (int)PlayerSaveData.s_PlayerData.GameEnergy);

            // Sorting rebuilds the grid, so slots are fetched again after a short wait; the count
            // text survives and the selection is cleared, disabling use again.
            World.Click("BtnSortItems");
            World.Wait(0.1f);
            Assert.Equal((potions - 1).ToString(), Slots().Single(s => s.m_ItemID == 10001).m_textNumber.text);
            Assert.False(use.interactable);
        }

        [Fact]
        public void KillsAndPickupsAdvanceTheStagesQuestsShownOnTheQuestScreensTheirWallsOpenAndTheLastCompletesTheStage()
        {
            GameManagerControl gm = World.Playing(120001);
            // The stage's Quest field is a '#'-separated list of quest ids, and the open quests
            // must match it in the same order.
            Assert.Equal(StageStaticData.s_StageMap[120001].Quest.Split('#').Select(int.Parse), Quests.UnfinishedTasks.Select(t => t.TaskID));
            OpenBook();
            World.Click("BtnTask");
            Assert.Equal(9, Rows().Length);
            Assert.Equal("Defeat 2 Goblins", Rows()[0].m_Description.text);
            EnemyControl enemy = MeetEnemy(gm);
            Kill(gm, enemy);
            // One kill leaves 100001 first and its row at 1/2.
            Assert.Equal(100001, Quests.UnfinishedTasks[0].TaskID);
            Assert.Equal("1/2", Rows()[0].m_Progress.text);
            SectionControl[] sections = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.m_listSection.OrderBy(s => s.m_number).ToArray();
            // holds(i) is true while section i, in m_number order, is active and its box collider
            // is enabled.
            Func<int, bool> holds = i => sections[i].gameObject.activeInHierarchy && sections[i].GetComponentInChildren<BoxCollider>().enabled;
            Assert.True(holds(0));
            Assert.False(holds(1));

            // A second EnemyDead notice for the same enemy counts as the second kill: 100001
            // finishes, section 0 stops holding, section 1 starts, and gDirectionL shows.
            MyGameEventManager.s_MyGameEventManager.NotifyGameEvent(MyGameEventType.EnemyDead, enemy.gameObject);
            Assert.Equal(new[] { 100001 }, Quests.FinishedTasks);
            Assert.False(holds(0));
            Assert.True(holds(1));
            Assert.True(World.Shown("gDirectionL"));
            World.Wait(0.1f);
            // After a short wait the first row shows its finished marker and the next row starts
            // at 0/1.
            Assert.True(Rows()[0].m_Finished.activeSelf && !Rows()[1].m_Finished.activeSelf);
            Assert.Equal("0/1", Rows()[1].m_Progress.text);

            // True as the third argument both counts and uses the pickup, finishing the quest
            // ahead of 100003.
            Items.AddGameItem(10016, 1, true);
            Assert.Equal(100003, Quests.UnfinishedTasks[0].TaskID);

            int potions = Count(10001);
            // TaskUpdate advances the first open quest directly; finishing it here awards one
            // 10001.
            Quests.TaskUpdate(90012, 1);
            Assert.Equal(potions + 1, Count(10001));
            // Five more alternating updates leave only 100028 open and section 1 no longer
            // holding, yet the stage is not complete while any quest is open.
            foreach (int id in new[] { 90011, 90012, 90011, 90012, 90011 })
            {
                Quests.TaskUpdate(id, 1);
            }
            Assert.Equal(new[] { 100028 }, Quests.UnfinishedTasks.Select(t => t.TaskID));
            Assert.False(holds(1));
            Assert.False(gm.IsGameComplete);
            // Finishing 100028 with event 90019 empties the list and marks the game complete.
            Quests.TaskUpdate(90019, 1);
            Assert.Empty(Quests.UnfinishedTasks);
            Assert.True(gm.IsGameComplete);
        }

        // ---- the rules --------------------------------------------------------------------

        [Fact]
        public void TheBagKeepsAtMostItemStackOfAnItemAndSavesEveryChange()
        {
            World.Playing(120001);
            // 150 is cut to the stack of 99 in both the bag and the save data.
            Items.AddGameItem(10012, 150, false);
            Assert.Equal(99, Count(10012));
            Assert.Contains(PlayerSaveData.s_PlayerData.GameItemBag, i => i.itemID == 10012 && i.itemNumber == 99);
            // Adding zero returns false; removing the whole stack returns true and drops the save
            // entry; removing from a missing stack returns false.
            Assert.False(Items.AddGameItem(10012, 0, false));
            Assert.True(Items.RemoveGameItem(10012, 99));
            Assert.DoesNotContain(PlayerSaveData.s_PlayerData.GameItemBag, i => i.itemID == 10012);
            Assert.False(Items.RemoveGameItem(10012, 1));

            // An item used on pickup beyond its stack is used as many times as the bag kept.
            GameManagerControl gm = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl;
            float lives = gm.GameLife;
            // Twelve with on-pickup use keep nine in the bag; after 2.1 seconds none remain and
            // GameLife is exactly one above its earlier read.
            Items.AddGameItem(10017, 12, true);
            Assert.Equal(9, Count(10017));
            World.Wait(2.1f);
            Assert.Equal(0, Count(10017));
            Assert.Equal(lives + 1, gm.GameLife);
        }

        [Fact]
        public void EachItemPropertyHasItsEffect()
        {
            GameManagerControl gm = World.Playing(120002);
            CharacterManagerControl cm = gm.m_CharacterManager;
            CharacterControl hero = (CharacterControl)cm.player;
            // Heals are integer percentages of this value: two uses of 10016 add max*40/100, so
            // with max 500 hp goes 10 to 210.
            int max = hero.CharacterStatus.fightAbi.max_hp;

            hero.CharacterStatus.fightAbi.hp = 10;
            Items.AddGameItem(10016, 2, false);
            Items.UseGameItem(10016, 2);
            Assert.Equal(10 + max * 40 / 100, hero.CharacterStatus.fightAbi.hp);

            cm.OnAddSpEnergy(-60);
            int energy = PlayerSaveData.s_PlayerData.GameEnergy;
            Items.AddGameItem(10001, 1, false);
            Items.UseGameItem(10001);
            // 10001 adds 100 energy, capped at 100.
            Assert.Equal(Math.Min(100, energy + 100), (int)PlayerSaveData.s_PlayerData.GameEnergy);

            cm.OnAddAnger(-60);
            int anger = PlayerSaveData.s_PlayerData.GameAnger;
            Items.AddGameItem(10008, 1, false);
            Items.UseGameItem(10008);
            Assert.Equal(Math.Min(100, anger + 100), (int)PlayerSaveData.s_PlayerData.GameAnger);

            float time = gm.GameTime;
            Items.AddGameItem(10012, 1, false);
            Items.UseGameItem(10012);
            // 10012 adds 60 to GameTime, compared to zero decimal places.
            Assert.Equal(time + 60, gm.GameTime, 0);

            float lives = gm.GameLife;
            Items.AddGameItem(10017, 1, false);
            Items.UseGameItem(10017);
            Assert.Equal(lives + 1, gm.GameLife);

            hero.CharacterStatus.fightAbi.hp = 10;
            cm.OnAddSpEnergy(-60);
            energy = PlayerSaveData.s_PlayerData.GameEnergy;
            Items.AddGameItem(10019, 1, false);
            Items.UseGameItem(10019);
            // 10019 adds both 20% of max hp and 20 energy.
            Assert.Equal(10 + max * 20 / 100, hero.CharacterStatus.fightAbi.hp);
            Assert.Equal(energy + 20, (int)PlayerSaveData.s_PlayerData.GameEnergy);

            Items.AddGameItem(90002, 1, true);
            World.Wait(3.5f);
            // m_Equipments is read by name; after 3.5 seconds the second entry is active, the
            // first inactive, a GetWeapon_120002_1 clone sits under the game manager, and
            // WaitGetWeapon stays set.
            GameObject[] weapons = (GameObject[])Host.Build.Get(cm.Saltoo.animCharacter, "m_Equipments");
            Assert.True(weapons[1].activeSelf);
            Assert.False(weapons[0].activeSelf);
            Assert.NotNull(gm.transform.Find("GetWeapon_120002_1(Clone)"));
            Assert.True(Items.WaitGetWeapon);
        }

        /// <summary>A quest row of the test's own, for the types no stage's table uses.</summary>
        static void Quest(int id, string require, int type, string award)
        {
            // Writes into the static s_TaskMap, adding or replacing the row; Require and Award
            // take id:count pairs joined by '#', with "0" as no award.
            TaskStaticDate.s_TaskMap[id] = new TaskStaticDate { ID = id, Require = require, Questtype = type, Award = award, Visiblewall = 0, Event = 0 };
        }

        [Fact]
        public void EachQuestTypeAdvancesOnlyByItsOwnEventOnTheFirstOpenQuestAndGivesItsAward()
        {
            GameManagerControl gm = World.Playing(120001);
            Quest(900001, "90011:2", 1, "10001:2");
            Quest(900002, "10008:3", 2, "10016:1");
            Quest(900003, "10013:1#" + (int)MyTriggerEventType.KeyItemTrigger + ":1", 3, "10012:1");
            Quest(900004, "4242:1", 4, "0");
            Quest(900005, "5151:1", 5, "10008:1");
            Quest(900006, "90011:1", 1, "0");
            // OnResetTask makes these six the open quests in this order.
            Quests.OnResetTask(new List<int> { 900001, 900002, 900003, 900004, 900005, 900006 });

            EnemyControl enemy = MeetEnemy(gm);
            // Collecting and searching while the kill quest is first leave its progress at 0.
            Quests.TaskItemCollect(new MyGameItem(10008, 3));
            Quests.TaskSearch(4242);
            Assert.Equal(0, Quests.UnfinishedTasks[0].TaskProgress);
            int potions = Count(10001);
            Kill(gm, enemy);
            // The kill and the extra EnemyDead notice make the two kills 900001 needs.
            MyGameEventManager.s_MyGameEventManager.NotifyGameEvent(MyGameEventType.EnemyDead, enemy.gameObject);
            Assert.Equal(new[] { 900001 }, Quests.FinishedTasks);
            int dropped = enemy.GetReward.reward_item.Where(i => i.itemID == 10001).Sum(i => i.itemNumber);
            // The count equals the earlier count plus the enemy's own 10001 drop plus the award of
            // 2.
            Assert.Equal(potions + dropped + 2, Count(10001));

            int herbs = Count(10016);
            // Two then one of 10008 reach the three 900002 needs; its award adds one 10016, which
            // is used within 2.1 seconds.
            Items.AddGameItem(10008, 2, false);
            Assert.Equal(900002, Quests.UnfinishedTasks[0].TaskID);
            Items.AddGameItem(10008, 1, false);
            Assert.Equal(900003, Quests.UnfinishedTasks[0].TaskID);
            Assert.Equal(herbs + 1, Count(10016));
            World.Wait(2.1f);
            Assert.Equal(0, Count(10016));

            // Using 10013 covers only the first of 900003's two needs; the KeyItemTrigger notice
            // finishes it and gives one 10012.
            Items.AddGameItem(10013, 1, false);
            Items.UseGameItem(10013);
            Assert.Equal(900003, Quests.UnfinishedTasks[0].TaskID);
            MyGameEventManager.s_MyGameEventManager.NotifyTriggerEvent(MyTriggerEventType.KeyItemTrigger);
            Assert.Equal(900004, Quests.UnfinishedTasks[0].TaskID);
            Assert.Equal(1, Count(10012));

            // The search finishes 900004, which gives nothing; trigger 5151 finishes 900005 and
            // gives one 10008, leaving 900006.
            Quests.TaskSearch(4242);
            Assert.Equal(900005, Quests.UnfinishedTasks[0].TaskID);
            int rage = Count(10008);
            MyGameEventManager.s_MyGameEventManager.NotifyTriggerEvent(5151);
            Assert.Equal(new[] { 900006 }, Quests.UnfinishedTasks.Select(t => t.TaskID));
            Assert.Equal(rage + 1, Count(10008));

            // A quick pass (the save point's replay) gives only item types 3 and 4.
            Quest(900007, "0", 1, "10001:1#10015:1");
            potions = Count(10001);
            // With true as the second argument the 10001 award is withheld while the 10015 award
            // arrives.
            Quests.CompleteTask(900007, true);
            Assert.Equal(potions, Count(10001));
            Assert.Equal(1, Count(10015));
        }
    }
}
