using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Puts new token cards into the owner side's deck (the cards of the token_draw option), then
/// shuffles it.
/// </summary>
public class Skill_update_deck : SkillBase
{
	public Skill_update_deck(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		string tokenDraw = OptionValue.GetOption(SkillFilterCreator.ContentKeyword.token_draw, string.Empty);
		var ids = SkillOptionValue.ParseOptionTokenID(tokenDraw).ToList();
		int count = SkillOptionValue.ParseTokenOption(tokenDraw);
		var player = SkillPrm.selfBattlePlayer;
		for (int i = 0; i < (count > 0 ? count : ids.Count) && ids.Count > 0; i++)
		{
			var created = CreateToken(ids[i % ids.Count], player.IsPlayer);
			vfx.RegisterToLoadingVfx(created.Vfx);
			player.AddDeck(created.Value);
		}
		player.ShuffleDeck();
		return vfx;
	}
}
