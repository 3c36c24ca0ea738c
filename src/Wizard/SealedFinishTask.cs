/*
 * Applies the sealed-finish response to SealedData: reward card candidates, reward info, then
 * goods counts. A result other than 1 applies nothing.
 */
using LitJson;

namespace Wizard
{
	public class SealedFinishTask : BaseTask
	{
		public SealedFinishTask()
		{
			type = ApiType.Type.ArenaSealedFinish;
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
			sealedData.SetRewardCardCandidates(data);
			sealedData.SetRewardInfo(data);
			sealedData.UpdateHaveUserGoodsNum(data);
			return ret;
		}
	}

}
