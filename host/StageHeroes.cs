// The heroes' and weapons' assets the stage loads by name, as the host registers them: the skill
// weapons "Weapon/Weapon_Default" and "Weapon/Weapon_<skill>" (Weapon.CreateWeapon adds the weapon
// class its ValidType picks), the move mode "WeaponMoveMode/WeaponMoveMode_Default", and the states
// of the heroes' animator controllers (the idle state of each layer and its tag).
using UnityEngine;

namespace Host
{
    public static class StageHeroes
    {
        /// <summary>The heroes' models (folder "Model") whose animator the controller drives.</summary>
        static readonly string[] Heroes = { "Saltoo", "Shiya", "Moon" };

        public static void RegisterPrefabs()
        {
            foreach (string mod in Heroes)
            {
                GameObject hero = Resources.Load<GameObject>("AssetBundle/Model/" + mod);
                Controller(hero.GetComponentInChildren<Animator>());
                FXPoints(hero.GetComponentInChildren<AnimEventFuctions>());
                StageClips.Hero(hero);
            }

            // Loaded with the bundle flag off, so from Resources "Weapon/..." and "WeaponMoveMode/...".
            Asset("Weapon/Weapon_Default", "Weapon_Default");
            HammerStrike(Asset("Weapon/Weapon_85001", "Weapon_85001"));
            Asset("WeaponMoveMode/WeaponMoveMode_Default", "WeaponMoveMode_Default").AddComponent<WeaponMoveModeDefault>();
            StageWeapons.RegisterPrefabs();
        }

        /// <summary>
        /// The HUD's skill wheel (the attack button and the five skill slots around it) and its rage
        /// and hero switch buttons, as the inspector wires their clicks.
        /// </summary>
        public static void Hud(MainUIControl main)
        {
            Skill[] wheel = { main.m_AttackBtn, main.m_SkillBtn1, main.m_SkillBtn2, main.m_SkillBtn3, main.m_SkillBtn4, main.m_SkillBtn5 };
            for (int i = 0; i < wheel.Length; i++)
            {
                float angle = (i - 1) * 30f * Mathf.Deg2Rad;
                wheel[i].GetComponent<RectTransform>().anchoredPosition = i == 0 ? new Vector2(-150, 150) : new Vector2(-150 - 200 * Mathf.Cos(angle), 150 + 200 * Mathf.Sin(angle));
            }
            main.m_SuperModeBtn.onClick.AddListener(main.OnBtnUseSuperMode);
            main.m_ChangeAvatarBtn.onClick.AddListener(main.OnBtnChangeAvatar);
            Gamepad(main.transform.parent);
        }

        /// <summary>
        /// The gamepad's bridge to the virtual buttons (it keeps itself on in TV mode only) and its
        /// test page: a grid of 14 lines, one per signal, closed by a button.
        /// </summary>
        static void Gamepad(Transform parent)
        {
            MyInputSetup input = Build.Add<MyInputSetup>("MyInputSetup", parent);
            MyInputTester page = Build.Add<MyInputTester>("CanvasInputTest", parent);
            page.Grid = Build.Obj("Grid", page.transform);
            for (int i = 0; i < 14; i++)
            {
                Build.Label("Signal" + i, page.Grid.transform);
            }
            Build.Btn("BtnCloseInputTest", page.transform, page.BtnClose);
            page.gameObject.SetActive(false);
            Build.Set(input, "m_TestPage", page);
        }

        /// <summary>
        /// A hero's animator controller: each layer starts in its idle state; the skill and attack
        /// layers' idle states carry the tag "notAttacking" that GameChracterAnim reads.
        /// </summary>
        static void Controller(Animator anim)
        {
            anim.Play("Idle", 0);
            anim.Play("SkillIdle", 1);
            anim.Play("AttackIdle", 2);
            anim.Play("HitIdle", 3);
            anim.SetStateTag("SkillIdle", "notAttacking");
            anim.SetStateTag("AttackIdle", "notAttacking");
        }

        /// <summary>The model's effect points: buff at the feet, hurt at the chest, weapon before the hands.</summary>
        static void FXPoints(AnimEventFuctions events)
        {
            StageScene.Refs(events, "m_tfBuffPos", "m_tfHurtPos", "m_tfWeaponPos");
            events.m_tfWeaponPos.localPosition = new Vector3(0, 1, 0.5f);
            ((Transform)Build.Get(events, "m_tfHurtPos")).localPosition = new Vector3(0, 1, 0);
        }

        /// <summary>
        /// Saltoo's Hammer Strike: a hit sound on its first hit, a hit effect on every enemy hit
        /// (FX_106 at the hurt point), a landing sound when it ends.
        /// </summary>
        static void HammerStrike(GameObject go)
        {
            WeaponValidEvent hit = go.AddComponent<WeaponValidEvent>();
            hit.Parameter = new[]
            {
                new ValidEventParameter { Type = WeaponValidEventType.Audio, AudioName = "Audio003" },
                new ValidEventParameter
                {
                    Type = WeaponValidEventType.Particle, ParticleName = "FX_106", Affect = AffectObject.Enemy, FxPos = FXPosition.Hurt,
                    UsePool = false, DestroyTime = 0.5f, ValidEventRepeat = true,
                },
            };
            WeaponFinishedEvent end = go.AddComponent<WeaponFinishedEvent>();
            end.Parameter = new[] { new FinishedEventParameter { Type = WeaponValidEventType.Audio, AudioName = "Audio004" } };
        }

        /// <summary>A new prefab registered under path (messages never run on it).</summary>
        static GameObject Asset(string path, string name)
        {
            GameObject go = new GameObject(name);
            Resources.RegisterPrefab(path, go);
            return go;
        }
    }
}
