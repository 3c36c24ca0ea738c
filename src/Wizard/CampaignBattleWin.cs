using System.Collections.Generic;
using Cute;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// The win box campaign: while it runs, winning battles opens boxes. Its period, the boxes
	/// got and the most there are, the grade of the box shown and the state of the reward.
	/// </summary>
	public class CampaignBattleWin
	{
		public enum BOX_GRADE
		{
			GRADE_NONE = 0,
			GRADE_1,
			GRADE_2,
			GRADE_3,
			GRADE_4,
			GRADE_5,
		}

		public enum eBoxStatus
		{
			NONE = 0,
			NO_GET,
			ACTIVE,
			ALREADY_GET,
		}

		public bool IsInSessionCampaign { get; private set; }
		public long StartUnixTime { get; private set; }
		public long EndUnixTime { get; private set; }
		public int GetBoxNum { get; private set; }
		public int MaxBoxNum { get; private set; }
		public BOX_GRADE BoxGrade { get; private set; }
		public eBoxStatus BoxStatus { get; private set; }
		public List<CampaignRewardInfo> RewardList { get; private set; }

		public CampaignBattleWin()
		{
			Clear();
		}

		/// <summary>
		/// Reads the treasure info: begin_time and end_time (China standard time), get_box_num,
		/// max_box_num, box_grade, box_status and reward_list. The campaign is in session while
		/// the server time is within the period.
		/// </summary>
		public void Parse(JsonData data)
		{
			Clear();
			StartUnixTime = ConvertTime.DateTimeToUnixTime(TimeUtil.CstToUtc(data["begin_time"].ToString()));
			EndUnixTime = ConvertTime.DateTimeToUnixTime(TimeUtil.CstToUtc(data["end_time"].ToString()));
			GetBoxNum = data.GetValueOrDefault("get_box_num", 0);
			MaxBoxNum = data.GetValueOrDefault("max_box_num", 0);
			BoxGrade = (BOX_GRADE)data.GetValueOrDefault("box_grade", 0);
			BoxStatus = (eBoxStatus)data.GetValueOrDefault("box_status", 0);
			JsonData rewards;
			if (data.TryGetValue("reward_list", out rewards) && rewards != null && rewards.IsArray)
			{
				for (int i = 0; i < rewards.Count; i++)
				{
					RewardList.Add(new CampaignRewardInfo(rewards[i]));
				}
			}
			long now = TimeUtil.GetTimeStamp(true);
			IsInSessionCampaign = StartUnixTime <= now && now < EndUnixTime;
		}

		public void Clear()
		{
			IsInSessionCampaign = false;
			StartUnixTime = 0;
			EndUnixTime = 0;
			GetBoxNum = 0;
			MaxBoxNum = 0;
			BoxGrade = BOX_GRADE.GRADE_NONE;
			BoxStatus = eBoxStatus.NONE;
			RewardList = new List<CampaignRewardInfo>();
		}

		/// <summary>
		/// The campaign's end has passed.
		/// </summary>
		public void OnFinishCanpaignTime()
		{
			IsInSessionCampaign = false;
		}
	}
}
