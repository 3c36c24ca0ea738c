/*
 * Builds the video hosting dialogs and the settings screen through UIManager and DialogBase. Most
 * dialogs go through one shared builder that looks up system text keys, sets small size, the
 * button layout and an overlay depth of 5000. Several dialogs choose their text by checking
 * publishing before recording. Their buttons or close events are tied to the auto pause, stop and
 * resume helpers, and to caller callbacks that run after them. CheckVideoHostingAndExecAction
 * either runs the caller's action at once or defers it until a notice dialog is closed.
 */
using UnityEngine;

using System;

using Wizard;

public partial class VideoHostingUtil
{
	//--------------------------------------------画面構成

	public static void CreateVideoHostingSetting()
	{
		// While recording or publishing is active, the settings screen is not opened; an
		// explanation dialog is shown instead.
		if(VideoHostingManager.instance.IsRecording() || VideoHostingManager.instance.IsPublising())
		{
            CreateDialogInvalidOperation();
			return;
		}
		UIManager uiMgr = UIManager.GetInstance();
		VideoHostingSettingRoot obj = uiMgr.CreateVideoHostingSettingRoot();
		obj.SetTitleLabel(GetVideoHostingSettingTitle());
	}

	public static string GetVideoHostingSettingTitle()
	{
		return Data.SystemText.Get("VideoHosting_0001");
	}

	//--------------------------------------------ダイアログ

	#region VideoHostingDialogCommon

	private static DialogBase _CreateVideoHostingDialogCommon(string strKeyTitle, string strKeyText)
	{
		return _CreateVideoHostingDialogCommon(DialogBase.ButtonLayout.OkBtn, strKeyTitle, strKeyText, "", "");
	}

	/// <summary>
	/// All string arguments are system text keys, not display text. If both button keys are set,
	/// both labels are changed. If only the first is set, only one label is changed. If neither is
	/// set, the layout's default labels stay.
	/// </summary>
	private static DialogBase _CreateVideoHostingDialogCommon(DialogBase.ButtonLayout layout, string strKeyTitle, string strKeyText, string strKeyButton1, string strKeyButton2)
	{
		SystemText st = Data.SystemText;
		UIManager uiMgr = UIManager.GetInstance();

		DialogBase obj = uiMgr.CreateDialogClose(false);
		obj.SetSize(DialogBase.Size.S);
		obj.SetButtonLayout(layout);
		obj.SetTitleLabel(st.Get(strKeyTitle));
		obj.SetText(st.Get(strKeyText), false);
		if(!string.IsNullOrEmpty(strKeyButton1) && !string.IsNullOrEmpty(strKeyButton2))
		{
			obj.SetButtonText(st.Get(strKeyButton1), st.Get(strKeyButton2), null, null);
		}
		else if(!string.IsNullOrEmpty(strKeyButton1))
		{
			obj.SetButtonText(st.Get(strKeyButton1), null, null, null);
		}
		obj.SetPanelDepth(VIDEOHOSTING_DIALOG_OVERLAY_DEPTH);

		return obj;
	}

	#endregion

	#region Recording

	public static void CreateDialogNotHasRecordedData()
	{
		_CreateVideoHostingDialogCommon("Common_0021", "VideoHosting_0075");
	}

	public static void CreateDialogStopRecording(bool isUseUploadButton, bool isTimeOut)
	{
		string strKeyText = "";
		if(isUseUploadButton)
		{
			strKeyText = isTimeOut ? "VideoHosting_0049" : "VideoHosting_0051";
			string strKeyButton = "VideoHosting_0021";
			// The first button uses the Common_0004 key and the second uses the upload key. Only
			// the second button is given an upload action.
			DialogBase obj = _CreateVideoHostingDialogCommon(DialogBase.ButtonLayout.BlueBtn_CancelBtn, "Common_0021", strKeyText, "Common_0004", strKeyButton);
			obj.onPushButton2 += delegate() {
				// The upload is delayed by DELAY_UPLOAD_SEC (0.3 s) through a coroutine on the
				// singleton instance, because the static method cannot start coroutines itself.
				instance.StartCoroutine(Timer.DelayMethod(DELAY_UPLOAD_SEC, _DelayUpload));
			};
			// This dialog goes to depth 5010, ten above the shared 5000, so it appears over any
			// other video hosting dialog. The other branch below does the same.
			obj.SetPanelDepth(VIDEOHOSTING_DIALOG_OVERLAY_DEPTH_AUTOSTOP);
		}
		else
		{
			strKeyText = isTimeOut ? "VideoHosting_0024" : "VideoHosting_0050";
			DialogBase obj = _CreateVideoHostingDialogCommon(DialogBase.ButtonLayout.OkBtn, "Common_0021", strKeyText, "Common_0004", "");
			obj.SetPanelDepth(VIDEOHOSTING_DIALOG_OVERLAY_DEPTH_AUTOSTOP);
		}
	}

	private static void _CreateDialogStopPublishing(bool isTimeOut)
	{
		string strKeyText = "";
		if(isTimeOut)
		{
			strKeyText = "VideoHosting_0039";
		}
		else
		{
			strKeyText = "VideoHosting_0040";
		}
		_CreateVideoHostingDialogCommon("Common_0021", strKeyText);
	}

    // 対応していない機種
	public static void CreateDialogNotSupported()
	{
		_CreateVideoHostingDialogCommon("Error_0001", "VideoHosting_0080");
	}

	// 無効な操作
	public static void CreateDialogInvalidOperation()
	{
		string strKeyText = "";
		if(VideoHostingManager.instance.IsPublising())
		{
			strKeyText = "VideoHosting_0067";
		}
		else if(VideoHostingManager.instance.IsRecording())
		{
			strKeyText = "VideoHosting_0068";
		}
		_CreateVideoHostingDialogCommon("Common_0021", strKeyText);
	}

	public static void CreateDialogPrivacyAccount()
	{
		string strKeyText = "";
		if(VideoHostingManager.instance.IsPublising())
		{
			strKeyText = "VideoHosting_0057";
		}
		else if(VideoHostingManager.instance.IsRecording())
		{
			strKeyText = "VideoHosting_0056";
		}
		_CreateVideoHostingDialogCommon(DialogBase.ButtonLayout.OkBtn, "Common_0021", strKeyText, "Common_0004", "");
	}

	public static void CreateDialogAchievementEnter()
	{
		string strKeyText = "";
		if(VideoHostingManager.instance.IsPublising())
		{
			strKeyText = "VideoHosting_0072";
		}
		else if(VideoHostingManager.instance.IsRecording())
		{
			strKeyText = "VideoHosting_0068";
		}
		_CreateVideoHostingDialogCommon(DialogBase.ButtonLayout.OkBtn, "Common_0021", strKeyText, "Common_0004", "");
	}

	public static void CreateDialogPrivacyBuyCrystalEnter(Action cbPushOK)
	{
		DialogBase obj = null;
		// Publishing is checked first. If both publishing and recording are active, only the
		// publishing dialog is built.
		if(VideoHostingManager.instance.IsPublising())
		{
			string strKeyTitle = "VideoHosting_0078";
			string strKeyText = "VideoHosting_0054";
			string strKeyButton = "VideoHosting_0063";
			obj = _CreateVideoHostingDialogCommon(DialogBase.ButtonLayout.BlueBtn_CancelBtn, strKeyTitle, strKeyText, strKeyButton, "");
			obj.onPushButton1 +=
				delegate()
				{
					// Passing true saves the AutoPausePublishing bit.
					// CreateDialogPrivacyBuyCrystalExit later reads that bit to resume publishing.
					AutoPausePublishing(true);
				};
		}
		else if(VideoHostingManager.instance.IsRecording())
		{
			string strKeyTitle = "VideoHosting_0079";
			string strKeyText = "VideoHosting_0052";
			string strKeyButton = "VideoHosting_0048";
			obj = _CreateVideoHostingDialogCommon(DialogBase.ButtonLayout.BlueBtn_CancelBtn, strKeyTitle, strKeyText, strKeyButton, "");
			obj.onPushButton1 +=
				delegate()
				{
					// Recording is stopped without saving the AutoStopRecording bit.
					AutoStopRecording(false);
				};
		}
		// If neither mode is active, no dialog is created and cbPushOK is never invoked.
		if(null == obj)
		{
			return;
		}
		if(null != cbPushOK)
		{
			// The caller's callback is added after the pause or stop handler, so it runs second
			// when the first button is pressed.
			obj.onPushButton1 += cbPushOK;
		}
	}

	public static void CreateDialogPrivacyBuyCrystalExit()
	{
		DialogBase obj = _CreateVideoHostingDialogCommon(DialogBase.ButtonLayout.OkBtn, "Common_0021", "VideoHosting_0055", "Common_0004", "");
		// On close, AutoResumePublishing resumes only if the saved auto-pause bit is set, and then
		// clears that bit.
		obj.OnClose += AutoResumePublishing;
	}

	public static void CreateDialogPrivacyAutoStopRecordingTitle(Action cbPushOK)
	{
		DialogBase obj = _CreateVideoHostingDialogCommon(DialogBase.ButtonLayout.OkBtn, "Common_0021", "VideoHosting_0066", "Common_0004", "");
		obj.OnClose += cbPushOK;
	}

	public static void CreateDialogPrivacyAutoPausePublishingTitle(Action cbPushOK)
	{
		DialogBase obj = _CreateVideoHostingDialogCommon(DialogBase.ButtonLayout.OkBtn, "Common_0021", "VideoHosting_0065", "Common_0004", "");
		obj.OnClose += cbPushOK;
	}

	#endregion

	//--------------------------

	public static void CreateNicoNicoNotification()
	{
		SystemText st = Data.SystemText;
		UIManager uiMgr = UIManager.GetInstance();

		DialogBase dialogComponent		= uiMgr.CreateDialogClose(false);
		dialogComponent.SetSize(DialogBase.Size.M);
		dialogComponent.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		dialogComponent.SetTitleLabel(st.Get("VideoHosting_0037"));
		dialogComponent.SetButtonText(st.Get("Common_0004"), st.Get("Common_0005"), null, null);

		// A copy of the serialized prefab becomes the dialog body. The copy's component receives
		// the dialog so it can act on it.
		GameObject niconicoNotifcation = GameObject.Instantiate(instance._niconicoNotifcation) as GameObject;
		dialogComponent.SetObj(niconicoNotifcation);
		niconicoNotifcation.GetComponent<VideoHostingNicoNicoNotification>().SetParent(dialogComponent); 
	}

	public static void CheckVideoHostingAndShowAchievement(Action cbAchievement)
	{
		// The action always runs at once; no check is made.
		cbAchievement();
	}

	public static void CheckVideoHostingAndExecAction(Action cbClose)
	{
		// Paused publishing or recording counts as inactive here, so the caller's action runs
		// without a notice.
		bool isPublishing = VideoHostingManager.instance.IsPublising() && !VideoHostingManager.instance.IsPublishingPause();
		bool isRecording  = VideoHostingManager.instance.IsRecording() && !VideoHostingManager.instance.IsRecordingPause();
		if(isPublishing || isRecording)
		{
			SystemText st = Data.SystemText;
			UIManager uiMgr = UIManager.GetInstance();

			DialogBase obj = uiMgr.CreateDialogClose(false);
			obj.SetSize(DialogBase.Size.S);
			obj.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			obj.SetTitleLabel(st.Get("Common_0021"));
			obj.SetButtonText(st.Get("Common_0004"), null, null, null);
			obj.SetPanelDepth(VIDEOHOSTING_DIALOG_OVERLAY_DEPTH);
			obj.OnClose += cbClose;
			// If both are active, the publishing text wins.
			if(isPublishing)
			{
				obj.SetText(st.Get("VideoHosting_0069"), false);
			}
			else
			{
				obj.SetText(st.Get("VideoHosting_0077"), false);
			}
			return;
		}
		// Reached only when neither mode is actively running, so cbClose runs synchronously.
		cbClose();
	}
}
