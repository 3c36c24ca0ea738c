/*
 * Turns the words of the AI data into tags and their argument objects. Tag text nested inside
 * arguments is split on TAG_WORD_SEPARATOR. Tag names are parsed into tag types, and each tag or
 * policy type is mapped to the argument class that can read its text. Further helpers read a
 * single-keyword expression and build barrier simulators from expressions counted from the end.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Builds tags and their arguments from the words of the AI data.
	/// </summary>
	public static class AIPlayTagInitializingUtility
	{
		/// <summary>
		/// Separates the words of a tag written inside another tag's arguments.
		/// </summary>
		public const char TAG_WORD_SEPARATOR = '|';

		public static List<string> SplitTagText(string text)
		{
			var words = new List<string>();
			// Null text gives a single empty word, so callers always get at least one word.
			if (text == null)
			{
				words.Add(string.Empty);
				return words;
			}
			string[] parts = text.Split(TAG_WORD_SEPARATOR);
			for (int i = 0; i < parts.Length; i++)
			{
				// Each part is trimmed, e.g. "A | B|C" gives A, B and C; an empty string gives one
				// empty word.
				words.Add(parts[i].Trim());
			}
			return words;
		}

		/// <summary>
		/// A tag from its name, condition and arguments; null when the name is no tag.
		/// </summary>
		public static AIPlayTag CreateAIPlayTagFromWords(string name, string condition, string argument)
		{
			AIPlayTagType type;
			// Both unknown names and the None type give null.
			if (!AIScriptParser.TryParseEnum(name, out type) || type == AIPlayTagType.None)
			{
				return null;
			}
			return new AIPlayTag(type, condition, argument);
		}

		public static List<AIPlayTag> CloneTagList(List<AIPlayTag> tagList)
		{
			// The list is new, but it holds the same tag objects, so a change to one tag shows in
			// both lists.
			return tagList == null ? null : new List<AIPlayTag>(tagList);
		}

		/// <summary>
		/// The keyword an expression consists of, if it is one of the legal ones (any keyword when
		/// legal is null); NONE otherwise.
		/// </summary>
		public static AIScriptTokenArgType CreateSingleArgType(AIPolishConvertedExpression expression, AIScriptTokenArgType[] legal)
		{
			// The expression must consist of exactly one token, e.g. FOLLOWER alone; anything
			// longer gives NONE.
			if (expression == null || expression.TokenList.Count != 1)
			{
				return AIScriptTokenArgType.NONE;
			}
			var token = expression.TokenList[0] as AIScriptArgumentToken;
			if (token == null)
			{
				return AIScriptTokenArgType.NONE;
			}
			if (legal == null)
			{
				return token.ArgumentType;
			}
			for (int i = 0; i < legal.Length; i++)
			{
				if (legal[i] == token.ArgumentType)
				{
					return token.ArgumentType;
				}
			}
			return AIScriptTokenArgType.NONE;
		}

		/// <summary>
		/// A barrier from the expressions at the given places from the end: the kind (DAMAGE_CUT or
		/// DAMAGE_CLIP, or 0 for cut and 1 for clip) and the amount.
		/// </summary>
		public static AIBarrierSimulator CreateBarrierSimulator(List<AIPolishConvertedExpression> exprList, int typeOffset, int valueOffset)
		{
			// Offsets count back from the end, so offset 1 is the last expression. For example,
			// with 3 expressions, typeOffset 2 reads index 1. An offset larger than the count
			// gives null.
			AIPolishConvertedExpression typeExpression = exprList.Count >= typeOffset ? exprList[exprList.Count - typeOffset] : null;
			AIPolishConvertedExpression valueExpression = exprList.Count >= valueOffset ? exprList[exprList.Count - valueOffset] : null;
			AIScriptTokenArgType type = CreateSingleArgType(typeExpression, AIBarrierSimulationUtility.LegalBarrierType);
			// When the type is not a legal keyword, a single number decides it: 0 gives a damage
			// cut, and any other number gives a clip.
			if (type == AIScriptTokenArgType.NONE && typeExpression != null && typeExpression.TokenList.Count == 1 && typeExpression.TokenList[0] is AIScriptNumericToken)
			{
				type = typeExpression.TokenList[0].Value == 0f ? AIScriptTokenArgType.DAMAGE_CUT : AIScriptTokenArgType.DAMAGE_CLIP;
			}
			// The type stays NONE when the type expression is neither a legal keyword nor a single
			// number.
			return new AIBarrierSimulator(valueExpression, type);
		}

		/// <summary>
		/// The argument object that reads a tag of the type.
		/// </summary>
		public static AIScriptArgumentExpressions CreateArgumentExpressions(AIPlayTagType type, string text)
		{
			// Tag types whose text has the same layout share one argument class; any type not
			// listed gets the generic expressions.
			switch (type)
			{
			case AIPlayTagType.AttackDamage:
			case AIPlayTagType.ModifyDamage:
				// AttackDamage and ModifyDamage use the same layout: a value, then filters.
				return new AIFiltersAndValueArgument(text);
			case AIPlayTagType.AddDeck:
			case AIPlayTagType.LastwordAddDeck:
				return new AIAddDeck(text);
			case AIPlayTagType.AfterClashDamage:
				return new AIAfterClashDamage(text);
			case AIPlayTagType.AfterClashHeal:
				return new AIAfterClashHeal(text);
			case AIPlayTagType.AllyClashDamage:
				return new AIAllyClashDamage(text);
			case AIPlayTagType.AttachTag:
				return new AIAttachTag(text);
			case AIPlayTagType.HealAttachTag:
				return new AIHealAttachTag(text);
			case AIPlayTagType.ResonanceAttachTag:
				return new AIResonanceAttachTag(text);
			case AIPlayTagType.PlayAttachTag:
			case AIPlayTagType.AttackAttachTag:
			case AIPlayTagType.LastwordAttachTag:
			case AIPlayTagType.EvoAttachTag:
			case AIPlayTagType.SummonAttachTag:
			case AIPlayTagType.BreakAttachTag:
			case AIPlayTagType.NecromanceAttachTag:
			case AIPlayTagType.TurnEndAttachTag:
			case AIPlayTagType.FusionAttachTag:
				// Every AttachTag variant keyed to an event is read by the same class.
				return new AIPlayAttachTag(text);
			case AIPlayTagType.AttachStyle:
				return new AIAttachStyle(text);
			case AIPlayTagType.Accelerate:
				return new AIAccelerate(text);
			case AIPlayTagType.Enhance:
				return new AIEnhance(text);
			case AIPlayTagType.Crystalize:
				return new AICrystalize(text);
			case AIPlayTagType.ChoiceTransform:
				return new AIChoiceTransform(text);
			case AIPlayTagType.ClashBarrier:
				return new AIClashBarrier(text);
			case AIPlayTagType.ClashBuff:
				return new AIClashBuff(text);
			case AIPlayTagType.ClashDamage:
				return new AIClashDamage(text);
			case AIPlayTagType.ClashDestroy:
				return new AIClashDestroy(text);
			case AIPlayTagType.ClashHeal:
				return new AIClashHeal(text);
			case AIPlayTagType.ClashRemoveSkill:
				return new AIClashRemoveSkill(text);
			case AIPlayTagType.ClashSkill:
				return new AIClashSkill(text);
			case AIPlayTagType.DamageEvo:
				return new AIDamageEvo(text);
			case AIPlayTagType.DiscardHeal:
				return new AIDiscardHeal(text);
			case AIPlayTagType.EvoChoice:
				return new AIEvoChoice(text);
			case AIPlayTagType.EvoMetamorphose:
				return new AIEvoMetamorphose(text);
			case AIPlayTagType.EvoSubtractCountdown:
				return new AIEvoSubtractCountdown(text);
			case AIPlayTagType.EvoToken:
				return new AIEvoToken(text);
			case AIPlayTagType.GetOn:
			case AIPlayTagType.GetOnBanish:
				return new AIGetOn(text);
			case AIPlayTagType.GiveBarrier:
				return new AIGiveBarrier(text);
			case AIPlayTagType.GiveQuick:
				return new AIGiveQuick(text);
			case AIPlayTagType.GiveSkill:
				return new AIGiveSkill(text);
			case AIPlayTagType.GiveTag:
				return new AIGiveTag(text);
			case AIPlayTagType.OtherBreakBonus:
			case AIPlayTagType.OtherBanishBonus:
			case AIPlayTagType.OtherLeaveBonus:
				return new AIOtherBreakBonus(text);
			case AIPlayTagType.HandBonus:
			case AIPlayTagType.DiscardedBonus:
			case AIPlayTagType.LeaveBonus:
				return new AIBonusArgumentWithIgnoreInBattle(text);
			case AIPlayTagType.PlayBounce:
				return new AIPlayBounce(text);
			case AIPlayTagType.FanfareBounce:
			case AIPlayTagType.EvoBounce:
				return new AIWhenPlayBounce(text);
			case AIPlayTagType.PlayBuff:
			case AIPlayTagType.FanfareBuff:
			case AIPlayTagType.EvoBuff:
				return new AIWhenPlayBuff(text);
			case AIPlayTagType.PlayDiscard:
				return new AIPlayDiscard(text);
			case AIPlayTagType.PlayHeal:
				return new AIPlayHeal(text);
			case AIPlayTagType.PlayReanimate:
				return new AIPlayReanimate(text);
			case AIPlayTagType.LastwordReanimate:
				return new AIReanimate(text);
			case AIPlayTagType.PlayRecoverPP:
				return new AIPlayRecoverPP(text);
			case AIPlayTagType.PlaySkipWithEvo:
				return new AIPlaySkipWithEvo(text);
			case AIPlayTagType.PlayToken:
				return new AIPlayToken(text);
			case AIPlayTagType.PlayptnBaseStatsRate:
				return new AIPlayptnBaseStatsRate(text);
			case AIPlayTagType.RemoveAllGuard:
				return new AIRemoveAllGuard(text);
			case AIPlayTagType.RemoveBarrier:
				return new AIRemoveBarrier(text);
			case AIPlayTagType.RemoveSkill:
				return new AIRemoveSkill(text);
			case AIPlayTagType.RemoveTag:
				return new AIRemoveTag(text);
			case AIPlayTagType.SurvivedBuff:
				return new AISurvivedBuff(text);
			case AIPlayTagType.SurvivedDamage:
				return new AISurvivedDamage(text);
			case AIPlayTagType.SurvivedSetMaxLife:
				return new AISurvivedSetMaxLife(text);
			case AIPlayTagType.SurvivedToken:
			case AIPlayTagType.FanfareToken:
			case AIPlayTagType.LastwordToken:
			case AIPlayTagType.LeaveToken:
			case AIPlayTagType.DiscardedToken:
			case AIPlayTagType.HealToken:
			case AIPlayTagType.BanishToken:
			case AIPlayTagType.AttackToken:
			case AIPlayTagType.MetamorphoseToken:
				// Every tag that makes a token on some event shares the common token argument.
				return new AICommonTokenArgument(text);
			case AIPlayTagType.TurnEndSetMaxLife:
				return new AITurnEndSetMaxLife(text);
			case AIPlayTagType.TurnEndToken:
				return new AITurnEndToken(text);
			case AIPlayTagType.SetAITribe:
				return new AISetTribe(text);
			case AIPlayTagType.Target:
			case AIPlayTagType.IgnoreTarget:
			case AIPlayTagType.RallyCountPlus:
			case AIPlayTagType.PlayoutTarget:
			case AIPlayTagType.ForceAttackUnit:
			case AIPlayTagType.Fusion:
				// These tags take only filters.
				return new AIFiltersArgument(text);
			case AIPlayTagType.PlayActivateCount:
			case AIPlayTagType.AttackActivateCount:
			case AIPlayTagType.ClashActivateCount:
			case AIPlayTagType.BreakActivateCount:
			case AIPlayTagType.BanishActivateCount:
			case AIPlayTagType.SurvivedActivateCount:
			case AIPlayTagType.BuffActivateCounnt:
			case AIPlayTagType.TurnEndActivateCount:
			case AIPlayTagType.HealActivateCount:
				// The activate-count tags all read filters that decide which events count.
				return new AIFilteringActivateCountArgument(text);
			default:
				return new AIScriptArgumentExpressions(text);
			}
		}

		/// <summary>
		/// The argument object that reads a policy of the type.
		/// </summary>
		public static AIScriptArgumentExpressions CreatePolicyArgument(AIPolicyType type, string text)
		{
			// Only these policies have their own argument class; every other policy gets the
			// generic expressions.
			switch (type)
			{
			case AIPolicyType.AllyPlayBonus:
				return new AIOtherPlayBonus(text);
			case AIPolicyType.AllyPlayBonusRate:
				return new AIOtherPlayBonusRate(text);
			case AIPolicyType.PlayBreak:
				return new AIPlayBreak(text);
			case AIPolicyType.DelayTurnEndTime:
				return new AIDelayTurnEndTime(text);
			case AIPolicyType.EmoOnTurnEnd:
				return new AIEmoteOnTurnEnd(text);
			default:
				return new AIScriptArgumentExpressions(text);
			}
		}
	}
}
