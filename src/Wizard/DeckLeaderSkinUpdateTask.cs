/*
 * Sends a deck's new leader skin. SetParameter packs the deck number, the skin id and the format
 * into the request.
 */
namespace Wizard
{
	/// <summary>
	/// Sets the leader skin of a deck of the format.
	/// </summary>
	public class DeckLeaderSkinUpdateTask : BaseTask
	{
		public DeckLeaderSkinUpdateTask()
		{
			type = ApiType.Type.DeckLeaderSkinUpdate;
		}

		public void SetParameter(int deck_no, int leader_skin_id, Format format)
		{
			DeckLeaderSkinUpdateTaskParam param = new DeckLeaderSkinUpdateTaskParam();
			param.deck_no = deck_no;
			param.leader_skin_id = leader_skin_id;
			// The format is sent in the server's one-based numbering, so Format value 0 goes out
			// as 1.
			param.deck_format = Data.FormatConvertApi(format);
			Params = param;
		}

		public class DeckLeaderSkinUpdateTaskParam : BaseParam
		{
			public int deck_no;
			public int leader_skin_id;
			public int deck_format;
		}
	}
}
