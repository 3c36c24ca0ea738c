/*
 * Keeps a bitmask of which class-filter buttons are switched on and shows it on the buttons. Awake
 * wires the reset, confirm and first-group filter buttons. It then paints the buttons from the
 * starting mask. Each click goes through EnableAllJob or ChangeJobFilter to edit flags, play a
 * toggle sound and call OnFilterConditionChange. That repaints the buttons and raises OnValidate.
 * Confirm hides this object and then raises OnClose.
 */
using UnityEngine;
using Wizard;

public class NtEmotionJobFilter : MonoBehaviour
{

    [SerializeField]
    FilterController.ButtonArray[] BtnArray;
    [SerializeField]
    UIButton ResetBtn;
    [SerializeField]
    UIButton ConfirmBtn;
    [SerializeField]
    UILabel titleLabel;
    [SerializeField]
    UIPanel panel;

    /// <summary>
    /// Bit 0 is the "all classes" state and bit i belongs to button i. The starting value 1 means
    /// only "all" is on, and ChangeJobFilter never leaves the mask at 0.
    /// </summary>
    public int flags = 1;
    const string SPR_ON = "on";
    const string SPR_OFF = "off";

    public CardBasePrm.ClanType ClassType { get; set; }
    public event System.Action OnValidate;
    public event System.Action OnClose;

    public void SetTitle(string title)
    {       
        titleLabel.text = title;       
    }

    void Awake()
    {
        UIEventListener.Get(ResetBtn.gameObject).onClick = OnResetClick;
        UIEventListener.Get(ConfirmBtn.gameObject).onClick = OnConfirmClick;

        // Only the buttons of the first group are given click handlers here, and
        // UpdateButtonStatus also reads only that group.
        for (int i = 0; i < BtnArray[0].array.Length; i++)
        {
            UIEventListener.Get(BtnArray[0].array[i].gameObject).onClick = OnJobEnableClick;
        }

        UpdateButtonStatus();
    }

    // Event Handlers ____________________________
    void OnResetClick(GameObject go)
    {
        EnableAllJob();       
    }

    void OnConfirmClick(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        gameObject.SetActive(false);

        if (OnClose != null)
        {
            OnClose();
        }
    }

    void OnJobEnableClick(GameObject go)
    {
        string str = go.name.Replace("Filter_", string.Empty);

        // When "all" is already on, the click does nothing: no sound, no repaint and no
        // OnValidate.
        if (str == "All")
        {
            if (!IsEnableBit(ref flags, 0)) //保护：避免点击了"全职业"按钮的时候，全职业已经处于打开状态，防止此时关闭所有按钮后调用 OnFilterConditionChange
            {
                EnableAllJob();
            }
        }
        else
        {
            // Any name suffix other than "All" must be an integer, or int.Parse throws
            // FormatException.
            int index = int.Parse(str);
            ChangeJobFilter(index);
        }
    }

    void EnableAllJob()
    {
        flags = 1;
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);

        OnFilterConditionChange();
    }

    void ChangeJobFilter(int index)
    {
        //关闭"全职业"按钮
        DisableBit(ref flags, 0);
        //改变当前点击的按钮状态（置反）
        InvertBit(ref flags, index);

        // With flags = 1, clicking Filter_3 gives 0 after clearing bit 0, then 8 after the flip.
        // Clicking Filter_3 again flips back to 0, which becomes 1, so "all" is on again.
        if (flags == 0) //如果全关了，默认开启全职业
        {
            flags = 1;
        }

        //播放音频
        GameMgr.GetIns().GetSoundMgr().PlaySe(IsEnableBit(ref flags, index) ? Se.TYPE.SYS_TOGGLE_ON : Se.TYPE.SYS_TOGGLE_OFF);

        OnFilterConditionChange();
    }

    void OnFilterConditionChange()
    {
        UpdateButtonStatus();      

        if (OnValidate != null)
        {
            OnValidate();
        }
    }

    public void UpdateButtonStatus()
    {
        // Button at position i is painted from bit i, so the button at position 0 shows the "all"
        // state.
        for (int i = 0; i < BtnArray[0].Length; i++)
        {
            UIButton btn = BtnArray[0].array[i];
           
            if (IsEnableBit(ref flags, i))
            {
                SetButtonStatus(btn, true);
            }
            else
            {
                SetButtonStatus(btn, false);
            }
        }
    }

    public void SetPanelDepth(int depth)
    {
        panel.depth = depth;
    }

    void SetButtonStatus(UIButton button, bool isEnable)
    {
        string currentSpr = button.normalSprite;
        // A sprite such as "btn_job_off" keeps "btn_job_" and becomes "btn_job_on". A name without
        // "_" becomes just "on" or "off".
        string newSpr = currentSpr.Substring(0, currentSpr.LastIndexOf("_") + 1);
        newSpr += isEnable ? SPR_ON : SPR_OFF;

        button.normalSprite = newSpr;
    }


    void EnableBit(ref int target, int index) //打开某位
    {
        int tool = 1 << index;
        target = target | tool;
    }

    void DisableBit(ref int target, int index)  //关闭某位
    {
        int tool = 1 << index;
        target = target & (~tool);
    }

    void InvertBit(ref int target, int index) //置反某位
    {
        int tool = 1 << index;
        target = target ^ tool;
    }

    bool IsEnableBit(ref int target, int index) //某位是否打开
    {
        int tool = 1 << index;
        return (target & tool) != 0;
    }
}
