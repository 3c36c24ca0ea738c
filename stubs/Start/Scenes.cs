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

        /// <summary>
        /// The first scene: the boot object and the framework's managers, kept across scenes. The
        /// game's prefabs are there from the start, as the assets of a build are.
        /// </summary>
        public static void Boot()
        {
            Register();
            UIPrefabs.Register();
            GameObject managers = Make("_Boot",
                typeof(Cute.BootSystem), typeof(Cute.SceneManager), typeof(Cute.AssetManager),
                typeof(Cute.SavedataManager), typeof(Cute.DeviceManager), typeof(Cute.QualityManager),
                typeof(Cute.ResourcesManager), typeof(Cute.MovieManager), typeof(Cute.DebugManager),
                typeof(ServerListManager), typeof(BrivoRix.Unity3d.HttpDNS), typeof(Cute.OtherAppBgmInterlocking));
            AddAudioManager(managers);
            UnityEngine.Object.DontDestroyOnLoad(managers);
            Make("BootApp", typeof(Cute.BootApp));
        }

        /// <summary>The sound manager with its three pools of sound sources: BGM, SE and voice.</summary>
        private static void AddAudioManager(GameObject managers)
        {
            Cute.AudioManager audio = managers.AddComponent<Cute.AudioManager>();
            foreach (var pool in new[] { ("_bgmParent", 2), ("_seParent", 8), ("_voiceParent", 4) })
            {
                GameObject parent = PrefabBuilder.Child(managers, pool.Item1);
                for (int i = 0; i < pool.Item2; i++)
                {
                    PrefabBuilder.Child<CriAtomSource>(parent, pool.Item1 + i);
                }
                PrefabBuilder.Set(audio, pool.Item1, parent);
            }
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            switch (scene.name)
            {
                case "_Blank":
                    Make("BlankScene", typeof(Cute.BlankScene));
                    break;
                case "_Splash":
                    Make("GameSeed", typeof(Cute.GameSeed));
                    Make("NetworkSeed", typeof(Cute.NetworkSeed));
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
                case "_SoftwareReset":
                    // the game restarted without ending the process: it boots again
                    Boot();
                    break;
                case "_Network":
                    Make("_Network", typeof(Cute.NetworkManager), typeof(Cute.BootNetwork), typeof(TaskManager));
                    break;
                case "_Game":
                    Make("_Game", typeof(Wizard.SetUp), typeof(UIManager), typeof(Cute.GameTitleController),
                        typeof(VideoHostingManager), typeof(VideoHostingUtil), typeof(Wizard.TempData));
                    MakeFilled<Tutorial.NtTutorialMgr>("NtTutorialMgr");
                    break;
            }
        }

        /// <summary>An object of the scene whose script's parts are set in the scene (its camera, panels...).</summary>
        private static void MakeFilled<T>(string name) where T : Component
        {
            string path = "Scenes/" + name;
            Resources.Provide(path, () => PrefabBuilder.Filled<T>(name));
            UnityEngine.Object.Instantiate(Resources.Load(path)).name = name;
        }

        private static GameObject Make(string name, params Type[] components)
        {
            return new GameObject(name, components);
        }
    }
}
