using System.Linq;
using Wizard;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The skill runs only when its side's cemetery holds enough cards (classes not counted), and
/// uses them up.
/// </summary>
public class SkillPreprocessNecromance : SkillPreprocessBase
{
	public int Count { get; private set; }

	public SkillPreprocessNecromance(SkillBase skill, int count) : base(skill)
	{
		Count = count;
	}

	public override bool CanExecute(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option)
	{
		return _skill.SkillPrm.selfBattlePlayer.CemeteryList.Count(c => !c.IsClass) >= Count;
	}

	/// <summary>
	/// The oldest cards of the cemetery go first.
	/// </summary>
	public override VfxBase Execute(SkillProcessor skillProcessor, SkillConditionCheckerOption option)
	{
		var player = _skill.SkillPrm.selfBattlePlayer;
		var used = player.CemeteryList.Where(c => !c.IsClass).Take(Count).ToList();
		foreach (var card in used)
		{
			player.CemeteryList.Remove(card);
		}
		player.TurnNecromanceCount++;
		return NullVfx.GetInstance();
	}
}
