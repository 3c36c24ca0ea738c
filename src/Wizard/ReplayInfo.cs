/*
 * Holds replay list data: a header-based container of items, each parsed from one JSON battle
 * record with its opponent details, result, start time and deck format.
 */
using LitJson;
using System.Collections.Generic;
using System;

namespace Wizard {
	public class ReplayInfo : HeaderData {
		public List<ReplayInfoItem> Items;
		public bool IsOtherReplay;
	}

	public class ReplayInfoItem {
		public BattleParameter BattleParameter;
		public Format BattleFormat { get; set; }
		public long battle_id;

		public string opponent_name;
		public int class_id;
		public int opponent_class_id;
		public string opponent_country_code;
		public string opponent_emblem_id;
		public string opponent_degree_id;
		public bool is_win;
		public DateTime battle_start_time;

		public ReplayInfoItem(JsonData data) {
			// The battle parameters are built from the whole item object, not from a sub-key.
			BattleParameter = Wizard.BattleParameter.JsonToBattleParameter(data);
			battle_id = data["battle_id"].ToLong();
			opponent_name = data["opponent_name"].ToString();
			class_id = data["class_id"].ToInt();
			opponent_class_id = data["opponent_class_id"].ToInt();
			opponent_country_code = data["opponent_country_code"].ToString();
			opponent_emblem_id = data["opponent_emblem_id"].ToString();
			opponent_degree_id = data["opponent_degree_id"].ToString();
			// Counts as a win only when the value's string form is exactly "1".
			is_win = data["is_win"].ToString().Equals("1");
			battle_start_time = Cute.TimeUtil.CstToUtc(data["battle_start_time"].ToString());
			// The numeric deck_format code is mapped through Data.ParseApiFormat.
			BattleFormat = Data.ParseApiFormat(data["deck_format"].ToInt());
		}
	}
}
