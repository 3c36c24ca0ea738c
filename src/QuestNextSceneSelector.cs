/*
 * Sets up the result screen buttons after a quest or puzzle battle, and slides the button grid
 * into view. Puzzle battles hide the mission button and turn retry into a puzzle quest picker.
 * Normal quests use the mission button to show the quest list, and retry reloads the stage's deck
 * list, except after a win on an extra quest, where retry is hidden. The home button returns to
 * quest selection only once per instance, and Show animates the grid after Setup.
 */
using UnityEngine;
using Wizard;
using System.Collections.Generic;

public class QuestNextSceneSelector : INextSceneSelector
{
	// リザルト表示時間
	private const float QUEST_RESULT_SHOW_TIME = 0.5f;

	private BattleResultUIController _battleResultNewControl;
    /// <summary>
    /// Latch that stops a second press from ending the battle again.
    /// </summary>
    private bool _movingToQuestSelectionPage;

    public QuestNextSceneSelector(BattleResultUIController battleResultControl)
    {
        this._battleResultNewControl = battleResultControl;
        this._movingToQuestSelectionPage = false;
    }

    public void Setup(bool isWin, GameObject gameObject)
    {
        // Puzzle battles hide the mission button. In other battles it builds the quest list from
        // the result object without a network request.
        if (!BattleManagerBase.GetIns().IsPuzzleMgr)
        {
            this._battleResultNewControl.MissionBtnObj.labels[0].text = Wizard.Data.SystemText.Get("Quest_0005");
            this._battleResultNewControl.MissionBtnObj.buttons[0].onClick.Clear();
            this._battleResultNewControl.MissionBtnObj.buttons[0].onClick.Add(
                new EventDelegate(() =>
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                    this._battleResultNewControl.QuestBattleResultObject.CreateQuestList();
                }));
        }
        else
        {
            this._battleResultNewControl.MissionBtnObj.buttons[0].gameObject.SetActive(false);
        }

        this._battleResultNewControl.HomeBtnObj.labels[0].text = Wizard.Data.SystemText.Get("Quest_0016");
        this._battleResultNewControl.HomeBtnObj.buttons[0].onClick.Clear();
        this._battleResultNewControl.HomeBtnObj.buttons[0].onClick.Add(new EventDelegate(() =>
        {
            this.MoveToQuestSelectionPage();
        }));
        // In puzzle battles the retry slot opens the puzzle quest picker instead of retrying.
        if (BattleManagerBase.GetIns().IsPuzzleMgr)
        {
            this._battleResultNewControl.RetryBtnObj.labels[0].text = Wizard.Data.SystemText.Get("Puzzle_QuestSelect_Button");
            this._battleResultNewControl.RetryBtnObj.buttons[0].onClick.Clear();
            this._battleResultNewControl.RetryBtnObj.buttons[0].onClick.Add(
                new EventDelegate(() =>
                {
                    OnClickPuzzleButton();
                }));
        }
        else
        { 
            // Only a win on an extra quest hides retry. A loss on an extra quest, or any result on
            // a normal quest, keeps it.
            if (isWin && GameMgr.GetIns().GetDataMgr().QuestBattleData.IsExtra)
            {
                this._battleResultNewControl.RetryBtnObj.buttons[0].gameObject.SetActive(false);
            }
            else
            {
                this._battleResultNewControl.gameObject.SetActive(true);
                this._battleResultNewControl.RetryBtnObj.labels[0].text = Wizard.Data.SystemText.Get("Battle_0204");
                this._battleResultNewControl.RetryBtnObj.buttons[0].onClick.Clear();
                this._battleResultNewControl.RetryBtnObj.buttons[0].onClick.Add(
                    new EventDelegate(() =>
                    {
                        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                        // The deck list is requested for the stage in QuestBattleData. The quest
                        // deck dialog opens only after the request calls back, with the bonus
                        // format and class lists taken from the task.
                        QuestDeckListTask questDeckTask = new QuestDeckListTask();
                        questDeckTask.SetParameter(GameMgr.GetIns().GetDataMgr().QuestBattleData.QuestStageId);
                        UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(
                            questDeckTask,
                            (Cute.NetworkTask.ResultCode result) =>
                            {
                                Wizard.QuestSelectionPage.CreateQuestDeckDialog(questDeckTask.DisplayDeckListParamData, 
                                    questDeckTask.BonusFormatList, questDeckTask.BonusClassList, false);
                            }, null));
                    }));
            }
        }
    }

    public void Show()
    {
        // Same slide as the other selectors, but the time comes from QUEST_RESULT_SHOW_TIME.
        iTween.MoveTo(this._battleResultNewControl.ButtonGrid.gameObject, iTween.Hash(
            "position", this._battleResultNewControl.DefaultPosDict["ButtonGrid"],
            "time", QUEST_RESULT_SHOW_TIME,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutExpo));

        this._battleResultNewControl.runBattleFinishEndCoNt();
    }

    /// <summary>
    /// クエスト選択画面に戻る
    /// </summary>
    private void MoveToQuestSelectionPage()
    {
        // Guards against a double press that would call BattleEnd twice.
        if (this._movingToQuestSelectionPage)
        {
            return;
        }
        this._movingToQuestSelectionPage = true;

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
        GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.QuestSelectionPage);
    }

    /// <summary>
    /// Shows the puzzle quest picker from a Resources prefab and the finished quest's puzzle list.
    /// After a pick, the BGM fades out over 0.5 seconds and the screen fades closed. When the fade
    /// finishes, BattleEnd runs as a coroutine. In its completion, the screen fades back in, the
    /// chosen puzzle and difficulty are stored, and the scene changes. The data is stored before
    /// the scene change is requested.
    /// </summary>
    private void OnClickPuzzleButton()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
        GameObject dialogRes = (GameObject)Resources.Load("UI/layoutParts/Dialog/PuzzleQuestSelectDialog");
        List<PuzzleQuestSelectDialog.DisplayData> displayData = Data.QuestFinish.data.PuzzleQuest;
        PuzzleQuestSelectDialog.CreateDialog(dialogRes, displayData, (_data,_difficulty )=>
            {
                GameMgr.GetIns().GetSoundMgr().StopAllBGM(0.5f);
                UIManager.GetInstance().CreatFadeClose(  ()=>
                {

                    UIManager.GetInstance().StartCoroutine(BattleManagerBase.GetIns().GetBattleControl().BattleEnd(() =>
                    {
                        // フェードイン
                        UIManager.GetInstance().CreatFadeOpen();

                        // パズルのデータ作成と更新
                        Wizard.PuzzleUtil.SetPuzzleQuestData(_data, _difficulty);

                        // シーン切り替え
                        Wizard.PuzzleUtil.ChangeSceneToPuzzleQuest(_data);

                    }));
                });
            });
    }
}
