/*
 * Deck page view that exposes its live instance statically and opens the full card list when the
 * deck button is clicked.
 */
using Zenvalor;
using Wizard.View;
using UnityEngine;
using Wizard;

namespace Zenvalor
{
public class NtDeckPage : UIBase
{
    [SerializeField] public MyPageCardPanel[] _cardPanelList;
    [SerializeField]
    public UIButton mDeckButton;
    [SerializeField]
    public UISprite m_BlackBg;
    static NtDeckPage m_Inst;

    public void ShowBg(bool isShow)
    {
        m_BlackBg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns null before Awake has run and after onClose.
    /// </summary>
    public static NtDeckPage GetInst()
    {
        return m_Inst;
    }

    void Awake()
    {
        m_Inst = this;
        EventDelegate.Set(mDeckButton.onClick, OnClickCardList);
    }

    /// <summary>
    /// Plays the confirm sound before switching the view scene to CardAllList.
    /// </summary>
    void OnClickCardList()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.CardAllList, null, null);
    }

    public override bool IsUseCommonBackground()
    {
        return true;
    }

    protected override void onClose()
    {
        base.onClose();
        m_Inst = null;
    }
}
}
