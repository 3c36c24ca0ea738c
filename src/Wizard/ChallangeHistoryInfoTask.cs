/*
 * Reads the player's challenge history from the server response into read-only properties for
 * display. The begin and end times come as CST strings and are turned into local long date-time
 * text. The per-mode all-win counts, the highest reward step and the list of reward steps are
 * copied as integers.
 */
using System;
using Cute;

namespace Wizard
{
	public class ChallangeHistoryInfoTask : BaseTask 
	{
		public ChallangeHistoryInfoTask() : 
			base()
		{
			type = ApiType.Type.ChallangeHistory;
		}
		
		public string ChallangeName{get; private set;}
		public string BeginTime{get; private set;}
		public string EndTime{get; private set;}
		public int TwoPickWinCount{get; private set;}
		public int SealedWinCount{get; private set;}	
		public int MaxWinCount{get; private set;}	
		public int[] RewardStep{get; private set;}
		
		protected override int Parse()
		{
            int gameErrorId = base.Parse();
			// Any result other than 1 returns at once, leaving all properties unset.
			if(gameErrorId != 1)
			{
				return gameErrorId;
			}
			
			LitJson.JsonData data = ResponseData["data"];
			ChallangeName = data["challenge_name"].ToString();
			// The time is converted from CST to UTC first, then to local time, so the shown text
			// follows the device's time zone.
			BeginTime = ConvertTime.ToLocal(TimeUtil.CstToUtc(data["begin_time"].ToString()),ConvertTime.FORMAT.TIME_DATE_LONG).ToString() ;
			EndTime = ConvertTime.ToLocal(TimeUtil.CstToUtc(data["end_time"].ToString()),ConvertTime.FORMAT.TIME_DATE_LONG).ToString() ;
			TwoPickWinCount = data["two_pick_all_win_count"].ToInt();
			SealedWinCount = data["sealed_all_win_count"].ToInt();
			LitJson.JsonData reward_info = data["reward_step_info"];
			MaxWinCount = reward_info["max_reward_step"].ToInt();
			LitJson.JsonData reward_list = reward_info["reward_step_list"];
			// The array is sized to the server list, so an empty reward_step_list gives an empty
			// array, not null.
			RewardStep = new int[reward_list.Count];
			for(int i = 0; i < reward_list.Count; i++)
			{
				RewardStep[i] = reward_list[i].ToInt();
			}
			return gameErrorId;
		}
	}
}
