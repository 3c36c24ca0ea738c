/*
 * Screen that hosts the bullet-comment panel together with an input area: a color picker, a
 * rate-limited send button and a toggle that hides normal comments. LoadUI opens it through
 * UIManager or re-layers a copy that is already active, and RemoveUI hides it and clears the
 * panel. Typed text passes a word review, then goes out through one of three channels with a
 * 1-based color index. Messages coming back enter through OnDanmakuReturn, which maps that index
 * into ColorList and hands them to DanmakuPanel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Wizard;
using Battle;
using Zenvalor;

/// <summary>
/// 弹幕综合应用UI，包含弹幕显示面板、弹幕输入面板。
/// </summary>
public class OCFastCompetitionDanmakuUI : UIBase
{
    public const string UIPath = "UI/OfflineCompetition/OCFastCompetitionDanmaku";
    /// <summary>
    /// Root object of the open screen; it is static so LoadUI and RemoveUI can reach it, and
    /// onClose sets it to null.
    /// </summary>
    public static GameObject Instance = null;
    /// <summary>
    /// Component on Instance, used by RemoveUI to clear comments.
    /// </summary>
    private static OCFastCompetitionDanmakuUI mInstance = null;

    public GameObject BtnShowInput;
    public GameObject BtnBlockDanmaku;

    public GameObject ObjDanmakuShow;
    public GameObject ObjDanmakuBlock;

    public GameObject ObjInputArea;//弹幕输入区域
    public UIInput InputField;//弹幕输入框
    public UIGrid GridColor;
    public OCColorItem ItemColor;
    public GameObject BtnSend;
    public GameObject BtnClose;
    /* 弹幕测试用按钮 Start */
    public GameObject BtnDanmakuTest1;  
    public GameObject BtnDanmakuTest2;
    /* 弹幕测试用按钮 End */
    public OCFastCompetitionDanmakuPanel DanmakuPanel;
    public GameObject BtnBG;

    /// <summary>
    /// Palette indexed by curColor when sending and by colorIndex − 1 when receiving; only the
    /// first COLOR_COUNT entries get picker buttons.
    /// </summary>
    private List<Color> ColorList = new List<Color>()
    {
        ColorConstant.IntToColor(0x7554F2),
        ColorConstant.IntToColor(0x0051E6),
        ColorConstant.IntToColor(0x19D3DF),
        ColorConstant.IntToColor(0x009900),
        ColorConstant.IntToColor(0x99CC00),
        ColorConstant.IntToColor(0xFFCC00),
        ColorConstant.IntToColor(0xFF6600),
        ColorConstant.IntToColor(0xFFFFFF),
        ColorConstant.IntToColor(0xFF0000),
    };

    /// <summary>
    /// Applied to every GM message, whatever color index it arrives with.
    /// </summary>
    private Color GMColor = ColorConstant.IntToColor(0xFF0000);

    private OCColorItem[] colorBtn = null;

    private int curColor = 0;
    private const int COLOR_COUNT = 8;

    /// <summary>
    /// When false, normal rows are hidden and new normal messages are not queued; GM messages still
    /// are.
    /// </summary>
    private bool canShowDanmaku = true;
    /// <summary>
    /// Time.time of the last accepted send press; sendDanmakuLimit is the minimum number of seconds
    /// between accepted presses.
    /// </summary>
    private float sendTime = 0;
    private int sendDanmakuLimit = 1;

    public static GameObject LoadUI()
    {
        // An active copy is only moved to the layer for the current scene and returned. A copy
        // hidden by RemoveUI fails the activeSelf check, so it goes through ViewOpen again, as
        // does one cleared by onClose.
        if (Instance != null && Instance.activeSelf)
        {
            if (UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.Battle))
            {
                Instance.SetLayer(LayerMask.NameToLayer("SystemUI"), true);
            }
            else
            {
                Instance.SetLayer(LayerMask.NameToLayer("FrontUI"), true);
            }
            return Instance;
        }

        Instance = UIManager.GetInstance().ViewOpen(UIPath);
        mInstance = Instance.GetComponent<OCFastCompetitionDanmakuUI>();
        UIManager.GetInstance().AttachAtlas(Instance, true);
        // A freshly opened screen starts with the input area hidden.
        mInstance.onClickBtnCloseInput(null);
        return Instance;
    }

    public static void RemoveUI()
    {
        // Hides the screen without destroying it; Instance stays set, while the panel's rows,
        // queue and running labels are reset.
        if (Instance != null)
        {
            Instance.SetActive(false);
            mInstance.ClearDanmaku();
        }
    }

    public override void onFirstStart()
    {
        initUI();
        initEventListener();
        base.onFirstStart();
    }

    protected override void onClose()
    {
        base.onClose();
        Instance = null;
    }

    private void initUI()
    {
        BtnDanmakuTest1.SetActive(false);
        BtnDanmakuTest2.SetActive(false);
        // The input area offset depends on screen shape: −130 for iPhone X and when IsBlow1_5Rate
        // is true, otherwise −80. iPhone X also moves BtnBG to x 630.
        if (UIManager.IsIphoneX)
        {
            this.BtnBG.transform.localPosition = new Vector3(630, this.BtnBG.transform.localPosition.y);
            this.ObjInputArea.GetComponent<UIAnchor>().pixelOffset = new Vector2(0, -130);
        }
        else if (UIManager.IsBlow1_5Rate())
        {
            this.ObjInputArea.GetComponent<UIAnchor>().pixelOffset = new Vector2(0, -130);
        }
        else
        {
            this.ObjInputArea.GetComponent<UIAnchor>().pixelOffset = new Vector2(0, -80);
        }

        // The cooldown between sends comes from system text, falling back to 1 second when it is
        // not an integer.
        int val = 10;
        if (int.TryParse(SystemText.Get("Nt_Offline_137"), out val))
        {
            sendDanmakuLimit = val;
        }
        else
        {
            sendDanmakuLimit = 1;
        }

        // Integer Random.Range excludes 7, so the starting color is one of indexes 0 to 6.
        curColor = UnityEngine.Random.Range(0, 7);
        // Existing grid children are hidden first; then the first COLOR_COUNT are reused and
        // missing ones are cloned from ItemColor. Any extra children stay hidden.
        int childCount = this.GridColor.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            GridColor.transform.GetChild(i).gameObject.SetActive(false);
        }
        colorBtn = new OCColorItem[COLOR_COUNT];
        for (int i = 0; i < COLOR_COUNT; i++)
        {
            GameObject btn;
            if (i < childCount)
            {
                btn = GridColor.transform.GetChild(i).gameObject;
            }
            else
            {
                btn = NGUITools.AddChild(GridColor.gameObject, ItemColor.gameObject);
            }

            btn.SetActive(true);
            btn.name = i.ToString();
            OCColorItem item = btn.GetComponent<OCColorItem>();
            colorBtn[i] = item;
            if (curColor == i)
            {
                item.ObjSelected.SetActive(true);
            }
            else
            {
                item.ObjSelected.SetActive(false);
            }
            // Clicks arrive from each button's ObjNormal, which onClickColorSelect compares to
            // find the chosen index.
            UIEventListener.Get(item.ObjNormal).onClick = onClickColorSelect;
            item.SpColor.color = ColorList[i];
        }
        this.GridColor.Reposition();
        ObjDanmakuShow.SetActive(canShowDanmaku);
        ObjDanmakuBlock.SetActive(!canShowDanmaku);
        DanmakuPanel.ObjNormalDanmakuParent.SetActive(canShowDanmaku);

        // The placeholder uses the chosen color at low alpha, while typed text uses it fully
        // opaque.
        Color shadowColor = ColorList[curColor];
        shadowColor.a = 0.23529412F;
        InputField.label.color = shadowColor;
        InputField.DefaultColor = shadowColor;
        InputField.defaultText = SystemText.Get("Nt_Offline_136");
        InputField.activeTextColor = ColorList[curColor];
    }


    private void initEventListener()
    {
        UIEventListener.Get(BtnShowInput).onClick = onClickBtnShowInput;
        UIEventListener.Get(BtnBlockDanmaku).onClick = onClickBtnBlockDanmu;
        UIEventListener.Get(BtnSend).onClick = onClickSendDanmaku;
        UIEventListener.Get(BtnClose).onClick = onClickBtnCloseInput;
        UIEventListener.Get(BtnDanmakuTest1).onClick = onClickSendDanmakuTest1;
        UIEventListener.Get(BtnDanmakuTest2).onClick = onClickSendDanmakuTest2;

        this.InputField.onChange.Clear();
        EventDelegate.Add(this.InputField.onChange, onChangeInput);
    }

    private void onChangeInput()
    {
        string value = this.InputField.value;
        // Strips line breaks so a sent message stays on a single line.
        value = value.Replace("\n","");
        this.InputField.value = value;
    }

    private void onClickColorSelect(GameObject btn)
    {
        for (int i = 0; i < COLOR_COUNT; i++)
        {
            OCColorItem item = colorBtn[i];
            if (item.ObjNormal == btn)
            {
                item.ObjSelected.SetActive(true);
                this.curColor = i;
                Color shadowColor = ColorList[curColor];
                shadowColor.a = 0.23529412F;
                InputField.DefaultColor = shadowColor;
                InputField.activeTextColor = ColorList[curColor];
                // An empty field shows the placeholder, so its label takes the faded color;
                // otherwise it takes the full color.
                if (string.IsNullOrEmpty(InputField.value))
                {
                    InputField.label.color = shadowColor;
                }
                else
                {
                    InputField.label.color = ColorList[curColor];
                }
            }
            else
            {
                item.ObjSelected.SetActive(false);
            }
        }
    }

    private void onClickBtnBlockDanmu(GameObject btn)
    {
        // Only the normal-row parent is toggled, so GM labels stay visible.
        canShowDanmaku = !canShowDanmaku;
        ObjDanmakuShow.SetActive(canShowDanmaku);
        ObjDanmakuBlock.SetActive(!canShowDanmaku);
        DanmakuPanel.ObjNormalDanmakuParent.SetActive(canShowDanmaku);
    }

    private void onClickBtnShowInput(GameObject btn)
    {
        ObjInputArea.SetActive(true);
    }

    private void onClickBtnCloseInput(GameObject btn)
    {
        ObjInputArea.SetActive(false);
    }

    private void onClickSendDanmakuTest1(GameObject btn)
    {
        // Hidden by initUI. It sends the typed text 100 times through the same channel choice as
        // onClickSendDanmaku, with no review and no cooldown.
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();

        //以下是测试代码
        string msg = InputField.value;
        if(!string.IsNullOrEmpty(msg))
        {
            for(int i=0;i<100;i++)
            {
                if(OCBattleDanmakuSocketManager.GetInstance().IsInOCDanmakuSocket())
                {
                    OCBattleDanmakuSocketManager.GetInstance().EmitCommentMsg(msg, curColor + 1);
                }
                else if(manager.IsInOCFastCompetition())
                {
                    manager.SendDanmakuSocket(msg, curColor + 1);
                }
                else
                {
                    manager.SendDanmakuPhp(msg, curColor + 1);
                }
            }
            onClickBtnCloseInput(null);
        }
    }

    private void onClickSendDanmakuTest2(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();

        //以下是测试代码
        string msg = InputField.value;
        if (!string.IsNullOrEmpty(msg))
        {
            // Feeds 100 local copies straight into OnDanmakuReturn; since i + 1 runs from 1 to
            // 100, every copy is non-GM.
            OCFastCompetitionDanmakuUI ui = Instance.GetComponent<OCFastCompetitionDanmakuUI>();
            for (int i = 0; i < 100; i++)
            {
                ui.OnDanmakuReturn(msg,curColor+1, (i + 1) == 0 ? true : false);
            }
            onClickBtnCloseInput(null);
        }
    }

    private void onClickSendDanmaku(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        // Example: with a 1-second limit, a press at 10.0 s is accepted and one at 10.5 s gets the
        // cooldown dialog. sendTime is set before the empty and review checks, so those presses
        // also restart the cooldown.
        if (Time.time - sendTime > sendDanmakuLimit)
        {
            sendTime = Time.time;
            string msg = InputField.value;
            if (!string.IsNullOrEmpty(msg))
            {
                //文本审核鉴黄
                if (!EnvSDK.instance.ReviewWords("0", "0", (int)EnvSDK.CommunityTags.Community_Danmaku, msg))
                {
                    DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
                    dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                    dialog.SetTitleLabel(SystemText.Get("Nt_ChangeName_001"));
                    dialog.SetText(SystemText.Get("Nt_Friend_034"));
                    dialog.SetTextAlignment(NGUIText.Alignment.Center);
                    dialog.SetPanelDepth(3000);
                    dialog.SetSize(DialogBase.Size.S);
                    return;
                }
                OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
                // Channel priority is the danmaku socket first, then the competition socket, then
                // the PHP request; each gets curColor + 1 as a 1-based index.
                if (OCBattleDanmakuSocketManager.GetInstance().IsInOCDanmakuSocket())
                {
                    //道训圆桌弹幕
                    OCBattleDanmakuSocketManager.GetInstance().EmitCommentMsg(msg,curColor+1);
                }
                else if (manager.IsInOCFastCompetition())
                {
                    manager.SendDanmakuSocket(msg, curColor + 1);
                }
                else
                {
                    manager.SendDanmakuPhp(msg, curColor + 1);
                }
                // The field is cleared and closed only after a hand-off, so a message rejected by
                // review stays in the field.
                InputField.value = string.Empty;
                onClickBtnCloseInput(null);
            }

        }
        else
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetTitleLabel(SystemText.Get("Nt_ChangeName_001"));
            dialog.SetText(SystemText.Get("Nt_Offline_138"));
            dialog.SetTextAlignment(NGUIText.Alignment.Center);
            dialog.SetPanelDepth(3000);
            dialog.SetSize(DialogBase.Size.S);
        }
    }

    public void OnDanmakuReturn(string msg, int colorIndex, bool isGM)
    {
        // Incoming messages are ignored once the room state is finish.
        if (OCFastCompetitionManager.GetInstance().RoomState != (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FINISH)
        {
            if(isGM)
            {
                DanmakuPanel.AddDanmaku(msg, GMColor, isGM);
                return;
            }
            if (canShowDanmaku)
            {
                // colorIndex is 1-based, so index 1 maps to ColorList[0].
                DanmakuPanel.AddDanmaku(msg, ColorList[colorIndex - 1],isGM);
            }
        }
    }

    public void ClearDanmaku()
    {
        DanmakuPanel.ClearDanmaku();
    }
}
