using System;
using System.Collections;
using Cute;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// Asks for the master points again when the month they were counted in has ended: the
	/// points start over each month, so screens that show them call MasterReset first.
	/// </summary>
	public class MasterResetMonthTask : BaseTask
	{
		public MasterResetMonthTask()
		{
			type = ApiType.Type.MasterResetMonth;
		}

		/// <summary>
		/// Reads user_rank (by the format's server code, as the load answer gives it) and the
		/// end of the new period, master_point_ranking_period.end_time.
		/// </summary>
		protected override int Parse()
		{
			int result = base.Parse();
			if (result != Const.FUNCTION_RESULT_TRUE)
			{
				return result;
			}
			JsonData data = ResponseData["data"];
			JsonData userRank;
			if (data.TryGetValue("user_rank", out userRank) && userRank != null)
			{
				for (int i = 0; i < Data.Load.data._userRank.Length; i++)
				{
					JsonData rank;
					if (userRank.TryGetValue(Data.FormatConvertApi((Format)i).ToString(), out rank) && rank != null)
					{
						Data.Load.data._userRank[i].Initialize(rank);
					}
				}
			}
			JsonData period;
			if (data.TryGetValue("master_point_ranking_period", out period) && period != null)
			{
				Data.Load.data._masterResetNextTime = DateTime.Parse(period["end_time"].ToString());
			}
			return result;
		}

		/// <summary>
		/// Sends the request once the current period has ended; otherwise nothing.
		/// </summary>
		public static IEnumerator MasterReset()
		{
			if (Data.Load == null || Data.Load.data == null)
			{
				yield break;
			}
			DateTime next = Data.Load.data._masterResetNextTime;
			if (next == DateTime.MinValue || TimeUtil.GetAbsoluteTime() < next)
			{
				yield break;
			}
			yield return Toolbox.NetworkManager.Connect(new MasterResetMonthTask());
		}
	}
}
