/*
 * Sends an entry into a gathering by id, optionally with decks. On success it clears the shared
 * IsInviteGathering flag that GatheringGetReceiveInviteTask sets.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class GatheringEntryTask : BaseTask
	{
		public class GatheringEntryTaskParam : BaseParam
		{
			public string gathering_id;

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

		public GatheringEntryTask()
		{
			type = ApiType.Type.GatheringEntry;
		}

		public void SetParameter(string id, List<DeckData> deckList = null)
		{
			GatheringEntryTaskParam gatheringEntryTaskParam = new GatheringEntryTaskParam();
			gatheringEntryTaskParam.gathering_id = id;
			if (deckList != null)
			{
				for (int i = 0; i < deckList.Count; i++)
				{
					// Decks are keyed by list position as strings ("0", "1", ...).
					gatheringEntryTaskParam.deck_list[i.ToString()] = new DeckEntry(deckList[i]);
				}
			}
			else
			{
				// With no deck list the field is sent as null, not as an empty dictionary.
				gatheringEntryTaskParam.deck_list = null;
			}
			base.Params = gatheringEntryTaskParam;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			// The flag is cleared only after a result of 1, so a failed entry leaves it as it was.
			Data.Load.data.IsInviteGathering = false;
			return result;
		}
	}
}
