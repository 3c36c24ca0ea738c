using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Puts tokens into play on a virtual field.
	/// </summary>
	public static class AISummonTokenUtility
	{
		public enum TokenType
		{
			Default,
			/// <summary>A card brought back from the cemetery.</summary>
			Reanimate,
		}

		/// <summary>
		/// Summons the cards of the ids on the side; the ones that came into play are added to the
		/// summoned list when one is given.
		/// </summary>
		public static void SummonTokenOnVirtualField(List<int> tokenIds, AIVirtualCard owner, AIVirtualField field, AISituationInfo situation, bool isAlly, TokenType tokenType, bool isTurnEnd = false, List<AIVirtualCard> summonedCards = null)
		{
			if (tokenIds == null || field.AI == null)
			{
				return;
			}
			for (int i = 0; i < tokenIds.Count; i++)
			{
				BattleCardBase token = field.AI.tokenManager.GetTokenFromId(tokenIds[i], isAlly);
				if (token == null || !(token.IsUnit || token.IsField || token.IsChantField))
				{
					continue;
				}
				AIVirtualCard card = field.ParamQuery.processToken(token, field, situation);
				if (card == null || !field.Summon(card, field.BestPlayPtn, situation))
				{
					continue;
				}
				if (isTurnEnd)
				{
					card.EndOwnerTurn();
				}
				if (summonedCards != null)
				{
					summonedCards.Add(card);
				}
			}
			field.ExecuteTagsWhenCardDestroyed();
		}
	}
}
