// System menu, settings, language, sound, effects and pools, book and showcase.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EffectsTests
    {
        /// <summary>A returning guest (opening seen) on the chapter map.</summary>
        internal static void BootToMenu()
        {
            World.Reset();
            // The labels of earlier tests were never destroyed (Engine.Reset sends no OnDestroy).
            MyLocalization.m_localizeUI.Clear();
            PlayerSaveData.s_PlayerData.IsOpening = true;
            Host.Scenes.Start(World.Server.Url);
            World.Wait(2);
            World.Click("BtnGuest");
            for (int i = 0; i < 100 && !World.Shown("BtnChapter1"); i++)
            {
                World.Wait(0.2f);
            }
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            World.Wait(2);
        }

        /// <summary>From the chapter map into chapter 1, past its start page.</summary>
        internal static GameManagerControl BootToStage()
        {
            BootToMenu();
            World.Click("BtnChapter1");
            World.Wait(0.6f);
            World.Click("BtnLoadStage");
            for (int i = 0; i < 400 && !PlayerSaveData.s_PlayerData.InGame; i++)
            {
                World.Wait(Host.Commands.Frame);
            }
            World.Click("BtnClickToStart");
            World.Wait(1);
            return MyGameEventManager.s_MyGameEventManager.m_GameManagerControl;
        }

        static MyPoolSoundManage Sound
        {
            get { return MyPoolSoundManage.m_MyPoolSoundManage; }
        }

        /// <summary>Runs the frames with the log captured; returns what was written.</summary>
        internal static string Logged(Action run)
        {
            TextWriter old = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                run();
            }
            finally
            {
                Console.SetOut(old);
            }
            return log.ToString();
        }

        // The menu's music fades in from the pooled AudioSource prefab; a button sound plays
        // once per cooldown and its copy goes back to the pool when the clip ends.
        [Fact]
        public void TheMenuMusicFadesInAndAButtonSoundPlaysFromThePool()
        {
            BootToMenu();
            AudioSource music = Find("Destiny_Menu_BGM");
            Assert.True(music.isPlaying);
            Assert.Equal(0.25f, music.volume, 3);

            AudioSource click = Sound.OnPlayEffectSound(MyEffectSound.AudioUI001);
            Assert.True(click.isPlaying);
            World.Wait(1.2f);
            Assert.False(click.gameObject.activeSelf);
            Assert.Same(click, Sound.OnPlayEffectSound(MyEffectSound.AudioUI001));
        }

        // EnemyAudioBehaviour (its hooks called as an animator would, here on the hero's, as
        // the emitter's enemy still waits inactive): each sound plays once as the state passes
        // its delay, under the animated object when IsParent is set.
        [Fact]
        public void EnemyAudioBehaviourPlaysItsSoundsInOrderUnderTheAnimatedObject()
        {
            GameManagerControl gm = BootToStage();
            Animator anim = gm.m_CharacterManager.player.GetComponentInChildren<Animator>();
            EnemyAudioBehaviour audio = ScriptableObject.CreateInstance<EnemyAudioBehaviour>();
            audio.AudioParameter = new[]
            {
                new AudioBehaviourParameter { DelayTimer = 0.2f, IsParent = true, AudioName = "Audio003" },
                new AudioBehaviourParameter { DelayTimer = 0.5f, AudioName = "Audio004" },
            };
            anim.Play("Attack01", 0, 0f);
            World.Wait(0.3f);
            for (int i = 0; i < 3; i++)
            {
                audio.OnStateUpdate(anim, anim.GetCurrentAnimatorStateInfo(0), 0);
            }
            Assert.Same(anim.transform, Find("Audio003").transform.parent);
            Assert.Null(Find("Audio004"));
            World.Wait(0.3f);
            audio.OnStateUpdate(anim, anim.GetCurrentAnimatorStateInfo(0), 0);
            Assert.NotNull(Find("Audio004"));
        }

        // CameraFollow on the stage: follows the hero at its offset; a shake moves the camera's
        // child for its time, then clears it and puts the child back where it was.
        [Fact]
        public void StageCameraFollowsTheHeroAndShakes()
        {
            GameManagerControl gm = BootToStage();
            CameraFollow cam = gm.m_StageManager.m_camera;
            Transform hero = gm.m_CharacterManager.player.transform;
            Assert.Same(hero, cam.target);
            Vector3 offset = cam.transform.position - hero.position;
            hero.position += new Vector3(5, 0, 0);
            World.Wait(3);
            Assert.True(Vector3.Distance(hero.position + offset, cam.transform.position) < 0.1f);

            Transform shake = cam.transform.GetChild(0);
            Vector3 rest = shake.localPosition;
            cam.OnShakeCamera(new Vector3(0.5f, 0.5f, 0), 0.2f);
            Assert.NotEqual(Vector3.zero, cam.ShakeOffset);
            World.Wait(Host.Commands.Frame);
            Assert.NotEqual(rest, shake.localPosition);
            Assert.DoesNotContain("Exception", Logged(() => World.Wait(0.5f)));
            Assert.Equal(Vector3.zero, cam.ShakeOffset);
            Assert.True(Vector3.Distance(rest, shake.localPosition) < 1e-4f);
        }

        // Rules of the effect sounds: a name is dropped while its cooldown runs, other names play,
        // Audio205 under a parent skips the cooldown, None plays nothing.
        [Fact]
        public void EffectSoundsKeepAPerNameCooldown()
        {
            World.Boot();
            World.Wait(0.5f);
            Assert.NotNull(Sound.OnPlayEffectSound(MyEffectSound.Audio001));
            Assert.Null(Sound.OnPlayEffectSound(MyEffectSound.Audio001));
            Assert.NotNull(Sound.OnPlayEffectSound(MyEffectSound.Audio002));
            Assert.Null(Sound.OnPlayEffectSound(MyEffectSound.None));
            Transform parent = new GameObject("Emitter").transform;
            Assert.NotNull(Sound.OnPlayEffectSound(MyEffectSound.Audio205, parent));
            Assert.NotNull(Sound.OnPlayEffectSound(MyEffectSound.Audio205, parent));
            World.Wait(0.2f);
            Assert.Null(Sound.OnPlayEffectSound(MyEffectSound.Audio001));
            World.Wait(0.15f);
            Assert.NotNull(Sound.OnPlayEffectSound(MyEffectSound.Audio001));
        }

        // Rules of the music: fade in over FadeTime to the music volume, a track played over a
        // remembered one fades out in half the time and goes back to the pool, and stopping
        // returns to the remembered track; two quick stops neither cut the newer track nor throw.
        [Fact]
        public void MusicFadesInAndOutAndReturnsToTheRememberedTrack()
        {
            World.Boot();
            World.Wait(0.5f);
            AudioSource main = Sound.OnPlayBMGSound(MyBGM.Destiny_Main_BGM);
            Assert.Equal(0f, main.volume);
            World.Wait(1f);
            Assert.InRange(main.volume, 0.1f, 0.15f);
            World.Wait(1.1f);
            Assert.Equal(0.25f, main.volume, 3);

            AudioSource menu = Sound.OnPlayBMGSound(MyBGM.Destiny_Menu_BGM, true);
            World.Wait(0.5f);
            Assert.InRange(main.volume, 0.1f, 0.15f);
            World.Wait(0.6f);
            Assert.False(main.gameObject.activeSelf);
            Assert.True(menu.isPlaying);

            Sound.OnStopBGM(true);
            AudioSource back = Find("Destiny_Main_BGM");
            Assert.True(back.isPlaying);
            World.Wait(1.1f);
            Assert.False(menu.gameObject.activeSelf);

            // Over a track still fading: play and stop again within the fade.
            AudioSource menu2 = Sound.OnPlayBMGSound(MyBGM.Destiny_Menu_BGM, true);
            World.Wait(0.3f);
            string log = Logged(() =>
            {
                Sound.OnStopBGM(true);
                World.Wait(0.8f);
                Assert.True(menu2.isPlaying);
                World.Wait(0.5f);
            });
            Assert.False(menu2.gameObject.activeSelf);
            Assert.DoesNotContain("Exception", log);
            Assert.True(Find("Destiny_Main_BGM").isPlaying);
        }

        // The HUD's setting button opens the system menu paused, and it stays open past its
        // first frame; mute, the log toggle, the language switch (texts before and after), the
        // clause pages' links, close to resume, and back to the menu through the confirm.
        [Fact]
        public void TheSystemMenuOpensPausedAndAppliesItsSettings()
        {
            GameManagerControl gm = BootToStage();
            PlayerSaveData.s_PlayerData.IsChineseVer = true;
            World.Click("BtnOpenSetting");
            World.Wait(0.1f);
            Assert.True(World.Shown("BtnLanguage"));
            Assert.False(gm.IsGameActive());

            World.Click("SoundToggle");
            Assert.Equal(0f, AudioListener.volume);
            Assert.True(PlayerSaveData.s_PlayerData.IsMute);
            World.Click("LogToggle");
            Assert.True(MyGameEventManager.s_MyGameEventManager.m_Reporter.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("IsShowLog"));

            World.Click("BtnIntro");
            Text title = GameObject.Find("Title").GetComponent<Text>();
            Assert.Equal("About", title.text);
            World.Click("BtnReturn");
            World.Click("BtnLanguage");
            World.Click("Lang1");
            Assert.Equal("TraditionalChinese", PlayerSaveData.s_PlayerData.Language);
            World.Click("BtnReturn");
            World.Click("BtnIntro");
            Assert.Equal("關於", title.text);

            World.Click("BtnClause");
            Assert.Contains("OpenURL(http://www.south-publisher.example/terms_of_service.html)", Logged(() => World.Click("SiteButton")));
            World.Click("BtnPolicy");
            Assert.Contains("OpenURL(http://www.south-publisher.example/privacy_policy.html)", Logged(() => World.Click("SiteButton")));
            World.Click("BtnNotice");
            Assert.False(World.Shown("SiteButton"));
            World.Click("BtnBackClause");
            World.Click("BtnReturn");
            World.Click("BtnReturn");
            Assert.False(World.Shown("CanvasSystemUI"));
            Assert.True(gm.IsGameActive());

            World.Click("BtnOpenSetting");
            World.Click("BtnBackToMenu");
            World.Click("MsgOK");
            for (int i = 0; i < 100 && SceneManager.GetActiveScene().name != "Menu"; i++)
            {
                World.Wait(0.2f);
            }
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }

        // Rules of the language switch: SetLanguage saves the choice and refreshes every
        // registered LocalizeUI and listener; a key missing from the table shows as itself.
        [Fact]
        public void SetLanguageRefreshesEveryRegisteredLabelAndListener()
        {
            BootToMenu();
            World.Click("BtnChapter1");
            Text title = GameObject.Find("StageName").GetComponent<Text>();
            Assert.Equal("Chapter 1: The Forest Road", title.text);
            int heard = 0;
            Action listener = () => heard++;
            MyLocalization.m_ChangeLanguageListener.Add(listener);
            try
            {
                MyLocalization.SetLanguage(MyLanguage.TraditionalChinese);
                Assert.Equal("第1章：森林小徑", title.text);
                Assert.Equal("TraditionalChinese", PlayerSaveData.s_PlayerData.Language);
                Assert.Equal(1, heard);
                Assert.Equal("99999", MyLocalization.Get(99999));
                MyLocalization.SetLanguage(MyLanguage.English);
                Assert.Equal("Chapter 1: The Forest Road", title.text);
            }
            finally
            {
                MyLocalization.m_ChangeLanguageListener.Remove(listener);
            }
        }

        // The Esc quit dialog of SceneManagerControl: Esc asks, Cancel keeps playing, OK quits.
        [Fact]
        public void EscAsksBeforeTheGameQuits()
        {
            World.Boot();
            World.Wait(1);
            Host.Commands.Run("key Escape", TextWriter.Null);
            Assert.Equal("Quit the game?", World.MessageText());
            World.Click("MsgCancel");
            Assert.False(Application.isQuitRequested);
            Assert.False(World.Shown("MsgText"));
            Host.Commands.Run("key Escape", TextWriter.Null);
            World.Click("MsgOK");
            Assert.True(Application.isQuitRequested);
        }

        static MyPoolGameObjectManage Pool
        {
            get { return MyPoolGameObjectManage.s_MyPoolGameObjectManage; }
        }

        // The boot's pool preloads its entries; a damage number spawns with its text, a
        // particle effect plays through its ActiveParticle, and both go back after their time.
        [Fact]
        public void EffectsSpawnFromThePreloadedPoolAndGoBackAfterTheirTime()
        {
            World.Boot();
            World.Wait(4);
            Transform number = Pool.OnCreateGameObject(MyPoolGameObjectManage.DamageShow);
            number.GetComponent<DamageShowUI>().StartDamageShow(120, Vector3.zero, Quaternion.identity, 0);
            Assert.True(World.Shown("DamageText"));
            Assert.Equal("120", GameObject.Find("DamageText").GetComponent<Text>().text);

            Transform fx = Pool.OnCreateGameObjectForName("FX_2021", null);
            ActiveParticle ap = fx.GetComponent<ActiveParticle>();
            ap.SetActive(true);
            Assert.True(fx.GetComponentInChildren<ParticleSystem>().isPlaying);
            World.Wait(1.2f);
            Assert.False(fx.gameObject.activeSelf);
            Assert.Same(Pool.transform, fx.parent.parent);
            World.Wait(0.6f);
            Assert.False(number.gameObject.activeSelf);
            Assert.Same(number, Pool.OnCreateGameObject(MyPoolGameObjectManage.DamageShow));
        }

        // Rules of the effect pool: an entry with no time stays out until its MyPoolDestoryObj
        // returns it, also when the copy is reused; 50 copies at most; an unknown name gives
        // null; after OnCloseAll nothing spawns and copies under other parents come back.
        [Fact]
        public void PoolSpawnsDespawnsAndKeepsItsLimits()
        {
            World.Boot();
            Transform early = Pool.OnCreateGameObjectForName("FX_2113", null);
            Assert.NotNull(early);
            World.Wait(1.2f);
            Assert.False(early.gameObject.activeSelf);
            Transform again = Pool.OnCreateGameObjectForName("FX_2113", null);
            Assert.Same(early, again);
            World.Wait(1.2f);
            Assert.False(again.gameObject.activeSelf);

            Assert.Null(Pool.OnCreateGameObjectForName("NoSuchFX", null));

            Transform parent = new GameObject("Holder").transform;
            for (int i = 0; i < 50; i++)
            {
                Assert.NotNull(Pool.OnCreateGameObject(MyPoolGameObjectManage.FX2062, parent));
            }
            Assert.Null(Pool.OnCreateGameObject(MyPoolGameObjectManage.FX2062, parent));

            Pool.OnCloseAll();
            Assert.Equal(0, parent.childCount);
            Assert.Null(Pool.OnCreateGameObject(MyPoolGameObjectManage.FX2062));
            Pool.PoolEnabled = true;
            Assert.NotNull(Pool.OnCreateGameObject(MyPoolGameObjectManage.FX2062));
        }

        /// <summary>The playing source whose object's name starts with the prefab name, or null.</summary>
        static AudioSource Find(string prefab)
        {
            foreach (AudioSource s in UnityEngine.Object.FindObjectsOfType<AudioSource>())
            {
                if (s.isPlaying && s.gameObject.name.StartsWith(prefab + "(", StringComparison.Ordinal))
                {
                    return s;
                }
            }
            return null;
        }
    }
}
