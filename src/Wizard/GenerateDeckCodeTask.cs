using Cute;

namespace Wizard
{
	/// <summary>
	/// Asks the deck builder server for a code that stands for a deck; the code is kept in
	/// Data.GenerateDeckCode.
	/// </summary>
	public class GenerateDeckCodeTask : BaseTask
	{
		// デッキコードの種類
		public enum SubmitDeckType
		{
			NORMAL = 1,
			TWOPICK = 2,
			TWO_PICK = TWOPICK,
			CHAOS_TWOPICK = 3,
		}

		public class GenerateDeckCodeTaskParam : BaseParam
		{
			public int clan;
			public int deck_format;
			public int[] cardID;
			public int[] phantomCardID;
		}

		public override string Url
		{
			get { return string.Format("{0}{1}", CustomPreference.GetDeckBuilderServerURL(), ApiType.ApiList[this.type]); }
		}

		public GenerateDeckCodeTask()
		{
			type = ApiType.Type.GenerateDeckCode;
		}

		public void SetParameter(int clanId, SubmitDeckType submitDeckType, int[] cardIdArray, int[] phantomCardIdList = null)
		{
			var param = new GenerateDeckCodeTaskParam();
			param.clan = clanId;
			param.deck_format = (int)submitDeckType;
			param.cardID = cardIdArray;
			param.phantomCardID = phantomCardIdList;
			Params = param;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != (int)NetworkTask.ResultCode.Success)
			{
				return result;
			}
			// The QR code picture made for the deck beside the code is kept.
			Data.GenerateDeckCode.deck_code = ResponseData["data"]["deck_code"].ToString();
			return result;
		}
	}
}
