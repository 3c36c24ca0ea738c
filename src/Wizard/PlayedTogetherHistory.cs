/*
 * Builds one entry of a played-together history from a JSON object. The constructor reads each
 * field by its key. Both time strings pass through TimeUtil.CstToUtc. The whole object is handed
 * to BattleParameter.JsonToBattleParameter to fill in the battle parameters.
 */
using System;
using Cute;
using LitJson;
using UnityEngine;

namespace Wizard
{
	public class PlayedTogetherHistory : HeaderData
	{
		public PlayedTogetherHistory(JsonData data)
		{
			this.ViewerId = data["viewer_id"].ToInt();
			this.Name = data["name"].ToString();
			this.CountryCode = data["country_code"].ToString();
			this.Rank = data["rank"].ToInt();
			this.EmblemId = data["emblem_id"].ToLong();
			this.DegreeId = data["degree_id"].ToInt();
			this.LastPlayTime = TimeUtil.CstToUtc(data["last_play_time"].ToString());
			this.FriendStatus = data["friend_status"].ToInt();
			this.PlayedTime = TimeUtil.CstToUtc(data["played_time"].ToString());
			this.ApplyId = data["friend_apply_id"].ToInt();
			this.BattleParameter = BattleParameter.JsonToBattleParameter(data);
		}

		/// <summary>
		/// Named values for FriendStatus as read from friend_status. Nothing here checks the value
		/// that was read against them.
		/// </summary>
		public const int FRIEND_STATUS_NO_ACTION = 0;

		public const int FRIEND_STATUS_IS_FRIEND = 1;

		public const int FRIEND_STATUS_IS_SEND = 2;

		public const int FRIEND_STATUS_IS_RECEIVED = 3;

		public int ViewerId;

		public string Name;

		public string CountryCode;

		public int Rank;

		public long EmblemId;

		public int DegreeId;

		public DateTime LastPlayTime;

		public int FriendStatus;

		public DateTime PlayedTime;

		public int ApplyId;

		public BattleParameter BattleParameter;
	}
}
