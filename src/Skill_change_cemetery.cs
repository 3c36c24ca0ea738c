using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Changes the number of cards in the cemetery of the targets' sides by the add option: a gain
/// puts cards that stand for nothing there, a loss takes those first, then the oldest cards.
/// </summary>
public class Skill_change_cemetery : SkillBase
{
	/// <summary>
	/// Cards the skill last put into a cemetery.
	/// </summary>
	public int AddCemeteryCount { get; private set; }

	/// <summary>
	/// Cards the skill last took from a cemetery.
	/// </summary>
	public int GainCemeteryCount { get; private set; }

	public Skill_change_cemetery(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		int add = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add, 0);
		AddCemeteryCount = 0;
		GainCemeteryCount = 0;
		var players = parameter.targetCards.Select(c => c.SelfBattlePlayer).Distinct().ToList();
		if (players.Count == 0)
		{
			players.Add(SkillPrm.selfBattlePlayer);
		}
		foreach (var player in players)
		{
			for (int i = 0; i < add; i++)
			{
				player.AddCemetery(new NullBattleCard(player.IsPlayer));
				AddCemeteryCount++;
			}
			for (int i = 0; i < -add; i++)
			{
				var taken = player.CemeteryList.FirstOrDefault(c => c is NullBattleCard) ?? player.CemeteryList.FirstOrDefault(c => !c.IsClass);
				if (taken == null)
				{
					break;
				}
				player.CemeteryList.Remove(taken);
				GainCemeteryCount++;
			}
		}
		return NullVfxWithLoading.GetInstance();
	}
}
