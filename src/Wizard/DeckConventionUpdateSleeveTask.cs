namespace Wizard
{
	/// <summary>
	/// Sets the sleeve of a deck of the offline convention's deck list.
	/// </summary>
	public class DeckConventionUpdateSleeveTask : BaseTask
	{
		public DeckConventionUpdateSleeveTask()
		{
			type = ApiType.Type.DeckUpdateSleeveConvention;
		}

		public void SetParameter(int deck_no, long sleeve_id, ConventionDeckList conventionDeckList)
		{
			DeckConventionUpdateSleeveTaskParam param = new DeckConventionUpdateSleeveTaskParam();
			param.offline_event_id = conventionDeckList.Conventioninfo.Id;
			param.deck_no = deck_no;
			param.sleeve_id = sleeve_id;
			Params = param;
		}

		public class DeckConventionUpdateSleeveTaskParam : BaseParam
		{
			public string offline_event_id;
			public int deck_no;
			public long sleeve_id;
		}
	}
}
