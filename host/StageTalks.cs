// The talk pieces and level-event zones of a stage, as the host builds them: the story card's
// flowchart (blocks "Start<chapter>" and "Skip", the say dialog and skip button), the bubble talk
// UIs and the portrait talk UI of MyFungusManager, the heroes' fire-time lights, and the trigger
// zones (MyGameEventTirgger, MyFunctionTrigger, FogControl, LightControl, FallControl,
// TriggerDelay, CreateBuff) in the managers prefab (they refer to its objects), in rows to the left
// of and behind the stage's start, off the main path, but for the trial end and Shiya's arrival
// across it.
using System;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class StageTalks
    {
        /// <summary>The story cards' lines (the flowchart's Say commands), per chapter.</summary>
        static readonly string[][] Cards =
        {
            new[] { "Chapter One: The Forest Road", "Goblins hold the forest road. Saltoo the smith takes up his hammer and sets out with his dog Moon." },
            new[] { "Chapter Two: The Old Bridge", "Bandits watch the old bridge. A girl with a bow waits on the other side." },
            new[] { "Chapter Three: The Burning Hall", "The hall is burning. Somewhere inside lies the crystal." },
            new[] { "Chapter Four: Two Heroes", "Saltoo and Shiya stand together against the dark lord's general." },
            new[] { "Chapter Five: The Deep Pit", "The road goes down into the deep pit. One wrong step is a fall." },
            new[] { "Chapter Six: The Last Gate", "The last gate stands before them." },
        };

        /// <summary>The story card's flowchart and dialog, the bubble UIs and the portrait UI.</summary>
        public static void Talks(MyFungusManager talk)
        {
            talk.EnglishTextSpeed = 40f;
            talk.ChineseTextSpeed = 20f;
            talk.EnglishTextSize = 30;
            talk.ChineseTextSize = 34;

            // The story card: the say dialog with its text and the skip button live under the
            // flowchart, so they show only while a card plays.
            Transform chart = talk.m_flowchart.transform;
            talk.m_sayDialog.transform.SetParent(chart, false);
            talk.m_storyText.transform.SetParent(talk.m_sayDialog.transform, false);
            talk.m_writer.transform.SetParent(talk.m_sayDialog.transform, false);
            talk.m_sayDialog.StoryText = talk.m_storyText;
            talk.m_sayDialog.Writer = talk.m_writer;
            talk.m_sayDialog.gameObject.SetActive(false);
            talk.m_Skip.transform.SetParent(chart, false);
            talk.m_Skip.name = "BtnSkipStory";
            talk.m_Skip.AddComponent<Button>().onClick.AddListener(talk.SkipTalk);
            Label("Text", talk.m_Skip.transform, "Skip");
            for (int i = 0; i < Cards.Length; i++)
            {
                Block card = Block(chart, "Start" + (i + 1));
                foreach (string line in Cards[i])
                {
                    Say say = Add<Say>("Say", card.transform);
                    say.StoryText = line;
                    say.WaitSeconds = 2f;
                    card.CommandList.Add(say);
                }
                card.CommandList.Add(Call(card.transform, talk.CallUnloadAsset));
            }
            Block skip = Block(chart, "Skip");
            skip.CommandList.Add(Call(skip.transform, talk.CallUnloadAsset));

            // Bubble talks: four bubbles taking turns, under the bubble camera.
            Transform cam = talk.m_BubbleTalkCamera.transform;
            talk.m_BubbleUI = new BubbleTalkUI[4];
            for (int i = 0; i < talk.m_BubbleUI.Length; i++)
            {
                BubbleTalkUI bubble = Add<BubbleTalkUI>("Bubble" + (i + 1), cam);
                RectTransform frame = Obj("Frame", bubble.transform).AddComponent<RectTransform>();
                bubble.m_UITransfrom = frame;
                bubble.m_Grouo = bubble.gameObject.AddComponent<CanvasGroup>();
                bubble.m_Head = Add<Image>("BubbleHead", frame);
                bubble.m_TalkContent = Add<Text>("BubbleText", frame);
                talk.m_BubbleUI[i] = bubble;
            }

            // Portrait talks: left and right portraits and the line, hidden until a talk opens.
            HeadPortraitTalkUI portrait = Add<HeadPortraitTalkUI>("HeadPortraitTalkUI", talk.transform);
            portrait.m_LeftCharacterImage = Add<Image>("LeftCharacter", portrait.transform);
            portrait.m_rightCharacterImage = Add<Image>("RightCharacter", portrait.transform);
            portrait.m_LeftCharacterImage.color = Color.clear;
            portrait.m_rightCharacterImage.color = Color.clear;
            portrait.m_TalkContent = Add<Text>("PortraitText", portrait.transform);
            portrait.gameObject.SetActive(false);
            talk.m_HeadPortraitUI = portrait;
        }

        static Block Block(Transform chart, string message)
        {
            Block block = Add<Block>("Block_" + message, chart);
            block.Message = message;
            return block;
        }

        static InvokeEvent Call(Transform parent, UnityEngine.Events.UnityAction action)
        {
            InvokeEvent call = Add<InvokeEvent>("InvokeEvent", parent);
            call.StaticEvent.AddListener(action);
            return call;
        }

        /// <summary>A hero's fire-time light "Pointlight_120003", off until the fire room.</summary>
        public static void HeroLights(GameObject hero)
        {
            Obj("Pointlight_120003", hero.transform).AddComponent<Light>();
            hero.transform.Find("Pointlight_120003").gameObject.SetActive(false);
        }

        // ---- the level-event zones ---------------------------------------------------------

        /// <summary>
        /// The zones of a stage, a row to the start's left (x -10 and on, one every 6 units), a
        /// fog, light and fall row behind it (z -20) and one more (z -40), each 4 units wide;
        /// and the magic scroll's close button, locked until the scroll has been read.
        /// </summary>
        public static void Zones(string scene, StageManagerControl stage, MagicScrollUIControl scroll)
        {
            scroll.CloseBut.name = "BtnCloseScroll";
            scroll.CloseBut.interactable = false;
            scroll.CloseBut.onClick.AddListener(scroll.CloseMagicScroll);
            Transform root = Obj("EventTriggers", stage.transform).transform;
            Zone(root, "TalkZone", -10, MyTriggerEventType.BubbleTalk, p => { p.Talkid = scene == "scene03" ? 110301 : 110101; p.IsPause = true; });
            Zone(root, "TipZone", -16, MyTriggerEventType.DirectionTip, p => p.Tips = DirectionTip.L);
            Zone(root, "KeyItemZone", -22, MyTriggerEventType.KeyItemTrigger, p => { });
            GameObject chest = Obj("Chest", root);
            chest.transform.localPosition = new Vector3(-28, 0, 6);
            CreateBuff buff = Add<CreateBuff>("ChestBlessing", chest.transform);
            buff.SkillID = 85005;
            buff.DelayTime = 0.5f;
            buff.IsTargetNowPlayer = true;
            chest.SetActive(false);
            GameObject open = Zone(root, "OpenZone", -28, MyTriggerEventType.OpenObject, p => p.ObjectList = new[] { chest });
            TriggerDelay delay = open.AddComponent<TriggerDelay>();
            Set(delay, "isOpen", true);
            Set(delay, "fDelay", 3f);
            GameObject scrollReward = Obj("ScrollReward", root);
            scrollReward.SetActive(false);
            Zone(root, "ScrollZone", -34, MyTriggerEventType.OpenMagicScroll, p => { p.LocalizeID = 78501; p.ObjectList = new[] { scrollReward }; });
            GameObject life = Zone(root, "LifeItem", -40, MyTriggerEventType.AddLifeItem, p => { });
            Obj("LifeCharm", life.transform).AddComponent<Animator>();
            Zone(root, "PortraitZone", -46, MyTriggerEventType.HeadPortraitTalk, p => { p.Talkid = 110121; p.IsPause = true; });
            if (scene == "scene01" || scene == "scene02")
            {
                GameObject moon = Zone(root, "MoonZone", -52, MyTriggerEventType.StopMoon, p => { });
                Transform moonPos = Obj("MoonPos", moon.transform).transform;
                moonPos.localPosition = new Vector3(0, 0, 8);
                moon.GetComponent<MyGameEventTirgger>().m_MyGameEventParameter.MoonPos = moonPos;
            }
            GameObject function = Zone(root, "FunctionZone", -58, MyTriggerEventType.CallFunction, p => p.TirggerNumber = 2);
            MyFunctionTrigger call = function.AddComponent<MyFunctionTrigger>();
            call.m_StartEvent.AddListener(stage.OnTriggerPlayMainBGM);
            if (scene == "scene06")
            {
                // The boss talk (the stage's m_BossTalkEvent, which the Ancient Book starts): its start
                // pauses and plays the drama's clip, whose end event ends it, and play resumes.
                GameObject drama = Obj("BossTalkDrama", root);
                StageClips.Drama(drama);
                drama.SetActive(false);
                MyFunctionTrigger talk = Obj("BossTalkEvent", root).AddComponent<MyFunctionTrigger>();
                talk.m_StartEvent.AddListener(stage.OnTriggerPauseGame);
                talk.m_StartEvent.AddPersistentListener(drama, "SetActive", true);
                talk.m_EndEvent.AddPersistentListener(drama, "SetActive", false);
                talk.m_EndEvent.AddListener(stage.OnTriggerResumeGame);
                stage.m_BossTalkEvent = talk;
            }
            // The free trial's end spans the road before the boss (z 48), so no trial reaches it.
            Zone(root, "TrialEndZone", 0, MyTriggerEventType.FreeTrialEnd, p => { }, 48).GetComponent<BoxCollider>().size = new Vector3(20, 4, 2);
            Zone(root, "To2ndZone", -70, MyTriggerEventType.To2ndScene, p => { p.DelayTime = 0.5f; p.MoonIsTo2nd = true; });
            if (scene == "scene03")
            {
                Zone(root, "FireRoomZone", -76, MyTriggerEventType.EnterRoom, p => { p.Talkid = 110301; p.IsPause = true; });
            }
            Zone(root, "BossZone", -82, MyTriggerEventType.BossAnimEvent, p => { p.Talkid = scene == "scene04" ? 110401 : 110111; p.IsPause = true; });

            // The camera, animation, hero-switch, boss-camera, name and phantom zones, a row further
            // back (z -40).
            Zone(root, "CameraZone", -10, MyTriggerEventType.SetCameraOffsetAndRot, p => { p.cameraOffset = new Vector3(0, 2, -2); p.eulerAngles = new Vector3(50, 0, 0); }, -40);
            Animator gate = Obj("Gate", root).AddComponent<Animator>();
            GameObject gateDust = Obj("GateDust", gate.transform);
            gateDust.SetActive(false);
            Zone(root, "AnimZone", -16, MyTriggerEventType.TriggerAnimtor, p => { p.AnimatorObject = gate; p.TriggerName = "Open"; p.ObjectList = new[] { gateDust }; }, -40);
            Zone(root, "RoleLockZone", -22, MyTriggerEventType.ChangeRole, p => p.IsFreezeChangeRole = true, -40);
            GameObject roleFree = Zone(root, "RoleFreeZone", -28, MyTriggerEventType.ChangeRole, p => p.IsFreezeChangeRole = false, -40);
            Zone(root, "BossCameraZone", -34, MyTriggerEventType.SetBossCamera, p => { }, -40);
            Zone(root, "NameZone", -40, MyTriggerEventType.SetUserName, p => { }, -40);
            if (scene == "scene02")
            {
                // Shiya's arrival on the first quest's ground (z 20-34, from where its first bandit
                // comes up to the first wall, which holds the hero until the bandits are down): her
                // appearance zone shows her effect and her talk's zone, across the road from there up
                // to the second wall (z 20-49), so the hero stands in it when it shows, before he can
                // reach the trial end; the talk (110201) shows the switch button, then Moon leaves and
                // Shiya plays.
                GameObject shiyaFx = Obj("ShiyaArrivalFX", root);
                shiyaFx.SetActive(false);
                GameObject shiyaTalk = Zone(root, "ShiyaTalkZone", 0, MyTriggerEventType.HeadPortraitTalk, p => { p.Talkid = 110201; p.IsPause = true; }, 34.5f);
                shiyaTalk.GetComponent<BoxCollider>().size = new Vector3(20, 4, 29);
                shiyaTalk.SetActive(false);
                Zone(root, "ShiyaZone", 0, MyTriggerEventType.ShiyaAppearance, p => { p.BlackTime = 1f; p.ObjectList = new[] { shiyaFx, shiyaTalk }; }, 27).GetComponent<BoxCollider>().size = new Vector3(20, 4, 14);
            }
            if (scene == "scene04")
            {
                // The phantoms of the hero being played: one emitter per hero, summoned by the zone.
                int enemy = stage.transform.Find("Emitter01").GetComponent<MonsterSetting>().MonsterID;
                GameObject phantomFx = Obj("PhantomFX", root);
                phantomFx.SetActive(false);
                MonsterEmitter saltoo = PhantomEmitter(root, "PhantomSaltoo", new Vector3(-52, 0, -48), enemy);
                MonsterEmitter shiya = PhantomEmitter(root, "PhantomShiya", new Vector3(-58, 0, -48), enemy);
                Zone(root, "PhantomZone", -52, MyTriggerEventType.PhantomMonster, p =>
                {
                    p.PhantomParticle = phantomFx;
                    p.SaltooPhantomMonster = new[] { saltoo };
                    p.ShiyaPhantomMonster = new[] { shiya };
                }, -40);
                roleFree.GetComponent<MyGameEventTirgger>().m_MyGameEventParameter.PhantomParticle = phantomFx;
            }

            // Fog, light and fall, behind the start.
            FogControl fog = Box(root, "FogZone", new Vector3(-10, 0, -20)).AddComponent<FogControl>();
            fog.isOpen = true;
            fog.Type = MyFogControlType.FogFadeIn;
            fog.Density = 0.05f;
            fog.FogColor = Color.gray;
            fog.FogMode = FogMode.Exponential;
            fog.FadeTimr = 1f;
            FogControl mist = Box(root, "MistZone", new Vector3(-22, 0, -20)).AddComponent<FogControl>();
            mist.Type = MyFogControlType.Continuous;
            mist.Density = 0.1f;
            mist.Dis = 8f;
            mist.FogColor = Color.white;
            mist.FogMode = FogMode.Exponential;
            FogControl mistOpen = Box(root, "MistOpenZone", new Vector3(-16, 0, -20)).AddComponent<FogControl>();
            mistOpen.isOpen = true;
            mistOpen.Type = MyFogControlType.OpenOtherFog;
            mistOpen.FogControls = new[] { mist };
            FogControl mistClose = Box(root, "MistCloseZone", new Vector3(-32, 0, -20)).AddComponent<FogControl>();
            mistClose.isOpen = true;
            mistClose.Type = MyFogControlType.CloseOtherFog;
            mistClose.FogControls = new[] { mist };
            Light sun = Obj("Directional Light", root).AddComponent<Light>();
            LightControl dark = Box(root, "DarkZone", new Vector3(-42, 0, -20)).AddComponent<LightControl>();
            dark.Parameter = new LightControlParameter { MainLight = sun, Intensity = 0.2f, Dis = 10f, Type = MyLightControlType.CloserLight, LightControls = new GameObject[0] };
            LightControl off = Box(root, "LightOffZone", new Vector3(-60, 0, -20)).AddComponent<LightControl>();
            off.Parameter = new LightControlParameter { MainLight = sun, Type = MyLightControlType.CloseLight, LightControls = new GameObject[0] };
            LightControl on = Box(root, "LightOnZone", new Vector3(-66, 0, -20)).AddComponent<LightControl>();
            on.Parameter = new LightControlParameter { MainLight = sun, Type = MyLightControlType.OpenLightn, LightControls = new GameObject[0] };
            FallControl pit = Box(root, "PitZone", new Vector3(-76, 0, -20)).AddComponent<FallControl>();
            pit.BridgeFallPos = Obj("BridgeFallPos", pit.transform).transform;
            pit.BridgeFallPos.localPosition = new Vector3(0, 0, 6);
        }

        static GameObject Zone(Transform root, string name, float x, MyTriggerEventType type, Action<MyGameEventParameter> setup, float z = 0)
        {
            GameObject go = Box(root, name, new Vector3(x, 0, z));
            MyGameEventParameter p = new MyGameEventParameter
            {
                MyGameEventType = type,
                ObjectList = new GameObject[0],
                EmitterList = new MonsterEmitter[0],
                SaltooPhantomMonster = new MonsterEmitter[0],
                ShiyaPhantomMonster = new MonsterEmitter[0],
            };
            setup(p);
            go.AddComponent<MyGameEventTirgger>().m_MyGameEventParameter = p;
            return go;
        }

        /// <summary>An emitter of one enemy that only a call summons.</summary>
        static MonsterEmitter PhantomEmitter(Transform root, string name, Vector3 pos, int monster)
        {
            GameObject go = Box(root, name, pos);
            MonsterSetting setting = go.AddComponent<MonsterSetting>();
            setting.MonsterID = monster;
            setting.type = MonsterType.追蹤型_主動;
            setting.birthType = BirthType.Single;
            MonsterEmitter emitter = go.AddComponent<MonsterEmitter>();
            Set(emitter, "m_collider", go.GetComponent<BoxCollider>());
            Set(emitter, "isSummonByTrigger", true);
            return emitter;
        }

        static GameObject Box(Transform root, string name, Vector3 pos)
        {
            BoxCollider box = Add<BoxCollider>(name, root);
            box.transform.localPosition = pos;
            box.size = new Vector3(4, 4, 4);
            box.isTrigger = true;
            return box.gameObject;
        }
    }
}
