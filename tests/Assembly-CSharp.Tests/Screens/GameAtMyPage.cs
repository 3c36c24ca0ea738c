using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// The game as the boot leaves it on my page, against the server stand-in: its managers, the
    /// UI manager with the screens' prefabs, the resources downloaded as the title's download
    /// does, the master tables loaded from them, and the player's data of the first load. Time
    /// steps without waiting while it runs.
    /// </summary>
    internal sealed class GameAtMyPage : IDisposable
    {
        private const float FRAME_STEP = 0.1f;
        /// <summary>Frames a screen shows with no change or request under way before it counts as open.</summary>
        private const int QUIET_FRAMES = 5;
        /// <summary>The real seconds a wait for the game gives it.</summary>
        private const double WAIT_SECONDS = 20;

        public readonly ServerSession Session;
        private readonly string _redirect;

        public GameAtMyPage()
        {
            // a player past the tutorial, with the eight classes a new account starts with
            Session = new ServerSession(u =>
            {
                u.Name = "Player1";
                u.TutorialStep = GameServer.Apis.TUTORIAL_CLEAR_STEP;
                for (int classId = GameServer.Apis.CLASS_ID_MIN; classId <= GameServer.Apis.CLASS_ID_MAX; classId++)
                {
                    u.Classes[classId] = new GameServer.ClassState();
                }
            });
            TestGame.Managers();
            // no battle or battle log left under way by an earlier game: this game makes its own
            GameMgr.GetIns().DestroyBattleManagements();
            Wizard.Battle.UI.BattleLogManager.GetInstance().Clear();
            Toolbox.NetworkManager = UnityEngine.Object.FindObjectOfType<NetworkManager>();
            Toolbox.NetworkManager.gameObject.AddComponent<TaskManager>();
            GameObject managers = GameObject.Find("GameMgr");
            managers.AddComponent<AssetManager>();
            managers.AddComponent<ResourcesManager>();
            managers.AddComponent<VideoHostingManager>();
            managers.AddComponent<VideoHostingUtil>();
            PlayerLoop.RunFrame();

            _redirect = UnityEngine.Networking.ServerRedirect.Target;
            LocalServerSetting.Apply(Session.Server.HostAndPort);
            CustomPreference.SetAssetBundleFolderName("AssetBundles/");
            AssetManager assets = Toolbox.AssetManager;
            Run(assets.InitializeManifest(() => { }, false));
            long size;
            Run(assets.DownloadAssets(assets.GetPreDownloadList(out size, false), null));
            Wizard.Data.Master.Refresh(null);
            Assert.True(PlayerLoop.RunUntil(() => Wizard.Data.Master.isMasterDataLoaded, 20f));

            LoadTask load = new LoadTask();
            load.SetParameter();
            Session.ConnectOk(load);
            Global.IS_LOAD_ALLDONE = true;
            PlayerLoop.FixedStep = FRAME_STEP;
        }

        public GameServer.User User
        {
            get { return Session.User; }
        }

        public void Dispose()
        {
            PlayerLoop.FixedStep = 0f;
            Global.IS_LOAD_ALLDONE = false;
            UnityEngine.Networking.ServerRedirect.Target = _redirect;
            Session.Dispose();
            Toolbox.NetworkManager = null;
            Toolbox.AssetManager = null;
            Toolbox.ResourcesManager = null;
        }

        /// <summary>Runs the routine to its end.</summary>
        private static void Run(IEnumerator routine)
        {
            bool done = false;
            Toolbox.NetworkManager.StartCoroutine(Then(routine, () => done = true));
            Assert.True(PlayerLoop.RunUntil(() => done, 30f));
        }

        private static IEnumerator Then(IEnumerator routine, Action then)
        {
            yield return routine;
            then();
        }

        /// <summary>
        /// Changes to the scene as my page's buttons do, and waits until it is the current view
        /// and has settled: no change, fade, lock or request under way.
        /// </summary>
        public T Open<T>(UIManager.ViewScene scene) where T : UIBase
        {
            UIManager ui = UIManager.GetInstance();
            ui.ChangeViewScene(scene);
            Settle(() => ui.GetCurrentScene() == scene);
            return Assert.IsType<T>(ui.GetUiBaseOfCurrentScene());
        }

        /// <summary>Runs frames until the condition holds with no change, fade, lock or request under way.</summary>
        public void Settle(Func<bool> condition)
        {
            UIManager ui = UIManager.GetInstance();
            int quiet = 0;
            RunUntil(() =>
            {
                bool settled = condition() && !ui.isFading() && !ui.IsLocked() && !Toolbox.NetworkManager.isConnect;
                quiet = settled ? quiet + 1 : 0;
                return quiet > QUIET_FRAMES;
            });
        }

        /// <summary>
        /// Runs frames until the condition holds, checked before each frame. The server answers in
        /// real time, however fast the clock steps: the wait is limited in real seconds.
        /// </summary>
        public void RunUntil(Func<bool> condition)
        {
            System.Diagnostics.Stopwatch real = System.Diagnostics.Stopwatch.StartNew();
            bool held = false;
            PlayerLoop.RunUntil(() => (held = condition()) || real.Elapsed.TotalSeconds > WAIT_SECONDS, float.MaxValue);
            Assert.True(held);
        }

        /// <summary>The texts of the view's labels that show, in their order.</summary>
        public static List<string> Texts(Component view)
        {
            List<string> texts = new List<string>();
            foreach (UILabel label in view.GetComponentsInChildren<UILabel>())
            {
                texts.Add(label.text);
            }
            return texts;
        }
    }
}
