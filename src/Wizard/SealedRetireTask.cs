/*
 * Marks the sealed run retired before storing reward card candidates, reward info and goods
 * counts, so the retired flag is already set when those are applied.
 */
using LitJson;

namespace Wizard
{
	public class SealedRetireTask : BaseTask
	{
		public SealedRetireTask()
		{
			type = ApiType.Type.ArenaSealedRetire;
		}

		protected override int Parse()
		{
			int ret = base.Parse();
			if (ret != 1)
			{
				return ret;
			}

			JsonData data = ResponseData["data"];
			var sealedData = Data.ArenaData.SealedData;
			sealedData.SetRetired(true);
			sealedData.SetRewardCardCandidates(data);
			sealedData.SetRewardInfo(data);
			sealedData.UpdateHaveUserGoodsNum(data);
			return ret;
		}
	}
}
