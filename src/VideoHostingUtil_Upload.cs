/*
 * Handles recording upload and the sound muting around it. UploadRecordingAndSoundMute mutes all
 * sound and starts the manager's upload only when recorded data exists and no upload is running;
 * otherwise it shows a no-data dialog. _DelayUpload closes the center loading indicator before
 * calling it. _ReturnSoundMute restores the mute state saved in PlayerPrefs. _InitHUDForPublishing
 * is a coroutine that waits frame by frame for the HUD to finish initializing before starting HUD
 * publishing and the face camera switch.
 */
using UnityEngine;

using System.Collections;

using Wizard;

public partial class VideoHostingUtil
{
	public static void UploadRecordingAndSoundMute()
	{
		// If an upload is already running, the no-data dialog is shown too.
		if (VideoHostingManager.instance.HasRecordedData() && !VideoHostingManager.instance.IsUploading()) {
			_OverrideSoundMute();
			VideoHostingManager.instance.UploadRecording();
		}
		else {
			CreateDialogNotHasRecordedData();
		}
	}

	private static void _OverrideSoundMute()
	{
		GameMgr.GetIns().GetSoundMgr().AllMute(true);
	}

	private static void _ReturnSoundMute()
	{
		GameMgr.GetIns().GetSoundMgr().AllMute(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SOUND_MUTE));
	}

	private static void _DelayUpload()
	{
		UIManager.GetInstance().closeInSceneCenterLoading(true, false);
		UploadRecordingAndSoundMute();
	}

	private static IEnumerator _InitHUDForPublishing()
	{
		VideoHostingHUD vhHUD = UIManager.GetInstance().GetVideoHostingHUD();
		// Yields one frame per check, so this must run as a coroutine.
		while (!vhHUD.GetInitialized()){
			yield return null;
		}

		UIManager.GetInstance().GetVideoHostingHUD().OnStartPublishing();
		FaceCameraAdjustSwitch();
	}
}
