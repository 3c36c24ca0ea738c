namespace Wizard
{
	/// <summary>
	/// Starting a puzzle quest: the player's data is set to the quest and its opponent, and the
	/// battle scene opens (a quest battle with a puzzle id is played as a puzzle).
	/// </summary>
	public static class PuzzleUtil
	{
		public static void SetPuzzleQuestData(PuzzleQuestSelectDialog.DisplayData displayData, int difficulty)
		{
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			dataMgr.m_BattleType = DataMgr.BattleType.Quest;
			dataMgr.PuzzleQuestId = displayData.PuzzleQuestId;
			dataMgr.SetEnemyCharaId(displayData.CharaId);
		}

		/// <summary>The server starts the quest and sends its board; then the battle scene opens.</summary>
		public static void ChangeSceneToPuzzleQuest(PuzzleQuestSelectDialog.DisplayData displayData)
		{
			var task = new QuestPuzzleStartTask();
			task.SetParameter(displayData.PuzzleQuestId);
			UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, code =>
			{
				GameMgr.GetIns().GetDataMgr().LoadEnemyClassData();
				var param = new UIManager.ChangeViewSceneParam();
				param.IsShow_CardIntroduction = true;
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle, param);
			}));
		}
	}
}
