namespace Wizard
{
	/// <summary>
	/// Tells the server which puzzle quest starts; its answer is the
	/// puzzle's board, which the player's data takes up (the leaders, the decks in their order).
	/// </summary>
	public class QuestPuzzleStartTask : BaseTask
	{
		public QuestPuzzleStartTask()
		{
			this.type = ApiType.Type.QuestPuzzleStart;
		}

		public void SetParameter(int puzzleId)
		{
			var param = new QuestPuzzleStartTaskParam();
			param.puzzle_id = puzzleId;
			this.Params = param;
		}

		protected override int Parse()
		{
			var result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			var board = new PuzzleQuestBoard(ResponseData["data"]);
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			dataMgr.PuzzleQuestBoard = board;
			dataMgr.SetPlayerCharaId(board.Player.CharaId);
			dataMgr.SetCurrentDeckData(board.Player.Deck);
			dataMgr.SetEnemyCharaId(board.Enemy.CharaId);
			dataMgr.SetCurrentEnemyDeckData(board.Enemy.Deck);
			return result;
		}

		public class QuestPuzzleStartTaskParam : BaseParam
		{
			public int puzzle_id;
		}
	}
}
