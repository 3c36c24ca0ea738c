namespace Wizard
{
	/// <summary>
	/// Gives a deck of the format a leader skin drawn from the skins given each time it is used;
	/// the server's first draw comes back as SelectedSkinId.
	/// </summary>
	public class DeckRandomLeaderSkinUpdateTask : BaseTask
	{
		public DeckRandomLeaderSkinUpdateTask()
		{
			type = ApiType.Type.DeckRandomLeaderSkinUpdate;
		}

		public void SetParameter(Format format, int deck_no, int[] leader_skin_ids)
		{
			DeckRandomLeaderSkinUpdateTaskParam param = new DeckRandomLeaderSkinUpdateTaskParam();
			param.deck_format = Data.FormatConvertApi(format);
			param.deck_no = deck_no;
			param.leader_skin_id_array = leader_skin_ids;
			Params = param;
		}

		/// <summary>The skin the server drew for the deck.</summary>
		public int SelectedSkinId { get; private set; }

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != (int)NetworkDefine.ResultCode.SUCCESS)
			{
				return result;
			}
			SelectedSkinId = ResponseData["data"]["leader_skin_id"].ToInt();
			return result;
		}

		public class DeckRandomLeaderSkinUpdateTaskParam : BaseParam
		{
			public int deck_format;
			public int deck_no;
			public int[] leader_skin_id_array;
		}
	}
}
