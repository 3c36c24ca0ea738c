/*
 * Requests special crystal counts. On success, it hands the whole response to ParseSpecialCrystal
 * on the user crystal count, the same call MyPageTask makes.
 */
namespace Wizard
{
	using LitJson;

	/// <summary>
	/// スペシャルクリスタル数取得
	/// </summary>
	public class SpecialCrystalTaskInfo : BaseTask
	{
		public SpecialCrystalTaskInfo()
		{
			this.type = ApiType.Type.SpecialCrystalInfo;
		}

		protected override int Parse()
		{
			int functionResult = base.Parse();
			if (functionResult != Const.FUNCTION_RESULT_TRUE)
			{
				return functionResult;
			}

			Data.Load.data._userCrystalCount.ParseSpecialCrystal(this.ResponseData);

			return functionResult;
		}
	}
}
