using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Puts new token cards into play for the owner's side: the cards of the summon_token option
/// ("id:id"), repeat_count times. A token that finds no room vanishes. Without the option and
/// with the owner as target, the tokens are copies of the owner.
/// </summary>
public class Skill_summon_token : SkillBaseSummon
{
	public Skill_summon_token(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		var ids = !OptionValue.HasInfoByName(SkillFilterCreator.ContentKeyword.summon_token) && ApplyingTargetFilter is SkillTargetSelfFilter
			? new[] { SkillPrm.ownerCard.CardId }.ToList()
			: SkillOptionValue.ParseOptionTokenID(OptionValue.GetOption(SkillFilterCreator.ContentKeyword.summon_token, string.Empty)).ToList();
		int repeat = System.Math.Max(1, OptionValue.GetInt(SkillFilterCreator.ContentKeyword.repeat_count, 1));
		var player = SkillPrm.selfBattlePlayer;
		var tokens = new System.Collections.Generic.List<BattleCardBase>();
		for (int r = 0; r < repeat; r++)
		{
			foreach (int id in ids)
			{
				var created = CreateToken(id, player.IsPlayer);
				vfx.RegisterToLoadingVfx(created.Vfx);
				tokens.Add(created.Value);
			}
		}
		Summon(tokens, parameter.skillProcessor, true);
		return vfx;
	}
}
