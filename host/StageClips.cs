// The heroes' animation clips and state machine graphs, and the boss camera's intro clip, as their
// asset files hold them: the states of the heroes' and Moon's animator controllers (what enters each,
// its tag, the idle state it returns to) with their clips' events, which AnimatorStates and the
// Animator stand-in play; the heroes' and Moon's PlayMaker graphs (which event leads to which state,
// and which of the character's methods that state calls), which the PlayMakerFSM stand-in runs; the
// boss camera's clip, whose last event ends the boss intro; scene06's boss talk drama's clip, whose
// last event ends the talk. No game logic lives here.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using State = Host.StageEnemies.State;

namespace Host
{
    public static class StageClips
    {
        /// <summary>
        /// A hero's model (registered prefab): its controller's states with their tags and attack
        /// events (the attack clips' blow at 0.4 s, the skill clips' at 0.5 s; OnCharacterAttack
        /// makes the weapon the attack or skill has set), and its graph.
        /// </summary>
        public static void Hero(GameObject hero)
        {
            Animator anim = hero.GetComponentInChildren<Animator>();
            foreach (State s in Controller(hero.name))
            {
                bool attack = s.Layer == 2;
                anim.SetStateTag(s.Name, attack ? "attack" : "stopMove");
                anim.AddStateEvent(s.Name, attack ? 0.4f : 0.5f, "OnCharacterAttack");
            }
            anim.gameObject.AddComponent<AnimatorStates>().Controller = hero.name;
            hero.GetComponent<PlayMakerFSM>().SetFsmTemplate(hero.name == "Moon" ? MoonGraph() : HeroGraph());
        }

        /// <summary>
        /// The clip states of a hero's controller (null for other controllers): Saltoo's and Shiya's
        /// combo attacks entered by ActionAttack's value and skills by their trigger; Moon's attack
        /// ("Attacking1") and his skill.
        /// </summary>
        public static List<State> Controller(string name)
        {
            if (name == "Moon")
            {
                return new List<State> { Clip("attack1", 2, "Attacking1"), Clip("skill01", 1, "Skill01") };
            }
            if (name != "Saltoo" && name != "Shiya")
            {
                return null;
            }
            List<State> states = new List<State>();
            for (int i = 1; i <= 3; i++)
            {
                states.Add(Clip("attack" + i, 2, "ActionAttack", i));
            }
            for (int i = 1; i <= 5; i++)
            {
                states.Add(Clip("skill0" + i, 1, "Skill0" + i));
            }
            return states;
        }

        static State Clip(string name, int layer, string when, int value = 0)
        {
            return new State { Name = name, Layer = layer, When = when, Value = value, Then = layer == 2 ? "AttackIdle" : "SkillIdle" };
        }

        /// <summary>
        /// The boss camera (inactive until the intro): its intro clip plays when it is shown; at its
        /// end (3 s) the clip's event hands back to the fight. Scene01's BossZone intro leaves the
        /// switch to the boss fight to this clip: it ends with OnResumeBossCamera
        /// (StageManagerControl.OnBossCameraAnimEvent: the boss camera, the boss's music, the boss
        /// shown); the other scenes' clips with OnBossAnimEvent.
        /// </summary>
        public static void BossCamera(GameObject camera, string scene)
        {
            camera.AddComponent<AnimEventFuctions>();
            Animator anim = camera.AddComponent<Animator>();
            anim.Play("BossIntro", 0);
            anim.AddStateEvent("BossIntro", 3f, scene == "scene01" ? "OnResumeBossCamera" : "OnBossAnimEvent");
        }

        /// <summary>
        /// A drama's animator (inactive until played): its clip plays when it is shown and ends (3 s)
        /// with DramaAnimatorEnd, which ends the stage's boss talk (StageManagerControl.OnDramaAnimatorEnd).
        /// </summary>
        public static void Drama(GameObject drama)
        {
            drama.AddComponent<AnimEventFuctions>();
            Animator anim = drama.AddComponent<Animator>();
            anim.Play("Drama", 0);
            anim.AddStateEvent("Drama", 3f, "DramaAnimatorEnd");
        }

        /// <summary>
        /// Saltoo's and Shiya's graph: "is hit" plays the hit (animHit) and, with "hp" at 0 or less,
        /// the death (animDie, OnDie); "RELIVE" plays the revival (animRelive).
        /// </summary>
        static FsmTemplate HeroGraph()
        {
            return Graph(
                State("Idle", new FsmTransition[0]),
                Hit(),
                State("Dead", new[] { Go("RELIVE", "Relive") }, Call("animDie"), Call("OnDie")),
                State("Relive", new[] { Go("FINISHED", "Idle") }, Call("animRelive")));
        }

        /// <summary>
        /// Moon's graph: his AI loop, idle a second, then OnRandomTimeInvokeAI ("go AI actions") and
        /// OnAIAction, which chooses "go idle", "go trace enemy" (OnTraceEnemyMove, half a second,
        /// then choose again) or "go attack" (OnAttackNearBy, a second, then idle); hit and death as
        /// the heroes'.
        /// </summary>
        static FsmTemplate MoonGraph()
        {
            return Graph(
                State("Idle", new[] { Go("FINISHED", "Ready") }, new Wait { time = 1f }),
                State("Ready", new[] { Go("go AI actions", "AI"), Go("FINISHED", "Idle") }, Call("OnRandomTimeInvokeAI")),
                State("AI", new[] { Go("go idle", "Idle"), Go("go trace enemy", "Trace"), Go("go attack", "Attack"), Go("FINISHED", "Idle") }, Call("OnAIAction")),
                State("Trace", new[] { Go("FINISHED", "AI") }, Call("OnTraceEnemyMove"), new Wait { time = 0.5f }),
                State("Attack", new[] { Go("FINISHED", "Idle") }, Call("OnAttackNearBy"), new Wait { time = 1f }),
                Hit(),
                State("Dead", new FsmTransition[0], Call("animDie"), Call("OnDie")));
        }

        /// <summary>The hit: animHit, then back to idle, or on to "Dead" when "hp" is 0 or less.</summary>
        static FsmState Hit()
        {
            return State("Hit", new[] { Go("die", "Dead"), Go("FINISHED", "Idle") }, Call("animHit"),
                new FloatCompare { float1 = "hp", float2 = 0f, equal = "die", lessThan = "die" });
        }

        /// <summary>A graph starting in its first state; "is hit" leads to "Hit" from any state.</summary>
        static FsmTemplate Graph(params FsmState[] states)
        {
            FsmTemplate graph = ScriptableObject.CreateInstance<FsmTemplate>();
            graph.StartState = states[0].Name;
            graph.States = states;
            graph.GlobalTransitions = new[] { Go("is hit", "Hit") };
            return graph;
        }

        static FsmState State(string name, FsmTransition[] transitions, params FsmStateAction[] actions)
        {
            return new FsmState { Name = name, Transitions = transitions, Actions = actions };
        }

        static FsmTransition Go(string eventName, string toState)
        {
            return new FsmTransition { EventName = eventName, ToState = toState };
        }

        static CallMethod Call(string method)
        {
            return new CallMethod { methodName = method };
        }
    }
}
