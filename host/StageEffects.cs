// The click sound and hit flash pieces of the scenes and prefabs: a UIButtonSound on each UI button
// of the menu and of the stage's managers (its call set in the button's inspector), and the body
// mesh of a hero's model that its Flash colours on a hit.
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

        /// <summary>The skinned body mesh under a hero model's "Model" (its animator object).</summary>
        public static void Mesh(GameObject hero)
        {
            Build.Add<SkinnedMeshRenderer>("Body", hero.transform.Find("Model"));
        }
    }
}
