/*
 * Applies necromance effects while the AI simulates play. Each public entry point supplies a
 * trigger timing and forwards to Necromance. Necromance asks the card how much necromance it has
 * for that timing and play pattern, and spends that amount from the virtual cemetery on the card's
 * side. It then runs the necromance-attached tags of every card registered on the field as a
 * holder, and these tags run only after the cemetery has been spent.
 */
using System.Collections.Generic;

namespace Wizard
{
	public static class AINecromanceUtility
	{
		private static void Necromance(AIVirtualCard card, AIVirtualField field, List<int> playPtn, AIScriptTokenArgType timing,  bool isTemporarilyExecuting)
		{
			int necromanceNum = card.GetNecromanceCountOrDefault(playPtn, timing);

			// A negative count skips both steps, but a count of zero still calls ExecuteNecromance
			// and fires the holders' tags.
			if (!isTemporarilyExecuting && necromanceNum >= 0)
			{
				field.VirtualCemetery.ExecuteNecromance(necromanceNum, card.IsAlly);

				ExecuteAllWhenNecromanceTags(field, playPtn);
			}
		}

		private static void ExecuteAllWhenNecromanceTags(AIVirtualField field, List<int> playPtn)
		{
			// Returns early when no card on the field holds a when-necromance tag, so the holder
			// list is never fetched.
			if (!field.CardListSet.HasWhenNecromanceHolder) { return; }

			var cards = field.CardListSet.WhenNecromanceTagHolders;

			for (int i = 0; i < cards.Count; i++)
			{
				// Holders run in list order, and each holder passes itself as the acting card to
				// its own necromance-attach tag collection.
				var card = cards[i];

				(card.TagCollectionContainer.GetTagCollection(AIPlayTagType.NecromanceAttachTag) as WhenNecromanceTagCollection).Execute(card, field, playPtn);
			}
		}

		public static void NecromanceWhenPlay(AIVirtualCard card, AIVirtualField field, List<int> playPtn)
		{
			// Play-time necromance is not temporary execution, so it spends the cemetery and fires
			// triggers here.
			Necromance(card, field, playPtn, AIScriptTokenArgType.WHEN_PLAY, false);
		}

		public static void NecromanceWhenDestroy(AIVirtualCard card, AIVirtualField field, List<int> playPtn)
		{
			Necromance(card, field, playPtn, AIScriptTokenArgType.WHEN_DESTROY, false);
		}

		public static void NecromanceWhenAttack(AIVirtualCard card, AIVirtualField field, List<int> playPtn)
		{
			Necromance(card, field, playPtn, AIScriptTokenArgType.WHEN_ATTACK, false);
		}

		public static void NecromanceWhenEvo(AIVirtualCard card, AIVirtualField field, List<int> playPtn)
		{
			Necromance(card, field, playPtn, AIScriptTokenArgType.WHEN_EVO, false);
		}

		public static void NecromanceWhenTurnEnd(AIVirtualCard card, AIVirtualField field, List<int> playPtn)
		{
			Necromance(card, field, playPtn, AIScriptTokenArgType.WHEN_TURNEND, false);
		}

		public static void NecromanceWhenSummon(AIVirtualCard card, AIVirtualField field, List<int> playPtn)
		{
			Necromance(card, field, playPtn, AIScriptTokenArgType.WHEN_SUMMON, false);
		}
	}
}
