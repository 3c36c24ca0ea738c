using Wizard.Battle.View.Vfx;

/// <summary>
/// Changes the chant count of the target chanting fields by the add option (-1 without it); a
/// field whose count reaches zero is destroyed.
/// </summary>
public class Skill_chant_count_change : SkillBase
{
	public Skill_chant_count_change(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		int add = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add, -1);
		foreach (BattleCardBase card in parameter.targetCards)
		{
			if (!card.IsChantField || !card.IsInplay)
			{
				continue;
			}
			card.ChantCount = System.Math.Max(0, card.ChantCount + add);
			if (card.ChantCount == 0)
			{
				card.DeathTypeInfo.ChantDestroy = true;
				vfx.RegisterToMainVfx(card.VfxCreator.CreateDestroy(card.DeathTypeInfo, card.SelfBattlePlayer));
				card.SelfBattlePlayer.DestroyInPlay(card);
			}
		}
		return vfx;
	}
}
