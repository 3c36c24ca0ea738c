using System;
using System.Threading;
using Cute;
using GameServer;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Start
{
    /// <summary>
    /// The game booted as the start boots it (the boot scene's objects, each later scene's objects
    /// as it loads) against the game server stand-in, with the game's clock stepped.
    /// </summary>
    internal sealed class BootedGame : IDisposable
    {
        public readonly Server Server;

        // The single-instance lock a boot took over from a copy that ended without letting it go.
        private Mutex _takenOver;

        /// <summary>
        /// Boots the game; on a fresh install unless told it was installed before. The game runs one
        /// copy at a time (BootApp's single-instance lock): while a copy started elsewhere runs, the
        /// boot quits and is tried again, for up to five minutes (the time a start run elsewhere may
        /// take); a boot that takes over the lock of a copy that ended stops, and the next one goes on.
        /// </summary>
        public BootedGame(bool freshInstall = true)
        {
            PlayerLoop.FixedStep = 0.05f;
            Server = new Server(0);
            Server.Start();
            Wizard.LocalServerSetting.Apply(Server.HostAndPort);
            System.Diagnostics.Stopwatch waited = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                PlayerLoop.Reset();
                if (freshInstall)
                {
                    FreshInstall();
                }
                global::Start.Scenes.Boot();
                RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Boot" || PlayerLoop.QuitRequested, 2f);
                if (!PlayerLoop.QuitRequested && Toolbox.mute != null && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Boot")
                {
                    return;
                }
                Assert.True(waited.Elapsed.TotalSeconds < 300, "another copy of the game runs");
                if (Toolbox.mute != null && _takenOver == null)
                {
                    _takenOver = Toolbox.mute;
                    Toolbox.mute = null;
                }
                else
                {
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>The game's saved data and caches are cleared, as on a fresh install.</summary>
        private static void FreshInstall()
        {
            PlayerPrefs.DeleteAll();
            foreach (string folder in new[] { Application.persistentDataPath, Application.temporaryCachePath })
            {
                System.IO.Directory.Delete(folder, true);
            }
        }

        public UIManager.ViewScene View
        {
            get { return UIManager.GetInstance() != null ? UIManager.GetInstance().GetCurrentScene() : UIManager.ViewScene.None; }
        }

        /// <summary>
        /// Runs frames until the title's view shows and has settled: its server list and the
        /// channel's settings have come in (a tap before that is dropped by the server list), and
        /// nothing more was asked of the server for longer than the name service's 3 s time-out.
        /// </summary>
        public void RunToTitle()
        {
            Assert.True(RunUntil(() => View == UIManager.ViewScene.Title));
            float quietSince = Time.time;
            Assert.True(RunUntil(() =>
            {
                if (Toolbox.NetworkManager.isConnect || Toolbox.ServerListManager.isLoadingList)
                {
                    quietSince = Time.time;
                }
                return Time.time - quietSince > 3.5f;
            }));
        }

        /// <summary>
        /// Runs frames until the condition holds or the seconds (real time) have passed; the game's
        /// clock runs ahead, a millisecond of real time a frame left to the network.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 10f)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds || PlayerLoop.QuitRequested)
                {
                    return condition();
                }
                PlayerLoop.RunFrame();
                Thread.Sleep(1);
            }
            return true;
        }

        public void Dispose()
        {
            Server.Dispose();
            UnityEngine.Networking.ServerRedirect.Target = null;
            if (Toolbox.mute != null)
            {
                Toolbox.mute.ReleaseMutex();
                Toolbox.mute.Close();
                Toolbox.mute = null;
            }
            if (_takenOver != null)
            {
                _takenOver.ReleaseMutex();
                _takenOver.Close();
            }
            Toolbox.Clear();
            PlayerLoop.Reset();
            PlayerLoop.FixedStep = 0f;
        }
    }
}
