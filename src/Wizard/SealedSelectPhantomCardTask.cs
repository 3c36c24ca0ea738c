/*
 * Picks a phantom card for the sealed run; on success only reward info and goods counts are
 * updated.
 */
using LitJson;

namespace Wizard
{
	public class SealedSelectPhantomCardTask : BaseTask
	{
		public class Param : BaseParam
		{
			public int select_card_id;
			public bool is_retire;

			public Param(int selectCardId, bool isRetire)
			{
				select_card_id = selectCardId;
				is_retire = isRetire;
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="selectCardId"></param>
		public SealedSelectPhantomCardTask(int selectCardId)
		{
			type = ApiType.Type.ArenaSealedSelectPhantomCard;
			// is_retire is copied from SealedData.IsRetired at construction, so a retire applied
			// afterwards does not change a task already built.
			Params = new Param(selectCardId,
				Data.ArenaData.SealedData.IsRetired.Value);
		}

		protected override int Parse()
		{
			int stringTop = base.Parse();
			if (stringTop != 1)
			{
				return stringTop;
			}

			JsonData data = ResponseData["data"];
			var sealedData = Data.ArenaData.SealedData;
			sealedData.SetRewardInfo(data);
			sealedData.UpdateHaveUserGoodsNum(data);

			return stringTop;
		}
	}

}
