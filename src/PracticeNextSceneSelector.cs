/*
 * Sets up the result screen buttons after a practice battle and slides the button grid into view.
 * Setup wires three buttons: the mission button loads mission data and then builds the list, the
 * home button leaves for My Page once, and the retry button loads the practice decks and opens a
 * deck dialog that can change format. Show runs after Setup, animates the grid and starts the
 * controller's finish routine.
 */
using UnityEngine;

public class PracticeNextSceneSelector : INextSceneSelector
{
    private BattleResultUIController m_battleResultNewControl;
    /// <summary>
    /// Latch that turns the home transition into a single action per instance.
    /// </summary>
    private bool _movingToMyPage;

    public PracticeNextSceneSelector(BattleResultUIController battleResultControl)
    {
		m_battleResultNewControl = battleResultControl;
        _movingToMyPage = false;
    }

    public void Setup(bool isWin, GameObject gameObject)
	{

		m_battleResultNewControl.MissionBtnObj.labels[0].text = Wizard.Data.SystemText.Get("Battle_0200");
		m_battleResultNewControl.MissionBtnObj.buttons[0].onClick.Clear();
        m_battleResultNewControl.MissionBtnObj.buttons[0].onClick.Add(new EventDelegate(() =>
        {
            // A mission press shows the loading indicator, sends the mission request, and builds
            // the list only in the success callback.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
            UIManager.GetInstance().createInSceneCenterLoading();
            Wizard.MissionInfoTask missionInfoTask = GameMgr.GetIns().GetMissionInfoTask();
            missionInfoTask.SetParameter();
            m_battleResultNewControl.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(
                missionInfoTask
                , (Cute.NetworkTask.ResultCode error) =>
                {
                    m_battleResultNewControl.CreateMissionList();
                }
                , Wizard.BaseTask.OnRequestFailed, Wizard.BaseTask.OnFailedErrorCode));
        }));

		m_battleResultNewControl.HomeBtnObj.labels[0].text = Wizard.Data.SystemText.Get("Battle_0202");
        m_battleResultNewControl.HomeBtnObj.buttons[0].onClick.Clear();
        m_battleResultNewControl.HomeBtnObj.buttons[0].onClick.Add(new EventDelegate(() =>
        {
            MoveToMyPage();
        }));

		m_battleResultNewControl.RetryBtnObj.labels[0].text = Wizard.Data.SystemText.Get("Battle_0204");
		m_battleResultNewControl.RetryBtnObj.buttons[0].onClick.Clear();
        m_battleResultNewControl.RetryBtnObj.buttons[0].onClick.Add(new EventDelegate(() => 
        {
            // Retry requests the practice deck list and opens the dialog only after the request
            // calls back. UIManager hosts the coroutine.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
            Wizard.PracticeDeckInfoTask practiceDeckTask = new Wizard.PracticeDeckInfoTask();
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(
                practiceDeckTask,
                (Cute.NetworkTask.ResultCode result) =>
                {
                    // The dialog arguments are the practice task's deck list, a title from a text
                    // key, a false flag, and deckSelectEnd.OnSelectDeck as the handler for the
                    // chosen deck.
                    Wizard.DeckListDialogWithChangeFormatCategoryUI.DeckListDialogArgParameters deckListDialogArg =
                        new Wizard.DeckListDialogWithChangeFormatCategoryUI.DeckListDialogArgParameters(practiceDeckTask.DisplayDeckListParamData, 
                            Wizard.Data.SystemText.Get("Story_0017"), false,
                        new System.Action<DialogBase, DeckData>(deckSelectEnd.OnSelectDeck));
                    // The dialog opens on the format last saved under LAST_SELECT_DECK_FORMAT,
                    // which is read as a stored value and cast to Wizard.Format.
                    Wizard.DeckListDialogWithChangeFormatCategoryUI.Create(
                        (Wizard.Format)Wizard.PlayerPrefsWrapper.GetValue(Wizard.PlayerPrefsWrapper.LAST_SELECT_DECK_FORMAT),
                        deckListDialogArg, true);
                }, null));
        }));
    }

	public void Show()
	{
		// Slides the grid to its stored default local position over 0.5 seconds with an ease-out,
		// then starts the finish routine.
		iTween.MoveTo(this.m_battleResultNewControl.ButtonGrid.gameObject, iTween.Hash(
			"position", this.m_battleResultNewControl.DefaultPosDict["ButtonGrid"],
			"time", 0.5f,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo));

		this.m_battleResultNewControl.runBattleFinishEndCoNt();
	}

	// マイページへ移動する。
	private void MoveToMyPage()
    {
        if (this._movingToMyPage)
        {
            return;
        }
        this._movingToMyPage = true;

        // Story battles reset the area-select story state before returning. All other types go
        // straight to My Page.
        if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.Story)
        {
            AreaSelectUI.ResetStoryParameters();
        }

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
        GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.MyPage);
    }
}
