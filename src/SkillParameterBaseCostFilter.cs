using Wizard.Battle;

/// <summary>
/// Like the cost filter, on the cost the card was printed with.
/// </summary>
public class SkillParameterBaseCostFilter : SkillParameterCostFilter
{
	public SkillParameterBaseCostFilter(string parameterText, string optionText) : base(parameterText, optionText)
	{
	}

	protected override int GetCost(IReadOnlyBattleCardInfo card)
	{
		return card.BaseParameter.Cost;
	}
}
