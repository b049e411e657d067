// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs: saved values kept as plain
// UnityEngine.PlayerPrefs entries (no hiding), so they persist like PlayerPrefs.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        // Kept as three float entries: <key>.x, <key>.y, <key>.z.
        public static void SetVector3(string key, Vector3 value)
        {
            PlayerPrefs.SetFloat(key + ".x", value.x);
            PlayerPrefs.SetFloat(key + ".y", value.y);
            PlayerPrefs.SetFloat(key + ".z", value.z);
        }

        public static Vector3 GetVector3(string key, Vector3 defaultValue)
        {
            // Only the .x entry decides whether the default is returned; if .y or .z is missing on
            // its own, PlayerPrefs.GetFloat gives 0 for that component.
            if (!PlayerPrefs.HasKey(key + ".x"))
            {
                return defaultValue;
            }
            return new Vector3(PlayerPrefs.GetFloat(key + ".x"), PlayerPrefs.GetFloat(key + ".y"), PlayerPrefs.GetFloat(key + ".z"));
        }
    }
}
