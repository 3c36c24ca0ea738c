using System;
using Cute;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.UI
{
    /// <summary>
    /// The game's network UI (NetworkUI) over the screens while requests run against the game
    /// server stand-in: the loading overlay of a request, and the error dialog of a failed one.
    /// </summary>
    public sealed class NetworkUITests : IDisposable
    {
        private readonly ServerSession _session;
        private readonly NetworkManager _network;

        public NetworkUITests()
        {
            _session = new ServerSession();
            TestGame.Start(true);
            _network = Toolbox.NetworkManager;
            _network.NetworkUI = NetworkUI.GetInstance();
        }

        public void Dispose()
        {
            // the error table goes with the test
            Resources.Provide(Wizard.ErrorDialog.Dialog.DATA_PATH, () => null);
            Wizard.ErrorDialog.Dialog.Initialize();
            UIManager.GetInstance().dialogAllClear();
            NetworkUI.GetInstance().SetKeepLastRequest(false);
            _session.Dispose();
        }

        /// <summary>Starts the request as a screen does, its failures shown in the error dialogs.</summary>
        private Func<bool> Send(NetworkTask task)
        {
            bool answered = false;
            _network.StartCoroutine(_network.Connect(task, r => answered = true));
            return () => answered;
        }

        /// <summary>The centre loading covers the screen while a request waits for its answer, and goes with it.</summary>
        [Fact]
        public void ARequestShowsTheLoadingUntilItsAnswer()
        {
            _session.Server.AnswerDelay = TimeSpan.FromSeconds(0.5);
            Func<bool> answered = Send(new DownloadStartTask());
            PlayerLoop.RunFor(0.2f);
            Assert.True(UIManager.GetInstance().isOpenLoading());
            Assert.True(UIManager.GetInstance().LoadingViewManager.IsEnableInSceneCenterObj());

            Assert.True(PlayerLoop.RunUntil(answered, 10f));
            Assert.True(PlayerLoop.RunUntil(() => !UIManager.GetInstance().isOpenLoading(), 2f));
        }

        /// <summary>
        /// The server fails a request: its error dialog (as the error table says: retry, or back
        /// to the title) opens over the screens, and its retry button sends the request again.
        /// </summary>
        [Fact]
        public void AFailedRequestsDialogSendsItAgainFromItsRetryButton()
        {
            Resources.Provide(Wizard.ErrorDialog.Dialog.DATA_PATH, () => new TextAsset(
                Wizard.ErrorDialog.Data.MAGIC_NUMBER + "," + Wizard.ErrorDialog.Data.VERSION + "\n" +
                "COMMUNICATION,ErrorHeader_Communication,Error_Communication,0,2,3,0\n"));
            Wizard.ErrorDialog.Dialog.Initialize();
            _session.Server.ForcedHttpStatus = 500;
            Func<bool> answered = Send(new DownloadStartTask());
            Assert.True(PlayerLoop.RunUntil(() => UIManager.GetInstance().isOpenDialog(), 10f));
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            Assert.Same(UIManager.GetInstance().SystemLayerObject.transform, dialog.transform.parent);
            Assert.Equal("ErrorHeader_Communication", dialog.GetTitleLabelStr());
            Assert.True(dialog.Btn2GameObject.activeSelf);
            Assert.False(answered());

            _session.Server.ForcedHttpStatus = 0;
            PlayerLoop.RunFrame();
            UICamera.Notify(dialog.Btn1GameObject, "OnClick", null);
            Assert.True(PlayerLoop.RunUntil(() => answered() && dialog == null, 10f));
            Assert.False(UIManager.GetInstance().isOpenDialog());
            Assert.False(NetworkUI.GetInstance().IsKeepLastRequest());
        }
    }
}
