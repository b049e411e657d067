/*
 * Plays chapter 120001 through World.Playing and moves the hero by setting his position. It checks
 * that a goblin's melee blow costs the hero hp. It also checks that each section wall holds him
 * until the quest gating it is finished through MyTaskManagerControl.TaskUpdate. Walking is driven
 * by the cross-platform Vertical axis, which the wall tests set to 1 and put back to 0 at the end.
 */
using UnityStandardAssets.CrossPlatformInput;

namespace Game.Tests
{
    /// <summary>Chapter 1 by play: enemies that hurt, the section walls.</summary>
    public class Chapter1Tests
    {
        [Fact]
        public void AGoblinsMeleeBlowLowersTheHerosHpAwayFromItsEmitter()
        {
            CharacterControl hero = (CharacterControl)World.Playing(120001).m_CharacterManager.player;
            hero.transform.position = new Vector3(0, 0, 21);
            // Standing at z 21 for 0.6 units of wait makes Emitter01 summon its goblin before
            // ListEnemy is read.
            World.Wait(0.6f);
            EnemyControl goblin = GameObject.Find("Emitter01").GetComponent<MonsterEmitter>().ListEnemy[0];
            goblin.transform.position = new Vector3(4, 0, 4);
            // The hero is placed 1.5 units in front of the goblin before its hit is started.
            hero.transform.position = new Vector3(4, 0, 5.5f);
            goblin.OnHit(hero, 0);
            int hp = hero.CharacterStatus.fightAbi.hp;
            // Polls up to 50 steps of 0.1, stopping as soon as hp changes.
            for (int i = 0; i < 50 && hero.CharacterStatus.fightAbi.hp == hp; i++)
            {
                World.Wait(0.1f);
            }
            Assert.True(hero.CharacterStatus.fightAbi.hp < hp);
        }

        [Fact]
        public void TheSectionWallHoldsTheHeroWhileItsQuestIsOpen()
        {
            Transform hero = World.Playing(120001).m_CharacterManager.player.transform;
            hero.position = new Vector3(0, 0, 31);
            CrossPlatformInputManager.SetAxis("Vertical", 1);
            World.Wait(1.5f);
            // Walking forward from z 31 for 1.5 should end between 33 and 34.5, held by the wall.
            Assert.InRange(hero.position.z, 33f, 34.5f);

            MyTaskManagerControl quests = MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl;
            quests.TaskUpdate(90011, 1);
            // Two updates of 90011 finish quest 100001, after which the hero is expected past z
            // 36.
            quests.TaskUpdate(90011, 1);
            Assert.Equal(new[] { 100001 }, quests.FinishedTasks);
            World.Wait(1f);
            CrossPlatformInputManager.SetAxis("Vertical", 0);
            Assert.True(hero.position.z > 36f);
        }

        [Fact]
        public void TheSecondWallHoldsTheHeroShortOfTheBossIntroUntilTheSavePointsQuest()
        {
            GameManagerControl gm = World.Playing(120001);
            Transform hero = gm.m_CharacterManager.player.transform;
            MyTaskManagerControl quests = MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl;
            quests.TaskUpdate(90011, 1);
            quests.TaskUpdate(90011, 1);
            // These updates and item 10016 leave 100003 as the first unfinished quest.
            MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(10016, 1, false);
            Assert.Equal(100003, quests.UnfinishedTasks[0].TaskID);
            hero.position = new Vector3(0, 0, 46);
            CrossPlatformInputManager.SetAxis("Vertical", 1);
            World.Wait(1.5f);
            Assert.InRange(hero.position.z, 47f, 49f);
            // The boss camera stays off while the hero is held short of it.
            Assert.False(gm.m_StageManager.m_gShowBossCamera.activeSelf);

            // Alternating 90012 and 90011 updates move the first unfinished quest on to 100028,
            // and the hero then passes z 49.5.
            foreach (int id in new[] { 90012, 90011, 90012, 90011, 90012, 90011 })
            {
                quests.TaskUpdate(id, 1);
            }
            Assert.Equal(100028, quests.UnfinishedTasks[0].TaskID);
            World.Wait(1f);
            CrossPlatformInputManager.SetAxis("Vertical", 0);
            Assert.True(hero.position.z > 49.5f);
        }
    }
}
