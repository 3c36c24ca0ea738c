/*
 * Sends the game's network tasks through NetworkManager.Connect to a local game server started for
 * each test and records which callback each call reached. The constructor resets the player loop,
 * starts the server on a free port, points the client's scheme and URL at it, clears certification
 * and creates the manager. Connect then starts the connect coroutine and pumps frames until a
 * callback has fired. If a RecordingNetworkUI is installed, it also stops once a dialog opens.
 * Tests that need a session call SignUp first, and ClearCallbacks separates two requests within
 * one test.
 */
using System;
using System.Collections.Generic;
using Cute;
using GameServer;
using UnityEngine;
using Wizard;
using Xunit;

namespace Wizard.Tests.Network
{
    /// <summary>
    /// The game's own tasks sent by NetworkManager.Connect to the game server stand-in, started here
    /// on a free port of 127.0.0.1.
    /// </summary>
    public sealed class NetworkTests : IDisposable
    {
        private readonly Server _server;
        private readonly NetworkManager _networkManager;

        // What the connection called back.
        private readonly List<NetworkTask.ResultCode> _successes = new List<NetworkTask.ResultCode>();
        private readonly List<NetworkTask.ResultCode> _failures = new List<NetworkTask.ResultCode>();
        /// <summary>
        /// Server result codes passed to the error callback, such as INVALID_PARAMETER or
        /// SESSION_ERROR.
        /// </summary>
        private readonly List<int> _errorCodes = new List<int>();

        public NetworkTests()
        {
            // PlayerLoop is static. Resetting it here and in Dispose means no test runs on a loop
            // left by another.
            PlayerLoop.Reset();
            // Port 0 lets the system choose a free port, and HostAndPort reports the one taken.
            _server = new Server(0);
            _server.Start();
            CustomPreference.SetScemeMode(CustomPreference.eSchemeType.Http);
            // The plain HTTP scheme and the server's host, port and app path together form the
            // address every task below is sent to.
            CustomPreference.SetApplicationServerURL(_server.HostAndPort + Server.AppPath);
            Certification.InitializeFileds();
            _networkManager = new GameObject("Network").AddComponent<NetworkManager>();
            _networkManager.Certification();
        }

        public void Dispose()
        {
            _server.Dispose();
            PlayerLoop.Reset();
        }

        /// <summary>Runs one connection to its end, frame by frame.</summary>
        private void Connect(NetworkTask task, bool isFrashErrorWindow = true)
        {
            // The three lambdas append to the success, failure and error lists. Of the flags after
            // them, only isFrashErrorWindow changes between tests.
            Coroutine running = _networkManager.StartCoroutine(_networkManager.Connect(task,
                r => _successes.Add(r), r => _failures.Add(r), c => _errorCodes.Add(c),
                true, false, isFrashErrorWindow, true));
            // && binds tighter than ||. The wait ends when the manager has stopped connecting and
            // any callback has fired, or when the recording UI has opened a dialog. A dialog can
            // take the place of the failure callback, as the time-out test shows.
            Assert.True(PlayerLoop.RunUntil(() => !_networkManager.isConnect && _successes.Count + _failures.Count + _errorCodes.Count > 0
                || _ui != null && _ui.Opened.Count > 0, 20f));
        }

        /// <summary>
        /// Null until a test installs it, so Connect's dialog check applies only in tests that set
        /// it.
        /// </summary>
        private RecordingNetworkUI _ui;

        /// <summary>The device signs up on the server and takes the session it is given.</summary>
        private GameServer.User SignUp()
        {
            // Signs up under this device's Udid and copies the viewer and session ids into
            // Certification, where later requests pick them up.
            GameServer.User user = _server.Users.SignUp(Certification.Udid, u => { });
            Certification.ViewerId = user.ViewerId;
            Certification.SessionId = user.SessionId;
            return user;
        }

        private void ClearCallbacks()
        {
            _successes.Clear();
            _failures.Clear();
            _errorCodes.Clear();
        }

        [Fact]
        public void VersionCheckPassesForAKnownClientAndRefusesAnEmptyOne()
        {
            PreSignUpCheckTask task = new PreSignUpCheckTask();
            task.SetParameter("local_channel", "local_app", "pc");
            Connect(task);
            // A known channel, app and platform gets exactly one Success.
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);

            ClearCallbacks();
            PreSignUpCheckTask empty = new PreSignUpCheckTask();
            // All-empty parameters reach only the error callback, with INVALID_PARAMETER, and
            // never the success one.
            empty.SetParameter("", "", "");
            Connect(empty);
            Assert.Empty(_successes);
            Assert.Equal(new[] { Apis.INVALID_PARAMETER }, _errorCodes);
        }

        [Fact]
        public void UserNameIsKeptByTheServerAndABlankOneIsRefused()
        {
            GameServer.User user = SignUp();
            NameUpdateTask task = new NameUpdateTask();
            task.SetParameter("Arisa");
            Connect(task);
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
            Assert.Equal("Arisa", _server.Users.Find(user.ViewerId).Name);

            ClearCallbacks();
            NameUpdateTask blank = new NameUpdateTask();
            // A name made only of spaces counts as blank. The server answers NAME_INVALID, the
            // task keeps it as its result code, and the stored name stays as before.
            blank.SetParameter("   ");
            Connect(blank);
            Assert.Equal(new[] { Apis.NAME_INVALID }, _errorCodes);
            Assert.Equal(Apis.NAME_INVALID, blank.GetResultCode());
            Assert.Equal("Arisa", _server.Users.Find(user.ViewerId).Name);
        }

        [Fact]
        public void ResourceDownloadIsTimedFromItsStartToItsEnd()
        {
            GameServer.User user = SignUp();
            // Finishing a download that was never started is refused with INVALID_PARAMETER.
            Connect(new DownloadFinishTask());
            Assert.Equal(new[] { Apis.INVALID_PARAMETER }, _errorCodes);

            ClearCallbacks();
            Connect(new DownloadStartTask());
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
            ClearCallbacks();
            DownloadFinishTask finish = new DownloadFinishTask();
            Connect(finish);
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
            // One start and finish pair counts as one download, and the finish answer's data
            // includes download_time.
            Assert.Equal(1, _server.Users.Find(user.ViewerId).DownloadCount);
            Assert.True(finish.ResponseData["data"].Keys.Contains("download_time"));
        }

        [Fact]
        public void AWrongSessionGetsTheSessionErrorAndItsDialog()
        {
            SignUp();
            // The viewer id stays valid and only the session is wrong, so only the session check
            // fails.
            Certification.SessionId = "not-the-session";
            _ui = new RecordingNetworkUI();
            _networkManager.NetworkUI = _ui;
            Connect(new DownloadStartTask());
            Assert.Equal(new[] { Apis.SESSION_ERROR }, _errorCodes);
            Assert.Equal(new[] { "OpenSessionErrorPopUp" }, _ui.Opened);
            // The loading indicator starts and stops once each around the request, even though the
            // request failed.
            Assert.Equal(new[] { "StartLoading", "StopLoading" }, _ui.Loading);
        }

        [Fact]
        public void AnHttpErrorGoesToTheFailureCallback()
        {
            SignUp();
            // Every answer gets status 500 whatever the request, which leads to the failure
            // callback with Error and sets isError.
            _server.ForcedHttpStatus = 500;
            Connect(new DownloadStartTask());
            Assert.Equal(new[] { NetworkTask.ResultCode.Error }, _failures);
            Assert.True(_networkManager.isError);
            Assert.Empty(_successes);
        }

        [Fact]
        public void ATimeOutFailsWithoutADialogAndIsRetriedFromItsDialog()
        {
            SignUp();
            // A 0.5 second time-out against a 3 second answer delay makes the time-out fire first.
            // Passing false turns the error window off, so the failure callback receives TimeOut.
            _networkManager._timeOutSeconds = 0.5f;
            _server.AnswerDelay = TimeSpan.FromSeconds(3);
            Connect(new DownloadStartTask(), false);
            Assert.Equal(new[] { NetworkTask.ResultCode.TimeOut }, _failures);
            Assert.True(_networkManager.isTimeOut);

            // With the dialog: it opens instead of the failure callback, and its retry sends again.
            ClearCallbacks();
            // With the UI installed, Connect returns when the time-out dialog opens instead of
            // waiting for a callback, and no failure is reported.
            _ui = new RecordingNetworkUI();
            _networkManager.NetworkUI = _ui;
            Connect(new DownloadStartTask());
            Assert.Equal(new[] { "OpenTimeOutErrorPopUp" }, _ui.Opened);
            Assert.Empty(_failures);

            // The delay is removed before Retry, so the task sent again is answered in time,
            // reaches the success callback and clears isTimeOut.
            _server.AnswerDelay = TimeSpan.Zero;
            _networkManager.StartCoroutine(_networkManager.Retry());
            Assert.True(PlayerLoop.RunUntil(() => _successes.Count > 0, 20f));
            Assert.False(_networkManager.isTimeOut);
        }

        /// <summary>The game's network UI as far as the tests need it: it records what it is asked to open.</summary>
        private sealed class RecordingNetworkUI : INetworkUI
        {
            /// <summary>
            /// Names of the INetworkUI methods that opened a dialog or changed screens, in call
            /// order.
            /// </summary>
            public readonly List<string> Opened = new List<string>();
            public readonly List<string> Loading = new List<string>();
            /// <summary>
            /// Holds only what SetKeepLastRequest stored, returned unchanged by IsKeepLastRequest.
            /// </summary>
            private bool _keepLastRequest;

            /// <summary>
            /// Returns the code itself as the text.
            /// </summary>
            public string GetText(string code) { return code; }
            public void StartLoading(bool notEditor = false) { Loading.Add("StartLoading"); }
            public void StopLoading() { Loading.Add("StopLoading"); }
            public void GoToMypage() { Opened.Add("GoToMypage"); }
            public void SoftwareRest() { Opened.Add("SoftwareRest"); }
            public bool IsKeepLastRequest() { return _keepLastRequest; }
            public void SetKeepLastRequest(bool flag) { _keepLastRequest = flag; }
            public void OpenRetryAndToTitleErrorPopUp(string title, string message, string code) { Opened.Add("OpenRetryAndToTitleErrorPopUp"); }
            public void OpenGoToMypageErrorPopUp(string title, string message, string code) { Opened.Add("OpenGoToMypageErrorPopUp"); }
            public void OpenGoToTitleErrorPopUp(string title, string message, string code) { Opened.Add("OpenGoToTitleErrorPopUp"); }
            public void OpenGotoStoreErrorPopup(Action callback = null) { Opened.Add("OpenGotoStoreErrorPopup"); }
            public void OpenRetryFailErrorPopup() { Opened.Add("OpenRetryFailErrorPopup"); }
            public void OpenTimeOutErrorPopUp() { Opened.Add("OpenTimeOutErrorPopUp"); }
            public void OpenHttpStatusErrorPopUp() { Opened.Add("OpenHttpStatusErrorPopUp"); }
            public void OpenResourceVersionUpPopUp() { Opened.Add("OpenResourceVersionUpPopUp"); }
            public void OpenSessionErrorPopUp() { Opened.Add("OpenSessionErrorPopUp"); }
            /// <summary>
            /// The only member that decides instead of recording: it passes the code to
            /// NetworkDefine.IsCloseOnlyDialogError.
            /// </summary>
            public bool isCloseDialogGroupError(int resultCode) { return NetworkDefine.IsCloseOnlyDialogError(resultCode); }
            public void OpenCloseOnlyErrorPopUp(int resultCode) { Opened.Add("OpenCloseOnlyErrorPopUp"); }
            public void OpenStrictServerErrorPopUp(int resultCode) { Opened.Add("OpenStrictServerErrorPopUp"); }
            public void OpenAccountBlockErrorPopUp(int resultCode, string message) { Opened.Add("OpenAccountBlockErrorPopUp"); }
            public void OpenAllMaintenancePopUp(int resultCode, string endTime) { Opened.Add("OpenAllMaintenancePopUp"); }
            public void OpenEachFunctionMaintenancePopUp(int resultCode) { Opened.Add("OpenEachFunctionMaintenancePopUp"); }
            public void OpenOtherServerErrorPopUp(int resultCode) { Opened.Add("OpenOtherServerErrorPopUp"); }
            public void OpenSocialServiceNoResponseErrorPopup() { Opened.Add("OpenSocialServiceNoResponseErrorPopup"); }
            public void OpenChangeBanshuSessionErrorPopUp() { Opened.Add("OpenChangeBanshuSessionErrorPopUp"); }
            public void OpenNetworkSolutionAlert() { Opened.Add("OpenNetworkSolutionAlert"); }
            public void OpenOverseasIpBlockErrorPopUp() { Opened.Add("OpenOverseasIpBlockErrorPopUp"); }
        }
    }
}
