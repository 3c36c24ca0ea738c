/*
 * Builds the request for the GatheringCreate API call from a GatheringRule and an optional deck
 * list. SetParameter copies the rule's settings into a GatheringCreateTaskParam, with booleans as
 * 1 or 0 and enums as their int values, then stores it as the task's Params. The class defines no
 * response parsing of its own.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class GatheringCreateTask : BaseTask
	{
		public class GatheringCreateTaskParam : BaseParam
		{
			public int join_member_limit;

			public int is_master_joined;

			public int deck_format;

			public int battle_type;

			public int watch_type;

			public int deck_entry_hours;

			public int battle_hours;

			public int gathering_type;

			public int is_deck_entry;

			public int tournament_format;

			/// <summary>
			/// Keyed by each deck's position in the list as a string, so three decks give keys "0",
			/// "1" and "2". It stays empty when SetParameter gets a null list.
			/// </summary>
			public Dictionary<string, DeckEntry> deck_list = new Dictionary<string, DeckEntry>();
		}

		/// <summary>
		/// Wire form of one deck: its id and name, read from the DeckData when the entry is
		/// constructed.
		/// </summary>
		public class DeckEntry
		{
			public int deck_no;

			public string deck_name;

			public DeckEntry(DeckData deck)
			{
				deck_no = deck.GetDeckID();
				deck_name = deck.GetDeckName();
			}
		}

		public GatheringCreateTask()
		{
			type = ApiType.Type.GatheringCreate;
		}

		public void SetParameter(GatheringRule rule, List<DeckData> deckList)
		{
			GatheringCreateTaskParam gatheringCreateTaskParam = new GatheringCreateTaskParam();
			// The deck format goes through Data.FormatConvertApi instead of the plain int cast
			// used for the other enum fields below.
			gatheringCreateTaskParam.deck_format = Data.FormatConvertApi(rule.BattleParameterInstance.DeckFormat);
			gatheringCreateTaskParam.join_member_limit = rule.MaxMember;
			gatheringCreateTaskParam.is_master_joined = (rule.IsOwnerEntryBattle ? 1 : 0);
			gatheringCreateTaskParam.battle_type = (int)rule.BattleParameterInstance.Rule;
			gatheringCreateTaskParam.watch_type = (int)rule.WatchSetting;
			gatheringCreateTaskParam.deck_entry_hours = rule.DeckEntryTimeMinute;
			gatheringCreateTaskParam.battle_hours = rule.BattleTimeHour;
			gatheringCreateTaskParam.is_deck_entry = (rule.IsEntryDeckOnly ? 1 : 0);
			gatheringCreateTaskParam.gathering_type = (int)rule.Type;
			gatheringCreateTaskParam.tournament_format = (int)rule.TournamentType;
			if (deckList != null)
			{
				for (int i = 0; i < deckList.Count; i++)
				{
					gatheringCreateTaskParam.deck_list[i.ToString()] = new DeckEntry(deckList[i]);
				}
			}
			base.Params = gatheringCreateTaskParam;
		}
	}
}
