/*
 * Sends a new name for one deck of an offline convention. SetParameter builds the request from the
 * deck number, the new name, and the convention id read from the deck list.
 */
namespace Wizard
{
	/// <summary>
	/// Renames a deck of the offline convention's deck list.
	/// </summary>
	public class DeckConventionNameUpdateTask : BaseTask
	{
		public DeckConventionNameUpdateTask()
		{
			type = ApiType.Type.DeckNameUpdateConvention;
		}

		public void SetParameter(int deck_no, string deck_name, ConventionDeckList conventionDeckList)
		{
			DeckConventionNameUpdateTaskParam param = new DeckConventionNameUpdateTaskParam();
			// The event id is read from the deck list's convention info, so conventionDeckList and
			// its Conventioninfo must both be set.
			param.offline_event_id = conventionDeckList.Conventioninfo.Id;
			param.deck_no = deck_no;
			param.deck_name = deck_name;
			Params = param;
		}

		public class DeckConventionNameUpdateTaskParam : BaseParam
		{
			public string offline_event_id;
			public int deck_no;
			public string deck_name;
		}
	}
}
