using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Puts new token cards into the owner side's hand: the cards of the token_draw option
/// ("id:id"), repeat_count times, and more of a card when the side's class has a token draw
/// modifier for it; with a full hand a token goes to the cemetery. Without the option and with
/// the owner as target, the tokens are copies of the owner.
/// </summary>
public class Skill_token_draw : SkillBase
{
	public Skill_token_draw(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		int drewBefore = drewCards.Count;
		var ids = !OptionValue.HasInfoByName(SkillFilterCreator.ContentKeyword.token_draw) && ApplyingTargetFilter is SkillTargetSelfFilter
			? new[] { SkillPrm.ownerCard.CardId }.ToList()
			: SkillOptionValue.ParseOptionTokenID(OptionValue.GetOption(SkillFilterCreator.ContentKeyword.token_draw, string.Empty)).ToList();
		int repeat = System.Math.Max(1, OptionValue.GetInt(SkillFilterCreator.ContentKeyword.repeat_count, 1));
		var player = SkillPrm.selfBattlePlayer;
		for (int r = 0; r < repeat; r++)
		{
			foreach (int id in ids.SelectMany(id => Enumerable.Repeat(id, player.Class != null ? player.Class.SkillApplyInformation.GetTokenDrawMultiply(id) : 1)))
			{
				var created = CreateToken(id, player.IsPlayer);
				vfx.RegisterToLoadingVfx(created.Vfx);
				if (player.HandCardList.Count >= BattlePlayerBase.MAX_HAND)
				{
					player.AddCemetery(created.Value);
					continue;
				}
				vfx.RegisterToMainVfx(player.MoveToHand(new System.Collections.Generic.List<BattleCardBase> { created.Value }));
				drewCards.Add(created.Value);
			}
		}
		BattleLog?.AddLogTokenDraw(player, drewCards.Count - drewBefore, this);
		return vfx;
	}
}
