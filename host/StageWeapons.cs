// The travelling skills' move-mode prefabs, as the prefab files hold them: "WeaponMoveMode/
// WeaponMoveMode_<skill>" carrying WeaponMoveModeTrack (Spirit Bolt homes on its target),
// WeaponMoveModeScatter (Light Burst's shots fan out) or WeaponMoveModeMissile (Thunder Bind arcs onto
// its target), with their inspector values; the stage setting's Shiya title animation, after which
// she casts Moon Fang; and the weapons in flight that the `enemies` command
// lists beside the fighters.
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class StageWeapons
    {
        public static void RegisterPrefabs()
        {
            foreach (int skill in new[] { 85010, 85029 })
            {
                Mode<WeaponMoveModeTrack>(skill).MaxRadiansDelta = 6f;
            }
            foreach (int skill in new[] { 85019, 85023 })
            {
                Mode<WeaponMoveModeScatter>(skill).m_Parameter = new WeaponMoveModeScatterParameter { Angle = 20f };
            }
            foreach (int skill in new[] { 85022, 85026 })
            {
                Mode<WeaponMoveModeMissile>(skill).m_Parameter = new WeaponMoveModeMissileParameter { Strength = 3f };
            }
        }

        static T Mode<T>(int skill) where T : Component
        {
            GameObject go = new GameObject("WeaponMoveMode_" + skill);
            Resources.RegisterPrefab("WeaponMoveMode/" + go.name, go);
            return go.AddComponent<T>();
        }

        /// <summary>The stage setting's title animation of Shiya (chapter 2), which ends with her Moon Fang volley.</summary>
        public static void ShiyaAnimation(StageManagerControl stage)
        {
            stage.m_StageSetting.shiyaAnimation = Build.Obj("ShiyaAnimation", stage.transform);
            stage.m_StageSetting.shiyaAnimation.SetActive(false);
        }

        /// <summary>Each skill weapon not yet destroyed: its class, move mode, position and hits left.</summary>
        public static void Print(TextWriter output)
        {
            foreach (Weapon w in Object.FindObjectsOfType<Weapon>())
            {
                WeaponMove move = w as WeaponMove;
                string mode = move != null && move.m_moveMode != null ? ", " + move.m_moveMode.GetType().Name : "";
                Vector3 p = w.transform.position;
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  weapon {0} ({1}{2}) at ({3:0.0}, {4:0.0}, {5:0.0}) hits left {6}{7}",
                    w.name, w.GetType().Name, mode, p.x, p.y, p.z, w.ValidCount, w.isFinished ? " finished" : ""));
            }
        }
    }
}
