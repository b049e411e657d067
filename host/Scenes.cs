// The engine's part on scene loads: builds the named scene's objects when it becomes active.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Scenes
    {
        /// <summary>Resets the engine, builds the boot scene (of the TV build when tv) and listens to scene loads.</summary>
        public static MyGameLogin Start(string serverUrl, bool tv = false)
        {
            Engine.Reset();
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            StageScene.RegisterPrefabs();
            EffectPrefabs.Register();
            RankShopScene.RegisterPrefabs();
            return BootScene.Create(serverUrl, tv);
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            Debug.Log("[Scene] " + scene.name);
            if (scene.name == "Menu")
            {
                MenuScene.Create();
            }
            else
            {
                StageScene.Create(scene.name);
            }
            RankShopScene.Create(scene.name);
        }
    }
}
