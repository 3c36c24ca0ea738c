using System;
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// What the owner does at a turn's end: destroy, damage, heal, tokens and the like. Each tag says
	/// whether it acts at the end of its own side's turn or of the other side's.
	/// </summary>
	public class TurnEndTagCollection : TagCollection
	{
		private readonly AIPlayTagType[] _managedTagTypes = new[]
		{
			AIPlayTagType.TurnEndDestroy, AIPlayTagType.TurnEndBanish, AIPlayTagType.TurnEndDamage, AIPlayTagType.TurnEndHeal,
			AIPlayTagType.TurnEndSetMaxLife, AIPlayTagType.TurnEndDiscard, AIPlayTagType.TurnEndBuff, AIPlayTagType.TurnEndSubtractCountdown,
			AIPlayTagType.TurnEndToken, AIPlayTagType.TurnEndBounce, AIPlayTagType.TurnEndBarrier, AIPlayTagType.TurnEndMetamorphose,
		};

		protected override AIPlayTagType[] MANAGED_TAG_TYPES => _managedTagTypes;

		public TurnEndTagCollection() { }

		private TurnEndTagCollection(TurnEndTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new TurnEndTagCollection(this);
		}

		/// <summary>
		/// Reads the side keyword at the index: OPPONENT means the tag acts at the end of the other
		/// side's turn; anything else means its own side's.
		/// </summary>
		public static bool IsAllyTurn(List<AIPolishConvertedExpression> exprList, Type argumentType, int index)
		{
			if (exprList == null || index < 0 || index >= exprList.Count)
			{
				return true;
			}
			AIScriptTokenArgType side = AIPlayTagInitializingUtility.CreateSingleArgType(exprList[index], null);
			return side != AIScriptTokenArgType.OPPONENT;
		}

		/// <summary>
		/// Runs the tags that act at the end of this turn: the owner's own turn when isOwnerTurn.
		/// </summary>
		public void ExecuteTurnEnd(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, bool isOwnerTurn)
		{
			if (tagOwner.IsDead)
			{
				return;
			}
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				var turnEnd = tag.ArgumentExpressions as IAITurnEndArgument;
				bool isAllyTurn = turnEnd == null || turnEnd.IsAllyTurn;
				if (isAllyTurn == isOwnerTurn && tag.CheckCondition(tagOwner, playPtn, field, null))
				{
					tag.ArgumentExpressions.Execute(tagOwner, field, playPtn, null);
				}
			}
		}

		/// <summary>
		/// How much the tags that act at the end of the owner's turn threaten, on the stats given.
		/// </summary>
		public float CalculateThreaten(AIVirtualCard tagOwner, ref Tuple<int, int>[] allInplayStatusList)
		{
			float threaten = 0f;
			AIVirtualField field = tagOwner.SelfField;
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				var turnEnd = tag.ArgumentExpressions as IAITurnEndArgument;
				if (turnEnd != null && tag.CheckCondition(tagOwner, field.BestPlayPtn, field, null))
				{
					threaten += turnEnd.CalculateThreaten(tagOwner, ref allInplayStatusList);
				}
			}
			return threaten;
		}
	}
}
