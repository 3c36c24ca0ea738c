/*
 * Runs the title screen's small menu. Start fills three button labels from system text and hooks
 * each button to a handler, and it also wires a quit button. Each handler plays the common button
 * sound before doing anything else. The cache-clear button only opens a confirmation dialog.
 * Confirming sends the "ClearCache" message to ParentObject, and the clearing itself happens
 * wherever that object handles the message.
 */
using UnityEngine;
using Wizard;

public class TitleMenu : MonoBehaviour
{
    [SerializeField]
    protected UIButton BtnCacheClear;

    [SerializeField]
    protected UILabel CacheClearLabel;

    [SerializeField]
    protected UIButton BtnNewInfo;

    [SerializeField]
    protected UILabel NewInfoLabel;

    [SerializeField]
    protected UIButton BtnCs;

    [SerializeField]
    protected UILabel CsLabel;

    [SerializeField]
    protected UIButton _quitBtn;

    /// <summary>
    /// Receives the cache dialog's return message, so it must be assigned in the scene before
    /// ShowCacheClearInfo runs.
    /// </summary>
    public GameObject ParentObject;

    private DialogBase dia;

    private void Start()
    {
        SystemText systemText = Data.SystemText;
        this.CacheClearLabel.text = systemText.Get("Title_0007");
        this.NewInfoLabel.text = systemText.Get("Common_0036");
        this.CsLabel.text = systemText.Get("OtherTop_0007");
        EventDelegate.Add(this.BtnCacheClear.onClick, new EventDelegate.Callback(this.ShowCacheClearInfo));
        EventDelegate.Add(this.BtnNewInfo.onClick, new EventDelegate.Callback(this.ShowWebViewInfo));
        EventDelegate.Add(this.BtnCs.onClick, new EventDelegate.Callback(this.ShowFAQInfo));
        // The quit button is forced visible whatever its scene state is, and a click exits at once
        // through Application.Quit with no confirmation step.
        this._quitBtn.gameObject.SetActive(true);
        EventDelegate.Add(_quitBtn.onClick, new EventDelegate.Callback(Application.Quit));
    }

    public void ShowWebViewInfo()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
        UIManager.GetInstance().WebViewHelper.OpenWebView(WebViewHelper.WebViewType.INFO, null, null, null, null);
    }

    private void ShowFAQInfo()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
        DialogSupport.Create(null);
    }

    private void ShowCacheClearInfo()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
        SystemText systemText = Data.SystemText;
        // The dialog is stored in the field so it can be reached after creation. Its blue and
        // cancel layout gives the user a way to back out before any cache is touched.
        this.dia = UIManager.GetInstance().CreateDialogClose(false);
        this.dia.SetSize(DialogBase.Size.M);
        this.dia.SetTitleLabel(systemText.Get("Title_0007"));
        this.dia.SetText(systemText.Get("Title_0008"), false);
        this.dia.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        this.dia.SetButtonText(systemText.Get("Dia_Title_001_Button"), null, null, null);
        this.dia.SetReturnMsg(this.ParentObject, "ClearCache", "", "", "", "");
        // Uses depth 3000, the same depth TitleUI gives its own cache dialogs.
        this.dia.SetPanelDepth(3000);
    }
}
