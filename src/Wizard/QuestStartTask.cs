namespace Wizard
{
	/// <summary>
	/// クエストを開始する: tells the server which quest stage starts, with the schedule of its
	/// extra deck.
	/// </summary>
	public class QuestStartTask : BaseTask
	{
		public QuestStartTask()
		{
			this.type = ApiType.Type.QuestStart;
		}

		public void SetParameter(int questStageId, int extraDeckScheduleId)
		{
			var param = new QuestStartTaskParam();
			param.quest_stage_id = questStageId;
			param.extra_deck_schedule_id = extraDeckScheduleId;
			this.Params = param;
		}

		public class QuestStartTaskParam : BaseParam
		{
			public int quest_stage_id;
			public int extra_deck_schedule_id;
		}
	}
}
