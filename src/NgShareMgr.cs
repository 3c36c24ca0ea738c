/*
 * Runs every share in the game through one singleton. A static constructor builds a persistent
 * NgShare object with a hidden full-screen click mask. Most share methods run the same steps:
 * record the channel, set isShareing, and check that the channel's app is installed, showing a
 * dialog and stopping if it is not. The picture methods then turn the mask on and generate a QR
 * code before starting a coroutine on the NgShare component. The result returns through
 * OnShareCallBack, which shows the outcome, fires and clears mShareCallBack, hides the mask and,
 * on success, sends a mission request.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zenvalor;
using Wizard;
using Cute;


public class NgShareMgr {


	private static NgShareMgr m_inst;

    private static GameObject m_shareObj;
    
    private static GameObject m_ShareMaskObj;//用与挡住屏幕的点击

    public static NgShare m_ngShare;//唯一物件

    public Action<bool> mShareCallBack;

    private NgShareParams mCurShareParams;
    

    private bool isScreeningShot=false;//主要用于截图分享时候点击屏蔽

    /// <summary>
    /// isShareing is set when a share starts and cleared by OnEndShareing; isShareResultDialog
    /// stays true while the result dialog is open.
    /// </summary>
    public bool isShareing = false;
    public bool isOpenShareDialog = false;
    public bool isShareResultDialog = false;

    /// <summary>
    /// OnShareCallBack reads this to pick the result text, so a share started before the previous
    /// one answers also replaces the channel used for that message.
    /// </summary>
    private ShareConst.ShareChannel mCurChannle;

    /// <summary>
    /// Only the keys matter: IsSpecialProcessMachine uses ContainsKey with the exact model string,
    /// so a model must match character for character.
    /// </summary>
    private Dictionary<string,bool> m_SpecialMachineNameDic = new Dictionary<string ,bool>(){
        {"Xiaomi Redmi Note 2",true},
        {"Meizu PRO 7 Plus",true},
    };


	/// <summary>
	/// A static constructor runs once, before any member of the class is first used, so getInstance
	/// finds the singleton. The mask child is a 2000x2000 BoxCollider under a UIPanel at depth
	/// 10000 on layer 26. It starts inactive until ShowMask enables it.
	/// </summary>
	static NgShareMgr()
	{
        if (m_inst == null)
        {
            m_inst = new NgShareMgr();
            if (m_shareObj == null)
            {
                m_shareObj = new GameObject("NgShare");
                m_shareObj.SetActive(true);
                m_ngShare = m_shareObj.AddComponent<NgShare>();
                GameObject.DontDestroyOnLoad(m_shareObj);//过场景的时候不销毁

                m_ShareMaskObj = new GameObject("m_ShareMask");
                m_ShareMaskObj.transform.parent = m_shareObj.transform;
                m_ShareMaskObj.transform.localScale = Vector3.one;
                m_ShareMaskObj.transform.localPosition = Vector3.zero;
                BoxCollider box = NGUITools.AddMissingComponent<BoxCollider>(m_ShareMaskObj);
                box.size = new Vector3(2000f, 2000f, 0);
                UIPanel panel = NGUITools.AddMissingComponent<UIPanel>(m_ShareMaskObj);
                panel.depth = 10000;
                m_ShareMaskObj.layer = 26;
                m_ShareMaskObj.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Sharing counts as open when either of the two open flags is enabled.
    /// </summary>
    public static bool IsOpenShare()
    {
        bool isOpenSinaShare = OpenFlagMgr.IsEnabled(OpenFlagType.WEIBO_SHARE_BUTTON);
        bool isOpenWeixinShare = OpenFlagMgr.IsEnabled(OpenFlagType.WEIXIN_SHARE_BUTTON);
        return isOpenSinaShare || isOpenWeixinShare;
    }

    /// <summary>
    /// Calling CancelInvoke before each Invoke drops any call still pending from an earlier
    /// request, so two quick calls run DoShare only once, with the newer data. CloseShareMask is
    /// scheduled for 2.5 seconds either way.
    /// </summary>
    public void StartToShare(ShareConst.ShareChannel type, NgShareParams shareParams, float delyaTime)
    {
        mCurChannle = type;
        mCurShareParams = shareParams;
        m_ngShare.SetShareData(mCurChannle, mCurShareParams);
        ShowMask(shareParams.mShareType == NgShareType.ShotPic);
        
        m_ngShare.CancelInvoke("DoShare");
        m_ngShare.Invoke("DoShare", delyaTime);

        m_ngShare.CancelInvoke("CloseShareMask");
        m_ngShare.Invoke("CloseShareMask", 2.5f);
    }

	public static NgShareMgr getInstance()
	{
		return m_inst;
	}

    //小米2SD卡有问题
    public bool IsSpecialProcessMachine()
    {
        // ShareBgUI.UpdateData uses a true result to switch to the non-transparent frame and to
        // show the QR backing.
        bool result = false;
        string mName = Toolbox.DeviceManager.GetModelName();
        if (m_SpecialMachineNameDic.ContainsKey(mName))
        {
            result = true;
        }

        return result;
    }

    public void ShowMask(bool showMask)
    {
        if (m_ShareMaskObj != null)
        {
            m_ShareMaskObj.SetActive(showMask);
        }
    }

    /// <summary>
    /// CheckIsScreeningShot reports the flag set here.
    /// </summary>
    public void SetScreenShot(bool flag)
    {
        isScreeningShot = flag;
        ShowMask(flag);
    }

    public bool CheckIsScreeningShot()
    {
        return isScreeningShot;
    }

    /// <summary>
    /// The stored callback is read and then cleared, so it fires at most once per share. The mask
    /// and isShareing are reset before the success task is sent.
    /// </summary>
    public void OnShareCallBack(int code, string data)
    {
        // The SDK's callbacks give code 0 for success, as its login does; any other code is a failure.
        bool isSuccess = code == 0;
        LogHelper.Log(string.Format("CallbackMessage - OnShare : code={0}, msg={1}", code, isSuccess));

        string result = ShareConst.GetShareSuccessStr(mCurChannle, isSuccess);
        ShowDialog(result);

        if (mShareCallBack != null)
        {
            mShareCallBack(isSuccess);
        }
        mShareCallBack = null;

        OnEndShareing();

        if (isSuccess)
        {
            OnShareSuccess();
        }
    }

    private void OnShareSuccess()
    {
        if (m_ngShare == null)
        {
            getInstance();
        }


        var task = new NtShareMissionTask();

        // The task runs as a coroutine on the NgShare component, and both result handlers are
        // empty.
        m_ngShare.StartCoroutine(Toolbox.NetworkManager.Connect(task, (resultCode) =>
        {
        }, (resultCode =>
        {
        })));
    }

    private void OnEndShareing()
    {
        isShareing = false;
        ShowMask(false);
    }

    private void OnStartShareing()
    {
        isShareing = true;
    }

    /// <summary>
    /// The dialog is placed two depth steps above the current dialog depth so that it draws on top.
    /// </summary>
    private void ShowDialog(string str)
    {
        isShareResultDialog = true;
        SystemText systemText = Data.SystemText;
        DialogBase dialog = UIManager.GetInstance().CreateConfirmationDialog(str, "", null, "");
        dialog.SetTitleLabel(systemText.Get("NtShare_203"));
        dialog.SetText(str, false);
        int depth = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();
        dialog.SetPanelDepth(depth + 2);
        dialog.OnClose += () =>
        {
            isShareResultDialog = false;
        };
    }

    public bool CheckChannelAppExist(ShareConst.ShareChannel channel)
    {
        return m_ngShare.CheckChannelAppExist(channel);
    }

    /// <summary>
    /// If the app is missing, this shows the missing-app text and ends the share (clearing
    /// isShareing and hiding the mask) before returning false.
    /// </summary>
    private bool CheckChannelProcess(ShareConst.ShareChannel channel)
    {
        bool isExist = CheckChannelAppExist(channel);  
        if (!isExist)
        {
            string result = ShareConst.GetShareAppExistStr(channel);
            ShowDialog(result);
            OnEndShareing();
        }
        return isExist;
    }

    private void ShareOneText(ShareConst.ShareChannel channel, string title = "", string text = "")
    {
        mCurChannle = channel;
        OnStartShareing();
        if (!CheckChannelProcess(channel)) { return; }
        m_ngShare.ShareOneText(channel, title, "", text);
    }

    public void ShareOneLink(ShareConst.ShareChannel channel, NgShareParams shareParams)
    {
        mCurChannle = channel;
        OnStartShareing();
        if (!CheckChannelProcess(channel)) { return; }
        m_ngShare.ShareOneLink(channel, shareParams);
    }

    public void ShareByScreenRect(ShareConst.ShareChannel channel, Rect screeRect, NgShareParams shareParams)
    {
        mCurChannle = channel;
        OnStartShareing();
        if (!CheckChannelProcess(channel)) { return; }
        SetScreenShot(true);            
        // The coroutine starts only once GenerateQrCode calls back. The success flag is ignored,
        // and the QR path, which may be empty, is passed on.
        Action<bool, string> generateCallBack = (bool isSucc, string qrCodePath) =>
        {
            m_ngShare.StartCoroutine(m_ngShare.ShareByScreenRect(channel, screeRect, shareParams, qrCodePath));
        };
        GenerateQrCode(shareParams,generateCallBack);
    }

	public void ShareOnePicture(ShareConst.ShareChannel channel, NgShareParams shareParams)
    {
        mCurChannle = channel;
        OnStartShareing();
        if(!CheckChannelProcess(channel))
        {
            ShowMask(false);
            return;
        }
      
        SetScreenShot(true);
        Action<bool, string> generateCallBack = (bool isSucc, string qrCodePath) =>
        {
            LogHelper.Log("GenerateQrCode callBack !");
            m_ngShare.StartCoroutine(m_ngShare.OnShareOnPicture(channel, shareParams, qrCodePath));
        };
        GenerateQrCode(shareParams, generateCallBack);
    }

    public void ShareOnePictureWithoutNothing(ShareConst.ShareChannel channel,string imgPath, NgShareParams shareParams)
    {
        mCurChannle = channel;
        OnStartShareing();
        if (!CheckChannelProcess(channel)) { return; }
        m_ngShare.SharePicture(channel, imgPath, shareParams);
    }

    public void ShareOnePictureByBg(ShareConst.ShareChannel channel, Camera uiCamera, UISprite bgSprite, UIRoot uiroot, NgShareParams shareParams)
    {
        mCurChannle = channel;
        OnStartShareing();
        if (!CheckChannelProcess(channel)) { return; }
        SetScreenShot(true);

        Action<bool, string> generateCallBack = (bool isSucc, string qrCodePath) =>
        {
            m_ngShare.StartCoroutine(m_ngShare.SharePictureByBg(channel, uiCamera, uiroot, bgSprite, shareParams, qrCodePath));
        };
        GenerateQrCode(shareParams, generateCallBack);
    }

    /// <summary>
    /// With isNeedBg false, the callback runs at once with an empty path; if no callback was given,
    /// nothing happens.
    /// </summary>
    private void GenerateQrCode(NgShareParams shareParams, Action<bool, string> GenerateCallBack = null)
    {
        LogHelper.Log("Start Generate Code !");
        if (!shareParams.isNeedBg)
        {
            if (GenerateCallBack != null)
            {
                GenerateCallBack(true,"");
                return;
            }
        }
        else
        {
            QRCodeMgr.GenerateCodeByParams(shareParams.mQrType, GenerateCallBack, shareParams.qrCodeUrlParams);
        }
    }

    public void ShareReplaceBgObj(ShareConst.ShareChannel channel, GameObject bgObj, NgShareParams shareParams)
    {
        mCurChannle = channel;
        OnStartShareing();
        if (!CheckChannelProcess(channel)) { return; }
        SetScreenShot(true);
        LogHelper.Log("ShareReplaceBgObj start!");
        // This path skips QR generation and starts the background-replacement coroutine right
        // away.
        m_ngShare.StartCoroutine(m_ngShare.OnReplaceBg(channel, bgObj, shareParams));
    }

    public void ShareByOnePicture(ShareConst.ShareChannel channel, Texture2D tex, NgShareParams shareParams)
    {
        mCurChannle = channel;
        OnStartShareing();
        if (!CheckChannelProcess(channel)) { return; }
        SetScreenShot(true);

        Action<bool, string> generateCallBack = (bool isSucc, string qrCodePath) =>
        {
            LogHelper.Log("ShareByOnePicture callBack !");
            m_ngShare.StartCoroutine(m_ngShare.OnShareByOnePicture(channel, tex, shareParams, qrCodePath));
        };
        GenerateQrCode(shareParams, generateCallBack);
    }

    public void ShareVideo(ShareConst.ShareChannel channel, string videoPath)
    {
    }
}
