/*
 * Reads card type, skill text, condition and target from the skill options, strips parentheses
 * from the condition and target, and gives an AddTargetInfo to each target card whose IsClass is
 * true. Each grant is paired with a buff entry and recorded in buffInfoContainer, so Stop can
 * deprive every recorded grant, remove its buff, and clear the list. A one-time lose-skill handler
 * does the same cleanup for a single card on its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.Defines;
using Wizard.Battle.View.Vfx;

/// <summary>
/// 「(条件)は、[指定]へのスキルを得る。」という効果を実装します。
/// </summary>
public class Skill_add_target : SkillBase
{
	#region Skill interfaces
	/// <summary>
	/// コンストラクタでは、呼ばれるときはスキルチップ生成時とスキル文がまだ取得できない状態での
	/// SetSkillTextParams呼び出し時があります。取得可能な状態になってからのスキル文をもとに初期化したいときは
	/// Start関数の中でスキル文を取得しにいってください。
	/// </summary>
	public Skill_add_target(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}
	
	/// <summary>
	/// 「指定先のスキルを与えられたとき(条件)は、追加先のスキル/指定のスキルを与える。」
	/// </summary>
	public override VfxWithLoading Start(CallParameter parameter)
	{
		// カード種別
		var specifiedCardType = OptionValue.GetString(SkillFilterCreator.ContentKeyword.card_type, string.Empty);
		var specifiedSkillText = OptionValue.GetString(SkillFilterCreator.ContentKeyword.skill, string.Empty);
		// 与えられたスキルによる条件、どんな状態の時に追加が有効になるか
		// 条件テキストが()で括られている場合があるので、丸括弧を取る処理を入れてある。
		var specifiedCondition = OptionValue.GetString(SkillFilterCreator.ContentKeyword.condition, string.Empty);
		if (specifiedCondition != string.Empty)
		{
			specifiedCondition = specifiedCondition.Replace("(", string.Empty);
			specifiedCondition = specifiedCondition.Replace(")", string.Empty);
		}		
		// [指定]に渡す対象
		var specifiedPronoun = OptionValue.GetString(SkillFilterCreator.ContentKeyword.target, string.Empty);
		if (specifiedPronoun != string.Empty)
		{
			specifiedPronoun = specifiedPronoun.Replace("(", string.Empty);
			specifiedPronoun = specifiedPronoun.Replace(")", string.Empty);
		}
		
		// Collects each card's grant effect so they all play in parallel rather than one after
		// another.
		var stack = ParallelVfxPlayer.Create();
		
		foreach (var targetCard in parameter.targetCards)
		{
			// Cards without IsClass get no grant, yet they still receive the skill effect below,
			// since that call takes all targetCards.
			if (targetCard.IsClass)
			{
				var l_card = targetCard;
				var skillApplyInfo = new AddTargetInfo(targetCard, specifiedCondition,
				                                       specifiedPronoun, specifiedSkillText, specifiedCardType, this);
				var stackOneSkill = l_card.SkillApplyInformation.GiveAddTarget(skillApplyInfo);
				// BuffDictに対象追加スキルがあることをセットする
				BuffInfo buffInfo = AddBuffInfoIfNeeded(targetCard);
				var container = new AddTargetBuffInfoContainer(targetCard, buffInfo, skillApplyInfo);
				buffInfoContainer.Add(container);
				// When the card loses its skills, this handler drops the buff and its container
				// entry itself, so a later Stop skips this card instead of depriving it a second
				// time.
				targetCard.OnLoseSkillOneTime += (SkillBase loseSkill) =>
				{
					l_card.RemoveBuffInfo(buffInfo);
					buffInfoContainer.Remove(container);
					return l_card.SkillApplyInformation.ForceDepriveAddTarget();
				};
				stack.Register(stackOneSkill);
			}
		}
		
		VfxWithLoadingSequential vfxWithLoading =
			VfxWithLoadingSequential.Create();
		
		// The skill effect is registered first; the parallel grant effects are then added as the
		// main vfx.
		vfxWithLoading.RegisterVfxWithLoading(CreateSkillEffect(SkillPrm.resourceMgr, parameter.targetCards, false));
		vfxWithLoading.RegisterToMainVfx(stack);
		
		return vfxWithLoading;
	}
	
	/// <summary>
	/// スキルの掛かった対象が何らかの理由(死亡/場から離れる/カードの種類を失う)により、
	/// スキルを失ったときの処理を実装します。
	/// </summary>
	public override VfxWithLoading Stop()
	{
		base.Stop();
		var depriveVfx = ParallelVfxPlayer.Create();
		foreach (AddTargetBuffInfoContainer container in buffInfoContainer)
		{
			var depriveSkillVfx = container.Card.SkillApplyInformation.DepriveAddTarget(container.SkillInfo);
			// BuffDictからスキルがなくなったことを通知する。
			container.Card.RemoveBuffInfo(container._buffInfo);
			depriveVfx.Register(depriveSkillVfx);
		}
		// Clearing the list keeps a repeated Stop from depriving the same grants again.
		buffInfoContainer.Clear();
		return VfxWithLoading.Create(depriveVfx);
	}
	
	/// <summary>
	/// Holds the card and the exact AddTargetInfo that was granted, so Stop can deprive that
	/// specific info.
	/// </summary>
	private class AddTargetBuffInfoContainer : BuffInfoContainer
	{
		public BattleCardBase Card { get;  private set; }
		public AddTargetInfo SkillInfo { get; private set; }
		public AddTargetBuffInfoContainer(BattleCardBase card, BuffInfo info, AddTargetInfo skillInfo)
			: base(card, info)
		{
			Card = card;
			SkillInfo = skillInfo;
		}
	}
	#endregion Skill interfaces
}
