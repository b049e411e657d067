/*
 * Drives a running game through World helpers and console commands to check how ranged weapons
 * travel and when they deal damage. Most tests share ShiyaBeforeTheHounds, which enters the stage,
 * picks Shiya and places her near the first emitter's enemies. Each test then fires a weapon in
 * one of two ways: through the attack button and the model's attack event, or by calling
 * Weapon.CreateWeapon and StartWeapon directly. Each test then waits in game time and checks the
 * weapon's move mode, its finished state, its ValidCount, hit points, and the log for exceptions.
 */
namespace Game.Tests
{
    /// <summary>Skills that travel: the table's ranged skills and their move modes in play.</summary>
    public class WeaponTravelTests
    {
        /// <summary>Chapter 3's stage with Shiya picked at the start, standing before the first hounds.</summary>
        static GameManagerControl ShiyaBeforeTheHounds()
        {
            GameManagerControl gm = World.ToStage(120003);
            World.Click("StartRoleShiya");
            World.Click("StartRoleOKBtn");
            World.Wait(1.5f);
            // The no-enemy test skips this move and gets no target, so this position is what
            // brings the hounds within reach.
            gm.m_CharacterManager.Shiya.transform.position = new Vector3(0, 0, 19.8f);
            World.Wait(0.5f);
            return gm;
        }

        [Fact]
        public void ShiyasSpiritBoltHomesOnTheEnemyShePicksFliesToItAndHitsIt()
        {
            GameManagerControl gm = ShiyaBeforeTheHounds();
            Assert.Same(gm.m_CharacterManager.Shiya, gm.m_CharacterManager.player);
            List<EnemyControl> hounds = GameObject.Find("Emitter01").GetComponent<MonsterEmitter>().ListEnemy;
            // The lambda reads live status on every call, so a hit on any hound lowers the sum.
            Func<int> hp = () => hounds.Sum(h => h.EnemyStatus.fightAbi.hp);
            int before = hp();

            // The attack button casts Spirit Bolt (85010, ValidType 3) at the nearest hound in reach.
            Host.Commands.Run("button NmlAttack", TextWriter.Null);
            // Raising the attack event by hand spawns the bolt at once, so the lookup on the next
            // line finds it without polling frames as the no-enemy test must.
            Host.Commands.Run("event Shiya(Clone)/Model OnCharacterAttack", TextWriter.Null);
            WeaponMoveToPoint bolt = UnityEngine.Object.FindObjectsOfType<WeaponMoveToPoint>().First(w => w.name == "Weapon_85010");
            Assert.IsType<WeaponMoveModeTrack>(bolt.m_moveMode);
            Assert.Contains(bolt.m_Target.GetComponent<EnemyControl>(), hounds);
            float from = bolt.transform.position.z;
            World.Wait(0.1f);
            // After 0.1 s the bolt must have moved at least 1 unit forward in z without passing
            // 24. The hounds' hp must also be unchanged, so the bolt travels rather than hitting
            // at once.
            Assert.InRange(bolt.transform.position.z, from + 1f, 24f);
            Assert.Equal(before, hp());

            World.Wait(0.3f);
            // By 0.4 s in all, the bolt has reached its hound: it is finished, its ValidCount is
            // spent to 0, and the summed hp has dropped.
            Assert.True(bolt.isFinished);
            Assert.Equal(0, bolt.ValidCount);
            Assert.True(hp() < before);
        }

        [Fact]
        public void ASpiritBoltWhoseTargetIsDestroyedInFlightFliesOnAndEnds()
        {
            ShiyaBeforeTheHounds();
            Host.Commands.Run("button NmlAttack", TextWriter.Null);
            Host.Commands.Run("event Shiya(Clone)/Model OnCharacterAttack", TextWriter.Null);
            WeaponMoveToPoint bolt = UnityEngine.Object.FindObjectsOfType<WeaponMoveToPoint>().First(w => w.name == "Weapon_85010");
            World.Wait(0.1f);
            // Destroying the target 0.1 s into flight leaves the tracking mode without a target.
            // The 1.5 s logged wait must pass with no exception, and the bolt must still finish.
            UnityEngine.Object.Destroy(bolt.m_Target.gameObject);
            string log = EffectsTests.Logged(() => World.Wait(1.5f));
            Assert.DoesNotContain("Exception", log);
            Assert.True(bolt.isFinished);
            Assert.Equal(0, bolt.ValidCount);
        }

        // Thunder Bind (85022) fires its missiles 0.3 s apart; cast colliding (Collision 1) with
        // Shiya's weapon point inside a wall, both end their move at once and stay there.
        [Fact]
        public void StaggeredMissilesThatEndTheirMoveBeforeTheirDelayStayWhereTheyEnded()
        {
            ShiyaCharacterControl shiya = ShiyaBeforeTheHounds().m_CharacterManager.Shiya;
            EnemyControl hound = GameObject.Find("Emitter01").GetComponent<MonsterEmitter>().ListEnemy[0];
            // These edits change the loaded prefab's parameter and the shared skill table entry.
            // They hold for any later use of 85022 in the same run.
            Resources.Load<GameObject>("WeaponMoveMode/WeaponMoveMode_85022").GetComponent<WeaponMoveModeMissile>().m_Parameter.DelayTime = 0.3f;
            SkillStaticData.s_SkillMap[85022].Collision = 1;
            GameObject wall = new GameObject("TestWall");
            wall.layer = LayerMask.NameToLayer("Wall");
            wall.transform.position = shiya.transform.position;
            // The 4-unit box on the Wall layer is centred on Shiya, so it encloses her weapon
            // point and each missile collides where it starts.
            wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);

            List<Weapon> missiles = Weapon.CreateWeapon(85022, shiya, hound.gameObject, MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.gameObject, false, null, 2);
            string log = EffectsTests.Logged(() =>
            {
                missiles.ForEach(m => m.StartWeapon());
                World.Wait(1f);
            });
            Assert.DoesNotContain("Exception", log);
            Vector3 start = shiya.GetFXPos(FXPosition.Weapon).position;
            // After 1 s every missile, including the one whose 0.3 s delay came after its move had
            // ended, must lie within 0.1 of the weapon point.
            Assert.All(missiles, m => Assert.True(Vector3.Distance(start, m.transform.position) < 0.1f));
        }

        [Fact]
        public void ASpiritBoltWithNoEnemyInReachFliesOnAndEndsWithoutAnException()
        {
            World.ToStage(120003);
            World.Click("StartRoleShiya");
            World.Click("StartRoleOKBtn");
            World.Wait(1.5f);
            WeaponMoveToPoint bolt = null;
            string log = EffectsTests.Logged(() =>
            {
                Host.Commands.Run("button NmlAttack", TextWriter.Null);
                // Polls up to 30 frames for the bolt. If none appears, bolt stays null and the
                // IsType check below fails.
                for (int i = 0; i < 30 && bolt == null; i++)
                {
                    World.Wait(Host.Commands.Frame);
                    bolt = UnityEngine.Object.FindObjectsOfType<WeaponMoveToPoint>().FirstOrDefault(w => w.name == "Weapon_85010");
                }
                World.Wait(1.5f);
            });
            // With no target in reach, the bolt gets the default move mode instead of tracking.
            Assert.IsType<WeaponMoveModeDefault>(bolt.m_moveMode);
            Assert.True(bolt.isFinished);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void AnEnemysBoltWhoseCasterDiesInFlightHurtsNoOne()
        {
            GameManagerControl gm = World.Playing(120003);
            SaltooCharacterControl saltoo = gm.m_CharacterManager.Saltoo;
            saltoo.transform.position = new Vector3(0, 0, 19.8f);
            World.Wait(0.5f);
            EnemyControl hound = GameObject.Find("Emitter01").GetComponent<MonsterEmitter>().ListEnemy[0];

            // The Fire Hound's ranged attack (80003, ValidType 3) flies at Saltoo; the hound dies just before it lands.
            Weapon bolt = Weapon.CreateWeapon(80003, hound, saltoo.gameObject, MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.gameObject)[0];
            bolt.StartWeapon();
            Vector3 hurt = saltoo.GetFXPos(FXPosition.Hurt).position;
            // Steps at most 60 frames, until the bolt is within 1.5 of Saltoo's hurt point, so the
            // caster dies just before impact.
            for (int i = 0; i < 60 && Vector3.Distance(bolt.transform.position, hurt) > 1.5f; i++)
            {
                World.Wait(Host.Commands.Frame);
            }
            Assert.Equal(saltoo.CharacterStatus.fightAbi.max_hp, saltoo.CharacterStatus.fightAbi.hp);
            hound.EnemyStatus.fightAbi.hp = 0;
            World.Wait(0.5f);
            // Unity's overloaded == makes a destroyed object compare equal to null, so this checks
            // the bolt was removed. Saltoo's hp staying at max shows the bolt never landed.
            Assert.True(bolt == null);
            Assert.Equal(saltoo.CharacterStatus.fightAbi.max_hp, saltoo.CharacterStatus.fightAbi.hp);
        }
    }
}
