// Stand-in for the game's scene files: what each scene holds, made when the engine stand-in loads it.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class Scenes
    {
        private static bool s_Registered;

        /// <summary>Makes the objects of each scene when it loads.</summary>
        public static void Register()
        {
            if (!s_Registered)
            {
                SceneManager.sceneLoaded += OnSceneLoaded;
                s_Registered = true;
            }
        }

        /// <summary>The first scene: the boot object and the framework's managers, kept across scenes.</summary>
        public static void Boot()
        {
            Register();
            GameObject managers = Make("_Boot",
                typeof(Cute.BootSystem), typeof(Cute.SceneManager), typeof(Cute.AssetManager),
                typeof(Cute.SavedataManager), typeof(Cute.DeviceManager), typeof(Cute.QualityManager),
                typeof(Cute.ResourcesManager), typeof(Cute.AudioManager), typeof(Cute.MovieManager),
                typeof(Cute.DebugManager), typeof(ServerListManager));
            UnityEngine.Object.DontDestroyOnLoad(managers);
            Make("BootApp", typeof(Cute.BootApp));
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            switch (scene.name)
            {
                case "_Blank":
                    Make("BlankScene", typeof(Cute.BlankScene));
                    break;
                case "_Splash":
                case "GameTitle":
                    Make("GameSeed", typeof(Cute.GameSeed));
                    Make("NetworkSeed", typeof(Cute.NetworkSeed));
                    Make("GameTitleController", typeof(Cute.GameTitleController));
                    break;
                case "Title":
                    Make("GameSeed", typeof(Cute.GameSeed));
                    Make("NetworkSeed", typeof(Cute.NetworkSeed));
                    Make("TitleController", typeof(TitleController));
                    break;
                case "Battle":
                case "CardList":
                    Make("GameSeed", typeof(Cute.GameSeed));
                    Make("NetworkSeed", typeof(Cute.NetworkSeed));
                    break;
                case "_Network":
                    Make("_Network", typeof(Cute.NetworkManager), typeof(Cute.BootNetwork));
                    break;
                case "_Game":
                    Make("_Game", typeof(Wizard.SetUp));
                    break;
            }
        }

        private static GameObject Make(string name, params Type[] components)
        {
            return new GameObject(name, components);
        }
    }
}
