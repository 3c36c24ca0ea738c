using System.Collections.Generic;
using LitJson;

namespace Wizard.Battle.Recovery
{
	/// <summary>
	/// How a recorded battle was set up ("setup" of the record): who went first, the seed, the
	/// field, both sides, the player's mulligan and, for a story battle, where the story stood.
	/// </summary>
	public class SetupConditionInfo
	{
		public bool DidPlayerGoFirst { get; private set; }
		public int RandomSeed { get; private set; }
		public int BackGroundId { get; private set; }
		public string BgmId { get; private set; }
		public int IdxChangeSeed { get; private set; }
		/// <summary>Whether the record got as far as the mulligan's end.</summary>
		public bool HasMulliganInfo { get; private set; }
		/// <summary>The indexes of the cards the player gave back in the mulligan.</summary>
		public List<int> PlayerMulliganReplaceCards { get; private set; }

		public BattleConditionPlayerInfo PlayerInfo { get; private set; }
		public BattleConditionEnemyInfo EnemyInfo { get; private set; }

		public int ScenarioCurrentChapterNumber { get; private set; }
		public int ScenarioNextChapterNumber { get; private set; }
		public int ScenarioNumberOfUnlockedChapters { get; private set; }
		public int ScenarioDeckClassId { get; private set; }
		public bool ScenarioDeckIsPreBuild { get; private set; }
		public bool ScenarioDeckIsTrial { get; private set; }
		public int ScenarioDeckNo { get; private set; }

		public SetupConditionInfo(JsonData setup)
		{
			DidPlayerGoFirst = RecordJson.GetBool(setup, "player_start_turn", true);
			RandomSeed = (int)RecordJson.GetLong(setup, "random_seed", 0);
			BackGroundId = (int)RecordJson.GetLong(setup, "background_id", -1);
			BgmId = RecordJson.GetString(setup, "bgm_id", "NONE");
			IdxChangeSeed = (int)RecordJson.GetLong(setup, "idx_change_seed", -1);
			HasMulliganInfo = RecordJson.Get(setup, "player_mulligan_complete") != null;
			PlayerMulliganReplaceCards = new List<int>();
			JsonData abandoned = RecordJson.Get(setup, "player_mulligan_abandon");
			if (abandoned != null && abandoned.IsArray)
			{
				for (int i = 0; i < abandoned.Count; i++)
				{
					int index;
					if (TryParseIndexName(abandoned[i].IsString ? (string)abandoned[i] : abandoned[i].ToJson(), out index))
					{
						PlayerMulliganReplaceCards.Add(index);
					}
				}
			}
			PlayerInfo = new BattleConditionPlayerInfo(RecordJson.Get(setup, "player"), false);
			EnemyInfo = new BattleConditionEnemyInfo(RecordJson.Get(setup, "enemy"), false);

			ScenarioCurrentChapterNumber = (int)RecordJson.GetLong(setup, "scenario_current_chapter_number", 0);
			ScenarioNextChapterNumber = (int)RecordJson.GetLong(setup, "scenario_next_chapter_number", 0);
			ScenarioNumberOfUnlockedChapters = (int)RecordJson.GetLong(setup, "scenario_number_of_unlocked_chapters", -1);
			ScenarioDeckClassId = (int)RecordJson.GetLong(setup, "scenario_deck_class_id", 0);
			ScenarioDeckIsPreBuild = RecordJson.GetBool(setup, "scenario_deck_is_pre_build", false);
			ScenarioDeckIsTrial = RecordJson.GetBool(setup, "is_trial_deck", false);
			ScenarioDeckNo = (int)RecordJson.GetLong(setup, "scenario_deck_deck_no", 0);
		}

		/// <summary>A card's index from its name in a record ("p12" is the player's card 12).</summary>
		public static bool TryParseIndexName(string indexName, out int index)
		{
			index = -1;
			return !string.IsNullOrEmpty(indexName) && indexName.Length > 1
				&& (indexName[0] == 'p' || indexName[0] == 'e')
				&& int.TryParse(indexName.Substring(1), out index);
		}
	}
}
