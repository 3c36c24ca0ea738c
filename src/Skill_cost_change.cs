using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Changes the targets' cost: to the set option, or by the add option. The change lasts until the
/// skill stops; the cost never goes below zero.
/// </summary>
public class Skill_cost_change : SkillBase
{
	public Skill_cost_change(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		int set = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.set, int.MinValue);
		int add = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add, 0);
		foreach (BattleCardBase card in parameter.targetCards)
		{
			int change = set != int.MinValue ? set - card.Cost : add;
			BuffInfo buff = AddBuffInfoIfNeeded(card);
			buffInfoContainer.Add(new BuffInfoContainer(card, buff, change, string.Empty));
			vfx.RegisterToMainVfx(card.AddBuff(buff, 0, 0, change));
			vfx.RegisterToMainVfx(card.CalcHandCost(true).Vfx);
			BattleLog?.AddLogCostChange(card, change, this);
		}
		return vfx;
	}

	public override VfxWithLoading Stop()
	{
		base.Stop();
		var vfx = SequentialVfxPlayer.Create();
		foreach (var container in buffInfoContainer.ToList())
		{
			if (container._targetCard.BuffInfoList.Contains(container._buffInfo))
			{
				vfx.Register(container._targetCard.RemoveBuffInfo(container._buffInfo));
				vfx.Register(container._targetCard.CalcHandCost(false).Vfx);
			}
		}
		buffInfoContainer.Clear();
		return VfxWithLoading.Create(vfx);
	}
}
