using Wizard;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The skill runs only when its side can pay the PP, and pays it.
/// </summary>
public class SkillPreprocessUsePp : SkillPreprocessBase
{
	public int ConsumeValue { get; private set; }

	public SkillPreprocessUsePp(SkillBase skill, int consumeValue) : base(skill)
	{
		ConsumeValue = consumeValue;
	}

	public override bool CanExecute(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option)
	{
		return _skill.SkillPrm.selfBattlePlayer.Pp >= ConsumeValue;
	}

	public override VfxBase Execute(SkillProcessor skillProcessor, SkillConditionCheckerOption option)
	{
		_skill.SkillPrm.selfBattlePlayer.PayPp(ConsumeValue);
		return NullVfx.GetInstance();
	}
}
