/*
 * Exercises the title's login queue with a set number of players ahead. WatchPlaces is passed to
 * PlayThrough as a callback and records each place the waiting popup shows. The tests cover three
 * endings: waiting through to entry, entering after the queue's request fails with status 500, and
 * leaving through the close and leave buttons, which cancels the queue step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Title.Zenvalor;
using Xunit;

namespace Wizard.Tests.Events
{
    /// <summary>The title's login queue, told by the server stand-in that players wait ahead.</summary>
    public sealed class LoginQueueTests : IDisposable
    {
        /// <summary>
        /// A new TitleEvents is made for each test, since xUnit builds a new instance per test.
        /// </summary>
        private readonly TitleEvents _title = new TitleEvents();

        public void Dispose()
        {
            _title.Dispose();
        }

        /// <summary>The places the waiting popup shows, each once, in the order shown.</summary>
        private static Action<UIManager> WatchPlaces(List<string> places)
        {
            // The callback is called with the UIManager during play; it may see the same place on
            // many frames.
            return ui =>
            {
                foreach (NtLoginQueueUI popup in UnityEngine.Object.FindObjectsOfType<NtLoginQueueUI>())
                {
                    string place = PrefabBuilder.Get<UILabel>(popup, "_positionLabel").text;
                    DialogBase dialog = popup.GetComponentInParent<DialogBase>();
                    // A place is added only while its dialog is in the WAIT scene, its label is
                    // not empty, and it differs from the last one added; for example, frames
                    // showing 2, 2, 1, 1 record 2 then 1.
                    if (dialog != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT && place != "" && (places.Count == 0 || places[places.Count - 1] != place))
                    {
                        places.Add(place);
                    }
                }
            };
        }

        private static bool WaitingPopupOpen()
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            // Open means the current dialog is in the WAIT scene and holds the queue popup.
            return dialog != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT && dialog.GetComponentInChildren<NtLoginQueueUI>() != null;
        }

        [Fact]
        public void APlayerWaitsItsTurnInTheQueueAndGoesIn()
        {
            _title.Game.Server.Events.QueueAhead = 2;
            List<string> places = new List<string>();

            NtLoginQueueProc queue = _title.PlayThrough<NtLoginQueueProc>(WatchPlaces(places));

            Assert.True(queue.IsFinished);
            // With 2 players ahead, the popup counts down 2 then 1 before the step finishes.
            Assert.Equal(new[] { "2", "1" }, places);
            // the popup goes, and the title's steps go on
            _title.PlayUntil(() => UnityEngine.Object.FindObjectsOfType<NtLoginQueueUI>().Length == 0 && !(TitleEvents.Step is NtLoginQueueProc));
        }

        [Fact]
        public void AQueueThatFailsToAnswerLetsThePlayerIn()
        {
            _title.Game.Server.Events.QueueAhead = 3;
            _title.PlayUntil(WaitingPopupOpen);
            // The failure is forced only after the popup is open, so the queue has already started
            // when its requests begin to fail.
            _title.Game.Server.ForcedHttpStatus = 500;

            NtLoginQueueProc queue = _title.PlayThrough<NtLoginQueueProc>();

            Assert.True(queue.IsFinished);
            // A failed answer still ends with the Enter result.
            Assert.Equal(Zenvalor.LoginQueueResult.Enter, Zenvalor.LoginQueueManager.Current.m_QueueResult);
        }

        [Fact]
        public void APlayerWhoLeavesTheQueueGoesBackToTheTitle()
        {
            _title.Game.Server.Events.QueueAhead = 3;
            _title.PlayUntil(WaitingPopupOpen);
            // Closing the waiting popup opens the leave confirmation, which the next line waits
            // for.
            UICamera.Notify(UIManager.GetInstance().NowOpenDialog.transform.Find("CloseButton").gameObject, "OnClick", null);
            _title.PlayUntil(() => UnityEngine.Object.FindObjectOfType<NtLoginQueueCancelUI>() != null
                && UIManager.GetInstance().NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);

            // LeaveButton confirms leaving, and the step then ends cancelled.
            UICamera.Notify(UnityEngine.Object.FindObjectOfType<NtLoginQueueCancelUI>().transform.Find("LeaveButton").gameObject, "OnClick", null);
            NtLoginQueueProc queue = _title.PlayThrough<NtLoginQueueProc>();

            Assert.True(queue.IsCanceled);
            Assert.True(Zenvalor.LoginQueueManager.Current.IsCanceled);
        }
    }
}
