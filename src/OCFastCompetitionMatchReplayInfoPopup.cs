/*
 * Shows a small popup where the player picks one of a table's replays from a drumroll and one of
 * two viewpoints, then fetches that replay and starts playback. The table popup instantiates this
 * component, calls SetReplayDialog right away to fill the names and replay list and bind the
 * dialog's OK button, and Unity later calls Start to set up the viewpoint buttons. viewIndex and
 * curNum carry the choices from the button handler and the drumroll into the OK callback. Pressing
 * OK sends a detail request, and only its completion callback sets the manager's replay flags and
 * switches into replay.
 */
using UnityEngine;
using System.Collections.Generic;
using Cute;
using Wizard;

public class OCFastCompetitionMatchReplayInfoPopup : MonoBehaviour
{
    public UIScrollView scrollView;
    public Wizard.DrumrollDialog drumroll;
    public UILabel TxtNameLeft;
    public UILabel TxtNameRight;
    public UIButton[] BtnGroup;

    /// <summary>
    /// Index into BtnGroup of the chosen viewpoint. 0, the default, selects the left competitor's
    /// view id and any other index selects the right one.
    /// </summary>
    int viewIndex;
    /// <summary>
    /// Replay index last confirmed with OK. It starts at 0 and is also the drumroll's starting
    /// position.
    /// </summary>
    int curNum;

	void Start ()
    {
        initUI();
        initEventListener();
	}

    /// <summary>
    /// Presses the button at viewIndex and shows the others as normal. The UIButton components are
    /// disabled, but clicks still arrive because the handlers are attached through UIEventListener
    /// on the buttons' game objects.
    /// </summary>
    private void initUI()
    {
        for (var i = 0; i < BtnGroup.Length; i++)
        {
            BtnGroup[i].enabled = false;
            if (i == viewIndex)
            {
                BtnGroup[i].SetState(UIButtonColor.State.Pressed, true);
            }
            else
            {                
                BtnGroup[i].SetState(UIButtonColor.State.Normal, true);
            }
        } 
    }

    private void initEventListener()
    {
        for (var i = 0; i < BtnGroup.Length; i++)
        {
            UIEventListener.Get(BtnGroup[i].gameObject).onClick = onClickViewIDChoose;           
        }       
    }

    /// <summary>
    /// Finds which BtnGroup entry was clicked by comparing game objects, stores its index as the
    /// viewpoint and redraws every button so that only that one looks pressed.
    /// </summary>
    private void onClickViewIDChoose(GameObject btn)
    {
        for (var i = 0; i < BtnGroup.Length; i++)
        {            
            var t_button = BtnGroup[i];
            if(t_button.gameObject == btn)
            {
                viewIndex = i;
                t_button.SetState(UIButtonColor.State.Pressed, true);
            }
            else
            {
                t_button.SetState(UIButtonColor.State.Normal, true);
            } 
        }
    }

    public void SetReplayDialog(OCFastCompetitionTable tableInfo, DialogBase parent)
    {
        if (tableInfo == null) return;

        TxtNameLeft.text = tableInfo.CompetitorLeft.UserName;
        TxtNameRight.text = tableInfo.CompetitorRight.UserName;

        // Builds one label per replay, numbered from 1. With three replays the labels carry 1, 2
        // and 3, so drumroll index i is also the index into CompetitionReplayList.
        var t_replayNums = new List<string>();
        for(var i = 0; i < tableInfo.CompetitionReplayList.Count; i++)
        {
            t_replayNums.Add(Data.SystemText.Get("Nt_Offline_166", new string[] { (i+1).ToString() }));
        }
        // Holds the drumroll choice without committing it. curNum changes only when OK is pressed,
        // so closing the dialog keeps the earlier choice.
        var t_lastNum = curNum;
        drumroll.CreateDrumroll(t_replayNums, curNum, (i) => { t_lastNum = i; });

        parent.SetButtonDelegate(
            () =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
                
                curNum = t_lastNum;

                OCFastCompetitionReplayDetailTask task = new OCFastCompetitionReplayDetailTask();
                var viewID = (viewIndex == 0) ? tableInfo.CompetitorLeftViewId : tableInfo.CompetitorRightViewId;
                task.SetParameter(viewID, tableInfo.CompetitionReplayList[curNum]);

                Cute.Toolbox.NetworkManager.StartCoroutine(
                    Cute.Toolbox.NetworkManager.Connect(task, (ret) =>
                    {
                        // Runs after the detail request completes. It saves the replay's own and
                        // opposing class ids to player prefs before playback starts.
                        PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_CLASSID, Data.ReplayBattleInfo.class_id);
                        PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CLASSID, Data.ReplayBattleInfo.opponent_class_id);


                        // These manager flags are set before StartPlayReplay so they mark the
                        // session as a replay, not a watch, and the deck format matches the
                        // competition room.
                        OCFastCompetitionManager.GetInstance().IsChooseToWatchRecovery = false;
                        OCFastCompetitionManager.GetInstance().IsReplayBattle = true;
                        Data.CurrentFormat = OCFastCompetitionManager.GetInstance().OCFastRoomDeckFormat;
                        Wizard.Replay.ReplayController.StartPlayReplay(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus);
                    })
                    );             
            },
            null
            );    
    }
}
