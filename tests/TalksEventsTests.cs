/*
 * Drives the stage's talks and level events the way play would: a test loads a stage, puts the
 * hero into a named trigger zone, advances time with World.Wait, and checks pausing, UI objects,
 * save flags, camera, lights and render settings. Gm, Talk and Save read the singletons again on
 * every access, so they follow whichever stage the test last loaded. BubbleLines turns a running
 * bubble conversation into an ordered list of fully typed lines, each with its speaker's head
 * sprite, so that a whole exchange is checked in one assertion. A stage has to be loaded before
 * Enter is called, because zones are looked up by name in the live scene.
 */
namespace Game.Tests
{
    public class TalksEventsTests
    {
        static GameManagerControl Gm { get { return MyGameEventManager.s_MyGameEventManager.m_GameManagerControl; } }
        static MyFungusManager Talk { get { return MyGameEventManager.s_MyGameEventManager.m_MyFungusManager; } }
        static PlayerSaveData Save { get { return PlayerSaveData.s_PlayerData; } }
        /// <summary>
        /// While a line is still being typed, the text holds this color tag's opening with untyped
        /// text after it; once the line is fully typed, the text ends with the tag empty.
        /// </summary>
        const string Shown = "<color=#FFFFFF00></color>";

        /// <summary>Puts the hero into the named zone (or a point), as walking there would, and runs a frame.</summary>
        static void Enter(string zone)
        {
            // GameObject.Find skips inactive objects, so only a zone that is still active in the
            // scene can be entered this way.
            Go(GameObject.Find(zone).transform.position);
        }

        static void Go(Vector3 pos)
        {
            Gm.m_CharacterManager.player.transform.position = pos;
            // Runs one frame so the zone can react before the caller asserts.
            World.Wait(Host.Commands.Frame);
        }

        static string Text(string name)
        {
            GameObject go = Host.Commands.Find(name);
            // Returns null when the object is not found, which lets callers assert that a UI
            // element is absent.
            return go == null ? null : go.GetComponent<Text>().text;
        }

        /// <summary>Runs frames until the running talk ends, collecting each fully shown bubble line with its head.</summary>
        static List<string> BubbleLines(float seconds)
        {
            List<string> lines = new List<string>();
            float idle = 0;
            // Stops at the time cap or after about 0.2 s with no talk running; idle resets to 0 on
            // every frame where a talk is on.
            for (float t = 0; t < seconds && idle < 0.2f; t += Host.Commands.Frame)
            {
                World.Wait(Host.Commands.Frame);
                idle = Talk.IsTalk ? 0 : idle + Host.Commands.Frame;
                foreach (BubbleTalkUI b in UnityEngine.Object.FindObjectsOfType<BubbleTalkUI>())
                {
                    string text = b.m_TalkContent.text;
                    // Only a fully visible bubble whose line has finished typing is recorded.
                    if (b.m_Grouo.alpha == 1f && text.EndsWith(Shown))
                    {
                        string line = (b.m_Head.sprite == null ? "-" : b.m_Head.sprite.name) + ": " + text.Replace(Shown, "");
                        // A line stays on screen for many frames, so only a repeat of the last
                        // recorded line is skipped; the same line after a different one is
                        // recorded again, as in the chain test where "Then let's clear the road."
                        // appears twice.
                        if (lines.Count == 0 || lines[lines.Count - 1] != line)
                        {
                            lines.Add(line);
                        }
                    }
                }
            }
            return lines;
        }

        // ---- talks -------------------------------------------------------------------------

        [Fact]
        public void AStoryCardOpensOnceAndSkipEndsIt()
        {
            // A fresh prefs file starts with no story card marked as seen; reusing it for the
            // second load shows that the mark is kept.
            string prefs = World.NewPrefsFile();
            World.ToStage(120001, prefs);
            Assert.Equal("Start1", Talk.m_flowchart.LastMessage);
            // Only the stage just played is marked; 120002 stays unmarked.
            Assert.True(Save.StoryCardSkip[120001]);
            Assert.False(Save.StoryCardSkip[120002]);
            World.Wait(1f);
            Assert.StartsWith("Goblins hold the forest road.", Text("storyText"));
            World.Click("BtnSkipStory");
            Assert.False(World.Shown("storyText"));
            Assert.False(Talk.m_flowchart.gameObject.activeSelf);

            // On the second load the flowchart receives no start message, so the card does not
            // open.
            World.ToStage(120001, prefs);
            Assert.Null(Talk.m_flowchart.LastMessage);
            Assert.False(World.Shown("storyText"));
        }

        [Fact]
        public void AStoryCardTypesItsLinesThenClosesItself()
        {
            World.ToStage(120002);
            Assert.Equal("Start2", Talk.m_flowchart.LastMessage);
            World.Wait(0.5f);
            // Text grows between 0.5 s and 1.5 s, which shows the card is typed out rather than
            // set all at once.
            string early = Text("storyText");
            World.Wait(1f);
            Assert.True(Text("storyText").Length > early.Length);
            // With no skip, the card closes itself within about 9.5 s of loading.
            World.Wait(8f);
            Assert.False(Talk.m_flowchart.gameObject.activeSelf);
        }

        [Fact]
        public void ABubbleTalkZonePausesAndShowsItsLinesWithHeadsAndTypewriter()
        {
            GameManagerControl gm = World.Playing(120001, skipStory: true);
            Enter("TalkZone");
            World.Wait(1f);
            Assert.False(gm.IsGameActive());
            // After one second the first line is only partly typed.
            string partial = Text("BubbleText");
            Assert.Contains("<color=#FFFFFF00>", partial);
            Assert.False(partial.EndsWith(Shown));

            List<string> lines = BubbleLines(20f);
            Assert.Equal(new[] { "com_121: Moon, stay close. The forest is not safe.", "com_122: Grr... I smell goblins ahead.", "com_121: Then let's clear the road." }, lines);
            World.Wait(0.2f);
            Assert.False(Talk.IsTalk);
            Assert.True(gm.IsGameActive());
            // The talk camera is gone and the zone remains, as a bubble talk zone is not used up.
            Assert.False(World.Shown("BubbleTalkCamera"));
            Assert.NotNull(GameObject.Find("TalkZone"));
        }

        [Fact]
        public void APortraitTalkShowsTheSpeakersLeftAndRight()
        {
            GameManagerControl gm = World.Playing(120001, skipStory: true);
            // The left speaker shows first at full color with the right side empty; when the right
            // speaker talks, the left one turns gray.
            HeadPortraitTalkUI ui = Talk.m_HeadPortraitUI;
            Enter("PortraitZone");
            World.Wait(1.5f);
            Assert.False(gm.IsGameActive());
            Assert.Equal("Saltoo_01", ui.m_LeftCharacterImage.sprite.name);
            Assert.Equal(Color.white, ui.m_LeftCharacterImage.color);
            Assert.Null(ui.m_rightCharacterImage.sprite);
            Assert.StartsWith("The road is clear, Moon.", Text("PortraitText"));
            World.Wait(1.8f);
            Assert.Equal("Moon_01", ui.m_rightCharacterImage.sprite.name);
            Assert.Equal(Color.gray, ui.m_LeftCharacterImage.color);
            Assert.Equal("Woof!" + Shown, Text("PortraitText"));
            World.Wait(1f);
            Assert.False(World.Shown("HeadPortraitTalkUI"));
            // Closing clears the portraits, and this zone, unlike a bubble zone, is removed.
            Assert.Null(ui.m_LeftCharacterImage.sprite);
            Assert.True(gm.IsGameActive());
            Assert.Null(GameObject.Find("PortraitZone"));
        }

        [Fact]
        public void ABossIntroZoneTalksThenItsLineEventShowsTheAngerButtonAndTheBossCameraWhoseClipLeadsToTheFight()
        {
            GameManagerControl gm = World.Playing(120001, skipStory: true);
            Assert.False(gm.m_MainUI.m_SuperModeBtn.gameObject.activeSelf);
            Enter("BossZone");
            // Runs at least 5 frames so the talk has time to start, then until it ends, with 300
            // frames as the cap.
            for (int i = 0; i < 300 && (i < 5 || Talk.IsTalk); i++)
            {
                World.Wait(Host.Commands.Frame);
            }
            World.Wait(0.1f);
            Assert.True(gm.m_MainUI.m_SuperModeBtn.gameObject.activeSelf);
            Assert.True(gm.m_StageManager.m_gShowBossCamera.activeSelf);
            Assert.False(gm.m_CharacterManager.player.gameObject.activeSelf);
            // During the boss camera the hero is hidden and moved to the near-boss point.
            Assert.Equal(gm.m_StageManager.m_trNearBossPos.position, gm.m_CharacterManager.player.transform.position);
            Assert.False(gm.IsGameActive());

            // The camera's intro clip ends (3 s) with its event OnResumeBossCamera: through the black
            // fade, to the fight with the boss's music.
            World.Wait(3.5f);
            // At 3.5 s the camera is still on, as the black fade is still running; by 4 s it is
            // off and play is back.
            Assert.True(gm.m_StageManager.m_gShowBossCamera.activeSelf);
            World.Wait(0.5f);
            Assert.False(gm.m_StageManager.m_gShowBossCamera.activeSelf);
            Assert.True(gm.m_CharacterManager.player.gameObject.activeSelf);
            Assert.True(gm.IsGameActive());
            Assert.True(EffectsRestTests.Playing("Destiny_Boss_BGM"));
        }

        // ---- drama chains and events -------------------------------------------------------

        [Fact]
        public void DramaChainsQueueInArrivalOrderAndLineEventsBecomeGameEvents()
        {
            GameManagerControl gm = World.Playing(120001, skipStory: true);
            // Four chains are queued at once; the expected lines show they play in arrival order,
            // that 999999 adds no line, and that 110103 queued twice plays twice.
            Talk.OpenTalk(TalkType.Bubble, 110103);
            Talk.OpenTalk(TalkType.Bubble, 110301);
            Talk.OpenTalk(TalkType.Bubble, 999999);
            Talk.OpenTalk(TalkType.Bubble, 110103);
            List<string> lines = BubbleLines(30f);
            Assert.Equal(new[] { "com_121: Then let's clear the road.", "com_123: The hall is on fire! Find the crystal, fast!", "com_121: Then let's clear the road." }, lines);
            Assert.False(Talk.IsTalk);

            // 110102's event 2 plays the game event 1002 sound.
            Talk.OpenTalk(TalkType.Bubble, 110102);
            // The wait gives line event 2 time to fire before the audio sources are checked.
            World.Wait(0.8f);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.name.StartsWith("Audio020"));
        }

        [Fact]
        public void APortraitTalkCuttingABubbleQueueLeavesLaterBubblesPlaying()
        {
            World.Playing(120001, skipStory: true);
            Talk.OpenTalk(TalkType.Bubble, 110103);
            Talk.OpenTalk(TalkType.Bubble, 110122);
            World.Wait(0.3f);
            // The portrait talk opens while the bubble queue is still running, cutting it.
            Talk.OpenTalk(TalkType.HeadPortrait, 110122);
            // Waits up to 200 frames for the portrait talk to end before new bubbles are queued.
            for (int i = 0; i < 200 && Talk.IsTalk; i++)
            {
                World.Wait(Host.Commands.Frame);
            }
            World.Wait(0.1f);
            Talk.OpenTalk(TalkType.Bubble, 110103);
            Talk.OpenTalk(TalkType.Bubble, 110301);
            List<string> lines = BubbleLines(20f);
            // Only the two chains queued after the cut are recorded, in order, so the cut leaves
            // later bubble chains able to play.
            Assert.Equal(new[] { "com_121: Then let's clear the road.", "com_123: The hall is on fire! Find the crystal, fast!" }, lines);
        }

        // ---- level events ------------------------------------------------------------------

        [Fact]
        public void ZonesRunTheirActionAndAreUsedUpPerTriggerNumber()
        {
            GameManagerControl gm = World.Playing(120002, skipStory: true);
            Enter("TipZone");
            // The tip zone shows only the left direction hint, removes itself, and the hint hides
            // again after about 5 s.
            Assert.True(World.Shown("gDirectionL"));
            Assert.False(World.Shown("gDirectionR"));
            Assert.Null(GameObject.Find("TipZone"));
            World.Wait(5.1f);
            Assert.False(World.Shown("gDirectionL"));

            Assert.False(gm.m_StageManager.m_IsKeyItemTriggerOn);
            Enter("KeyItemZone");
            // The key item zone sets the stage's key item flag and is removed.
            Assert.True(gm.m_StageManager.m_IsKeyItemTriggerOn);
            Assert.Null(GameObject.Find("KeyItemZone"));

            // CallFunction: twice into MyFunctionTrigger, then spent but kept.
            GameObject zone = GameObject.Find("FunctionZone");
            int starts = 0;
            zone.GetComponent<MyFunctionTrigger>().m_StartEvent.AddListener(f => starts++);
            // Each round enters the zone and then moves to the origin, so every Enter is a new
            // entry; three entries give only two start events.
            for (int i = 0; i < 3; i++)
            {
                Enter("FunctionZone");
                Go(Vector3.zero);
            }
            Assert.Equal(2, starts);
            Assert.NotNull(GameObject.Find("FunctionZone"));
            // The main BGM audio source is present after the function zone's entries.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.name.StartsWith("Destiny_Main_BGM"));

            // A bubble talk zone is never used up: it plays again.
            Enter("TalkZone");
            BubbleLines(20f);
            // Leaving and entering again starts the same talk anew.
            Go(Vector3.zero);
            Enter("TalkZone");
            World.Wait(0.2f);
            Assert.True(Talk.IsTalk);
        }

        /// <summary>
        /// Chapter 2's trial walked straight up the road, each enemy downed as it comes: on the first
        /// quest's ground the hero walks into Shiya's arrival, her effect, then her talk, whose line
        /// events hand over from Moon to Shiya, and play goes on, all before the trial's end.
        /// </summary>
        [Fact]
        public void OnChapterTwosTrialWalkedStraightShiyaArrivesTalksAndTakesOverBeforeTheTrialEnds()
        {
            GameManagerControl gm = World.Playing(120002, skipStory: true, trial: true);
            CharacterManagerControl cm = gm.m_CharacterManager;
            MonsterEmitter[] road = gm.m_StageManager.GetComponentsInChildren<MonsterEmitter>();
            // Holding the vertical axis at 1 walks the hero forward along the road.
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetAxis("Vertical", 1);
            for (int i = 0; i < 200 && !World.Shown("HeadPortraitTalkUI"); i++)
            {
                // Every 0.1 s each living, active enemy of the road's emitters takes 1000 damage
                // from the player; ToArray takes a snapshot first, so hits that change the
                // emitters' lists do not disturb the loop.
                foreach (EnemyControl enemy in road.SelectMany(e => e.ListEnemy).Where(e => e != null && e.gameObject.activeInHierarchy && e.IsAlive).ToArray())
                {
                    enemy.OnHit((CharacterControl)cm.player, 1000);
                }
                World.Wait(0.1f);
            }
            // The axis is released so later tests do not start with the hero walking.
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetAxis("Vertical", 0);
            // No message is shown, so the trial has not ended by the time Shiya arrives.
            Assert.Null(World.MessageText());
            Assert.True(World.Shown("ShiyaArrivalFX"));
            Assert.True(World.Shown("HeadPortraitTalkUI"));
            Assert.False(gm.IsGameActive());
            // Waits up to 30 s for the talk's line events to make Shiya the played character.
            for (int i = 0; i < 300 && cm.player != cm.Shiya; i++)
            {
                World.Wait(0.1f);
            }
            Assert.Same(cm.Shiya, cm.player);
            Assert.False(cm.Moon.gameObject.activeSelf);
            World.Wait(2);
            Assert.True(gm.IsGameActive());
            Assert.Null(World.MessageText());
        }

        [Fact]
        public void CameraAnimationHeroSwitchBossCameraAndNameZonesRunTheirEffects()
        {
            GameManagerControl gm = World.Playing(120001, skipStory: true);
            CameraFollow cam = gm.m_StageManager.m_camera;
            // The camera's offset field is read by name before and after the camera zone, and the
            // expected change is (0, 2, -2) after about a second.
            Vector3 offset = (Vector3)Host.Build.Get(cam, "offset");
            Enter("CameraZone");
            World.Wait(1.1f);
            Assert.Equal(offset + new Vector3(0, 2, -2), (Vector3)Host.Build.Get(cam, "offset"));

            Enter("AnimZone");
            Assert.True(GameObject.Find("Gate").GetComponent<Animator>().GetBool("Open"));
            Assert.True(World.Shown("GateDust"));

            Enter("RoleLockZone");
            // RoleLockZone freezes hero switching and RoleFreeZone releases it.
            Assert.True((bool)Host.Build.Get(gm.m_MainUI, "isFreezeChangeRole"));
            Enter("RoleFreeZone");
            Assert.False((bool)Host.Build.Get(gm.m_MainUI, "isFreezeChangeRole"));

            Assert.False(gm.m_StageManager.m_gBossStageGate.activeSelf);
            Enter("BossCameraZone");
            Assert.True(gm.m_StageManager.m_gBossStageGate.activeSelf);
            // The boss camera zone shows the boss stage gate and points the camera at the boss
            // look-at point.
            Assert.Same(gm.m_StageManager.m_trLookatBossPos, cam.lookat);

            Save.UserName = "";
            Enter("NameZone");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UserNameUI>());
            // The name zone is removed once it has opened the name UI.
            Assert.Null(GameObject.Find("NameZone"));
        }

        [Fact]
        public void APhantomZoneSummonsThePlayedHerosPhantomsAndLocksSwitchingUntilReleased()
        {
            GameManagerControl gm = World.Playing(120004, skipStory: true);
            // Saltoo is the played hero, so only the Saltoo phantom emitter spawns Enemy-tagged
            // enemies; the Shiya one spawns none.
            Assert.Equal(CharacterManagerControl.CharacterTag.Saltoo, gm.m_CharacterManager.GetNowCharacterTag);
            Enter("PhantomZone");
            Assert.True(World.Shown("PhantomFX"));
            Assert.True((bool)Host.Build.Get(gm.m_MainUI, "isFreezeChangeRole"));
            // While switching is frozen, the main UI holds 77596 as its refusal message.
            Assert.Equal(77596, (int)Host.Build.Get(gm.m_MainUI, "FreezeChangeRoleMsg"));
            World.Wait(0.5f);
            Assert.Contains(GameObject.Find("PhantomSaltoo").GetComponent<MonsterEmitter>().ListEnemy, e => e.CompareTag("Enemy"));
            Assert.DoesNotContain(GameObject.Find("PhantomShiya").GetComponent<MonsterEmitter>().ListEnemy, e => e.CompareTag("Enemy"));

            Enter("RoleFreeZone");
            Assert.False((bool)Host.Build.Get(gm.m_MainUI, "isFreezeChangeRole"));
            // The release zone also hides the phantom effect.
            Assert.False(World.Shown("PhantomFX"));
        }

        [Fact]
        public void AZoneEnteredBeforeTheStartWaitsForItAndSectionsOpenWalls()
        {
            // The stage is loaded but not started, so entering the tip zone does nothing until the
            // start button is clicked; the zone then shows and can act.
            GameManagerControl gm = World.ToStage(120001);
            Enter("TipZone");
            Assert.False(World.Shown("TipZone"));
            Assert.False(World.Shown("gDirectionL"));
            World.Click("BtnClickToStart");
            World.Wait(0.2f);
            Assert.True(World.Shown("TipZone"));

            GameObject area = GameObject.Find("Area01");
            // AreaMap is keyed by area number; closing and opening area 1 hides and shows Area01.
            Assert.Contains(area, gm.m_StageManager.AreaMap[1]);
            gm.m_StageManager.CloseArea(1);
            Assert.False(area.activeSelf);
            gm.m_StageManager.OpenArea(1);
            Assert.True(area.activeSelf);
            BoxCollider wall = GameObject.Find("Section01").GetComponentInChildren<BoxCollider>();
            Assert.True(wall.enabled);
            // Completing task 100001 disables the section's wall collider.
            MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.CompleteTask(100001);
            Assert.False(wall.enabled);
        }

        [Fact]
        public void AMagicScrollPausesUntilClosedThenOpensItsObjects()
        {
            GameManagerControl gm = World.Playing(120001, skipStory: true);
            Enter("ScrollZone");
            Assert.False(gm.IsGameActive());
            Assert.Equal("The old scroll reads: beyond the fire, the crystal waits.", Text("Localize"));
            // A close click right after the scroll opens leaves it open; after about 5 s the click
            // closes it, resumes play and shows the reward.
            World.Click("BtnCloseScroll");
            Assert.True(World.Shown("MagicScroll"));
            World.Wait(5.1f);
            World.Click("BtnCloseScroll");
            Assert.False(World.Shown("MagicScroll"));
            Assert.True(gm.IsGameActive());
            Assert.True(World.Shown("ScrollReward"));
        }

        [Fact]
        public void ADelayedZoneOpensItsChestWhoseBlessingBuffsTheHero()
        {
            GameManagerControl gm = World.Playing(120001, skipStory: true);
            // The open zone's collider starts disabled, so the first entry does nothing; by the
            // entry after 3 s the chest shows.
            Assert.False(GameObject.Find("OpenZone").GetComponent<BoxCollider>().enabled);
            Enter("OpenZone");
            Assert.False(World.Shown("Chest"));
            Go(Vector3.zero);
            World.Wait(3f);
            Enter("OpenZone");
            Assert.True(World.Shown("Chest"));
            // The chest's blessing buff is not on the hero at once; it appears within 0.6 s.
            Assert.Empty(gm.m_CharacterManager.player.m_BuffContinue.BuffItemList);
            World.Wait(0.6f);
            Assert.NotEmpty(gm.m_CharacterManager.player.m_BuffContinue.BuffItemList);
        }

        // A zone armed again by its event with its own delay (5 s) opens after that delay, not
        // after the delay it was set with (3 s).
        [Fact]
        public void AZoneArmedWithADelayOpensAfterThatDelay()
        {
            World.Playing(120001, skipStory: true);
            BoxCollider zone = GameObject.Find("OpenZone").GetComponent<BoxCollider>();
            // The command fires the zone's OnOpenTriggerDelay event with 5; its output is
            // discarded.
            Host.Commands.Run("event OpenZone OnOpenTriggerDelay 5", TextWriter.Null);
            World.Wait(4f);
            // At 4 s the zone is still closed; by 5.2 s it is open.
            Assert.False(zone.enabled);
            World.Wait(1.2f);
            Assert.True(zone.enabled);
        }

        [Fact]
        public void MoonLeavesAtHisZoneAndTheSecondPointLoadsTheBossStage()
        {
            GameManagerControl gm = World.Playing(120001, skipStory: true);
            MoonCharacterControl moon = gm.m_CharacterManager.Moon;
            Enter("MoonZone");
            // Moon is hidden within 6.2 s of the zone.
            World.Wait(6.2f);
            Assert.False(moon.gameObject.activeSelf);

            Enter("To2ndZone");
            World.Wait(4f);
            Assert.NotNull(GameObject.Find("Section02"));
            // After about 4 s Section02 is found, the hero stands at the boss point, Moon is
            // active again and play runs.
            Assert.Equal(gm.m_StageManager.m_trBossPos.position, gm.m_CharacterManager.player.transform.position);
            Assert.True(moon.gameObject.activeSelf);
            Assert.True(gm.IsGameActive());
        }

        [Fact]
        public void TheFreeTrialEndZoneStopsATrialThatACancelledPurchaseEnds()
        {
            GameManagerControl gm = World.Playing(120002, skipStory: true, trial: true);
            // The trial end zone pauses play and shows the localized message 77547 before the
            // shared cancelled-purchase check runs.
            Enter("TrialEndZone");
            Assert.False(gm.IsGameActive());
            Assert.Equal(MyLocalization.Get(77547), World.MessageText());
            SessionTests.ACancelledPurchaseEndsTheTrial(gm);
        }

        [Fact]
        public void TheFireRoomLightsTheHeroesTorchesUntilTheRoomIsLeft()
        {
            GameManagerControl gm = World.Playing(120003, skipStory: true);
            // Each hero carries a point light named after stage 120003; the fire room turns on
            // both heroes' lights.
            Transform saltoo = gm.m_CharacterManager.Saltoo.transform.Find("Pointlight_120003");
            Transform shiya = gm.m_CharacterManager.Shiya.transform.Find("Pointlight_120003");
            Assert.False(saltoo.gameObject.activeSelf);
            Enter("FireRoomZone");
            Assert.True(saltoo.gameObject.activeSelf && shiya.gameObject.activeSelf);
            Assert.Equal(new[] { "com_123: The hall is on fire! Find the crystal, fast!" }, BubbleLines(20f));
            // Play is active again once the fire room's talk has ended.
            Assert.True(gm.IsGameActive());

            // Leaving the fire room turns both lights off.
            gm.m_StageManager.OnLeaveFireTime();
            Assert.False(saltoo.gameObject.activeSelf || shiya.gameObject.activeSelf);
        }

        [Fact]
        public void FogAndLightZonesChangeRenderSettingsAndTheLightByDistance()
        {
            // RenderSettings are global and outlast a stage load, so fog is reset before the stage
            // loads.
            RenderSettings.fog = false;
            RenderSettings.fogDensity = 0f;
            World.Playing(120001, skipStory: true);
            Enter("MistOpenZone");
            Enter("FogZone");
            Assert.True(RenderSettings.fog);
            World.Wait(1.1f);
            // Fog density reaches 0.05 within about a second, and the fog zone's collider is
            // removed.
            Assert.Equal(0.05f, RenderSettings.fogDensity, 3);
            Assert.Null(GameObject.Find("FogZone").GetComponent<BoxCollider>());

            Light sun = GameObject.Find("Directional Light").GetComponent<Light>();
            World.Wait(10f);
            // The fog zone's fog is gone after 10 s.
            Assert.False(RenderSettings.fog);
            Vector3 mist = GameObject.Find("MistZone").transform.position;
            // Fog from the mist zone grows as the hero gets nearer: 6 units away gives 0.025, 2
            // units gives 0.075, and at 9 units the fog is off.
            Go(mist + new Vector3(0, 0, 6));
            World.Wait(0.5f);
            Assert.Equal(0.025f, RenderSettings.fogDensity, 3);
            Go(mist + new Vector3(0, 0, 2));
            World.Wait(0.3f);
            Assert.Equal(0.075f, RenderSettings.fogDensity, 3);
            Go(mist + new Vector3(0, 0, 9));
            World.Wait(0.3f);
            Assert.False(RenderSettings.fog);
            // The sun dims near the dark zone: 0.6 at 5 units, 0.2 at its center, and back to 1 at
            // the origin.
            Go(GameObject.Find("DarkZone").transform.position + new Vector3(5, 0, 0));
            World.Wait(0.1f);
            Assert.Equal(0.6f, sun.intensity, 3);
            Go(GameObject.Find("DarkZone").transform.position);
            World.Wait(0.1f);
            Assert.Equal(0.2f, sun.intensity, 3);
            Go(Vector3.zero);
            World.Wait(0.1f);
            Assert.Equal(1f, sun.intensity, 3);

            Enter("LightOffZone");
            Assert.False(sun.gameObject.activeSelf);
            Enter("LightOnZone");
            Assert.True(sun.gameObject.activeSelf);
        }

        [Fact]
        public void AFallZoneCostsALifeThenRevivesTheHeroAndALifePickupGivesItBack()
        {
            GameManagerControl gm = World.Playing(120001, skipStory: true);
            Enter("PitZone");
            World.Wait(0.2f);
            // Falling into the pit costs one life, leaving 2, shows the dead UI and closes the
            // first fall control.
            Assert.Equal(2f, gm.GameLife);
            Assert.True(World.Shown("DeadUI"));
            Assert.False(gm.m_StageManager.FallControlList[0].IsOpen);
            // Within 5.5 s the hero is revived: the dead UI hides, the fall control reopens, the
            // camera follows and the main UI takes input again.
            World.Wait(5.5f);
            Assert.False(World.Shown("DeadUI"));
            Assert.True(gm.IsGameActive());
            Assert.True(gm.m_CharacterManager.player.IsAlive);
            Assert.True(gm.m_StageManager.FallControlList[0].IsOpen);
            Assert.True(gm.m_StageManager.m_camera.IsFollow);
            Assert.True(gm.m_MainUI.GetComponent<CanvasGroup>().interactable);

            Enter("LifeItem");
            // The pickup's collider is disabled on contact, so it cannot be taken twice; the
            // object is gone by 4 s and the life count is back to 3.
            Assert.False(GameObject.Find("LifeItem").GetComponent<BoxCollider>().enabled);
            World.Wait(4f);
            Assert.Null(GameObject.Find("LifeItem"));
            Assert.Equal(3f, gm.GameLife);
        }
    }
}
