/*
 * Requests convention info. After a successful base parse, it fills OfflineConventionList from the
 * response's data.tournament_list.
 */
namespace Wizard
{
	using LitJson;

	public class ConventionInfoTask : BaseTask
	{
		public ConventionList OfflineConventionList { get; private set; }

		public ConventionInfoTask()
		{
			this.type = ApiType.Type.ConventionInfo;

			// Created in the constructor, so the property holds an empty list rather than null if
			// Parse returns early.
			OfflineConventionList = new ConventionList();
		}

		/// <summary>
		/// 正常戻り値が返ってきた時に実行される
		/// </summary>
		/// <returns>戻り値</returns>
		protected override int Parse()
		{
			int functionResult = base.Parse();
			if (functionResult != Const.FUNCTION_RESULT_TRUE)
			{
				return functionResult;
			}

			OfflineConventionList.Parse(ResponseData["data"]["tournament_list"]);

			return functionResult;
		}
	}
}
