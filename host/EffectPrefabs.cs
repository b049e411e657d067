// The sound and effect prefabs the pools load by name, as the host registers them: one blank
// AudioSource prefab per MyEffectSound and MyBGM name (bundle folder "AudioSource"), and the entries
// of MyPoolGameObjectManage, of AnimEventFuctions.GetParticle and the buffs' effects, blank but for
// the components the code reads from them.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class EffectPrefabs
    {
        /// <summary>The effects AnimEventFuctions.GetParticle makes entries for by id, beside the pool's own.</summary>
        static readonly string[] EventEffects =
        {
            "FX_106", "FX_106-2", "FX_107", "FX_108", "FX_109", "FX_109-2", "FX_110", "FX_111",
            "FX_115", "FX_116", "FX_117", "FX_118", "TestFX_Arrow", "TestFX_Saltoo", "TestFX_Shiya",
        };

        /// <summary>The buffs' effects loaded by name: the stun's, over a stunned hero or enemy.</summary>
        static readonly string[] BuffEffects = { "Dizzy" };

        public static void Register()
        {
            foreach (string name in Enum.GetNames(typeof(MyEffectSound)))
            {
                if (name != MyEffectSound.None.ToString())
                {
                    Sound(name, false);
                }
            }
            foreach (string name in Enum.GetNames(typeof(MyBGM)))
            {
                if (name != MyBGM.None.ToString())
                {
                    Sound(name, true);
                }
            }
            foreach (FieldInfo f in typeof(MyPoolGameObjectManage).GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                MyPoolGameObject entry = f.GetValue(null) as MyPoolGameObject;
                if (entry != null)
                {
                    Effect(entry, entry != MyPoolGameObjectManage.EnergePotect && entry != MyPoolGameObjectManage.UIParticleCamera);
                }
            }
            foreach (string name in EventEffects.Concat(BuffEffects))
            {
                Effect(new MyPoolGameObject(name, 1f, "Particle"), false);
            }
        }

        /// <summary>A blank source with a clip, played by the sound manager (not on awake); music sources loop.</summary>
        static void Sound(string name, bool music)
        {
            GameObject go = Obj(name);
            Resources.RegisterPrefab("AssetBundle/AudioSource/" + name, go);
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = new AudioClip();
            source.loop = music;
            source.playOnAwake = false;
        }

        /// <summary>
        /// A pool entry's prefab: the damage number (DamageShowUI) and the item icon (GameItemUI)
        /// with their parts; a particle effect with a particle system under an ActiveParticle, and,
        /// where the entry gives no time (and <paramref name="selfReturn"/>), a MyPoolDestoryObj
        /// that sends the copy back.
        /// </summary>
        static void Effect(MyPoolGameObject entry, bool selfReturn)
        {
            GameObject go = Obj(entry.Prefabname);
            bool bundle = entry.Pathname != "Prefab";
            Resources.RegisterPrefab((bundle ? "AssetBundle/" : "") + entry.Pathname + "/" + entry.Prefabname, go);
            if (entry == MyPoolGameObjectManage.DamageShow)
            {
                DamageShowUI damage = go.AddComponent<DamageShowUI>();
                damage.m_ThisTran = go.AddComponent<RectTransform>();
                go.AddComponent<Canvas>();
                damage.m_anim = go.AddComponent<Animation>();
                damage.m_DamageText = Label("DamageText", go.transform);
                damage.m_TextTran = damage.m_DamageText.gameObject.AddComponent<RectTransform>();
                damage.m_Default = new Font("Default");
                damage.m_Crit = new Font("Crit");
            }
            else if (entry == MyPoolGameObjectManage.ItemShow)
            {
                GameItemUI item = go.AddComponent<GameItemUI>();
                go.AddComponent<Canvas>();
                item.m_icon = Add<Image>("Icon", go.transform);
                item.m_textNumber = Label("Number", go.transform);
            }
            else if (bundle && entry != MyPoolGameObjectManage.UIParticleCamera)
            {
                Add<ParticleSystem>("Particle", go.transform);
                go.AddComponent<ActiveParticle>();
                if (selfReturn && entry.Timer == 0f)
                {
                    go.AddComponent<MyPoolDestoryObj>();
                }
            }
        }
    }
}
