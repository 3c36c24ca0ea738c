/*
 * A button bar on the title screen holds the menu, user-center, question, QR-scan and age-rating
 * buttons. Start sets the initial state, hooks every click handler and publishes the instance
 * through Instance. OnDestroy clears Instance together with the SDK callback. The red point is
 * hidden at start. It is shown when the SDK calls onDarenUpdate, and a user-center click hides it
 * again. A menu click runs LocalCacheConfigTask and then builds a settings dialog from MenuObject;
 * its cache-clear entry opens a ClearCacheObject copy inside a second dialog.
 */
using Cute;
using BrivoRix.Unity3d;
using UnityEngine;
using Wizard;

public class NTTitleMenu : MonoBehaviour {
    public GameObject btnMenu;
    public GameObject btnUserCenter;
    public GameObject redPoint;
    public GameObject btnQuestion;
    public GameObject btnQrCode;
    public UIGrid gridBtn;
    public GameObject ParentObject;
    public GameObject MenuObject;
    public NtClearCache ClearCacheObject;
    public static NTTitleMenu Instance;
    public GameObject btnAge;

    private void Start() {
        initUI();
        initEventListener();

        Instance = this;
    }

    //========================================
    // public members
    //========================================
    public void ResetUserCenter() {
        // The user-center button appears only when the SDK reports the feature, and the grid is
        // repositioned so hidden buttons leave no gap.
        if(SdkU3d.hasFeature("FEATURE_HAS_MANAGER")) {
            btnUserCenter.SetActive(true);
        }
        else {
            btnUserCenter.SetActive(false);
        }
        gridBtn.Reposition();
    }

    private void OnDestroy() {
        // The SDK callback is cleared here so that a later update does not reach this destroyed
        // object.
        UnisdkMgr.GetInstance().DarenUpdateCallback = null;
        Instance = null;
    }
    //========================================
    // private members
    //========================================
    private void initUI() {
        // The callback is registered before the query below, so a reply to that query is delivered
        // to this menu.
        UnisdkMgr.GetInstance().DarenUpdateCallback = onDarenUpdate;
        SdkU3d.ntIsDarenUpdated();
        redPoint.SetActive(false);

        ResetUserCenter();
    }

    /// <summary>
    /// Hides the QR button and closes the gap in the grid; called from outside when channel
    /// functions report back.
    /// </summary>
    public void OnChannelFunctionCallback() {
        btnQrCode.SetActive(false);
        gridBtn.Reposition();
    }

    private void onDarenUpdate() {
        redPoint.SetActive(true);
    }

    private void initEventListener() {
        UIEventListener.Get(btnMenu).onClick = this.onClickMenu;
        UIEventListener.Get(btnUserCenter).onClick = this.onClickUserCenter;
        UIEventListener.Get(btnQuestion).onClick = this.onClickQuestion;
        UIEventListener.Get(btnQrCode).onClick = this.onClickQrCode;
        UIEventListener.Get(btnAge).onClick = this.onClickAgeBtn;
    }

    /// <summary>
    /// 点击了 NT游戏规制分级介绍
    /// </summary>
    /// <param name="btn"></param>
    private void onClickAgeBtn(GameObject btn) {
        // The dialog is shown only when the current server has non-empty age text; otherwise the
        // click does nothing.
        if(Toolbox.ServerListManager.CurServerInfo != null && !string.IsNullOrEmpty(Toolbox.ServerListManager.CurServerInfo.NtTitleAgeText)) {
            var dia = UIManager.GetInstance().CreateDialogClose(false);
            dia.SetSize(DialogBase.Size.XL);
            dia.SetTitleLabel(Data.SystemText.Get("Nt_Title_008")); // NT游戏规制分级
            dia.SetTextAlignment(NGUIText.Alignment.Left);
            dia.SetText(Toolbox.ServerListManager.CurServerInfo.NtTitleAgeText, true);
            dia.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        }
    }

    private void onClickMenu(GameObject btn) {
        // Menu and user-center clicks are ignored while the title's game setup is running.
        if(Toolbox.TitleUI != null && Toolbox.TitleUI.m_gameSetup.IsRunning) {
            return;
        }

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

        // The dialog is built inside the task's completion callback, whatever result code that
        // callback passes. So it appears only after the connection call reports back.
        StartCoroutine(Toolbox.NetworkManager.Connect(new LocalCacheConfigTask(), (NetworkTask.ResultCode ResultCode) => {
            var textData = Data.SystemText;
            var dia = UIManager.GetInstance().CreateDialogClose(false);
            dia.SetSize(DialogBase.Size.S);
            dia.SetTitleLabel(textData.Get("Title_0006")); // 游戏设置
            dia.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

            // Each click clones a fresh copy of the menu template and hands it to the dialog via
            // SetObj, so the copies are not shared between dialogs.
            var obj = Object.Instantiate(MenuObject);

            var leaveGameBtn = obj.transform.Find("Button1").gameObject;
            leaveGameBtn.transform.Find("Button1Label").GetComponent<UILabel>().text = textData.Get("Nt_Maintain_003");
            UIEventListener.Get(leaveGameBtn).onClick = (btn1) => {
                dia.Close();
                UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(CustomPreference.GetInformationUrl(), string.Empty);
            };

            // 一键清理
            var cleraCache = obj.transform.Find("Button2").gameObject;
            cleraCache.transform.Find("Button1Label").GetComponent<UILabel>().text = textData.Get("Nt_Maintain_007");
            UIEventListener.Get(cleraCache).onClick = (btn2) => {
                dia.Close();
                ShowCacheClearInfo();
            };

            // 隐藏协议按钮
            var zenvaLorBtn = obj.transform.Find("Button3").gameObject;
            // The third template button is always hidden in this menu.
            zenvaLorBtn.SetActive(false);

            dia.SetObj(obj);
        }, null, null, true, false, true, true));
    }

    private void onClickUserCenter(GameObject btn) {
        if (Toolbox.TitleUI != null && Toolbox.TitleUI.m_gameSetup.IsRunning) {
            return;
        }

        redPoint.SetActive(false);

        if (SdkU3d.hasFeature("FEATURE_HAS_MANAGER")) {
            UnisdkMgr.GetInstance().Log("有用户中心");
            SdkU3d.ntOpenManager();
        }
        else {
            UnisdkMgr.GetInstance().Log("无用户中心");
        }
    }

    private void onClickQuestion(GameObject btn) {
    }

    private void onClickQrCode(GameObject btn) {
        // The scan flag is set before the scanner opens.
        UnisdkMgr.GetInstance().isScan = true;
        UIManager.OpenQrCodeScan();
    }

    private void ShowCacheClearInfo() {
        NtClearCache dia = Object.Instantiate(ClearCacheObject);
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

        SystemText textData = Data.SystemText;

        DialogBase dia1 = UIManager.GetInstance().CreateDialogClose(false);
        dia1.SetSize(DialogBase.Size.M);
        dia1.SetTitleLabel(textData.Get("Nt_Maintain_007"));
        // This dialog has no buttons of its own. The cache panel fills it, and Init receives the
        // host dialog only after the panel has been placed in it.
        dia1.SetButtonLayout(DialogBase.ButtonLayout.NONE);
        dia1.SetObj(dia.gameObject);
        dia.Init(dia1);
    }
}
