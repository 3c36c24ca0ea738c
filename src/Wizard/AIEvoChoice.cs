using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A choice made on evolving: how many to choose, then the ids of the cards to choose from.
	/// </summary>
	public class AIEvoChoice : AIScriptArgumentExpressions
	{
		private const int COUNT_INDEX = 0;

		public AIEvoChoice(string text) : base(text) { }

		public List<int> GetChoiceIdList()
		{
			var ids = new List<int>();
			for (int i = COUNT_INDEX + 1; i < _exprList.Count; i++)
			{
				int id = _exprList[i].EvalID();
				if (id > 0)
				{
					ids.Add(id);
				}
			}
			return ids;
		}

		public int GetChoiceCount(AIVirtualCard owner, AIVirtualField field, AISituationInfo situation)
		{
			return _exprList.Count > COUNT_INDEX ? (int)_exprList[COUNT_INDEX].EvalArg(owner, field.BestPlayPtn, field, situation) : 0;
		}

		/// <summary>
		/// The cards to choose from, made for the owner's side.
		/// </summary>
		public List<AIVirtualCard> GetChoiceTargets(AIVirtualCard owner, AIVirtualField field)
		{
			var targets = new List<AIVirtualCard>();
			List<int> ids = GetChoiceIdList();
			for (int i = 0; i < ids.Count; i++)
			{
				BattleCardBase card = field.AI.tokenManager.GetTokenFromId(ids[i], owner.IsAlly);
				if (card != null)
				{
					targets.Add(new ChoiceVirtualCard(card, field));
				}
			}
			return targets;
		}
	}
}
