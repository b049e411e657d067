/*
 * Tests enemies in chapter 120001: Emitter01's goblin being summoned, chasing, striking, dying and
 * giving its reward; the spike trap; damage numbers and buff strips; the goblin walking home; the
 * boss's special ability and skill state; and emitter rebirth and clear events. A second part
 * checks the rules without play, calling GameManagerControl.CalculateDamage on hand-made
 * AbilityStatus values. It also checks each buff type of BuffContinue and the choices of
 * AIAttackSys and AISystem, reaching private members of AISystem through reflection. Most play
 * tests run inside Logged, so any exception the game writes to the console fails them.
 */
using System.Reflection;

namespace Game.Tests
{
    public class EnemiesTests
    {
        /// <summary>
        /// Both shortcuts read the running game's singletons anew on each access, so they follow
        /// each World reset.
        /// </summary>
        static GameManagerControl Gm { get { return MyGameEventManager.s_MyGameEventManager.m_GameManagerControl; } }
        static PlayerSaveData Save { get { return PlayerSaveData.s_PlayerData; } }

        static CharacterControl Hero(GameManagerControl gm)
        {
            return (CharacterControl)gm.m_CharacterManager.player;
        }

        /// <summary>The hero steps into Emitter01's area; its goblin is summoned (after its emerge effect).</summary>
        static EnemyControl Goblin(CharacterControl hero)
        {
            hero.transform.position = new Vector3(0, 0, 21);
            World.Wait(0.6f);
            // Single also fails the test unless the emitter holds exactly one enemy.
            EnemyControl goblin = GameObject.Find("Emitter01").GetComponent<MonsterEmitter>().ListEnemy.Single();
            Assert.True(goblin.gameObject.activeSelf && goblin.IsAlive);
            return goblin;
        }

        static bool Shown(string name, string text)
        {
            // Counts only Text objects that are active in the hierarchy and whose name and text
            // both match, e.g. BuffType showing 5 on a buff strip.
            return UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.name == name && t.text == text && t.gameObject.activeInHierarchy);
        }

        /// <summary>Runs the action with the game's log captured; fails on any exception logged.</summary>
        static string Logged(Action action)
        {
            // Console output goes into a StringWriter while the action runs; the finally puts the
            // real writer back even when the action throws.
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            // The scan runs only when the action returned, after the console is restored; the text
            // is returned so callers can check other lines in it.
            Assert.DoesNotContain("Exception", log.ToString());
            return log.ToString();
        }

        [Fact]
        public void ThePlayerEnteringTheEmitterSummonsAGoblinThatChasesAttacksAndDiesForItsReward()
        {
            // These are declared outside the lambda so the checks after Logged can still reach
            // them.
            GameManagerControl gm = null;
            MonsterEmitter emitter = null;
            EnemyControl goblin = null;
            CharacterControl hero = null;
            string log = Logged(() =>
            {
                gm = World.Playing(120001);
                hero = Hero(gm);
                emitter = GameObject.Find("Emitter01").GetComponent<MonsterEmitter>();
                goblin = emitter.ListEnemy.Single();
                // Before the hero arrives, the goblin already exists but is inactive and tagged
                // Death.
                Assert.True(goblin.CompareTag("Death") && !goblin.gameObject.activeSelf);

                hero.transform.position = new Vector3(0, 0, 21);
                // After 0.2 the FX_000 effect must be near (0, 0.2, 25) with the goblin still
                // hidden; 0.3 later the goblin is active, tagged Enemy, within 0.25 of (0, 0, 25)
                // and listed in m_listMonster.
                World.Wait(0.2f);
                Assert.Contains(UnityEngine.Object.FindObjectsOfType<ActiveParticle>(), p => p.name.StartsWith("FX_000") && Vector3.Distance(p.transform.position, new Vector3(0, 0.2f, 25)) < 0.15f);
                Assert.False(goblin.gameObject.activeSelf);
                World.Wait(0.3f);
                Assert.True(goblin.gameObject.activeSelf);
                Assert.Equal("Enemy", goblin.tag);
                Assert.True(Vector3.Distance(new Vector3(0, 0, 25), goblin.transform.position) < 0.25f);
                Assert.Contains(goblin, MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.m_listMonster);

                // The passive goblin turns on the hero that hits it, runs to it and strikes.
                goblin.OnHit(hero);
                Assert.Same(hero, goblin.GetAISys.GetAttackObject);
                int hp = hero.CharacterStatus.fightAbi.hp;
                // Waits up to 100 steps of 0.1 for the first hp loss; the goblin must also be
                // within 3 units of the hero by then.
                for (int i = 0; i < 100 && hero.CharacterStatus.fightAbi.hp == hp; i++)
                {
                    World.Wait(0.1f);
                }
                Assert.True(hero.CharacterStatus.fightAbi.hp < hp);
                Assert.True(Vector3.Distance(goblin.transform.position, hero.transform.position) < 3f);

                // At most ten hits; the goblin must be dead and tagged Death by the end.
                for (int i = 0; i < 10 && goblin.IsAlive; i++)
                {
                    goblin.OnHit(hero);
                }
                Assert.Equal("Death", goblin.tag);
                // The 3.2 wait gives the death time to hide the goblin, remove it from
                // m_listMonster and log the reward line that is checked after Logged.
                World.Wait(3.2f);
            });
            Assert.False(goblin.gameObject.activeSelf);
            Assert.DoesNotContain(goblin, MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.m_listMonster);
            // The log must hold the game's line for item 10016, and the first requirement of the
            // first open quest must then stand at 1.
            Assert.Contains("獲得道具ID: 10016", log);
            Assert.Equal(1, MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl.UnfinishedTasks[0].Require[0].Progress);
            Assert.True(emitter.IsClear);
        }

        [Fact]
        public void TheSpikeTrapOpensForTheHeroStrikesAndSlowsItThenClosesWhenItLeaves()
        {
            Logged(() =>
            {
                CharacterControl hero = Hero(World.Playing(120001));
                Trap trap = GameObject.Find("Trap01").GetComponent<Trap>();
                Assert.Equal("Trap", trap.tag);
                Assert.False(trap.m_thisModel.activeSelf);

                // The hero's hp is read after a wait of 3, just before he is moved onto the trap
                // at (8, 0, 12).
                World.Wait(3f);
                int hp = hero.CharacterStatus.fightAbi.hp;
                hero.transform.position = new Vector3(8, 0, 12);
                World.Wait(0.8f);
                Assert.True(trap.m_thisModel.activeSelf);
                Assert.True(hero.CharacterStatus.fightAbi.hp < hp);
                // The strike also applies a 30 percent slow, shown on the strip as BuffType 5.
                Assert.Equal(30f, hero.m_BuffContinue.SlowPercent);
                Assert.True(Shown("BuffType", "5"));

                // Back at the origin the trap must close within 0.2; the hp read then must not
                // change over 2.5 more, by which time the slow is gone and the buff list is empty.
                hero.transform.position = Vector3.zero;
                World.Wait(0.2f);
                Assert.False(trap.m_thisModel.activeSelf);
                hp = hero.CharacterStatus.fightAbi.hp;
                World.Wait(2.5f);
                Assert.Equal(hp, hero.CharacterStatus.fightAbi.hp);
                Assert.Equal(0f, hero.m_BuffContinue.SlowPercent);
                Assert.Empty(hero.m_BuffContinue.BuffItemList);
            });
        }

        [Fact]
        public void AHitGoblinShowsItsDamageNumberAndASlowBuffRunsOutOnItsBuffStrip()
        {
            Logged(() =>
            {
                CharacterControl hero = Hero(World.Playing(120001));
                EnemyControl goblin = Goblin(hero);
                goblin.OnHit(hero);
                // Damage is read as max_hp minus hp; one hit must cost between 50 and 58.
                int damage = goblin.EnemyStatus.fightAbi.max_hp - goblin.EnemyStatus.fightAbi.hp;
                Assert.InRange(damage, 50, 58);
                World.Wait(0.4f);
                // After 0.4, exactly one active DamageShowUI must show that number in white.
                Text number = UnityEngine.Object.FindObjectsOfType<DamageShowUI>().Single(d => d.gameObject.activeInHierarchy).m_DamageText;
                Assert.Equal(damage.ToString(), number.text);
                Assert.Equal(Color.white, number.color);

                // Skill 80009 as buff type 5 gives a 30 percent slow, so the animator speed is 1 -
                // 0.3 = 0.7; two units of wait later both are back to 0 and 1 and the strip entry
                // is gone.
                goblin.m_BuffContinue.OnCreateBuffItem(80009, 5, hero);
                World.Wait(0.1f);
                Assert.Equal(30f, goblin.m_BuffContinue.SlowPercent);
                Assert.Equal(0.7f, goblin.m_MecAnimator.GetAnimSpeed, 3);
                Assert.True(Shown("BuffType", "5"));
                World.Wait(2f);
                Assert.Equal(0f, goblin.m_BuffContinue.SlowPercent);
                Assert.Equal(1f, goblin.m_MecAnimator.GetAnimSpeed, 3);
                Assert.Empty(goblin.m_BuffContinue.BuffItemList);
                Assert.False(Shown("BuffType", "5"));
            });
        }

        [Fact]
        public void AGoblinLedOutOfItsChasingRangeDropsTheHeroAndWalksHome()
        {
            Logged(() =>
            {
                CharacterControl hero = Hero(World.Playing(120001));
                // Moon's graph stopped, so he does not kill the goblin on its way.
                GameObject.Find("Moon(Clone)").GetComponent<PlayMakerFSM>().enabled = false;
                EnemyControl goblin = Goblin(hero);
                // Home is where the goblin stood when summoned; after the hit, the hero is moved
                // far behind, to z -20.
                Vector3 home = goblin.transform.position;
                goblin.OnHit(hero);
                hero.transform.position = new Vector3(0, 0, -20);
                // Polls up to 100 steps of 0.2 for the goblin to drop its target; at that moment
                // it must be farther from home than fChasingDist.
                for (int i = 0; i < 100 && goblin.GetAISys.GetAttackObject != null; i++)
                {
                    World.Wait(0.2f);
                }
                Assert.Null(goblin.GetAISys.GetAttackObject);
                Assert.True(Vector3.Distance(goblin.transform.position, home) > goblin.GetAISys.fChasingDist);
                // A second poll of the same length waits for it to come within 1 unit of home; 0.5
                // more lets it settle into Idle.
                for (int i = 0; i < 100 && Vector3.Distance(goblin.transform.position, home) > 1f; i++)
                {
                    World.Wait(0.2f);
                }
                World.Wait(0.5f);
                Assert.True(Vector3.Distance(goblin.transform.position, home) <= 1f);
                Assert.Equal(AIstate.Idle, goblin.GetAISys.m_NowState);
            });
        }

        [Fact]
        public void TheBossSpecialAbilityComesBackAfterItsCooldown()
        {
            Logged(() =>
            {
                GameManagerControl gm = World.Playing(120001);
                // The boss is summoned straight from the stage's boss emitter, so the hero need
                // not walk there.
                gm.m_StageManager.m_BossEmitter.OnSummon();
                World.Wait(0.2f);
                EnemyControl boss = gm.m_StageManager.m_BossEmitter.ListEnemy.Single();
                AnimEventFuctions events = boss.transform.Find("Model").GetComponent<AnimEventFuctions>();
                events.OnInitBossSpAbility(boss);
                Assert.True(events.m_gSpAbilityFX1.gameObject.activeSelf);
                // The effect is expected on at once, off after 2 + 2.5 = 4.5, and on again 3
                // later.
                World.Wait(2f + 2.5f);
                Assert.False(events.m_gSpAbilityFX1.gameObject.activeSelf);
                World.Wait(3f);
                Assert.True(events.m_gSpAbilityFX1.gameObject.activeSelf);
            });
        }

        [Fact]
        public void TheBossSkill02StateShowsItsEffectFiresItsWeaponsAndReturnsToIdle()
        {
            Logged(() =>
            {
                GameManagerControl gm = World.Playing(120001);
                gm.m_StageManager.m_BossEmitter.OnSummon();
                World.Wait(0.2f);
                EnemyControl boss = gm.m_StageManager.m_BossEmitter.ListEnemy.Single();
                GameObject fx = boss.transform.Find("Model/SkillFX").gameObject;
                // Timeline checked: at 0.35 SkillFX is on, the state is SkillAttack and
                // Weapon_80006 exists; at 0.65 the state is Facing; at 1.15 SkillFX is off and the
                // AI is Idle.
                boss.OnAnimSkill(animType.Skill02);
                World.Wait(0.35f);
                Assert.True(fx.activeSelf);
                Assert.Equal(AIstate.SkillAttack, boss.GetAISys.m_NowState);
                Assert.Contains(boss.GetComponentsInChildren<Weapon>(), w => w.name == "Weapon_80006");
                World.Wait(0.3f);
                Assert.Equal(AIstate.Facing, boss.GetAISys.m_NowState);
                World.Wait(0.5f);
                Assert.False(fx.activeSelf);
                Assert.Equal(AIstate.Idle, boss.GetAISys.m_NowState);

                // An effect the state shows, then closes, under the animator's parent.
                Animator anim = boss.m_MecAnimator.anim;
                // On layer 1 at normalized time 0, the behaviour's 0.2 DelayTimer keeps SkillFX
                // hidden on the first update; replayed at 0.5, the next update shows it.
                anim.Play("Skill02", 1, 0f);
                EnemyCloseParticleBehaviour show = ScriptableObject.CreateInstance<EnemyCloseParticleBehaviour>();
                show.ParticleName = "SkillFX";
                show.IsClose = false;
                show.DelayTimer = 0.2f;
                show.OnStateEnter(anim, anim.GetCurrentAnimatorStateInfo(1), 1);
                show.OnStateUpdate(anim, anim.GetCurrentAnimatorStateInfo(1), 1);
                Assert.False(fx.activeSelf);
                anim.Play("Skill02", 1, 0.5f);
                show.OnStateUpdate(anim, anim.GetCurrentAnimatorStateInfo(1), 1);
                Assert.True(fx.activeSelf);
                // The second behaviour is given only ParticleName; after its update and one frame,
                // fx == null uses Unity's overloaded equality, which is true once the object is
                // destroyed.
                EnemyCloseParticleBehaviour close = ScriptableObject.CreateInstance<EnemyCloseParticleBehaviour>();
                close.ParticleName = "SkillFX";
                close.OnStateEnter(anim, anim.GetCurrentAnimatorStateInfo(1), 1);
                close.OnStateUpdate(anim, anim.GetCurrentAnimatorStateInfo(1), 1);
                World.Wait(Host.Commands.Frame);
                Assert.True(fx == null);
            });
        }

        [Fact]
        public void ATrapSummonedFromAnEmitterIsTaggedTrapNotEnemy()
        {
            Logged(() =>
            {
                World.Playing(120001);
                // A hand-built emitter zone: a trigger box, a MonsterSetting for 90090 with the
                // MonsterType chosen here, then the emitter that reads them.
                GameObject zone = new GameObject("TrapEmitter");
                zone.AddComponent<BoxCollider>().isTrigger = true;
                MonsterSetting setting = zone.AddComponent<MonsterSetting>();
                setting.MonsterID = 90090;
                setting.type = MonsterType.靜態物件_不攻擊;
                MonsterEmitter emitter = zone.AddComponent<MonsterEmitter>();
                emitter.OnSummon();
                World.Wait(0.2f);
                // IsType both checks that the one summoned object is a Trap and casts it.
                Trap trap = Assert.IsType<Trap>(emitter.ListEnemy.Single());
                Assert.True(trap.gameObject.activeSelf);
                Assert.Equal("Trap", trap.tag);
            });
        }

        // ---- the rules ------------------------------------------------------------------------

        static GameManagerControl Judge()
        {
            // A fresh world and a GameManagerControl on an object kept inactive; the rule tests
            // call only its CalculateDamage.
            World.Reset();
            GameObject holder = new GameObject("Judge");
            holder.SetActive(false);
            return holder.AddComponent<GameManagerControl>();
        }

        static AbilityStatus Fighter(string name, int atk, int def, int matk, int mdef)
        {
            GameObject go = new GameObject(name);
            // Only the four attack and defence stats differ between fighters; each gets its own
            // BuffContinue on a child named Buff.
            AbilityStatus a = new AbilityStatus(1000, atk, def, matk, mdef, 1, 100, 0, 0, 0, 0, 1);
            a.Buff = new GameObject("Buff").AddComponent<BuffContinue>();
            a.Buff.transform.SetParent(go.transform, false);
            return a;
        }

        static void Range(int min, int max, Func<int> damage)
        {
            // Damage varies from call to call, so each band is checked over 30 calls.
            for (int i = 0; i < 30; i++)
            {
                Assert.InRange(damage(), min, max);
            }
        }

        [Fact]
        public void NormalAttackDamageFollowsDefenceBuffsResistanceAndTheSpecialBonus()
        {
            GameManagerControl judge = Judge();
            AbilityStatus a = Fighter("A", 100, 0, 0, 0);
            AbilityStatus d = Fighter("D", 0, 100, 0, 0);
            // 100 attack against 100 defence gives 50 to 58; a 100 percent defence buff lowers it
            // to 33 to 39, and a 200 percent attack buff on top raises it to 100 to 115.
            Range(50, 58, () => judge.CalculateDamage(a, d, false));
            d.Buff.PhysicDefBuffPercent = 100;
            Range(33, 39, () => judge.CalculateDamage(a, d, false));
            a.Buff.PhysicAtBuffPercent = 200;
            Range(100, 115, () => judge.CalculateDamage(a, d, false));
            a.Buff.PhysicAtBuffPercent = 0;
            d.Buff.PhysicDefBuffPercent = 0;
            // A 0.3 physical resistance brings the 50 to 58 band down to 35 to 43; with resistance
            // off, isSpExtraDmg lifts it to 65 to 83.
            d.antiPhDmg_rate = 0.3f;
            Range(35, 43, () => judge.CalculateDamage(a, d, false));
            d.antiPhDmg_rate = 0;
            a.isSpExtraDmg = true;
            Range(65, 83, () => judge.CalculateDamage(a, d, false));
            a.isSpExtraDmg = false;
            // With IsDefensePhysicDamage on the defender, the attacker's 100 matk against 0 mdef
            // gives 100 to 115.
            a.matk = 100;
            d.Buff.IsDefensePhysicDamage = true;
            Range(100, 115, () => judge.CalculateDamage(a, d, false));
        }

        [Fact]
        public void SkillDamageScalesThePowerByDefenceAddsAttackAndIgnoresBuffs()
        {
            GameManagerControl judge = Judge();
            AbilityStatus a = Fighter("A", 50, 0, 0, 0);
            AbilityStatus d = Fighter("D", 0, 100, 0, 100);
            // Power 200 with 50 attack against 100 defence gives 160 to 184 and ignores both
            // percent buffs; true as the third argument gives 100 to 115 against mdef 100.
            Range(160, 184, () => judge.CalculateDamage(a, d, false, 200));
            a.Buff.PhysicAtBuffPercent = 100;
            d.Buff.PhysicDefBuffPercent = 100;
            Range(160, 184, () => judge.CalculateDamage(a, d, false, 200));
            Range(100, 115, () => judge.CalculateDamage(a, d, true, 200));
            d.Buff.IsDefensePhysicDamage = true;
            // With IsDefensePhysicDamage set, the physical skill call returns exactly 0.
            Assert.Equal(0, judge.CalculateDamage(a, d, false, 200));
        }

        [Fact]
        public void InvincibilityWaterDefenceAndASecondHpStopDamage()
        {
            GameManagerControl judge = Judge();
            AbilityStatus a = Fighter("A", 100, 0, 0, 0);
            AbilityStatus d = Fighter("D", 0, 0, 0, 0);
            // isAnitDamage alone, or IsInvincible alone, returns exactly 0, the latter even for
            // power 500.
            d.isAnitDamage = true;
            Assert.Equal(0, judge.CalculateDamage(a, d, false));
            d.isAnitDamage = false;
            d.Buff.IsInvincible = true;
            Assert.Equal(0, judge.CalculateDamage(a, d, false, 500));
            d.Buff.IsInvincible = false;

            // WaterDeffence takes three hits whole; the fourth does full damage and the flag is
            // used up.
            d.addSpAbiblty(SpAbilityType.WaterDeffence);
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(0, judge.CalculateDamage(a, d, false));
            }
            Assert.InRange(judge.CalculateDamage(a, d, false), 100, 115);
            Assert.False(d.isWaterDeffence);

            // Hp2ndDeffence makes the next normal hit return 0 or 1 and leaves hp_2nd at 685 to
            // 700; a 1000 hit then empties it, and its damage plus what was left comes to 1120 to
            // 1300.
            d.addSpAbiblty(SpAbilityType.Hp2ndDeffence);
            Assert.InRange(judge.CalculateDamage(a, d, false), 0, 1);
            Assert.InRange(d.hp_2nd, 685, 700);
            int left = d.hp_2nd;
            int damage = judge.CalculateDamage(a, d, false, 1000);
            Assert.InRange(damage + left, 1120, 1300);
            Assert.Equal(0, d.hp_2nd);
            Assert.False(d.is2ndHp);
        }

        [Fact]
        public void EachBuffTypeTakesItsEffectAndIsUndoneWhenItsTimeRunsOut()
        {
            Logged(() =>
            {
                CharacterControl hero = Hero(World.Playing(120001));
                EnemyControl goblin = Goblin(hero);
                BuffContinue buffs = goblin.m_BuffContinue;
                (int type, int skill)[] all = { (1, 80009), (2, 80009), (3, 80005), (4, 80009), (5, 80009), (6, 85022), (7, 80009), (8, 80009), (9, 85021), (11, 80009), (10, 80009) };
                foreach ((int type, int skill) b in all)
                {
                    buffs.OnCreateBuffItem(b.skill, b.type, hero);
                    World.Wait(Host.Commands.Frame);
                }
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 11, 10 }, buffs.BuffItemList.Select(b => b.buffType));
                // With all buffs on, max_hp 100 becomes 130, and SlowPercent 110 with FastPercent
                // 30 gives animator speed 1 - 1.1 + 0.3 = 0.2.
                Assert.Equal(130, goblin.EnemyStatus.fightAbi.max_hp);
                Assert.Equal(30f, buffs.PhysicAtBuffPercent);
                Assert.True(buffs.IsDizzy);
                Assert.Equal(AIstate.Injure, goblin.GetAISys.m_NowState);
                Assert.Equal(30f, buffs.PhysicDefBuffPercent);
                Assert.Equal(110f, buffs.SlowPercent);
                Assert.True(buffs.IsParalysis && buffs.IsDefensePhysicDamage && buffs.IsNmlAttack);
                Assert.Equal(10f, buffs.MagicBuffDamage);
                Assert.Equal(30f, buffs.FastPercent);
                Assert.Equal(0.2f, goblin.m_MecAnimator.GetAnimSpeed, 3);
                Assert.True(buffs.IsInvincible && goblin.EnemyStatus.fightAbi.isAnitDamage);
                Assert.Equal(100, goblin.EnemyStatus.fightAbi.hp);

                // After 3.2 everything is undone and max_hp is back to 100, but the 10 to 12 hp
                // lost while the buffs ran is not restored.
                World.Wait(3.2f);
                Assert.Empty(buffs.BuffItemList);
                Assert.Equal(100, goblin.EnemyStatus.fightAbi.max_hp);
                Assert.False(buffs.IsDizzy || buffs.IsParalysis || buffs.IsDefensePhysicDamage || buffs.IsNmlAttack || buffs.IsInvincible);
                Assert.Equal(0f, buffs.PhysicAtBuffPercent + buffs.PhysicDefBuffPercent + buffs.SlowPercent + buffs.FastPercent + buffs.MagicBuffDamage);
                Assert.Equal(1f, goblin.m_MecAnimator.GetAnimSpeed, 3);
                Assert.NotEqual(AIstate.Injure, goblin.GetAISys.m_NowState);
                Assert.InRange(goblin.EnemyStatus.fightAbi.hp, 100 - 12, 100 - 10);
            });
        }

        [Fact]
        public void ABuffReplacesOneOfItsTypeAndAnImmunityRefusesIt()
        {
            Logged(() =>
            {
                CharacterControl hero = Hero(World.Playing(120001));
                EnemyControl goblin = Goblin(hero);
                BuffContinue buffs = goblin.m_BuffContinue;
                // No source is passed here; a second type 5 buff replaces the first instead of
                // adding one, and a repeated 85022 leaves one item with a 50 percent slow.
                buffs.OnCreateBuffItem(80009, 5);
                buffs.OnCreateBuffItem(85022, 5);
                World.Wait(Host.Commands.Frame);
                Assert.Single(buffs.BuffItemList);
                buffs.OnCreateBuffItem(85022, 5);
                World.Wait(Host.Commands.Frame);
                Assert.Equal(85022, buffs.BuffItemList.Single().skillID);
                Assert.Equal(50f, buffs.SlowPercent);

                // With BIDizzy set, a type 3 buff from 80005 is refused: two frames later only the
                // type 5 item is listed and IsDizzy stays false.
                buffs.BIDizzy = true;
                buffs.OnCreateBuffItem(80005, 3);
                World.Wait(Host.Commands.Frame);
                World.Wait(Host.Commands.Frame);
                Assert.Equal(new[] { 5 }, buffs.BuffItemList.Select(b => b.buffType));
                Assert.False(buffs.IsDizzy);
            });
        }

        static Skill NewSkill(EnemyControl owner, int id)
        {
            // Each skill gets its own new GameObject, initialised with the owner and skill id.
            Skill skill = new GameObject("Skill" + id).AddComponent<Skill>();
            skill.Init(owner, id);
            return skill;
        }

        [Fact]
        public void TheAiPicksSkillsByDistanceChanceAndAvoidsAFourthPickOfOneRange()
        {
            CharacterControl hero = Hero(World.Playing(120001));
            EnemyControl goblin = Goblin(hero);
            goblin.m_LongChance = new AIChance(100, 0);
            goblin.m_CloseChance = new AIChance(0, 100);
            Skill close = NewSkill(goblin, 80002);
            Skill far = NewSkill(goblin, 80003);
            Skill nml = NewSkill(goblin, 80001);
            AIAttackSys ai = new GameObject("AI").AddComponent<AIAttackSys>();
            ai.Init(goblin, new[] { close, far }, nml);
            // Three Long requests return the far skill and the fourth does not; two Close requests
            // return the close or normal skill, and the third returns far.
            for (int i = 0; i < 3; i++)
            {
                Assert.Same(far, ai.GetAttackSkill(DistanceType.Long));
            }
            Assert.Contains(ai.GetAttackSkill(DistanceType.Long), new[] { close, nml });
            for (int i = 0; i < 2; i++)
            {
                Assert.Contains(ai.GetAttackSkill(DistanceType.Close), new[] { close, nml });
            }
            Assert.Same(far, ai.GetAttackSkill(DistanceType.Close));

            // With only a close skill, a Long request gets null; with AIChance(0, 0) for close
            // range, a Close request gets null too.
            goblin.m_LongChance = new AIChance(100, 0);
            AIAttackSys melee = new GameObject("AI2").AddComponent<AIAttackSys>();
            melee.Init(goblin, new[] { close }, nml);
            Assert.Null(melee.GetAttackSkill(DistanceType.Long));
            goblin.m_CloseChance = new AIChance(0, 0);
            AIAttackSys idle = new GameObject("AI3").AddComponent<AIAttackSys>();
            idle.Init(goblin, new[] { close }, nml);
            Assert.Null(idle.GetAttackSkill(DistanceType.Close));
        }

        [Fact]
        public void AnEnemysAiAttackSwingsItsNormalAttackOrCastsItsUsableSkill()
        {
            Logged(() =>
            {
                CharacterControl hero = Hero(World.Playing(120001));
                EnemyControl goblin = Goblin(hero);
                // The private m_AttackObject is set by reflection, so the AI has the hero as
                // target without being hit first.
                typeof(AISystem).GetField("m_AttackObject", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(goblin.GetAISys, hero);
                AIAttackSys nml = new GameObject("AI").AddComponent<AIAttackSys>();
                nml.Init(goblin, new Skill[0], goblin.NmlSkill);
                nml.OnAIAttack();
                // An attack shows as a weapon named Weapon_ plus the skill id among the skill's
                // WeaponList.
                Assert.Contains(goblin.NmlSkill.WeaponList, w => w.name == "Weapon_" + goblin.NmlSkill.SkillID);

                Skill far = NewSkill(goblin, 80003);
                AIAttackSys cast = new GameObject("AI2").AddComponent<AIAttackSys>();
                cast.Init(goblin, new[] { far }, goblin.NmlSkill);
                cast.OnAIAttack();
                Assert.Contains(far.WeaponList, w => w.name == "Weapon_80003");
            });
        }

        [Fact]
        public void APassiveGoblinWhoseChasedTargetDiesStopsChasing()
        {
            Logged(() =>
            {
                CharacterControl hero = Hero(World.Playing(120001));
                GameObject.Find("Moon(Clone)").GetComponent<PlayMakerFSM>().enabled = false;
                EnemyControl goblin = Goblin(hero);
                goblin.OnHit(hero);
                // The hero is moved to z 17, and the goblin is polled for up to 50 steps of 0.1
                // until it is in Chase.
                hero.transform.position = new Vector3(0, 0, 17);
                for (int i = 0; i < 50 && goblin.GetAISys.m_NowState != AIstate.Chase; i++)
                {
                    World.Wait(0.1f);
                }
                Assert.Equal(AIstate.Chase, goblin.GetAISys.m_NowState);
                // Zero hp on the chased hero must put the goblin back in Idle within 2.
                hero.CharacterStatus.fightAbi.hp = 0;
                World.Wait(2f);
                Assert.Equal(AIstate.Idle, goblin.GetAISys.m_NowState);
            });
        }

        [Fact]
        public void TheDistanceCheckAnswersAttackChaseBackOffOrBadRange()
        {
            CharacterControl hero = Hero(World.Playing(120001));
            EnemyControl goblin = Goblin(hero);
            AISystem ai = goblin.GetAISys;
            typeof(AISystem).GetField("m_AttackObject", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ai, hero);
            // The private ChackDistance is invoked with a new skill and 0; the goblin is reset to
            // (0, 0, 25) facing forward each time, so only the hero's z varies.
            MethodInfo check = typeof(AISystem).GetMethod("ChackDistance", BindingFlags.Instance | BindingFlags.NonPublic);
            Func<int, float, int> answer = (id, z) =>
            {
                goblin.transform.position = new Vector3(0, 0, 25);
                goblin.transform.rotation = Quaternion.identity;
                hero.transform.position = new Vector3(0, 0, z);
                // Invoke returns the answer boxed, and the cast unboxes it to int.
                return (int)check.Invoke(ai, new object[] { NewSkill(goblin, id), 0f });
            };
            // Answers checked: 80001 gives 1 with the hero 1.5 ahead, 2 when he is 1.5 behind or 4
            // ahead; 80003 gives 1 at 6 ahead, 3 at 1.2 ahead, 2 at 10 ahead; with fModelRadius 15
            // the 6 ahead case gives 4.
            Assert.Equal(1, answer(80001, 26.5f));
            Assert.Equal(2, answer(80001, 23.5f));
            Assert.Equal(2, answer(80001, 29f));
            Assert.Equal(1, answer(80003, 31f));
            Assert.Equal(3, answer(80003, 26.2f));
            Assert.Equal(2, answer(80003, 35f));
            goblin.fModelRadius = 15;
            Assert.Equal(4, answer(80003, 31f));
        }

        [Fact]
        public void AnEmitterRebirthsFourRoundsThenClearsSummonsItsChainAndFiresItsBoundEvent()
        {
            Logged(() =>
            {
                GameManagerControl gm = World.Playing(120001);
                CharacterControl hero = Hero(gm);
                MonsterEmitter emitter = GameObject.Find("Emitter01").GetComponent<MonsterEmitter>();
                MonsterSetting setting = emitter.GetComponent<MonsterSetting>();
                // Rebirth after 3.5; the chain is the boss emitter, and a trigger bound to this
                // emitter's clear opens an inactive door.
                setting.isRebirth = true;
                setting.fRebirthTime = 3.5f;
                emitter.m_SummonEmitters = new[] { gm.m_StageManager.m_BossEmitter };
                GameObject door = new GameObject("Door");
                door.SetActive(false);
                MyGameEventTirgger zone = new GameObject("ClearZone").AddComponent<MyGameEventTirgger>();
                zone.m_MyGameEventParameter = new MyGameEventParameter { TriggerMode = MyGameTriggerMode.MonsterEmitterClear, EmitterList = new[] { emitter }, MyGameEventType = MyTriggerEventType.OpenObject, ObjectList = new[] { door }, TirggerNumber = 1 };
                World.Wait(Host.Commands.Frame);

                EnemyControl goblin = Goblin(hero);
                // Five kills: each reborn goblin starts with hp 100 and only the fifth kill clears
                // the emitter; each wait of 4 is longer than the 3.5 rebirth time.
                for (int round = 0; round < 5; round++)
                {
                    Assert.True(goblin.IsAlive && goblin.CompareTag("Enemy"), "round " + round);
                    Assert.Equal(100, goblin.EnemyStatus.fightAbi.hp);
                    while (goblin.IsAlive)
                    {
                        goblin.OnHit(hero);
                    }
                    Assert.Equal(round == 4, emitter.IsClear);
                    if (round < 4)
                    {
                        World.Wait(4f);
                    }
                }
                // The door opens as soon as the emitter clears; the chained boss is active 0.2
                // later, and 4 after that the last goblin is hidden.
                Assert.True(door.activeSelf);
                World.Wait(0.2f);
                Assert.True(gm.m_StageManager.m_BossEmitter.ListEnemy.Single().gameObject.activeSelf);
                World.Wait(4f);
                Assert.False(goblin.gameObject.activeSelf);
            });
        }
    }
}
