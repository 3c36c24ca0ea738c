/*
 * Chooses the sealed class, sending the id in Param.class_id. On success the same id is read back
 * from Params rather than the response. Goods, gacha card and supply info, card info and
 * deck-completed state follow in that order.
 */
using LitJson;

namespace Wizard
{
	public class SealedSelectClassTask : BaseTask
	{
		public class Param : BaseParam
		{
			public int class_id;

			public Param(int classId)
			{
				class_id = classId;
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="classId"></param>
		public SealedSelectClassTask(int classId)
		{
			type = ApiType.Type.ArenaSealedSelectClass;
			Params = new Param(classId);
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
			sealedData.UpdateHaveUserGoodsNum(data);
			sealedData.SetSelectedClassId(((Param) Params).class_id);
			sealedData.SetGachaCardInfo(data);
			sealedData.SetGachaSupplyInfo(data);
			sealedData.SetSealedCardInfo(data, true);
			sealedData.SetDeckCompleted(data);
			return ret;
		}
	}
}
