/*
 * Builds the request that changes one deck's sleeve: the constructor fixes the API type, and
 * SetParameter packs the deck number, the sleeve id and the format's server code into Params.
 */
namespace Wizard
{
	/// <summary>
	/// Sets the sleeve of a deck of the format.
	/// </summary>
	public class DeckUpdateSleeveTask : BaseTask
	{
		public DeckUpdateSleeveTask()
		{
			type = ApiType.Type.DeckUpdateSleeve;
		}

		public void SetParameter(int deck_no, long sleeve_id, Format format)
		{
			DeckUpdateSleeveTaskParam param = new DeckUpdateSleeveTaskParam();
			param.deck_no = deck_no;
			param.sleeve_id = sleeve_id;
			param.deck_format = Data.FormatConvertApi(format);
			Params = param;
		}

		public class DeckUpdateSleeveTaskParam : BaseParam
		{
			public int deck_no;
			public long sleeve_id;
			public int deck_format;
		}
	}
}
