/*
 * Reads one quest stage from JSON into battle settings and display values. Only quest_stage_id is
 * required. For every other key, Has treats an absent key or a JSON null as missing; Int and Bool
 * then give 0 and false, and strings give empty. Both bonus lists are always created, and they are
 * empty when their keys are absent.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// One opponent of the quest page: the battle it gives, its name and difficulty, its missions
	/// (how many and how many are cleared) and the formats and classes that earn bonus points.
	/// </summary>
	public class QuestOpponentData
	{
		public QuestBattleData BattleData { get; private set; }
		public string Name { get; private set; }
		public string Difficulty { get; private set; }
		public int QuestNum { get; private set; }
		public int ClearNum { get; private set; }
		public List<Format> BonusFormatList { get; private set; }
		public List<CardBasePrm.ClanType> BonusClassList { get; private set; }
		public bool IsEnableWinBonusPoint { get; private set; }

		/// <summary>From one quest stage of the quest list.</summary>
		public QuestOpponentData(JsonData data)
		{
			// quest_stage_id is the only key read without Has, so a stage without it fails here.
			BattleData = new QuestBattleData
			{
				QuestStageId = data["quest_stage_id"].ToInt(),
				ExtraDeckScheduleId = Int(data, "extra_deck_schedule_id"),
				IsExtra = Bool(data, "is_extra"),
				IsMockBattle = Bool(data, "is_mock_battle"),
				EnemyClass = Int(data, "class_id"),
				CharaId = Int(data, "chara_id"),
				EnemyAiId = Int(data, "enemy_ai_id"),
				DegreeId = Int(data, "degree_id"),
				EmblemId = Int(data, "emblem_id"),
				NtHonourId = Int(data, "nt_honour_id"),
				BgmId = Has(data, "bgm_id") ? data["bgm_id"].ToString() : string.Empty,
				Battle3dFieldID = Int(data, "field_id"),
			};
			Name = Has(data, "name") ? data["name"].ToString() : string.Empty;
			Difficulty = Has(data, "difficulty") ? data["difficulty"].ToString() : string.Empty;
			QuestNum = Int(data, "mission_num");
			ClearNum = Int(data, "clear_mission_num");
			IsEnableWinBonusPoint = Bool(data, "is_enable_win_bonus_point");

			BonusFormatList = new List<Format>();
			if (Has(data, "bonus_deck_format"))
			{
				for (int i = 0; i < data["bonus_deck_format"].Count; i++)
				{
					// Each format number is converted by Data.ParseApiFormat, keeping the server's
					// order.
					BonusFormatList.Add(Data.ParseApiFormat(data["bonus_deck_format"][i].ToInt()));
				}
			}
			BonusClassList = new List<CardBasePrm.ClanType>();
			if (Has(data, "bonus_class_id"))
			{
				for (int i = 0; i < data["bonus_class_id"].Count; i++)
				{
					// Class ids are cast straight to ClanType, so a number with no named member
					// still becomes a ClanType value.
					BonusClassList.Add((CardBasePrm.ClanType)data["bonus_class_id"][i].ToInt());
				}
			}
		}

		private static bool Has(JsonData data, string key)
		{
			// A key that is present but holds JSON null counts as missing.
			return data.Keys.Contains(key) && data[key] != null;
		}

		private static int Int(JsonData data, string key)
		{
			return Has(data, key) ? data[key].ToInt() : 0;
		}

		private static bool Bool(JsonData data, string key)
		{
			// A present key is converted with ToBoolean; an absent key gives false.
			return Has(data, key) && data[key].ToBoolean();
		}
	}
}
