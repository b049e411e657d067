// The heroes' clips and graphs the host gives and the stand-ins play: attack and skill
// presses hit through their clips' events; a deadly blow runs the hero's graph to his death, and
// RELIVE brings him back.
namespace Game.Tests
{
    public class ClipsGraphsTests
    {
        static void Run(string commands)
        {
            foreach (string line in commands.Split('\n'))
            {
                Host.Commands.Run(line, TextWriter.Null);
            }
        }

        [Fact]
        public void TimedAttackPressesPlayTheComboWhoseClipsEachHitAndASkillPressHitsToo()
        {
            GameManagerControl gm = World.Playing(120001, skipStory: true);
            CharacterControl saltoo = (CharacterControl)gm.m_CharacterManager.player;
            saltoo.transform.position = new Vector3(0, 0, 23.5f);
            World.Wait(0.6f);
            EnemyControl goblin = GameObject.Find("Emitter01").GetComponent<MonsterEmitter>().ListEnemy.Single();
            goblin.EnemyStatus.fightAbi.max_hp = goblin.EnemyStatus.fightAbi.hp = 2000;
            Animator anim = saltoo.GetComponentInChildren<Animator>();

            // Each press past 65% of the clip before it queues the next one; each clip's event hits.
            for (int i = 1; i <= 3; i++)
            {
                Run("button NmlAttack\nwait 0.7");
                Assert.True(anim.GetCurrentAnimatorStateInfo(2).IsName("attack" + i));
                Assert.Equal(i, goblin.HitCount);
            }
            Assert.True(goblin.EnemyStatus.fightAbi.hp < 2000);
            Run("wait 0.5");
            Assert.True(anim.GetCurrentAnimatorStateInfo(2).IsName("AttackIdle"));
            Assert.Equal(0, saltoo.animCharacter.curComboCount);

            Run("button Skill2\nwait 0.1");
            Assert.Equal(3, goblin.HitCount);
            Run("wait 0.5");
            Assert.Equal(4, goblin.HitCount);
        }

        [Fact]
        public void ADeadlyBlowRunsTheHerosGraphToHisDeathAndRELIVEBringsHimBackUntilTheThirdIsTheGameOver()
        {
            GameManagerControl gm = World.Playing(120001, skipStory: true);
            CharacterControl hero = (CharacterControl)gm.m_CharacterManager.player;
            EnemyControl trap = GameObject.Find("Trap01").GetComponent<Trap>();
            PlayMakerFSM graph = hero.FsmCharacter;
            Assert.Equal("Idle", graph.ActiveStateName);

            // Past the start's three seconds of invincibility: a light blow is a hit, back to idle.
            World.Wait(3f);
            hero.OnHit(trap, 10f);
            Assert.True(hero.CharacterStatus.fightAbi.hp < hero.CharacterStatus.fightAbi.max_hp);
            Assert.Equal("Idle", graph.ActiveStateName);

            hero.OnHit(trap, 1000f);
            Assert.False(hero.IsAlive);
            Assert.Equal("Dead", graph.ActiveStateName);
            Assert.True(hero.GetComponentInChildren<Animator>().GetBool("Die"));
            World.Wait(0.1f);
            Assert.Equal(2f, gm.GameLife);
            Assert.Equal("Reviving... 5", GameObject.Find("DeadUI/CountDown").GetComponent<Text>().text);

            World.Wait(5.1f);
            Assert.True(hero.IsAlive);
            Assert.True(gm.IsGameActive());
            Assert.Equal("Idle", graph.ActiveStateName);
            Assert.True(hero.GetComponentInChildren<Animator>().GetBool("Relive"));

            // Twice more, each past the revival's five seconds of invincibility: the third is the game over.
            for (int life = 1; life >= 0; life--)
            {
                World.Wait(5.1f);
                hero.OnHit(trap, 1000f);
                World.Wait(0.1f);
                Assert.Equal(life, gm.GameLife);
                World.Wait(5.1f);
            }
            Assert.True(World.Shown("GameOverUI"));
        }
    }
}
