/*
 * Handles granting quick attack. GetQuickPlayBonus scores playing a hand card that this effect
 * would make quick, and GiveQuick applies the skill to a card. Both first match the card against
 * the tag's filters, with the hand or in-play list as context, and do nothing when the match
 * fails.
 */
using System;
using System.Collections.Generic;
using Cute;

namespace Wizard
{
	/// <summary>
	/// 速攻を付与する
	/// </summary>
	public class AIGiveQuick : AIFiltersArgument
	{
		#region 公開メソッド
		public AIGiveQuick(String text) : base(text)
		{	}

		/// <summary>
		/// 該当カードのプレイボーナスを返す
		/// </summary>
		/// <param name="playCard">プレイ対象の汎用カード</param>
		/// <param name="field">フィールド</param>
		/// <param name="playPtn">配置パターン</param>
		/// <param name="tagOwner">本スキルの持ち主</param>
		/// <returns>プレイボーナス</returns>
		public Single GetQuickPlayBonus(AIVirtualCard playCard, AIVirtualField field, List<Int32> playPtn, AIVirtualCard tagOwner)
		{
			// フィルタに適合しないならば対象外
			if (!AIFilteringUtility.CheckMatchTargetFiltering(playCard, field.AllyHandCards, this.Filters, playPtn, tagOwner, null))
			{
				// A card that the filters reject gets no bonus, so a score of 0 also means the
				// effect does not apply.
				return 0.0f;
			}
			// The score comes from the card's own attack, life and attack count under the given
			// play pattern.
			return AIInstantAttackUtility.EvalInstantAttack(playCard.Attack, playCard.Life, playCard.MaxAttackableCount, playPtn, playCard, false);
		}

		/// <summary>
		///	指定カードを速攻化する
		/// </summary>
		/// <param name="receiver"></param>
		/// <param name="field"></param>
		/// <param name="tagOwner">本スキルの持ち主</param>
		/// <returns></returns>
		public Boolean GiveQuick(AIVirtualCard receiver, AIVirtualField field, List<Int32> playPtn, AIVirtualCard tagOwner)
		{
			// フィルタに適合しないならば対象外
			if (!AIFilteringUtility.CheckMatchTargetFiltering(receiver, field.AllyInplayCards, this.Filters, playPtn, tagOwner, null))
			{
				return false;
			}

			// フィルタに適合したならば、疑似操作を行う
			AISkillSimulationUtility.GiveSkill(receiver, field, AIScriptTokenArgType.QUICK);
			return true;
		}
		#endregion
	}
}
