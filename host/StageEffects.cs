// The click sound, tween and hit flash pieces of the scenes and prefabs: a UIButtonSound on each UI
// button of the menu and of the stage's managers (its call set in the button's inspector), the
// inspector values of the stage info's AlphaTweens and the hero choice's MyTweenScale, and on a
// hero's model the body mesh its Flash colours on a hit and its rage effect's particle system.
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace Host
{
    public static class StageEffects
    {
        /// <summary>
        /// Every Button under root plays the UI click (AudioUI001), as the scene's buttons call
        /// UIButtonSound.OnClickUIButtonSound; the HUD's virtual input buttons (attack, skills) do not.
        /// </summary>
        public static void ButtonSounds(Transform root)
        {
            foreach (Button b in root.GetComponentsInChildren<Button>(true))
            {
                if (b.GetComponent<ButtonHandler>() == null)
                {
                    UIButtonSound sound = b.gameObject.AddComponent<UIButtonSound>();
                    sound.audioName = "AudioUI001";
                    b.onClick.AddPersistentListener(sound, "OnClickUIButtonSound");
                }
            }
        }

        /// <summary>The stage info's encounter images blink (alpha 1 to 0.3 and back) while they run, on an uncleared stage.</summary>
        public static void Blink(MenuStageInfoUI info)
        {
            foreach (AlphaTween tween in new[] { info.m_Encounters.GetComponent<AlphaTween>(), info.m_Encounters_Color.GetComponent<AlphaTween>() })
            {
                tween.isPingPong = true;
                tween.speed = 3f;
                Build.Set(tween, "fromAlpha", 1f);
                Build.Set(tween, "toAlpha", 0.3f);
            }
        }

        /// <summary>The hero choice's OK button pulses (scale 1 to 1.1 and back) once enabled.</summary>
        public static void Pulse(MyTweenScale scale)
        {
            scale.isPingPong = true;
            scale.speed = 5f;
            Build.Set(scale, "fromSize", Vector3.one * 1.1f);
            Build.Set(scale, "toSize", Vector3.one);
        }

        /// <summary>
        /// A hero model's skinned body mesh under "Model" (its animator object), and the particle
        /// system of its rage effect "FX_SpMode" (Saltoo, Shiya) that the ActiveParticle plays.
        /// </summary>
        public static void Model(GameObject hero)
        {
            Build.Add<SkinnedMeshRenderer>("Body", hero.transform.Find("Model"));
            Transform rage = hero.transform.Find("FX_SpMode");
            if (rage != null)
            {
                Build.Add<ParticleSystem>("Particle", rage);
            }
        }
    }
}
