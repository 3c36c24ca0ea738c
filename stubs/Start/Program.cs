// The start: the shortest program that plays Unity's part. It starts the game-server stand-in, points the
// game's server addresses at it, makes the boot scene and runs frames, printing how far the game got, while
// it plays a new player from the title to my page.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class Program
    {
        /// <summary>Set, the run goes on from the data folder as the last run left it (no fresh install).</summary>
        public const string KEEP_DATA = "KEEP_DATA";

        /// <summary>
        /// Start [seconds [way]]: runs the game for at most that many seconds of game time (60), along
        /// the way named (mypage, practice, screens, free-match); exit code 0 when the way was gone in time, else 1.
        /// </summary>
        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 60f;
            if (Environment.GetEnvironmentVariable(KEEP_DATA) == null)
            {
                FreshInstall();
            }
            // With GAME_SERVER set, the game talks to that server (another client's); else to its own.
            using (GameServer.Server server = Environment.GetEnvironmentVariable(Wizard.LocalServerSetting.ENV_NAME) == null ? new GameServer.Server(0) : null)
            {
                if (server != null)
                {
                    // The server counts the tutorial done for a new account, which goes from the title
                    // to my page; the tutorial way's new account starts at the tutorial's first step.
                    server.NewUserTutorialStep = args.Length > 1 && args[1] == "tutorial" ? UserTutorial.TUTORIAL_STEP0 : UserTutorial.TUTORIAL_END;
                    server.Start();
                    Wizard.LocalServerSetting.Apply(server.HostAndPort);
                    Console.WriteLine("game server stand-in on " + server.HostAndPort);
                }
                else
                {
                    Wizard.LocalServerSetting.Apply();
                    Console.WriteLine("game server at " + Environment.GetEnvironmentVariable(Wizard.LocalServerSetting.ENV_NAME));
                }

                SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene " + scene.name + " loaded (" + mode + ")");
                Scenes.Boot();
                Progress progress = new Progress(args.Length > 1 ? args[1] : "mypage");
                PlayerLoop.RunUntil(() => progress.Check(), seconds);
                progress.Report();
                return progress.Done ? 0 : 1;
            }
        }

        /// <summary>
        /// The game's saved data and caches are cleared, as on a fresh install: the server stand-in
        /// starts with no accounts each run.
        /// </summary>
        private static void FreshInstall()
        {
            foreach (string folder in new[] { Application.persistentDataPath, Application.temporaryCachePath })
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
