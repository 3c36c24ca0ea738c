/*
 * In-battle menu with four NGUI buttons. Start wires the click handlers, shows start-recording,
 * hides stop-recording, then hides the menu. The recording and close buttons all close the menu
 * and play the overlay background in reverse. Surrender ends the battle and returns to MyPage.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle;

public class BattleMenuControl : MonoBehaviour {

    [SerializeField]
    NguiObjs BtnStartRecording;
    [SerializeField]
    NguiObjs BtnStopRecording;
    [SerializeField]
    NguiObjs BtnSurrender;
    [SerializeField]
    NguiObjs BtnCloseMenu;

    void OnEnable()
    {
        
    }

    // Use this for initialization
    void Start ()
    {
        UIEventListener.Get(BtnStartRecording.gameObject).onClick += OnBtnStartRecording;
        UIEventListener.Get(BtnStopRecording.gameObject).onClick += OnBtnStopRecording;
        UIEventListener.Get(BtnSurrender.gameObject).onClick += OnBtnSurrender;
        UIEventListener.Get(BtnCloseMenu.gameObject).onClick += OnBtnCloseMenu;


        BtnStopRecording.gameObject.SetActive(false);
        BtnStartRecording.gameObject.SetActive(true);
        
        // Start runs on the first frame the object is active, so the menu closes itself at that
        // moment, whenever it happens.
        gameObject.SetActive(false);

    }
	
	void OnBtnStartRecording(GameObject g)
    {
        gameObject.SetActive(false);
        BattleManagerBase.GetIns().SubUIOverLayBG.PlayReverse();
    }

    void OnBtnStopRecording(GameObject g)
    {
        gameObject.SetActive(false);
        BattleManagerBase.GetIns().SubUIOverLayBG.PlayReverse();
    }
    void OnBtnSurrender(GameObject g)
    {
        // Goes through BattleControl.BattleEnd with no callback; this handler does not close the
        // menu or the overlay.
        GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.MyPage);
    }
    void OnBtnCloseMenu(GameObject g)
    {
        gameObject.SetActive(false);
        BattleManagerBase.GetIns().SubUIOverLayBG.PlayReverse();
    }
}
