// The enemies' and traps' inner parts, as their prefab files hold them: the buff template and the
// buff strip under the head canvas, the boss's special-ability effects, the placed trap with its
// model, and the animator controllers' states with their state machine behaviours (inspector
// values as the controllers would set them). AnimatorStates is the engine's part of an animator
// controller: it enters the state a trigger names, advances it and calls the behaviours'
// OnStateEnter/Update/Exit, as Unity's Animator does; no game logic lives here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class StageEnemies
    {
        /// <summary>The boss's special ability (Skill02 effects kept on for ValidTime, then CD).</summary>
        public const int SpAbilitySkill = 80007;

        /// <summary>An enemy model's parts beyond the body: buffs, buff strip, special effects, controller.</summary>
        public static void Model(EnemyControl e)
        {
            if (e is Trap trap)
            {
                trap.abilityID = 90090;
                trap.m_thisModel = e.m_MecAnimator.gameObject;
                Set(e.m_BuffContinue, "m_buffItem", BuffTemplate(e.name));
                return;
            }
            Buffs(e.m_BuffContinue, e.m_canvas.transform);
            AnimEventFuctions events = e.m_MecAnimator.GetComponent<AnimEventFuctions>();
            StageScene.Refs(events, "m_gSpAbilityFX1", "m_gSpAbilityFX2", "m_gSpAbilityFX3", "m_gSpAbilityFX4");
            bool boss = e.name.StartsWith("Boss");
            if (boss)
            {
                events.m_SpAbilitySkillID = SpAbilitySkill;
                Obj("SkillFX", events.transform).SetActive(false);
            }
            events.gameObject.AddComponent<AnimatorStates>().Controller = boss ? "Boss" : "Enemy";
        }

        /// <summary>A buff holder's item template and, under the given parent, the buff strip that shows them.</summary>
        public static void Buffs(BuffContinue buff, Transform stripParent)
        {
            string owner = buff.transform.parent.name;
            Set(buff, "m_buffItem", BuffTemplate(owner));

            BuffControlUI strip = Add<BuffControlUI>("BuffStrip", stripParent);
            strip.m_thisRT = strip.gameObject.AddComponent<RectTransform>();
            GameObject label = new GameObject("BuffItemUI");
            Resources.RegisterPrefab("Host/BuffItemUI/" + owner, label);
            strip.m_buffItemUI = label.AddComponent<BuffItemUI>();
            strip.m_buffItemUI.m_buffType = Label("BuffType", label.transform);
        }

        /// <summary>The traps placed on a stage: a spike trap beside scene01's path.</summary>
        public static void Traps(string scene, Transform parent)
        {
            if (scene != "scene01")
            {
                return;
            }
            GameObject go = Obj("Trap01", parent, "Trap");
            go.transform.localPosition = new Vector3(8, 0, 12);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(3, 2, 3);
            box.isTrigger = true;
            Trap trap = go.AddComponent<Trap>();
            trap.abilityID = 90090;
            trap.isAnimAttack = true;
            trap.Delay = 2f;
            trap.m_BuffContinue = Add<BuffContinue>("Buff", go.transform);
            Set(trap.m_BuffContinue, "m_buffItem", BuffTemplate("Placed" + go.name));
            trap.m_thisModel = Obj("Model", go.transform);
            trap.m_thisModel.AddComponent<Animator>();
            trap.m_MecAnimator = trap.m_thisModel.AddComponent<EnemyMecanimControl>();
            trap.m_thisModel.AddComponent<AnimatorStates>().Controller = "Trap";
        }

        /// <summary>The "enemies" command: where the hero and the enemies on the stage stand, their HP, state, target and buffs.</summary>
        public static void Print(System.IO.TextWriter output)
        {
            foreach (CharacterControl c in UnityEngine.Object.FindObjectsOfType<CharacterControl>())
            {
                if (c.CharacterStatus != null)
                {
                    output.WriteLine("  hero " + c.name + " at " + Where(c.transform) + " hp " + c.CharacterStatus.fightAbi.hp + "/" + c.CharacterStatus.fightAbi.max_hp + Buffs(c.m_BuffContinue));
                }
            }
            foreach (EnemyControl e in UnityEngine.Object.FindObjectsOfType<EnemyControl>())
            {
                if (e.EnemyStatus == null)
                {
                    continue;
                }
                string state = e.GetAISys == null ? "" : " " + e.GetAISys.m_NowState + (e.GetAISys.GetAttackObject != null ? " -> " + e.GetAISys.GetAttackObject.name : "");
                output.WriteLine("  " + e.tag.ToLowerInvariant() + " " + e.name + " (" + e.EnemyStatus.nickname + ") at " + Where(e.transform) + " hp " + e.EnemyStatus.fightAbi.hp + "/" + e.EnemyStatus.fightAbi.max_hp + state + Buffs(e.m_BuffContinue));
            }
        }

        static string Where(Transform t)
        {
            return "(" + t.position.x.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + ", " + t.position.z.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + ")";
        }

        static string Buffs(BuffContinue buff)
        {
            return buff.BuffItemList.Count == 0 ? "" : " buffs " + string.Join(",", buff.BuffItemList.Select(b => b.buffType));
        }

        static BuffItem BuffTemplate(string owner)
        {
            GameObject item = new GameObject("BuffItem");
            Resources.RegisterPrefab("Host/BuffItem/" + owner, item);
            return item.AddComponent<BuffItem>();
        }

        /// <summary>One state of a controller: its name (the trigger that enters it), layer and behaviours.</summary>
        public class State
        {
            public string Name;
            public int Layer;
            /// <summary>A looping state's bool: it stays while the bool holds; others last one second.</summary>
            public string While;
            public StateMachineBehaviour[] Behaviours = new StateMachineBehaviour[0];
            /// <summary>The parameter that enters it when not the trigger of its name: a trigger, or an int at Value.</summary>
            public string When;
            public int Value;
            /// <summary>The layer's state once it ends (none when null).</summary>
            public string Then;
        }

        /// <summary>The states of the named controller, with new behaviour instances (one set per Animator, as Unity makes them).</summary>
        public static List<State> Controller(string name)
        {
            List<State> states = new List<State>();
            if (name == "Trap")
            {
                TrapAttackBehaviour attack = ScriptableObject.CreateInstance<TrapAttackBehaviour>();
                attack.Parameter = new[]
                {
                    new TrapAttackBehaviourParameter { Type = MultiAttackTriggerType.WeaponCreate, TriggerTimer = 0.3f },
                    new TrapAttackBehaviourParameter { Type = MultiAttackTriggerType.WeaponStart, TriggerTimer = 0.5f },
                };
                states.Add(new State { Name = "Attack", Layer = 0, Behaviours = new StateMachineBehaviour[] { attack } });
                return states;
            }
            states.Add(new State { Name = "Walk", Layer = 0, While = "IsWalk", Behaviours = new StateMachineBehaviour[] { Move() } });
            states.Add(new State { Name = "Run", Layer = 0, While = "IsRun", Behaviours = new StateMachineBehaviour[] { Move() } });
            states.Add(new State { Name = "Attack01", Layer = 2, Behaviours = new StateMachineBehaviour[] { Attack(animType.Attack01, 0.4f), Audio("Audio001") } });
            states.Add(new State { Name = "Attack02", Layer = 2, Behaviours = new StateMachineBehaviour[] { Attack(animType.Attack02, 0.4f), Audio("Audio001_2") } });
            states.Add(new State { Name = "Skill01", Layer = 1, Behaviours = new StateMachineBehaviour[] { Attack(animType.Skill01, 0.5f), Particle(animType.Skill01) } });
            states.Add(new State { Name = "Hit", Layer = 3, Behaviours = new StateMachineBehaviour[] { ScriptableObject.CreateInstance<EnemyHitBehaviour>() } });
            SetAlphaBehaviour fade = ScriptableObject.CreateInstance<SetAlphaBehaviour>();
            fade.Parameter = new[] { new SetAlphaBehaviourParameter { effect = AlphaEffect.FadeOut, DelayTimer = 0.5f, Time = 1f } };
            states.Add(new State { Name = "Die", Layer = 0, Behaviours = new StateMachineBehaviour[] { fade } });
            if (name == "Boss")
            {
                EnemyMultiAttackBehaviour multi = ScriptableObject.CreateInstance<EnemyMultiAttackBehaviour>();
                multi.Parameter = new[]
                {
                    new MultiAttackBehaviourParameter { TheAnimType = animType.Skill02, Type = MultiAttackTriggerType.NormalStart, TriggerTimer = 0.2f },
                    new MultiAttackBehaviourParameter { TheAnimType = animType.Skill02, Type = MultiAttackTriggerType.WeaponStart, TriggerTimer = 0.5f, IsFacing = true },
                };
                EnemyCameraShakeBehaviour shake = ScriptableObject.CreateInstance<EnemyCameraShakeBehaviour>();
                shake.ShakeParameter = new[] { new CameraShakeBehaviourParameter { Amount = new Vector3(0.2f, 0.2f, 0.2f), time = 0.5f, DelayTimer = 0.5f } };
                SetActiveBehaviour show = ScriptableObject.CreateInstance<SetActiveBehaviour>();
                show.Parameter = new[]
                {
                    new SetActiveBehaviourParameter { DelayTimer = 0.1f, IsActive = true, Name = "SkillFX" },
                    new SetActiveBehaviourParameter { DelayTimer = 0.9f, IsActive = false, Name = "SkillFX" },
                };
                states.Add(new State { Name = "Skill02", Layer = 1, Behaviours = new StateMachineBehaviour[] { multi, shake, show } });
            }
            return states;
        }

        static EnemyMoveBehaviour Move()
        {
            EnemyMoveBehaviour move = ScriptableObject.CreateInstance<EnemyMoveBehaviour>();
            move.Paramater = new EnemyMoveBehaviourParameter[0];
            return move;
        }

        static EnemyAttackBehaviour Attack(animType type, float delay)
        {
            EnemyAttackBehaviour attack = ScriptableObject.CreateInstance<EnemyAttackBehaviour>();
            attack.TheAnimType = type;
            attack.DelayTimer = delay;
            return attack;
        }

        static EnemyAudioBehaviour Audio(string sound)
        {
            EnemyAudioBehaviour audio = ScriptableObject.CreateInstance<EnemyAudioBehaviour>();
            audio.AudioParameter = new[] { new AudioBehaviourParameter { DelayTimer = 0.3f, AudioName = sound } };
            return audio;
        }

        static EnemyParticleBehaviour Particle(animType type)
        {
            EnemyParticleBehaviour particle = ScriptableObject.CreateInstance<EnemyParticleBehaviour>();
            particle.ParParameter = new[] { new ParticleBehaviourParameter { ParticleName = "FX_2024", FxPos = FXPosition.Weapon, DelayTimer = 0.5f, UsePool = true, TheAnimType = type } };
            return particle;
        }
    }

    /// <summary>
    /// The engine's part of an animator controller with no transitions of its own: a trigger the
    /// game sets enters the state of that name (or the state it or an int's value enters) on its
    /// layer (leaving the layer's previous state); a state lasts one second of animator time, a
    /// looping one while its bool holds, then the layer is in its idle state, if any; each frame
    /// the current states' behaviours get OnStateUpdate with the state's normalized time.
    /// </summary>
    public class AnimatorStates : MonoBehaviour
    {
        public string Controller;

        Animator m_Anim;
        List<StageEnemies.State> m_States;
        readonly Dictionary<int, StageEnemies.State> m_Current = new Dictionary<int, StageEnemies.State>();

        void Awake()
        {
            m_Anim = GetComponent<Animator>();
            m_States = StageClips.Controller(Controller) ?? StageEnemies.Controller(Controller);
        }

        void LateUpdate()
        {
            if (!m_Anim.isActiveAndEnabled)
            {
                return;
            }
            foreach (StageEnemies.State s in m_States)
            {
                string p = s.When ?? s.Name;
                if (s.Value == 0 && m_Anim.GetBool(p))
                {
                    m_Anim.ResetTrigger(p);
                    Enter(s);
                }
                else if (s.Value != 0 && m_Anim.GetInteger(p) == s.Value && !m_Current.ContainsValue(s))
                {
                    Enter(s);
                }
            }
            foreach (StageEnemies.State s in m_Current.Values.ToList())
            {
                AnimatorStateInfo info = m_Anim.GetCurrentAnimatorStateInfo(s.Layer);
                if (s.While != null ? !m_Anim.GetBool(s.While) : info.normalizedTime >= 1f)
                {
                    Exit(s);
                    continue;
                }
                foreach (StateMachineBehaviour b in s.Behaviours)
                {
                    b.OnStateUpdate(m_Anim, info, s.Layer);
                }
            }
        }

        /// <summary>A death stops the controller: the state left plays out no further; a layer with an idle state is back in it.</summary>
        void OnDisable()
        {
            foreach (StageEnemies.State s in m_Current.Values.Where(s => s.Then != null))
            {
                m_Anim.Play(s.Then, s.Layer, 0f);
            }
            m_Current.Clear();
        }

        void Enter(StageEnemies.State s)
        {
            StageEnemies.State old;
            if (m_Current.TryGetValue(s.Layer, out old))
            {
                Exit(old);
            }
            m_Anim.Play(s.Name, s.Layer, 0f);
            m_Current[s.Layer] = s;
            AnimatorStateInfo info = m_Anim.GetCurrentAnimatorStateInfo(s.Layer);
            foreach (StateMachineBehaviour b in s.Behaviours)
            {
                b.OnStateEnter(m_Anim, info, s.Layer);
            }
        }

        void Exit(StageEnemies.State s)
        {
            m_Current.Remove(s.Layer);
            AnimatorStateInfo info = m_Anim.GetCurrentAnimatorStateInfo(s.Layer);
            m_Anim.Play(s.Then, s.Layer, 0f);
            foreach (StateMachineBehaviour b in s.Behaviours)
            {
                b.OnStateExit(m_Anim, info, s.Layer);
            }
        }
    }
}
