// The stages' own layouts in their managers prefabs, as the scene files would place them along the
// road (z grows from the start towards the boss): the emitters whose enemies the stage's quests
// count, in quest order (Emitter01's and Emitter02's pair of the first quest before the Section01
// wall at z 35, the rest past it), each summoned when the one before is cleared, but for the first
// past the wall and the first past a key item's use (the key item point, StageItems, lies before the
// wall), whose areas span the road; the boss intro zone across the road before the arena; and the
// boss emitter. Where the stage's code summons the boss at the intro's end (120002-120005,
// StageManagerControl.OnAfterAnimEvent), it stays summoned by that call; where nothing else does
// (120001, 120006), it summons the boss when the hero enters the arena.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Host.Build;

namespace Host
{
    public static class StageLayouts
    {
        /// <summary>
        /// Each scene's enemies after Emitter01's, in quest order: name, monster, type, where, and
        /// the depth of its area across the road when the hero's entering it summons it (0: it comes
        /// only by the chain).
        /// </summary>
        static readonly Dictionary<string, (string name, int monster, MonsterType type, Vector3 pos, float area)[]> Roads =
            new Dictionary<string, (string, int, MonsterType, Vector3, float)[]>
        {
            // Two goblins before the wall; past it a wolf, whose herb and kill end 100002 and
            // 100003, then a goblin, a wolf, a goblin, the wolf of the Water Charm (100026) and the
            // goblin of the save point (100027).
            ["scene01"] = new[]
            {
                ("Emitter02", 90011, MonsterType.定點怪_被動, new Vector3(-3, 0, 29), 0f),
                ("Emitter03", 90012, MonsterType.仇恨定點巡邏怪_主動, new Vector3(0, 0, 42), 6f),
                ("Emitter04", 90011, MonsterType.定點怪_被動, new Vector3(3, 0, 44), 0f),
                ("Emitter05", 90012, MonsterType.仇恨定點巡邏怪_主動, new Vector3(-3, 0, 44), 0f),
                ("Emitter06", 90011, MonsterType.定點怪_被動, new Vector3(3, 0, 42), 0f),
                ("Emitter07", 90012, MonsterType.仇恨定點巡邏怪_主動, new Vector3(-3, 0, 42), 0f),
                ("Emitter08", 90011, MonsterType.定點怪_被動, new Vector3(0, 0, 40), 0f),
            },
            // Two bandits before the wall; past it an imp (100005), the bandit whose herb and kill
            // end 100006 and 100023 (the Iron Key); past the key's use (100029) an imp, a bandit and
            // the imp of the save point (100032).
            ["scene02"] = new[]
            {
                ("Emitter02", 90021, MonsterType.定點怪_被動, new Vector3(-3, 0, 29), 0f),
                ("Emitter03", 90024, MonsterType.仇恨定點巡邏怪_主動, new Vector3(0, 0, 42), 6f),
                ("Emitter04", 90021, MonsterType.定點怪_被動, new Vector3(3, 0, 44), 0f),
                ("Emitter05", 90024, MonsterType.仇恨定點巡邏怪_主動, new Vector3(0, 0, 46.5f), 2f),
                ("Emitter06", 90021, MonsterType.定點怪_被動, new Vector3(3, 0, 42), 0f),
                ("Emitter07", 90024, MonsterType.仇恨定點巡邏怪_主動, new Vector3(-3, 0, 42), 0f),
            },
            // Two fire hounds before the wall; past it the hound whose herb and kill end 100008 and
            // 100009 (the Frost Crystal); past the crystal's use (100010) three hounds, the last of
            // the save point (100036).
            ["scene03"] = new[]
            {
                ("Emitter02", 90026, MonsterType.定點怪_被動, new Vector3(-3, 0, 29), 0f),
                ("Emitter03", 90026, MonsterType.仇恨定點巡邏怪_主動, new Vector3(0, 0, 42), 6f),
                ("Emitter04", 90026, MonsterType.仇恨定點巡邏怪_主動, new Vector3(0, 0, 46.5f), 2f),
                ("Emitter05", 90026, MonsterType.定點怪_被動, new Vector3(3, 0, 44), 0f),
                ("Emitter06", 90026, MonsterType.仇恨定點巡邏怪_主動, new Vector3(-3, 0, 42), 0f),
            },
            // Two apple treants before the wall; past it the treant whose herb and kill end 100012
            // and 100013 (the Phoenix Feather), then four treants, the last of the save point
            // (100041).
            ["scene04"] = new[]
            {
                ("Emitter02", 90047, MonsterType.定點怪_被動, new Vector3(-3, 0, 29), 0f),
                ("Emitter03", 90047, MonsterType.仇恨定點巡邏怪_主動, new Vector3(0, 0, 42), 6f),
                ("Emitter04", 90047, MonsterType.定點怪_被動, new Vector3(3, 0, 44), 0f),
                ("Emitter05", 90047, MonsterType.仇恨定點巡邏怪_主動, new Vector3(-3, 0, 44), 0f),
                ("Emitter06", 90047, MonsterType.定點怪_被動, new Vector3(3, 0, 42), 0f),
                ("Emitter07", 90047, MonsterType.仇恨定點巡邏怪_主動, new Vector3(-3, 0, 42), 0f),
            },
            // Two cave bats before the wall; past it the bat whose herb and kill end 100015 and
            // 100016, a bat, the bat of the Stone Rune and the save point (100045); past the rune's
            // use (100046) one more bat, whose area a hero sent back to the save point reaches too.
            ["scene05"] = new[]
            {
                ("Emitter02", 90051, MonsterType.定點怪_被動, new Vector3(-3, 0, 29), 0f),
                ("Emitter03", 90051, MonsterType.仇恨定點巡邏怪_主動, new Vector3(0, 0, 42), 6f),
                ("Emitter04", 90051, MonsterType.定點怪_被動, new Vector3(3, 0, 44), 0f),
                ("Emitter05", 90051, MonsterType.仇恨定點巡邏怪_主動, new Vector3(-3, 0, 44), 0f),
                ("Emitter06", 90051, MonsterType.仇恨定點巡邏怪_主動, new Vector3(0, 0, 46.5f), 2f),
            },
            // Two gate guards before the wall; past it the guard whose herb and kill end 100018 and
            // 100019 (the Ancient Book), then four guards.
            ["scene06"] = new[]
            {
                ("Emitter02", 90061, MonsterType.定點怪_被動, new Vector3(-3, 0, 29), 0f),
                ("Emitter03", 90061, MonsterType.仇恨定點巡邏怪_主動, new Vector3(0, 0, 42), 6f),
                ("Emitter04", 90061, MonsterType.定點怪_被動, new Vector3(3, 0, 44), 0f),
                ("Emitter05", 90061, MonsterType.仇恨定點巡邏怪_主動, new Vector3(-3, 0, 44), 0f),
                ("Emitter06", 90061, MonsterType.定點怪_被動, new Vector3(3, 0, 42), 0f),
                ("Emitter07", 90061, MonsterType.仇恨定點巡邏怪_主動, new Vector3(-3, 0, 42), 0f),
            },
        };

        /// <summary>The scenes whose boss nothing but the hero's entering the arena summons.</summary>
        static readonly string[] ArenaBosses = { "scene01", "scene06" };

        public static void Create(string scene, StageManagerControl stage)
        {
            Transform s = stage.transform;
            MonsterEmitter previous = s.Find("Emitter01").GetComponent<MonsterEmitter>();
            foreach (var e in Roads[scene])
            {
                // An emitter whose area spans the road comes when the hero enters it; the others come only by the chain.
                bool chained = e.area == 0;
                MonsterEmitter emitter = StageScene.Emitter(e.name, s, e.pos, e.monster, e.type, chained);
                if (chained)
                {
                    previous.m_SummonEmitters = new[] { emitter };
                }
                else
                {
                    emitter.GetComponent<BoxCollider>().size = new Vector3(20, 4, e.area);
                }
                previous = emitter;
            }

            s.Find("EventTriggers/BossZone").localPosition = new Vector3(0, 0, 52);
            s.Find("EventTriggers/BossZone").GetComponent<BoxCollider>().size = new Vector3(20, 4, 4);

            if (Array.IndexOf(ArenaBosses, scene) >= 0)
            {
                // The arena, from where the intro leaves the hero (m_trNearBossPos, z 55) to beyond the boss.
                Set(stage.m_BossEmitter, "isSummonByTrigger", false);
                stage.m_BossEmitter.GetComponent<BoxCollider>().size = new Vector3(20, 4, 32);
            }
        }
    }
}
