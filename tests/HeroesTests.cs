/*
 * Drives started stages through text commands and the cross-platform input axes, then asserts on
 * heroes, HUD buttons, energy and rage, buffs, weapons and TV-mode gamepad handling. Most tests
 * begin with World.Started(World.ToStage(id)) and then call Run, which hands each
 * newline-separated command to Host.Commands in order, so 'wait', 'button', 'click' and 'pad'
 * steps advance one game in sequence. The helpers read global state: PlayerSaveData.s_PlayerData,
 * the item bag held by MyGameEventManager, and the static skill and ability maps. Several tests
 * rewrite entries in those maps, and the assertions that follow read the rewritten rows. Skills
 * made in code (AddSkill) and prefabs registered by name (Resources.RegisterPrefab) let single
 * weapon classes be exercised with numbers the test chooses.
 */
using UnityStandardAssets.CrossPlatformInput;

namespace Game.Tests
{
    /// <summary>Heroes, HUD controls, skills and weapons on a started stage.</summary>
    public class HeroesTests
    {
        /// <summary>
        /// Splits the script on '\n' and runs each line in order through Host.Commands.Run, sharing
        /// one writer. A script such as "wait 0.5\nbutton Skill1\nwait 0.7" therefore casts between
        /// two waits. The returned text is everything the commands wrote, and most callers ignore
        /// it.
        /// </summary>
        static string Run(string commands)
        {
            StringWriter output = new StringWriter();
            foreach (string line in commands.Split('\n'))
            {
                Host.Commands.Run(line, output);
            }
            return output.ToString();
        }

        /// <summary>Walks the hero forward (the joystick's vertical axis) until it passes z.</summary>
        static void WalkTo(IGameCharacter hero, float z)
        {
            // Holds the vertical axis at full forward and steps one frame at a time. The loop
            // stops once the hero's z passes the goal, or after 300 frames, so a blocked hero
            // cannot hang the run, and the caller's later assertions catch the shortfall.
            CrossPlatformInputManager.SetAxis("Vertical", 1);
            for (int i = 0; i < 300 && hero.transform.position.z < z; i++)
            {
                World.Wait(Host.Commands.Frame);
            }
            // Releases the axis, then lets one more frame run so the zeroed input is read before
            // the caller's next step.
            CrossPlatformInputManager.SetAxis("Vertical", 0);
            World.Wait(Host.Commands.Frame);
        }

        /// <summary>The enemy the first emitter summons when the hero walks into its area (z 20 to 30).</summary>
        static EnemyControl MeetEnemy(IGameCharacter hero)
        {
            // Stops just past z 20, inside the emitter's area, then waits half a second for the
            // summon before reading the first listed enemy. The assert makes sure every caller
            // starts with an active, living target. An empty ListEnemy would throw at the index.
            WalkTo(hero, 20.5f);
            World.Wait(0.5f);
            EnemyControl enemy = GameObject.Find("Emitter01").GetComponent<MonsterEmitter>().ListEnemy[0];
            Assert.True(enemy.gameObject.activeSelf && enemy.IsAlive);
            return enemy;
        }

        /// <summary>
        /// Reads the save data's GameEnergy, truncated to int. The manager argument is never read,
        /// so the value is the global one whichever manager is passed.
        /// </summary>
        static int Energy(CharacterManagerControl cm)
        {
            return (int)PlayerSaveData.s_PlayerData.GameEnergy;
        }

        /// <summary>
        /// Returns the itemNumber for the id, or 0 when the bag has no entry, so a used-up item and
        /// one never held read the same.
        /// </summary>
        static int Items(int id)
        {
            Dictionary<int, MyGameItem> bag = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag;
            return bag.ContainsKey(id) ? bag[id].itemNumber : 0;
        }

        /// <summary>
        /// True when any AudioSource in the scene is playing and its object name starts with the
        /// given name; names that carry a suffix after it also match.
        /// </summary>
        static bool Playing(string sound)
        {
            return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.name.StartsWith(sound));
        }

        /// <summary>
        /// Returns TempMsgText's text while gTempMsg can be found, else null. Callers compare the
        /// result with a localized message, or assert null when no message was raised.
        /// </summary>
        static string TempMsg()
        {
            GameObject msg = Host.Commands.Find("gTempMsg");
            return msg == null ? null : Host.Commands.Find("TempMsgText").GetComponent<Text>().text;
        }

        // ---- in play ----------------------------------------------------------------------

        [Fact]
        public void TheStagesHeroesSpendEnergyUseRageAndSwitch()
        {
            GameManagerControl gm = World.Started(World.ToStage(120003));
            CharacterManagerControl cm = gm.m_CharacterManager;
            MainUIControl ui = gm.m_MainUI;

            // Stage 120003: Saltoo (90003) plays, Shiya (90008) waits hidden, no Moon.
            Assert.Same(cm.Saltoo, cm.player);
            Assert.Equal(90003, cm.Saltoo.AbilityID);
            Assert.True(cm.Saltoo.gameObject.activeSelf);
            Assert.Equal(90008, cm.Shiya.AbilityID);
            Assert.False(cm.Shiya.gameObject.activeSelf);
            Assert.Null(cm.Moon);

            // Energy and rage were filled from one item each at the start.
            Assert.Equal(100, Energy(cm));
            // Two of item 10001 and one of 10008 remain after the start's refill; the energy and
            // rage checks further down spend these counts.
            Assert.Equal(2, Items(10001));
            Assert.Equal(100, (int)PlayerSaveData.s_PlayerData.GameAnger);
            Assert.Equal(1, Items(10008));
            // Skill1 costs 10 energy here: 100 before, 90 after.
            Run("button Skill1");
            Assert.Equal(90, Energy(cm));

            // Super mode starts an 8 s timer, takes 25 rage (100 to 75), turns on isSpExtraDmg and
            // swaps the second skill button from 85002 to 85014. Waiting 8.2 s lets the timer run
            // out, and each of these changes reverts.
            Run("click SuperModeBtn");
            Assert.Equal(8f, cm.SuperTime, 1);
            Assert.Equal(75, (int)PlayerSaveData.s_PlayerData.GameAnger);
            Assert.True(cm.Saltoo.CharacterStatus.fightAbi.isSpExtraDmg);
            Assert.Equal(85014, ui.m_SkillBtn2.SkillID);
            Assert.True(Playing("Audio301"));
            Run("wait 8.2");
            Assert.Equal(0f, cm.SuperTime);
            Assert.False(cm.Saltoo.CharacterStatus.fightAbi.isSpExtraDmg);
            Assert.Equal(85002, ui.m_SkillBtn2.SkillID);

            // Saved so the switch can be shown to place Shiya exactly where Saltoo stood.
            Vector3 at = cm.Saltoo.transform.position;
            // Within the one-second wait the player, the character tag, the active objects, the HP
            // bar owner and the button skills all move to Shiya.
            Run("click ChangeAvatarBtn");
            Assert.True(Playing("Audio308"));
            Run("wait 1");
            Assert.Same(cm.Shiya, cm.player);
            Assert.Equal(CharacterManagerControl.CharacterTag.Shiya, cm.GetNowCharacterTag);
            Assert.True(cm.Shiya.gameObject.activeSelf);
            Assert.False(cm.Saltoo.gameObject.activeSelf);
            Assert.Equal(at, cm.Shiya.transform.position);
            Assert.Same(cm.Shiya, ui.m_MainHpInfo.m_Character);
            // Host.Build.Get reads the bar's m_CurValueText member by name to check the number the
            // HUD shows for her HP.
            Assert.Equal("480", ((Text)Host.Build.Get(ui.m_MainHpInfo.uibar_hp, "m_CurValueText")).text);
            Assert.Equal(85019, ui.m_SkillBtn1.SkillID);
            Assert.Equal(85010, ui.m_AttackBtn.SkillID);
            // The switch tip is time-limited: it is still shown after 1 s and gone after 3.5 s in
            // total.
            Assert.True(World.Shown("ChangeAvatarTip"));
            Run("wait 2.5");
            Assert.False(World.Shown("ChangeAvatarTip"));

            // Switching back restores Saltoo and his first skill, 85001.
            Run("click ChangeAvatarBtn\nwait 1");
            Assert.Same(cm.Saltoo, cm.player);
            Assert.Equal(85001, ui.m_SkillBtn1.SkillID);
        }

        [Fact]
        public void TheHeroWalksAttacksAnEnemyUntilItDiesJumpsCastsAndTurnsTheSkillWheel()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            SaltooCharacterControl saltoo = gm.m_CharacterManager.Saltoo;
            MainUIControl ui = gm.m_MainUI;

            EnemyControl enemy = MeetEnemy(saltoo);
            // MeetEnemy leaves Saltoo past z 20 on the x = 0 line; the 0.01 tolerance means any
            // sideways drift fails here.
            Assert.True(saltoo.transform.position.z > 20f && Mathf.Abs(saltoo.transform.position.x) < 0.01f);

            // Saved so the first attack can be shown to lower the enemy's HP.
            int hp = enemy.EnemyStatus.fightAbi.hp;
            Run("button NmlAttack\nwait 0.5");
            Assert.True(enemy.EnemyStatus.fightAbi.hp < hp);
            // Up to five more attacks, each after a 0.6 s wait. The loop ends early once the enemy
            // dies, and the assert below fails if five were not enough.
            for (int i = 0; i < 5 && enemy.IsAlive; i++)
            {
                Run("wait 0.6\nbutton NmlAttack\nwait 0.5");
            }
            Assert.False(enemy.IsAlive);
            // A dead enemy carries the Death tag.
            Assert.Equal("Death", enemy.tag);

            // Jump sets the Animator's Jumping flag within the same command step.
            Run("button Jump");
            Assert.True(saltoo.GetComponentInChildren<Animator>().GetBool("Jumping"));

            // Skill1 takes 10 energy and starts the cooldown on both the button and its CD
            // display. Pressed again at once it is refused, and energy stays at 90.
            Assert.Equal(100, Energy(gm.m_CharacterManager));
            Run("wait 0.5\nbutton Skill1");
            Assert.True(ui.m_SkillBtn1.IsCD);
            Assert.True(ui.m_SkillBtn1.m_BtnCdDisplay.IsCD);
            Assert.Equal(90, Energy(gm.m_CharacterManager));
            Run("button Skill1");
            Assert.Equal(90, Energy(gm.m_CharacterManager));

            // The start turned the wheel once: the first slot holds the fifth button.
            Vector2 slot1 = ui.m_SkillBtn5.GetComponent<RectTransform>().anchoredPosition;
            // slot1 holds the anchored position of the fifth button, which the start placed in the
            // first slot. After one right turn the fourth button sits at that same position and
            // the first slot's handler name becomes Skill4; a left turn brings Skill5 back. Each
            // turn is given 0.6 s to settle.
            Assert.Equal("Skill5", ui.m_SelectSkillUI.GetSkillBtnHandlerName(1));
            Run("button TurnSkillR\nwait 0.6");
            Assert.Equal("Skill4", ui.m_SelectSkillUI.GetSkillBtnHandlerName(1));
            Assert.Equal(slot1, ui.m_SkillBtn4.GetComponent<RectTransform>().anchoredPosition);
            Run("button TurnSkillL\nwait 0.6");
            Assert.Equal("Skill5", ui.m_SelectSkillUI.GetSkillBtnHandlerName(1));

            Run("wait 1");
            // The timer text shows GameTime as minutes and seconds, each padded to two digits:
            // 75.4 s gives 01:15.
            Assert.Equal(string.Format("{0:00}:{1:00}", (int)gm.GameTime / 60, (int)gm.GameTime % 60), ui.m_TimerText.text);
        }

        [Fact]
        public void ASkillCastCreatesItsWeaponWhichHitsAppliesItsBuffFiresItsEventsAndEnds()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            SaltooCharacterControl saltoo = gm.m_CharacterManager.Saltoo;
            EnemyControl enemy = MeetEnemy(saltoo);
            // HP is raised to 2000 so the enemy survives both skills and each hit can be measured.
            enemy.EnemyStatus.fightAbi.max_hp = enemy.EnemyStatus.fightAbi.hp = 2000;

            // Stunning Slam (85004, ValidType 1): the weapon comes with the clip's attack event.
            Run("button Skill4");
            // Skill4 costs 15 (energy 100 to 85). Its animation plays on Animator layer 1 at once,
            // but no weapon exists yet.
            Assert.Equal(85, Energy(gm.m_CharacterManager));
            Assert.True(saltoo.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(1).IsName("skill04"));
            Assert.Null(saltoo.transform.Find("Weapon_85004"));
            // By 0.6 s the clip's attack event has created Weapon_85004 under Saltoo.
            Run("wait 0.6");
            Transform weapon = saltoo.transform.Find("Weapon_85004");
            Assert.IsType<WeaponValid>(weapon.GetComponent<Weapon>());
            Assert.NotNull(weapon.GetComponent<AttackEventControl>());
            // 0.1 s later the hit has landed: HP is under 2000, the physical defence buff is at
            // -30 percent, and the weapon is marked finished.
            Run("wait 0.1");
            Assert.True(enemy.EnemyStatus.fightAbi.hp < 2000);
            Assert.Equal(-30f, enemy.m_BuffContinue.PhysicDefBuffPercent);
            Assert.True(weapon.GetComponent<Weapon>().isFinished);

            // Hammer Strike (85001) has its own prefab: a hit sound, a hit effect on the enemy, a landing sound.
            int hp = enemy.EnemyStatus.fightAbi.hp;
            // Waits 0.5 s, casts Skill1 and gives it 0.7 s to lower HP, play Audio003 and Audio004
            // and put an FX_106 clone in the scene.
            Run("wait 0.5\nbutton Skill1\nwait 0.7");
            Assert.True(enemy.EnemyStatus.fightAbi.hp < hp);
            Assert.True(Playing("Audio003"));
            Assert.True(Host.Commands.Find("FX_106(Clone)") != null);
            Assert.True(Playing("Audio004"));
            // After another 5.1 s, neither weapon can be found under Saltoo any more.
            Run("wait 5.1");
            Assert.Null(saltoo.transform.Find("Weapon_85004"));
            Assert.Null(saltoo.transform.Find("Weapon_85001"));
        }

        // ---- the rules they rest on -------------------------------------------------------

        [Fact]
        public void ASkillIsRefusedWhileDizzyParalysedCoolingDownOrShortOfEnergy()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            CharacterManagerControl cm = gm.m_CharacterManager;
            BuffContinue buffs = cm.Saltoo.m_BuffContinue;

            // Dizzy and paralysis are tried one at a time, each cleared before the next, so each
            // is shown to block the skill on its own. Neither press starts the cooldown or spends
            // energy.
            buffs.IsDizzy = true;
            Run("button Skill1");
            buffs.IsDizzy = false;
            buffs.IsParalysis = true;
            Run("button Skill1");
            buffs.IsParalysis = false;
            Assert.False(gm.m_MainUI.m_SkillBtn1.IsCD);
            Assert.Equal(100, Energy(cm));

            // With neither flag set the same press succeeds, and a second press during the
            // cooldown leaves energy at 90.
            Run("button Skill1");
            Assert.True(gm.m_MainUI.m_SkillBtn1.IsCD);
            Run("button Skill1");
            Assert.Equal(90, Energy(cm));

            // Energy 5 with no energy potion left: the 15-point skill is refused with a message.
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.RemoveGameItem(10001, Items(10001));
            // Spending 85 of the 90 leaves 5, and with the items removed nothing refills it. The
            // 0.9 s wait comes before Skill2 is pressed; the refusal starts no cooldown and keeps
            // energy at 5.
            cm.OnAddSpEnergy(-85);
            Run("wait 0.9\nbutton Skill2");
            Assert.False(gm.m_MainUI.m_SkillBtn2.IsCD);
            Assert.Equal(5, Energy(cm));
            Assert.Equal(MyLocalization.Get(75014), TempMsg());
        }

        [Fact]
        public void EnergyIsRefilledFromAnEnergyPotionOnlyBelowTwenty()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            CharacterManagerControl cm = gm.m_CharacterManager;
            // Checking 80 at 100 energy also spends it. After 0.2 s energy is 20 and both items
            // remain, because 20 is not below twenty.
            Assert.True(cm.IsEnergyEnough(80));
            Run("wait 0.2");
            Assert.Equal(20, Energy(cm));
            Assert.Equal(2, Items(10001));
            // Spending 1 more leaves 19, which is below twenty, so one item 10001 is used: 19 +
            // 100 = 119. One item is left, and the HUD count text reads 1.
            Assert.True(cm.IsEnergyEnough(1));
            Run("wait 0.2");
            Assert.Equal(119, Energy(cm));
            Assert.Equal(1, Items(10001));
            Assert.Equal("1", gm.m_MainUI.m_EnergyItemNumText.text);
        }

        [Fact]
        public void RageCostsTwentyFiveForEightSecondsIsRefilledBelowThirtyFiveAndRefusedWhenEmpty()
        {
            GameManagerControl gm = World.Started(World.ToStage(120002));
            CharacterManagerControl cm = gm.m_CharacterManager;
            // Stage 120002 shows the super mode button.
            Assert.True(gm.m_MainUI.m_SuperModeBtn.gameObject.activeSelf);

            // The second click, 4 s in, neither spends rage nor adds time: rage stays 75 and about
            // 4 s remain. While rage lasts, SlowPercent is -25, and both return to 0 when it ends.
            Run("click SuperModeBtn\nwait 4\nclick SuperModeBtn");
            Assert.Equal(75, (int)PlayerSaveData.s_PlayerData.GameAnger);
            Assert.InRange(cm.SuperTime, 3.8f, 4.1f);
            Assert.Equal(-25f, cm.Saltoo.m_BuffContinue.SlowPercent);
            Run("wait 4.2");
            Assert.Equal(0f, cm.SuperTime);
            Assert.Equal(0f, cm.Saltoo.m_BuffContinue.SlowPercent);

            // Called directly, the first use takes 75 to 50 and leaves item 10008 untouched. The
            // next use leaves 25, below thirty-five, so within 0.2 s one item 10008 is used and
            // rage reads 125.
            cm.OnUseSuperMode();
            Assert.Equal(50, (int)PlayerSaveData.s_PlayerData.GameAnger);
            Assert.Equal(1, Items(10008));
            cm.OnUseSuperMode();
            Run("wait 0.2");
            Assert.Equal(125, (int)PlayerSaveData.s_PlayerData.GameAnger);
            Assert.Equal(0, Items(10008));
            // Five more uses at 25 each drain 125 to 0 with no message. The sixth is refused and
            // raises message 75013.
            for (int i = 0; i < 5; i++)
            {
                cm.OnUseSuperMode();
            }
            Assert.Equal(0, (int)PlayerSaveData.s_PlayerData.GameAnger);
            Assert.Null(TempMsg());
            cm.OnUseSuperMode();
            Assert.Equal(0, (int)PlayerSaveData.s_PlayerData.GameAnger);
            Assert.Equal(MyLocalization.Get(75013), TempMsg());
            // Direct calls stack their time: seven uses of 8 s make 56 s, less the 0.2 s waited,
            // so about 55.8 s remain.
            Assert.InRange(cm.SuperTime, 55.5f, 56f);
        }

        [Fact]
        public void RageEndsWhenItsTimeFallsExactlyToZero()
        {
            GameManagerControl gm = World.Started(World.ToStage(120002));
            CharacterManagerControl cm = gm.m_CharacterManager;
            // One use starts rage, with SlowPercent at -25.
            cm.OnUseSuperMode();
            Assert.Equal(-25f, cm.Saltoo.m_BuffContinue.SlowPercent);

            // Eight seconds less leaves exactly none.
            cm.OnResetSpTime();
            // Rage must end on a value of exactly 0, not only below it; the extra-damage flag and
            // the slow both clear with no frame run in between.
            Assert.Equal(0f, cm.SuperTime);
            Assert.False(cm.Saltoo.CharacterStatus.fightAbi.isSpExtraDmg);
            Assert.Equal(0f, cm.Saltoo.m_BuffContinue.SlowPercent);
        }

        [Fact]
        public void ABuffRefusedByAnImmunityLeavesNoLabelOnTheBuffStrip()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            BuffContinue buffs = gm.m_CharacterManager.Saltoo.m_BuffContinue;
            // Inactive labels are included, so the final check covers every label on the strip.
            BuffItemUI[] labels = gm.m_CharacterManager.Saltoo.GetComponentsInChildren<BuffItemUI>(true);
            Run("wait 3");                                  // past the start's invincibility
            // With BIDizzy set, buff 80005 is requested with argument 3. After 0.1 s the buff list
            // must be empty and every label inactive.
            buffs.BIDizzy = true;
            buffs.OnCreateBuffItem(80005, 3);
            Run("wait 0.1");
            Assert.Empty(buffs.BuffItemList);
            Assert.DoesNotContain(labels, l => l.gameObject.activeSelf);
        }

        [Fact]
        public void ASecondLifeTakesAHitAndRecoversWhileItLasts()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            SaltooCharacterControl saltoo = gm.m_CharacterManager.Saltoo;
            AbilityStatus abi = saltoo.CharacterStatus.fightAbi;
            // Granted before meeting the enemy, so the hit below lands on hp_2nd.
            abi.addSpAbiblty(SpAbilityType.Hp2ndDeffence);
            EnemyControl enemy = MeetEnemy(saltoo);
            // A hit with argument 0 leaves hp at max_hp and lowers hp_2nd below 800. Recovering by
            // 800 then gives exactly 800, so the recovery stops there instead of adding the full
            // amount, and is2ndHp stays true.
            saltoo.OnHit(enemy, 0);
            Assert.Equal(abi.max_hp, abi.hp);
            Assert.True(abi.hp_2nd < 800);

            abi.OnRecoverIn2ndHp(800);
            Assert.Equal(800, abi.hp_2nd);
            Assert.True(abi.is2ndHp);
        }

        [Fact]
        public void OnChapterFiveTheHeroCrossesShortGapsInTheFloorWithoutFalling()
        {
            // The stage's floor and the hero's drag, as the scene and the model would give them.
            World.ToMenu(120005);
            // The floor is parented under the stage prefab before OnLoadScene, so the stage built
            // from it has a 100 x 1 x 400 box on the Floor layer with its top at y 0 (centre -0.5,
            // height 1).
            GameObject floor = new GameObject("Floor");
            floor.layer = LayerMask.NameToLayer("Floor");
            floor.transform.parent = Resources.Load<GameObject>("AssetBundle/scene05/scene05_Stage01").transform;
            floor.transform.localPosition = new Vector3(0, -0.5f, 0);
            floor.AddComponent<BoxCollider>().size = new Vector3(100, 1, 400);
            // Drag is set on the model prefab so the spawned Saltoo carries 5.
            Resources.Load<GameObject>("AssetBundle/Model/Saltoo").GetComponent<Rigidbody>().drag = 5f;
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadScene(120005, false);
            GameManagerControl gm = World.Started(World.Loaded());
            // 1.5 s lets the hero settle on the floor before the gaps begin.
            Run("wait 1.5");
            Rigidbody body = gm.m_CharacterManager.Saltoo.GetComponent<Rigidbody>();
            Assert.Equal(5f, body.drag);

            // Three gaps of one frame each, a second apart.
            BoxCollider ground = GameObject.Find("Floor").GetComponent<BoxCollider>();
            // Each gap disables the collider for a single frame. Drag must stay 5 through every
            // gap, and GameLife must still be 3 after all three.
            for (int i = 0; i < 3; i++)
            {
                ground.enabled = false;
                World.Wait(Host.Commands.Frame);
                ground.enabled = true;
                Assert.Equal(5f, body.drag);
                Run("wait 1");
            }
            Assert.Equal(3f, gm.GameLife);
        }

        [Fact]
        public void AHeroSwitchIsRefusedWithoutShiyaBeforeChapterThreeAndByAFightUnlessForced()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            // Stage 120001 has no Shiya: the button is hidden, and even with true passed the
            // switch returns false and raises message 75024.
            Assert.False(gm.m_MainUI.m_ChangeAvatarBtn.gameObject.activeSelf);
            Assert.False(gm.m_CharacterManager.OnChangeMainCharacter(true));
            Assert.Equal(MyLocalization.Get(75024), TempMsg());

            // On 120002 Shiya exists, yet the button handler leaves Saltoo in play.
            gm = World.Started(World.ToStage(120002));
            CharacterManagerControl cm = gm.m_CharacterManager;
            Assert.NotNull(cm.Shiya);
            gm.m_MainUI.OnBtnChangeAvatar();
            Assert.Same(cm.Saltoo, cm.player);

            gm = World.Started(World.ToStage(120003));
            cm = gm.m_CharacterManager;
            // On 120003, each of these blocks a plain switch in turn and is cleared before the
            // next: Saltoo's attack object after a hit, an enemy in the fight list, and active
            // rage. Once rage has run out, the change lock blocks it too.
            EnemyControl enemy = MeetEnemy(cm.Saltoo);
            cm.Saltoo.OnHit(enemy, 0);
            Assert.Same(enemy, cm.Saltoo.GetAttackObject);
            Assert.False(cm.OnChangeMainCharacter());
            cm.Saltoo.OnClearAggroAttackObj();
            cm.OnSetFightList(enemy, true);
            Assert.False(cm.OnChangeMainCharacter());
            cm.OnSetFightList(enemy, false);
            cm.OnUseSuperMode();
            Assert.False(cm.OnChangeMainCharacter());
            Run("wait 8.2");
            cm.OnChangeCharacterLock(true);
            Assert.False(cm.OnChangeMainCharacter());
            cm.OnChangeCharacterLock(false);
            // With every block cleared, the plain switch succeeds.
            Assert.Same(cm.Saltoo, cm.player);

            Assert.True(cm.OnChangeMainCharacter());
            Assert.Same(cm.Shiya, cm.player);

            // The HUD button forces the switch, even in super mode, which it ends.
            cm.OnUseSuperMode();
            // The 1.5 s wait comes before the click. Switching back to Saltoo ends rage: SuperTime
            // is 0 and Shiya's extra-damage flag is off.
            Run("wait 1.5\nclick ChangeAvatarBtn");
            Assert.Same(cm.Saltoo, cm.player);
            Assert.Equal(0f, cm.SuperTime);
            Assert.False(cm.Shiya.CharacterStatus.fightAbi.isSpExtraDmg);
        }

        [Fact]
        public void SaltooUpgradesOnceToTheNextStagesModelOnStage120004()
        {
            GameManagerControl gm = World.Started(World.ToStage(120004));
            CharacterManagerControl cm = gm.m_CharacterManager;
            SaltooCharacterControl old = cm.Saltoo;
            // Moving the old model first shows that the upgrade places the new one at the same
            // spot.
            old.transform.position = new Vector3(3, 0, 7);

            // The upgrade replaces Saltoo with a new object of ability 90005 and max HP 900, makes
            // it the player and the HP bar owner, and hides the old one. On this stage it also
            // turns off the Shiya chapter, so even a switch with true passed fails.
            cm.OnSaltooUpgrade();
            SaltooCharacterControl upgraded = cm.Saltoo;
            Assert.NotSame(old, upgraded);
            Assert.Same(upgraded, cm.player);
            Assert.Equal(90005, upgraded.AbilityID);
            Assert.Equal(900, upgraded.CharacterStatus.fightAbi.max_hp);
            Assert.Equal(new Vector3(3, 0, 7), upgraded.transform.position);
            Assert.False(old.gameObject.activeSelf);
            Assert.Same(upgraded, gm.m_MainUI.m_MainHpInfo.m_Character);
            Assert.False(cm.IsShiyaChapter);
            Assert.False(cm.OnChangeMainCharacter(true));

            // A second upgrade keeps the same object.
            cm.OnSaltooUpgrade();
            Assert.Same(upgraded, cm.Saltoo);
        }

        [Fact]
        public void MoonFollowsTheHeroHelpsAgainstItsTargetHealsThenAttacks()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            CharacterManagerControl cm = gm.m_CharacterManager;
            MoonCharacterControl moon = cm.Moon;
            Assert.Equal("Partner", moon.tag);

            // Walks to z 12, short of the emitter's area, then waits 3 s for Moon to come within
            // 2.5 units of Saltoo's follow point.
            WalkTo(cm.Saltoo, 12f);
            Run("wait 3");
            Assert.True(Vector3.Distance(moon.transform.position, cm.Saltoo.m_trFollowPos.position) < 2.5f);

            // The enemy strikes Saltoo: Moon takes Saltoo's target and walks to it.
            EnemyControl enemy = MeetEnemy(cm.Saltoo);
            // The hit lowers Saltoo's HP. 3 s later Moon has Saltoo's attacker as his target and
            // stands within 2 units of it.
            cm.Saltoo.OnHit(enemy, 0);
            int hurt = cm.Saltoo.CharacterStatus.fightAbi.hp;
            Assert.True(hurt < cm.Saltoo.CharacterStatus.fightAbi.max_hp);
            int hp = enemy.EnemyStatus.fightAbi.hp;
            Run("wait 3");
            Assert.Same(enemy, moon.GetAttackObject);
            Assert.True(Vector3.Distance(moon.transform.position, enemy.transform.position) < 2f);

            // His state machine's attack state, by itself: first the heal (85018), then a normal attack.
            Assert.Equal(cm.Saltoo.CharacterStatus.fightAbi.max_hp, cm.Saltoo.CharacterStatus.fightAbi.hp);
            // At that point Saltoo is back at max HP while the enemy is untouched, so the heal
            // came first; the enemy loses HP only during the next 2 s.
            Assert.Equal(hp, enemy.EnemyStatus.fightAbi.hp);
            Run("wait 2");
            Assert.True(enemy.EnemyStatus.fightAbi.hp < hp);
        }

        /// <summary>A skill row made in code (the table's heroes use ValidType 1 only): 50 damage, no effect.</summary>
        static int AddSkill(int id, int validType, int target = 2, int area = 2, float distance = 3f, float radius = 1.5f, int count = 1)
        {
            // These are positional arguments of the SkillStaticData constructor. Only target,
            // validType, count, distance, radius and area vary between calls, in the order shown.
            // Writing into s_SkillMap replaces any row already held under that id, so later casts
            // of the id use this row.
            SkillStaticData s = new SkillStaticData(id, "Test", "Skill01", "", 1f, 0, 0f, 50f, 50f, 1, target, validType, 0f, count, distance, radius, 360f, area, 0);
            s.FX = "null";
            s.SkillTrigger = "0";
            SkillStaticData.s_SkillMap[id] = s;
            return id;
        }

        /// <summary>
        /// Creates the skill's weapons under the scene manager's object and starts only the first
        /// one; index 0 is taken, so the created list must not be empty.
        /// </summary>
        static Weapon Cast(int skill, MonoBehaviour attacker, GameObject target)
        {
            GameObject parent = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.gameObject;
            Weapon weapon = Weapon.CreateWeapon(skill, attacker, target, parent)[0];
            weapon.StartWeapon();
            return weapon;
        }

        [Fact]
        public void EachWeaponClassHitsTheEnemyTheWayItsValidTypePicks()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            SaltooCharacterControl saltoo = gm.m_CharacterManager.Saltoo;
            EnemyControl enemy = MeetEnemy(saltoo);
            // HP 5000 keeps the enemy alive through all five casts.
            enemy.EnemyStatus.fightAbi.max_hp = enemy.EnemyStatus.fightAbi.hp = 5000;
            int hp = enemy.EnemyStatus.fightAbi.hp;

            // 2: a strike placed on the target, hitting twice in its radius.
            Weapon remote = Cast(AddSkill(99002, 2, count: 2), saltoo, enemy.gameObject);
            // ValidType 2 builds a WeaponRemote; with count 2 it hits twice within 0.3 s and
            // finishes.
            Assert.IsType<WeaponRemote>(remote);
            Run("wait 0.3");
            // HitCount accumulates over the whole run: 2 after the remote strike, 3 after the
            // shot, 4 after the bolt.
            Assert.Equal(2, enemy.HitCount);
            Assert.True(remote.isFinished);

            // 3: flies to the target and hits it on the way.
            Weapon shot = Cast(AddSkill(99003, 3, area: 1, radius: 0.5f), saltoo, enemy.gameObject);
            // ValidType 3 builds a WeaponMoveToPoint. By 0.6 s it has moved more than 2 units
            // forward in z, hit once and finished.
            Assert.IsType<WeaponMoveToPoint>(shot);
            Vector3 from = shot.transform.position;
            Run("wait 0.6");
            Assert.True(shot.transform.position.z > from.z + 2f);
            Assert.Equal(3, enemy.HitCount);
            Assert.True(shot.isFinished);

            // 4: flies straight ahead and stops at its first hit; 5 flies its whole way and ends there.
            Weapon bolt = Cast(AddSkill(99004, 4, area: 1, distance: 10f, radius: 0.5f), saltoo, null);
            // ValidType 4 with no target is given 10 units ahead of a hero near z 20.5. It stops
            // on its hit, so its z ends between 21 and 25 instead of near the end of its path.
            Assert.IsType<WeaponMovingContinue>(bolt);
            Run("wait 1.5");
            Assert.Equal(4, enemy.HitCount);
            Assert.InRange(bolt.transform.position.z, 21f, 25f);
            // ValidType 5 flies 1 unit with count 3 and finishes there; a ValidCount above 0 shows
            // it hit at least once on the way.
            Weapon wave = Cast(AddSkill(99005, 5, area: 1, distance: 1f, radius: 0.5f, count: 3), saltoo, null);
            Run("wait 1");
            Assert.True(wave.isFinished);
            Assert.True(wave.ValidCount > 0);
            Assert.True(enemy.EnemyStatus.fightAbi.hp < hp);
        }

        [Fact]
        public void AMovingWeaponFiresItsMoveEndAndWallCollisionEvents()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            SaltooCharacterControl saltoo = gm.m_CharacterManager.Saltoo;
            // Empty prefabs registered under the weapon names give the two skills a move-end event
            // and a collision event, each set to play a sound.
            GameObject end = new GameObject("Weapon_99301");
            Resources.RegisterPrefab("Weapon/Weapon_99301", end);
            end.AddComponent<WeaponMoveEndEvent>().Parameter = new[] { new FinishedEventParameter { Type = WeaponValidEventType.Audio, AudioName = "Audio005" } };
            GameObject hit = new GameObject("Weapon_99302");
            Resources.RegisterPrefab("Weapon/Weapon_99302", hit);
            hit.AddComponent<WeaponCollisionEvent>().Parameter = new[] { new FinishedEventParameter { Type = WeaponValidEventType.Audio, AudioName = "Audio006" } };

            // ValidType 3 with no target and distance 1 finishes its move, so Audio005 plays and
            // Audio006 does not.
            Cast(AddSkill(99301, 3, area: 1, distance: 1f), saltoo, null);
            Run("wait 0.5");
            Assert.True(Playing("Audio005"));
            Assert.False(Playing("Audio006"));

            // A wall 3 units ahead stops a colliding shot (Collision 1) before its 7.9 units.
            GameObject wall = new GameObject("TestWall");
            // The Wall-layer box is 1 unit deep and centred at z 3.5, so its near face is at z 3.
            // The shot must play Audio006 and end between z 2 and 3.5.
            wall.layer = LayerMask.NameToLayer("Wall");
            wall.transform.position = new Vector3(0, 1, 3.5f);
            wall.AddComponent<BoxCollider>().size = new Vector3(10, 4, 1);
            AddSkill(99302, 4, area: 1, distance: 4f);
            // Collision is set after AddSkill, because AddSkill writes a fresh row.
            SkillStaticData.s_SkillMap[99302].Collision = 1;
            Weapon shot = Cast(99302, saltoo, null);
            Run("wait 0.5");
            Assert.True(Playing("Audio006"));
            Assert.InRange(shot.transform.position.z, 2f, 3.5f);
        }

        [Fact]
        public void AHomingWeaponWithoutATargetFliesOnStraight()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            SaltooCharacterControl saltoo = gm.m_CharacterManager.Saltoo;
            // Registers a WeaponMoveModeTrack for the skill. With no target, the missile's mode
            // must end up as WeaponMoveModeDefault and it must have flown 2 to 4 units in z within
            // 0.3 s. The cast to WeaponMove throws if the created weapon is not one.
            GameObject track = new GameObject("WeaponMoveMode_99013");
            Resources.RegisterPrefab("WeaponMoveMode/WeaponMoveMode_99013", track);
            track.AddComponent<WeaponMoveModeTrack>().MaxRadiansDelta = 3f;

            Weapon missile = Cast(AddSkill(99013, 3, distance: 5f), saltoo, null);
            Run("wait 0.3");
            Assert.IsType<WeaponMoveModeDefault>(((WeaponMove)missile).m_moveMode);
            Assert.InRange(missile.transform.position.z, 2f, 4f);
        }

        [Fact]
        public void AColliderWeaponHitsThePartnerAsWellAsThePlayer()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            CharacterManagerControl cm = gm.m_CharacterManager;
            EnemyControl enemy = MeetEnemy(cm.Saltoo);
            // A 6 x 4 x 6 trigger box serves as the weapon prefab. Created by the enemy with
            // target 1, the weapon reports isCollideRange.
            GameObject prefab = new GameObject("Weapon_99101");
            Resources.RegisterPrefab("Weapon/Weapon_99101", prefab);
            BoxCollider box = prefab.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(6, 4, 6);

            // Saltoo and Moon are placed close together near the enemy; both must have lost HP 0.2
            // s after the weapon starts.
            cm.Saltoo.transform.position = new Vector3(0, 0, 22);
            cm.Moon.transform.position = new Vector3(1, 0, 23);
            Weapon slam = Weapon.CreateWeapon(AddSkill(99101, 1, target: 1, radius: 1f), enemy, null, enemy.gameObject)[0];
            Assert.True(slam.isCollideRange);
            slam.StartWeapon();
            Run("wait 0.2");
            Assert.True(cm.Saltoo.CharacterStatus.fightAbi.hp < cm.Saltoo.CharacterStatus.fightAbi.max_hp);
            Assert.True(cm.Moon.CharacterStatus.fightAbi.hp < cm.Moon.CharacterStatus.fightAbi.max_hp);
        }

        [Fact]
        public void FindAttackObjectKeepsItsTargetWithinTheRadiusAndFollowUpsFlyWithoutOne()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            SaltooCharacterControl saltoo = gm.m_CharacterManager.Saltoo;
            // Before any fight there is no target.
            Assert.Null(saltoo.FindAttackObject(5f));

            EnemyControl enemy = MeetEnemy(saltoo);
            // The hit gives Saltoo the enemy as target. Moved 8 units back in z with y set to 0, a
            // radius of 10 keeps that target and a radius of 5 returns null.
            saltoo.OnHit(enemy, 0);
            saltoo.transform.position = enemy.transform.position - new Vector3(0, enemy.transform.position.y, 8f);
            Assert.Same(enemy, saltoo.FindAttackObject(10f));
            Assert.Null(saltoo.FindAttackObject(5f));

            // A follow-up aimed at an enemy (SkillTarget 2) finds none within its reach and flies on.
            saltoo.transform.position = Vector3.zero;
            // The first skill's prefab carries a finished event and a repeating valid event, both
            // starting 99202, a ValidType 3 skill with distance 2. With Saltoo at the origin, 0.5
            // s later the first weapon is finished and two WeaponMoveToPoint objects exist in the
            // scene.
            GameObject prefab = new GameObject("Weapon_99201");
            Resources.RegisterPrefab("Weapon/Weapon_99201", prefab);
            prefab.AddComponent<WeaponFinishedEvent>().Parameter = new[] { new FinishedEventParameter { Type = WeaponValidEventType.StartSkill, SkillID = AddSkill(99202, 3, distance: 2f) } };
            prefab.AddComponent<WeaponValidEvent>().Parameter = new[] { new ValidEventParameter { Type = WeaponValidEventType.StartSkill, SkillID = 99202, ValidEventRepeat = true } };
            Weapon first = Cast(AddSkill(99201, 1, target: 1), saltoo, null);
            Run("wait 0.5");
            Assert.True(first.isFinished);
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<WeaponMoveToPoint>().Length);
        }

        [Fact]
        public void AHitEffectShowsOnEveryEnemyAnAreaSkillHits()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001));
            SaltooCharacterControl saltoo = gm.m_CharacterManager.Saltoo;
            EnemyControl enemy = MeetEnemy(saltoo);
            // The boss emitter summons now, and the boss is placed 2 units to the side and 1 ahead
            // of Saltoo. Skill1 must then leave exactly two FX_106 clones, one for each enemy it
            // hits.
            gm.m_StageManager.m_BossEmitter.OnSummon();
            Run("wait 0.5");
            EnemyControl boss = gm.m_StageManager.m_BossEmitter.ListEnemy[0];
            boss.transform.position = saltoo.transform.position + new Vector3(2, 0, 1);

            Run("button Skill1\nwait 0.6");
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "FX_106(Clone)"));
        }

        [Fact]
        public void AfterAStageReloadTheAttackButtonStillCoolsDown()
        {
            GameManagerControl first = World.Started(World.ToStage(120001));
            // After OnRetry(false), the 1.2 s wait, World.Loaded and the start click, the scene
            // manager holds a new game manager object.
            first.OnRetry(false);
            Run("wait 1.2");
            World.Loaded();
            World.Click("BtnClickToStart");
            GameManagerControl gm = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.m_GameManager;
            Assert.NotSame(first, gm);

            // The cooldown is started by name through ButtonCDManager. During it a press leaves
            // the combo count at 0; after 1 s a press makes it 1.
            ButtonCDManager.OnActiveBtnCD("NmlAttack", 1f);
            Assert.True(gm.m_MainUI.m_AttackBtn.m_BtnCdDisplay.IsCD);
            Run("button NmlAttack");
            Assert.Equal(0, gm.m_CharacterManager.Saltoo.animCharacter.curComboCount);
            Run("wait 1\nbutton NmlAttack");
            Assert.Equal(1, gm.m_CharacterManager.Saltoo.animCharacter.curComboCount);
        }

        [Fact]
        public void SwitchingToAHeroWithThreeSkillsPutsHerSkillsOnTheButtons()
        {
            GameManagerControl gm = World.Started(World.ToStage(120003));
            CharacterManagerControl cm = gm.m_CharacterManager;
            // Shiya's ability row is rewritten to three skills joined by '#'. After the switch
            // these fill the first three buttons, the attack button stays 85010, and the skill
            // wheel is hidden.
            AbilityStaticData.s_AbilityMap[90008].Skilllist = "85019#85020#85021";
            Run("wait 1\nclick ChangeAvatarBtn\nwait 1");
            Assert.Same(cm.Shiya, cm.player);
            Assert.Equal(85019, gm.m_MainUI.m_SkillBtn1.SkillID);
            Assert.Equal(85021, gm.m_MainUI.m_SkillBtn3.SkillID);
            Assert.Equal(85010, gm.m_MainUI.m_AttackBtn.SkillID);
            Assert.False(gm.m_MainUI.m_SelectSkillUI.gameObject.activeSelf);
        }

        [Fact]
        public void SwitchingBackFromAHeroWithThreeSkillsShowsTheWheelWithTheFirstHerosSkills()
        {
            GameManagerControl gm = World.Started(World.ToStage(120003));
            AbilityStaticData.s_AbilityMap[90008].Skilllist = "85019#85020#85021";
            // Each switch gets 1.5 s. Back on Saltoo's row, the wheel shows again with 85001 on
            // the first button.
            Run("wait 1\nclick ChangeAvatarBtn\nwait 1.5\nclick ChangeAvatarBtn\nwait 1.5");
            Assert.Same(gm.m_CharacterManager.Saltoo, gm.m_CharacterManager.player);
            Assert.True(gm.m_MainUI.m_SelectSkillUI.gameObject.activeSelf);
            Assert.Equal(85001, gm.m_MainUI.m_SkillBtn1.SkillID);
        }

        [Fact]
        public void AFirstHeroWithThreeSkillsThenAHeroWithFivePutsHerSkillsOnTheWheel()
        {
            World.ToMenu(120003);
            // Saltoo's row is cut to three before OnLoadScene, so the stage starts with the wheel
            // hidden. Switching to Shiya shows the wheel with 85019 first.
            AbilityStaticData.s_AbilityMap[90003].Skilllist = "85001#85002#85003";
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadScene(120003, false);
            GameManagerControl gm = World.Started(World.Loaded());
            Assert.False(gm.m_MainUI.m_SelectSkillUI.gameObject.activeSelf);
            Run("wait 1\nclick ChangeAvatarBtn\nwait 1.5");
            Assert.Same(gm.m_CharacterManager.Shiya, gm.m_CharacterManager.player);
            Assert.True(gm.m_MainUI.m_SelectSkillUI.gameObject.activeSelf);
            Assert.Equal(85019, gm.m_MainUI.m_SkillBtn1.SkillID);
        }

        [Fact]
        public void SaltoosUpgradeSetsHisSkillsOnceSoACooldownStartedAfterItRuns()
        {
            GameManagerControl gm = World.Started(World.ToStage(120004));
            gm.m_CharacterManager.OnSaltooUpgrade();
            // The cooldown starts after the upgrade call returns; it must still be running 1.5 s
            // later.
            ButtonCDManager.OnActiveBtnCD("Skill1", 4f);
            Run("wait 1.5");
            Assert.True(gm.m_MainUI.m_SkillBtn1.m_BtnCdDisplay.IsCD);
        }

        [Fact]
        public void InTvModeAGamepadButtonStartsTheStage()
        {
            // TV mode without World.Started. After the story is skipped the start button shows,
            // and pad A starts the game and hides the button.
            GameManagerControl gm = World.ToStage(120001, tv: true);
            World.Click("BtnSkipStory");
            Assert.True(World.Shown("BtnClickToStart"));
            Run("pad A");
            Assert.True(gm.IsGameStart);
            Assert.False(World.Shown("BtnClickToStart"));
        }

        [Fact]
        public void InTvModeTheGamepadDrivesTheHeroThroughTheVirtualButtonsAndItsTestPageShowsTheSignals()
        {
            GameManagerControl gm = World.Started(World.ToStage(120001, tv: true));
            SaltooCharacterControl saltoo = gm.m_CharacterManager.Saltoo;
            MainUIControl ui = gm.m_MainUI;
            // TV mode shows MyInputSetup in place of the on-screen joystick.
            Assert.True(World.Shown("MyInputSetup"));
            Assert.False(World.Shown("JoyStickScript"));

            // The gamepad waits while the story card talks.
            GameObject say = MyGameEventManager.s_MyGameEventManager.m_MyFungusManager.m_sayDialog.gameObject;
            // Waits up to 300 frames while the say dialog is active.
            for (int i = 0; i < 300 && say.activeInHierarchy; i++)
            {
                World.Wait(Host.Commands.Frame);
            }
            // Full Y axis for 1 s moves Saltoo to between z 5 and 7 without pausing the game.
            Run("pad AxisY 1\nwait 1");
            Run("pad AxisY 0");
            Assert.InRange(saltoo.transform.position.z, 5f, 7f);
            Assert.False(gm.IsGamePause);
            // A attacks once (combo 1). One second later, X puts the fifth skill button into
            // cooldown.
            Run("pad A");
            Assert.Equal(1, saltoo.animCharacter.curComboCount);
            Run("wait 1\npad X");
            Assert.True(ui.m_SkillBtn5.IsCD);
            // RB turns the wheel as TurnSkillR does and does not open the settings.
            Run("pad RB\nwait 0.6");
            Assert.False(World.Shown("CanvasSystemUI"));
            Assert.Equal("Skill4", ui.m_SelectSkillUI.GetSkillBtnHandlerName(1));

            // With the input test page open, B pauses the game. The page's Signal texts show each
            // button's live state; this is checked by holding B through a 0.1 s wait.
            MyGameEventManager.s_MyGameEventManager.m_MyInputManager.OnOpenInputTest();
            Run("pad B");
            Assert.True(gm.IsGamePause);
            Assert.Equal("ButtonA: False", GameObject.Find("Signal4").GetComponent<Text>().text);
            Input.SetButton("B", true);
            Run("wait 0.1");
            Assert.Equal("ButtonB: True", GameObject.Find("Signal5").GetComponent<Text>().text);
            Input.SetButton("B", false);
            // Closing the page and confirming the message unpauses the game.
            Run("click BtnCloseInputTest\nclick MsgOK");
            Assert.False(gm.IsGamePause);

            // D-pad down opens the settings.
            Run("pad DPAD_U2D -1\npad DPAD_U2D 0\nwait 0.1");
            Assert.True(World.Shown("CanvasSystemUI"));
        }

        [Fact]
        public void InTvModeSticksAndTriggersLetGoInOneFramePressAgainOnTheNextFlick()
        {
            GameManagerControl gm = World.ToStage(120003, tv: true);
            World.Click("BtnSkipStory");
            Toggle saltoo = GameObject.Find("StartRoleSaltoo").GetComponent<Toggle>();
            Toggle shiya = GameObject.Find("StartRoleShiya").GetComponent<Toggle>();
            // Each flick is a full push and release within one step, followed by 0.1 s.
            // Alternating flicks must change the role every time, so a stick released within one
            // frame still counts as a fresh press.
            Run("pad AxisX 1\npad AxisX 0\nwait 0.1");
            Assert.True(shiya.isOn);
            Run("pad AxisX -1\npad AxisX 0\nwait 0.1");
            Assert.True(saltoo.isOn);
            Run("pad AxisX 1\npad AxisX 0\nwait 0.1");
            Assert.True(shiya.isOn);
            Run("pad AxisX -1\npad AxisX 0\nwait 0.1");
            Assert.True(saltoo.isOn);

            // Triggers pushed and released within one step must leave the LimitBreak and
            // ChangeRole buttons not held afterwards.
            Run("pad A\nwait 1.5");
            Assert.True(gm.IsGameStart);
            Run("pad RT 1\npad RT 0\npad LT 1\npad LT 0\nwait 0.1");
            Assert.False(CrossPlatformInputManager.GetButton("LimitBreak"));
            Assert.False(CrossPlatformInputManager.GetButton("ChangeRole"));
        }
    }
}
