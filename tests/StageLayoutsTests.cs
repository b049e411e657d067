// The stages' layouts (host/StageLayouts.cs): chapters 2-6 play in quest order up to their boss.
using UnityStandardAssets.CrossPlatformInput;

namespace Game.Tests
{
    public class StageLayoutsTests
    {
        /// <summary>
        /// On a paid stage the hero walks the road while no enemy stands; each enemy summoned in turn
        /// is killed through the game's damage call, and the key item is used when its quest comes,
        /// until the boss's quest alone is left and the boss has come.
        /// </summary>
        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(5)]
        [InlineData(6)]
        public void TheChaptersQuestsCompleteInOrderAlongTheRoadUpToTheBoss(int chapter)
        {
            GameManagerControl gm = StageObjectsTests.PaidStage(chapter);
            StageManagerControl stage = gm.m_StageManager;
            CharacterControl hero = (CharacterControl)gm.m_CharacterManager.player;
            MyTaskManagerControl quests = MyGameEventManager.s_MyGameEventManager.m_MyTaskManagerControl;
            MonsterEmitter[] road = stage.GetComponentsInChildren<MonsterEmitter>().Where(e => e != stage.m_BossEmitter).ToArray();
            for (int step = 0; step < 400 && stage.GetBoss() == null; step++)
            {
                EnemyControl enemy = road.SelectMany(e => e.ListEnemy).FirstOrDefault(e => e != null && e.gameObject.activeInHierarchy && e.IsAlive);
                if (enemy != null)
                {
                    for (int i = 0; i < 100 && enemy.IsAlive; i++)
                    {
                        enemy.OnHit(hero);
                    }
                    World.Wait(1);
                }
                else if (TaskStaticDate.s_TaskMap[quests.UnfinishedTasks[0].TaskID].Questtype == 3)
                {
                    Assert.True(World.Click("gBtnKeyItem"));
                    World.Wait(2.5f);
                }
                else
                {
                    CrossPlatformInputManager.SetAxis("Vertical", 1);
                    World.Wait(0.25f);
                    CrossPlatformInputManager.SetAxis("Vertical", 0);
                }
            }
            string[] order = StageStaticData.s_StageMap[120000 + chapter].Quest.Split('#');
            Assert.Equal(order.Take(order.Length - 1), quests.FinishedTasks.Select(q => q.ToString()));
            Assert.Equal(order.Last(), quests.UnfinishedTasks.Single().TaskID.ToString());
            Assert.True(stage.GetBoss().gameObject.activeInHierarchy);
        }
    }
}
