// The rest of the effects: the UI click sound, the hero's hit flash and rage effect, the
// menu's and HUD's tweens, and the self-running effect components.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EffectsRestTests
    {
        internal static bool Playing(string prefab)
        {
            return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.name.StartsWith(prefab + "(", StringComparison.Ordinal));
        }

        // UIButtonSound: a chapter button on the map and the HUD's setting button play the UI
        // click from the sound pool, and the copy goes back when the clip ends.
        [Fact]
        public void UIButtonsPlayTheClickFromTheSoundPool()
        {
            EffectsTests.BootToMenu();
            World.Click("BtnChapter1");
            Assert.True(Playing("AudioUI001"));
            World.Wait(0.6f);
            World.Click("BtnLoadStage");
            World.Loaded();
            World.Click("BtnClickToStart");
            World.Wait(1.2f);
            Assert.False(Playing("AudioUI001"));
            World.Click("BtnOpenSetting");
            Assert.True(Playing("AudioUI001"));
        }

        // Flash and the rage effect (ActiveParticle) on the hero's model: a trap's hit flashes
        // the body to the hit colour and back in 0.2 s; a second hit inside the flash does not
        // restart it, a later one flashes again. Rage plays its particles; when it
        // ends they stop and the effect hides after its fade time.
        [Fact]
        public void TheHeroFlashesOnAHitAndShowsItsRageEffect()
        {
            GameManagerControl gm = EffectsTests.BootToStage();
            CharacterControl hero = (CharacterControl)gm.m_CharacterManager.player;
            Trap trap = GameObject.Find("Trap01").GetComponent<Trap>();
            Renderer body = hero.GetComponentInChildren<SkinnedMeshRenderer>();
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            Func<float> flash = () =>
            {
                body.GetPropertyBlock(block);
                return block.GetColor("_Color").r;
            };
            World.Wait(2);
            int hp = hero.CharacterStatus.fightAbi.hp;
            hero.transform.position = new Vector3(8, 0, 12);
            for (int i = 0; i < 60 && hero.CharacterStatus.fightAbi.hp == hp; i++)
            {
                World.Wait(Host.Commands.Frame);
            }
            Assert.True(hero.CharacterStatus.fightAbi.hp < hp);
            hero.transform.position = Vector3.zero;
            World.Wait(Host.Commands.Frame * 2);
            float rising = flash();
            Assert.InRange(rising, 0.2f, 0.7f);
            hero.OnHit(trap);
            World.Wait(Host.Commands.Frame);
            Assert.True(flash() > rising);
            World.Wait(0.2f);
            Assert.Equal(0f, flash());
            hero.OnHit(trap);
            World.Wait(Host.Commands.Frame * 3);
            Assert.Equal(0.85f, flash(), 2);

            ParticleSystem rage = hero.transform.Find("FX_SpMode/Particle").GetComponent<ParticleSystem>();
            gm.m_CharacterManager.OnUseSuperMode();
            Assert.True(rage.isPlaying);
            World.Wait(8.2f);
            Assert.False(rage.isPlaying);
            Assert.True(rage.transform.parent.gameObject.activeSelf);
            World.Wait(1f);
            Assert.False(rage.transform.parent.gameObject.activeSelf);
        }

        // ActiveParticle switched on again within its switch-off fade: the old turn-off neither
        // hides the effect nor dims its light after the fade time.
        [Fact]
        public void AnEffectSwitchedOnAgainWithinItsFadeStaysOnAndLit()
        {
            World.Reset();
            GameObject fx = new GameObject("FX_Test");
            Light light = Host.Build.Add<Light>("Light", fx.transform);
            light.intensity = 2f;
            ParticleSystem particle = Host.Build.Add<ParticleSystem>("Particle", fx.transform);
            ActiveParticle ap = fx.AddComponent<ActiveParticle>();
            ap.SetActive(true);
            World.Wait(0.5f);
            ap.SetActive(false);
            World.Wait(0.5f);
            ap.SetActive(true);
            World.Wait(0.8f);
            Assert.True(fx.activeSelf);
            Assert.True(particle.isPlaying);
            Assert.Equal(2f, light.intensity);
        }

        // A hit effect and an end effect made without the pool with DestroyTime 0 (never destroy)
        // stay: Hammer Strike's FX_106 on the enemy, and an FX_107 on Saltoo when it ends.
        [Fact]
        public void HitAndEndEffectsWithDestroyTime0Stay()
        {
            GameManagerControl gm = EffectsTests.BootToStage();
            GameObject hammer = Resources.Load<GameObject>("Weapon/Weapon_85001");
            hammer.GetComponent<WeaponValidEvent>().Parameter[1].DestroyTime = 0f;
            hammer.GetComponent<WeaponFinishedEvent>().Parameter = new[]
            {
                new FinishedEventParameter { Type = WeaponValidEventType.CreateParticle, ParticleName = "FX_107", FxPos = FXPosition.Hurt, UsePool = false },
            };
            gm.m_CharacterManager.player.transform.position = new Vector3(0, 0, 20.5f);
            World.Wait(0.5f);
            Host.Commands.Run("button Skill1", TextWriter.Null);
            World.Wait(0.7f);
            Assert.True(Host.Commands.Find("FX_106(Clone)") != null);
            World.Wait(2f);
            Assert.True(Host.Commands.Find("FX_106(Clone)") != null);
            Assert.True(Host.Commands.Find("FX_107(Clone)") != null);
        }

        // The tweens the menu and HUD run: on the map, a cleared chapter's encounter image
        // rests while an uncleared one blinks (AlphaTween); on the hero choice the OK button starts
        // pulsing (MyTweenScale) once a hero is picked.
        [Fact]
        public void TheStageInfoBlinksAndTheHeroChoiceOKButtonPulses()
        {
            World.ToMenu(120003);
            World.Wait(1);
            World.Click("BtnChapter1");
            CanvasGroup encounter = GameObject.Find("EncountersColor").GetComponent<CanvasGroup>();
            World.Wait(1);
            Assert.Equal(1f, encounter.alpha);
            World.Click("BtnCloseStageInfo");
            World.Click("BtnChapter3");
            float low = 1f, high = 0f;
            for (int i = 0; i < 70; i++)
            {
                World.Wait(Host.Commands.Frame);
                low = Math.Min(low, encounter.alpha);
                high = Math.Max(high, encounter.alpha);
            }
            Assert.InRange(low, 0.3f, 0.35f);
            Assert.InRange(high, 0.95f, 1f);

            // As World.ToStage: chapter 3's load button also asks for its required items.
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnLoadScene(120003, false);
            World.Loaded();
            Transform ok = GameObject.Find("StartRoleOKBtn").transform;
            World.Wait(0.5f);
            Assert.Equal(Vector3.one, ok.localScale);
            World.Click("StartRoleSaltoo");
            low = 2f;
            high = 0f;
            for (int i = 0; i < 40; i++)
            {
                World.Wait(Host.Commands.Frame);
                low = Math.Min(low, ok.localScale.x);
                high = Math.Max(high, ok.localScale.x);
            }
            Assert.InRange(low, 1f, 1.01f);
            Assert.InRange(high, 1.09f, 1.1f);
        }

        // Rules of the self-running prop and effect components: Rotate turns 72 degrees a second
        // per speed unit (isGoRight the other way); Spinner turns its degrees per second;
        // DisableGameObjectTimed hides the object after its time and counts again when re-enabled;
        // MyTweenPosition swings between its two points and, once, hides after `times` units.
        [Fact]
        public void PropComponentsTurnHideAndSwingOverGameTime()
        {
            World.Reset();
            GameObject root = new GameObject("Props");
            root.SetActive(false);
            Rotate rotate = Host.Build.Add<Rotate>("Rotate", root.transform);
            Host.Build.Set(rotate, "speed", 2.5f);
            Rotate right = Host.Build.Add<Rotate>("Right", root.transform);
            Host.Build.Set(right, "isGoRight", true);
            Host.Build.Set(right, "axis", Rotate.Axis.Z);
            Host.Build.Add<Spinner>("Spinner", root.transform).RotationPerSecond = new Vector3(0, 90, 0);
            DisableGameObjectTimed timed = Host.Build.Add<DisableGameObjectTimed>("Timed", root.transform);
            timed.isOpen = true;
            timed.DisableTime = 0.5f;
            MyTweenPosition swing = Host.Build.Add<MyTweenPosition>("Swing", root.transform);
            swing.isPingPong = swing.isOnce = true;
            swing.speed = 2f;
            Host.Build.Set(swing, "fromPos", new Vector3(0, 1, 0));
            Host.Build.Set(swing, "toPos", new Vector3(0, -1, 0));
            root.SetActive(true);

            World.Wait(0.4f);
            Assert.True(timed.gameObject.activeSelf);
            Assert.Equal(-1f + (1 + Mathf.Sin(0.8f)), swing.transform.localPosition.y, 3);
            World.Wait(0.6f);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 180, 0), rotate.transform.rotation) < 0.1f);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, -72), right.transform.rotation) < 0.1f);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), root.transform.Find("Spinner").rotation) < 0.1f);
            Assert.False(timed.gameObject.activeSelf);
            timed.gameObject.SetActive(true);
            World.Wait(0.4f);
            Assert.True(timed.gameObject.activeSelf);
            World.Wait(0.2f);
            Assert.False(timed.gameObject.activeSelf);
            Assert.True(swing.gameObject.activeSelf);
            World.Wait(1.1f);
            Assert.False(swing.gameObject.activeSelf);
        }

        // Rules of the one-way tweens (not ping-pong) on an object that starts active: the fade runs
        // from fromAlpha toward toAlpha from the first enable; a move or a scale along one axis
        // reaches its target and stays there.
        [Fact]
        public void OneWayTweensRunFromTheFirstEnableAndStopAtTheirTarget()
        {
            World.Reset();
            GameObject root = new GameObject("Tweens");
            root.SetActive(false);
            AlphaTween fade = Host.Build.Add<AlphaTween>("Fade", root.transform);
            fade.speed = 1f;
            Host.Build.Set(fade, "fromAlpha", 1f);
            Host.Build.Set(fade, "toAlpha", 0f);
            MyTweenPosition move = Host.Build.Add<MyTweenPosition>("Move", root.transform);
            move.speed = 1f;
            Host.Build.Set(move, "toPos", new Vector3(0, 0, 1));
            MyTweenScale grow = Host.Build.Add<MyTweenScale>("Grow", root.transform);
            grow.speed = 1f;
            Host.Build.Set(grow, "toSize", new Vector3(1.5f, 1, 1));
            root.SetActive(true);

            float near = 5 * Host.Commands.Frame;
            World.Wait(0.5f);
            Assert.InRange(fade.GetComponent<CanvasGroup>().alpha, 0.45f, 0.55f);
            World.Wait(1.5f);
            Assert.InRange(fade.GetComponent<CanvasGroup>().alpha, 0f, near);
            Assert.True(Vector3.Distance(new Vector3(0, 0, 1), move.transform.localPosition) < near);
            Assert.True(Vector3.Distance(new Vector3(1.5f, 1, 1), grow.transform.localScale) < near);
            Vector3 moved = move.transform.localPosition, grown = grow.transform.localScale;
            World.Wait(1);
            Assert.Equal(moved, move.transform.localPosition);
            Assert.Equal(grown, grow.transform.localScale);
        }
    }
}
