/*
 * Keeps the video hosting HUD in step with the current mode and scene, and drives automatic pause,
 * stop and resume. CheckAndCreateHUD creates the HUD in recording or publishing mode, or destroys
 * it when neither mode is on. SetHUDScene then enables the HUD buttons and sets their layer for
 * the scene. The Auto helpers pause or stop the manager and can persist an option bit as a marker.
 * The matching AutoResume calls read and clear that bit, so a resume happens only after a pause
 * that saved the bit.
 */
using UnityEngine;


public partial class VideoHostingUtil
{
	//------------------------------------------------HUD設定
	public static void CheckAndCreateHUD(HUDScene scene)
	{
		// Record mode is checked first, so it takes priority if both mode flags are set.
		if(GetRecordModeEnable()) {
			UIManager.GetInstance().CreateVideoHostingHUD(VideoHostingHUD.HUDMode.Recording);
			SetHUDScene(scene);

		}else if(GetPublishModeEnable()) {
			UIManager.GetInstance().CreateVideoHostingHUD(VideoHostingHUD.HUDMode.Publishing);
			SetHUDScene(scene);

		}else {
			UIManager.GetInstance().DestroyVideoHostingHUD();
		}
	}

	public static void SetHUDScene(HUDScene scene)
	{
		VideoHostingHUD hud = UIManager.GetInstance().GetVideoHostingHUD();
		// Without a HUD, the scene is not stored, so GetHUDScene keeps returning the previous
		// scene.
		if(null == hud) {
			return;
		}

		bool enableRecodingButton	= false;
		bool enableSettingButton	= false;
		int layer					= VideoHostingHUD.CONTROLBUTTON_LAYER_DEFAULT;

		// In Home, both buttons are enabled in either mode. In Battle, BattleResult and
		// RoomMatchRobby, publishing disables the recording button. In Title, both are disabled.
		// With neither mode on, both stay false in every case.
		switch(scene)
		{
		case HUDScene.Home:
			if(VideoHostingUtil.GetRecordModeEnable()) {
				enableRecodingButton	= true;
				enableSettingButton		= true;

			}else if(VideoHostingUtil.GetPublishModeEnable()) {
				enableRecodingButton	= true;
				enableSettingButton		= true;
			}
			break;

		case HUDScene.Battle:
			if(VideoHostingUtil.GetRecordModeEnable()) {
				enableRecodingButton	= true;
				enableSettingButton		= true;

			} else if(VideoHostingUtil.GetPublishModeEnable()) {
				enableRecodingButton	= false;
				enableSettingButton		= true;
			}
			// Only Battle changes the layer. Every other scene uses CONTROLBUTTON_LAYER_DEFAULT.
			layer						= VideoHostingHUD.CONTROLBUTTON_LAYER_BATTLE;
			break;

		case HUDScene.BattleResult:
			if(VideoHostingUtil.GetRecordModeEnable()) {
				enableRecodingButton	= true;
				enableSettingButton		= true;

			} else if(VideoHostingUtil.GetPublishModeEnable()) {
				enableRecodingButton	= false;
				enableSettingButton		= true;
			}
			break;

		case HUDScene.RoomMatchRobby:
			if(VideoHostingUtil.GetRecordModeEnable()) {
				enableRecodingButton	= true;
				enableSettingButton		= true;

			}else if(VideoHostingUtil.GetPublishModeEnable()) {
				enableRecodingButton	= false;
				enableSettingButton		= true;
			}
			break;

		case HUDScene.Title:
			if(VideoHostingUtil.GetRecordModeEnable()) {
				enableRecodingButton	= false;
				enableSettingButton		= false;
				// layer は触れない
			
			} else if(VideoHostingUtil.GetPublishModeEnable()) {
				enableRecodingButton	= false;
				enableSettingButton		= false;
			}
			break;
		}
		instance._HUDScene = scene;
		
		hud.SetPushEnablePlay(enableRecodingButton);
		hud.SetPushEnableSetting(enableSettingButton);
		hud.SetControlButtonLayer(layer);
	}

	public static HUDScene GetHUDScene()
	{
		return instance._HUDScene;
	}

	public static bool CheckHUDSceneUploadEnable(HUDScene scene)
	{
		// Upload is allowed in Title and Home, which is also Default, and refused in the three
		// battle and lobby scenes. For example, Battle returns false.
		if(	scene != HUDScene.Battle &&
			scene != HUDScene.BattleResult &&
			scene != HUDScene.RoomMatchRobby)
		{
			return true;
		}
		return false;
	}

	//------------------------------------------------顔カメラ

	public static void FaceCameraAdjustSwitch()
	{
		VideoHostingHUD hud = UIManager.GetInstance().GetVideoHostingHUD();
		if(null == hud) {
			return;
		}
		// Adjustment is offered only in publish mode with the publishing face camera enabled. In
		// every other case the switch is turned off.
		if(GetPublishModeEnable() && VideoHostingManager.instance.GetPublishingFaceCameraEnable()) {
			hud.InitFaceCameraAdjust();
			hud.SetFaceCameraAdjustSwitchEnable(true);
		}else {
			hud.SetFaceCameraAdjustSwitchEnable(false);
		}
	}

	//----------------------------------------------------自動設定
	// 自動設定とは、動画公開や録画の自動停止、自動再開のことでありDisable判定とは違う

	public static bool IsAutoPauseRecording()
	{
		return GetOptionFlagFromPlayerPrefs(Option.AutoPauseRecording);
	}

	public static bool IsAutoStopRecording()
	{
		return GetOptionFlagFromPlayerPrefs(Option.AutoStopRecording);
	}

	public static bool IsAutoPausePublishing()
	{
		return GetOptionFlagFromPlayerPrefs(Option.AutoPausePublishing);
	}

	public static void AutoPausePublishing(bool isSave)
	{
		// Nothing happens if publishing is inactive or already paused, so a pause made by the user
		// is never marked as automatic.
		if( VideoHostingManager.instance.IsPublising() &&
			!VideoHostingManager.instance.IsPublishingPause())
		{
			VideoHostingManager.instance.PausePublishing();
			// The saved bit marks the pause as automatic, so AutoResumePublishing can undo it
			// later.
			if(isSave) {
				SetOptionFlagFromPlayerPrefs(Option.AutoPausePublishing, true);
			}
		}
	}

	public static void AutoPauseRecording(bool isSave)
	{
		if( VideoHostingManager.instance.IsRecording() &&
			!VideoHostingManager.instance.IsRecordingPause())
		{
			VideoHostingManager.instance.PauseRecording();
			if(isSave) {
				SetOptionFlagFromPlayerPrefs(Option.AutoPauseRecording, true);
			}
		}
	}

	public static void AutoStopRecording(bool isSave)
	{
		// Unlike the pause helpers, this stops a paused recording as well.
		if( VideoHostingManager.instance.IsRecording())
		{
			VideoHostingManager.instance.StopRecording();
			if(isSave) {
				SetOptionFlagFromPlayerPrefs(Option.AutoStopRecording, true);
			}
		}
	}

	public static void AutoResumePublishing()
	{
		if(IsAutoPausePublishing())
		{
			if(VideoHostingManager.instance.IsPublishingPause())
			{
				VideoHostingManager.instance.ResumePublishing();
			}
			// The bit is cleared even when publishing was no longer paused, so one automatic pause
			// allows at most one resume.
			SetOptionFlagFromPlayerPrefs(Option.AutoPausePublishing, false);
		}
	}

	public static void AutoResumeRecording()
	{
		if(IsAutoPauseRecording())
		{
			if(VideoHostingManager.instance.IsRecordingPause())
			{
				VideoHostingManager.instance.ResumeRecording();
			}
			SetOptionFlagFromPlayerPrefs(Option.AutoPauseRecording, false);
		}
	}
}
