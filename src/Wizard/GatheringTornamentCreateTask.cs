/*
 * Builds the create request for a tournament-style gathering. It uses the same GatheringCreate API
 * type as GatheringCreateTask, but its own parameter class adds is_reset and has no battle_hours
 * or is_deck_entry field. SetParameter copies the rule, with enums as ints and booleans as 1 or 0,
 * and stores the result as Params.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class GatheringTornamentCreateTask : BaseTask
	{
		public class TornamentGatheringCreateTaskParam : BaseParam
		{
			public int gathering_type;

			public int is_reset;

			public int join_member_limit;

			public int is_master_joined;

			public int deck_format;

			public int battle_type;

			public int watch_type;

			public int deck_entry_hours;

			public int tournament_format;

			/// <summary>
			/// Keyed by list position as strings; it stays empty when the deck list is null.
			/// </summary>
			public Dictionary<string, DeckEntry> deck_list = new Dictionary<string, DeckEntry>();
		}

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

		public GatheringTornamentCreateTask()
		{
			type = ApiType.Type.GatheringCreate;
		}

		public void SetParameter(GatheringRule rule, List<DeckData> deckList)
		{
			TornamentGatheringCreateTaskParam tornamentGatheringCreateTaskParam = new TornamentGatheringCreateTaskParam();
			tornamentGatheringCreateTaskParam.gathering_type = (int)rule.Type;
			tornamentGatheringCreateTaskParam.join_member_limit = rule.MaxMember;
			tornamentGatheringCreateTaskParam.is_master_joined = (rule.IsOwnerEntryBattle ? 1 : 0);
			tornamentGatheringCreateTaskParam.deck_format = Data.FormatConvertApi(rule.BattleParameterInstance.DeckFormat);
			tornamentGatheringCreateTaskParam.battle_type = (int)rule.BattleParameterInstance.Rule;
			tornamentGatheringCreateTaskParam.watch_type = (int)rule.WatchSetting;
			tornamentGatheringCreateTaskParam.deck_entry_hours = rule.DeckEntryTimeMinute;
			if (deckList != null)
			{
				for (int i = 0; i < deckList.Count; i++)
				{
					tornamentGatheringCreateTaskParam.deck_list[i.ToString()] = new DeckEntry(deckList[i]);
				}
			}
			tornamentGatheringCreateTaskParam.tournament_format = (int)rule.TournamentType;
			// is_reset carries the rule's IsReset only for DOUBLE_ELIMINATION. Every other
			// tournament type sends 0, whatever IsReset holds.
			if (rule.TournamentType == GatheringRule.eTournamentType.DOUBLE_ELIMINATION)
			{
				tornamentGatheringCreateTaskParam.is_reset = (rule.IsReset ? 1 : 0);
			}
			else
			{
				tornamentGatheringCreateTaskParam.is_reset = 0;
			}
			base.Params = tornamentGatheringCreateTaskParam;
		}
	}
}
