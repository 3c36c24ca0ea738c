using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
	/// <summary>
	/// What the AI asks about cards: their AI data, the cards their skills may target, and the
	/// virtual cards of the tokens they make.
	/// </summary>
	public class AIParamQuery : ParamQuery
	{
		public AIParamQuery(AIDataLibrary library, AIDeckData deckData) : base(library, deckData)
		{
		}

		/// <summary>
		/// Adds the element to the list, making the list when there is none; with
		/// isExceptDuplication an element already there is not added again.
		/// </summary>
		public static List<T> AddElementToList<T>(T element, List<T> list, bool isExceptDuplication = true)
		{
			if (list == null)
			{
				list = new List<T>();
			}
			if (!isExceptDuplication || !list.Contains(element))
			{
				list.Add(element);
			}
			return list;
		}

		/// <summary>
		/// Adds the elements to the list, making the list when there is none.
		/// </summary>
		public static List<T> AddRangeToList<T>(List<T> elements, List<T> list, bool isExceptDuplication)
		{
			if (elements == null)
			{
				return list;
			}
			for (int i = 0; i < elements.Count; i++)
			{
				list = AddElementToList(elements[i], list, isExceptDuplication);
			}
			return list;
		}

		/// <summary>
		/// The cards the skill may target in the battle of the pair.
		/// </summary>
		public List<BattleCardBase> GetSelectableCards(SkillBase skill, BattlePlayerPair pair)
		{
			if (skill == null || pair == null)
			{
				return new List<BattleCardBase>();
			}
			List<BattleCardBase> cards = skill.GetSelectableCards(pair, new SkillConditionCheckerOption(), false).ToList();
			if (cards.Count == 0)
			{
				cards = skill.GetSelectableCards(pair, new SkillConditionCheckerOption(), true).ToList();
			}
			return cards;
		}

		/// <summary>
		/// The cards the evolution skills of the card may target.
		/// </summary>
		public List<BattleCardBase> GetEvoSelectCandidates(BattleCardBase evoCard, BattlePlayerPair pair)
		{
			var candidates = new List<BattleCardBase>();
			if (evoCard == null)
			{
				return candidates;
			}
			List<SkillBase> skills = evoCard.GetSelectTypeSkill(true, false, false, false);
			for (int i = 0; i < skills.Count; i++)
			{
				List<BattleCardBase> selectable = GetSelectableCards(skills[i], pair);
				for (int j = 0; j < selectable.Count; j++)
				{
					if (!candidates.Contains(selectable[j]))
					{
						candidates.Add(selectable[j]);
					}
				}
			}
			return candidates;
		}

		/// <summary>
		/// A virtual card for a token the AI expects to come into play, with its AI tags.
		/// </summary>
		public AIVirtualCard processToken(BattleCardBase token, AIVirtualField field, AISituationInfo situation = null)
		{
			if (token == null)
			{
				return null;
			}
			var card = new SummonedVirtualCard(token, field);
			card.InitializeTags(this, null, null);
			return card;
		}
	}
}
