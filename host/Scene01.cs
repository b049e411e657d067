// Scene01's own layout in its managers prefab, as the scene file would place it along the forest
// road (z grows from the start towards the boss): the emitters whose enemies the stage's quests
// count, in quest order (two goblins before the Section01 wall at z 35; past it a wolf, whose herb
// and kill end 100002 and 100003, then a goblin, a wolf, a goblin, the wolf of the Water Charm
// (100026) and the goblin of the save point (100027)), each summoned when the one before is
// cleared, but for the first wolf, whose area spans the road past the wall; the boss intro zone
// across the road before the arena; and the boss emitter, which summons the Ogre Chief when the
// hero enters the arena, as nothing else does on this stage.
using UnityEngine;
using static Host.Build;

namespace Host
{
    public static class Scene01
    {
        /// <summary>The enemies after Emitter01's goblin, in quest order: name, monster, type and where.</summary>
        static readonly (string name, int monster, MonsterType type, Vector3 pos)[] Road =
        {
            ("Emitter02", 90011, MonsterType.定點怪_被動, new Vector3(-3, 0, 29)),
            ("Emitter03", 90012, MonsterType.仇恨定點巡邏怪_主動, new Vector3(0, 0, 42)),
            ("Emitter04", 90011, MonsterType.定點怪_被動, new Vector3(3, 0, 44)),
            ("Emitter05", 90012, MonsterType.仇恨定點巡邏怪_主動, new Vector3(-3, 0, 44)),
            ("Emitter06", 90011, MonsterType.定點怪_被動, new Vector3(3, 0, 42)),
            ("Emitter07", 90012, MonsterType.仇恨定點巡邏怪_主動, new Vector3(-3, 0, 42)),
            ("Emitter08", 90011, MonsterType.定點怪_被動, new Vector3(0, 0, 40)),
        };

        public static void Create(StageManagerControl stage)
        {
            Transform s = stage.transform;
            MonsterEmitter previous = s.Find("Emitter01").GetComponent<MonsterEmitter>();
            foreach (var e in Road)
            {
                // Past the wall, the wolf's area spans the road; the others come only by the chain.
                bool chained = e.name != "Emitter03";
                MonsterEmitter emitter = StageScene.Emitter(e.name, s, e.pos, e.monster, e.type, chained);
                if (chained)
                {
                    previous.m_SummonEmitters = new[] { emitter };
                }
                previous = emitter;
            }
            s.Find("Emitter03").GetComponent<BoxCollider>().size = new Vector3(20, 4, 6);

            s.Find("EventTriggers/BossZone").localPosition = new Vector3(0, 0, 52);
            s.Find("EventTriggers/BossZone").GetComponent<BoxCollider>().size = new Vector3(20, 4, 4);

            // The arena, from where the intro leaves the hero (m_trNearBossPos, z 55) to beyond the boss.
            Set(stage.m_BossEmitter, "isSummonByTrigger", false);
            stage.m_BossEmitter.GetComponent<BoxCollider>().size = new Vector3(20, 4, 32);
        }
    }
}
