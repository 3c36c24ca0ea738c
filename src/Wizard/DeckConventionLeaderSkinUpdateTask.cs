namespace Wizard
{
	/// <summary>
	/// Sets the leader skin of a deck of the offline convention's deck list.
	/// </summary>
	public class DeckConventionLeaderSkinUpdateTask : BaseTask
	{
		public DeckConventionLeaderSkinUpdateTask()
		{
			type = ApiType.Type.DeckLeaderSkinUpdateConvention;
		}

		public void SetParameter(int deck_no, int leader_skin_id, ConventionDeckList conventionDeckList)
		{
			DeckConventionLeaderSkinUpdateTaskParam param = new DeckConventionLeaderSkinUpdateTaskParam();
			param.offline_event_id = conventionDeckList.Conventioninfo.Id;
			param.deck_no = deck_no;
			param.leader_skin_id = leader_skin_id;
			Params = param;
		}

		public class DeckConventionLeaderSkinUpdateTaskParam : BaseParam
		{
			public string offline_event_id;
			public int deck_no;
			public int leader_skin_id;
		}
	}
}
