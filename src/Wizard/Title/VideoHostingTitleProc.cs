/*
 * Title step that handles recording or publishing left on by the last session. If the auto-stop
 * check or the stored IsRecording flag is set, it shows the recording privacy dialog, clears both
 * stored flags, re-enables record mode and creates the title HUD with a system init request. The
 * publishing branch does the same for publishing and is reached only when recording does not
 * apply. The step finishes when the dialog closes, or at once when neither applies; IsCanceled is
 * always false.
 */
using UnityEngine;

namespace Wizard.Title
{
    public class VideoHostingTitleProc : ITitleProc
    {
        public bool IsFinished { get; private set; }
        public bool IsCanceled
        {
            get
            {
                return false;
            }
        }

        public void Start()
        {
            if (VideoHostingUtil.IsAutoStopRecording() || 
                VideoHostingUtil.GetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.IsRecording))
            {
                // The dialog only gets _OnClose here; the flag and HUD changes below run at once,
                // while IsFinished waits for the close.
                VideoHostingUtil.CreateDialogPrivacyAutoStopRecordingTitle(_OnClose);

                VideoHostingUtil.SetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.AutoStopRecording, false);
                VideoHostingUtil.SetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.IsRecording, false);
                VideoHostingUtil.SetRecordModeEnable(true);
                VideoHostingUtil.CheckAndCreateHUD(VideoHostingUtil.HUDScene.Title);
                UIManager.GetInstance().GetVideoHostingHUD().SetReqInitFromSystem(true);
            }
            else if (
              VideoHostingUtil.IsAutoPausePublishing() ||
              VideoHostingUtil.GetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.IsPublishing))
            {
                VideoHostingUtil.CreateDialogPrivacyAutoPausePublishingTitle(_OnClose);

                VideoHostingUtil.SetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.AutoPausePublishing, false);
                VideoHostingUtil.SetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.IsPublishing, false);
                VideoHostingUtil.SetPublishModeEnable(true);
                VideoHostingUtil.CheckAndCreateHUD(VideoHostingUtil.HUDScene.Title);
                UIManager.GetInstance().GetVideoHostingHUD().SetReqInitFromSystem(true);
            }
            else
            {
                IsFinished = true;
            }
        }

        private void _OnClose()
        {
            IsFinished = true;
        }
    }
}
