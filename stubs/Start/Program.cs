// The start: the shortest program that plays Unity's part. It starts the game-server stand-in, points the
// game's server addresses at it, makes the boot scene and runs frames, printing how far the game got.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 60f;
            using (GameServer.Server server = new GameServer.Server(0))
            {
                server.Start();
                Wizard.LocalServerSetting.Apply(server.HostAndPort);
                Console.WriteLine("game server stand-in on " + server.HostAndPort);

                SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene " + scene.name + " loaded (" + mode + ")");
                Scenes.Boot();
                Progress progress = new Progress();
                PlayerLoop.RunUntil(() => progress.Check(), seconds);
                progress.Report();
            }
            return 0;
        }
    }
}
