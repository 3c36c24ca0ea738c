using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Raises the targets' attack and life by add_offense and add_life, or multiplies them by
/// multiply_offense and multiply_life. The change lasts until the skill stops or the card leaves
/// play; raised life is life to spend as well as most life.
/// </summary>
public class Skill_powerup : SkillBase
{
	public Skill_powerup(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	/// <summary>
	/// The attack and life the skill adds to a card.
	/// </summary>
	protected virtual void GetChange(BattleCardBase card, out int atk, out int life)
	{
		atk = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_offense, 0);
		life = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_life, 0);
		int multiplyOffense = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.multiply_offense, 1);
		int multiplyLife = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.multiply_life, 1);
		atk += card.Atk * (multiplyOffense - 1);
		life += card.MaxLife * (multiplyLife - 1);
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		vfx.RegisterVfxWithLoading(CreateSkillEffect(SkillPrm.resourceMgr, parameter.targetCards));
		foreach (BattleCardBase card in parameter.targetCards)
		{
			int atk, life;
			GetChange(card, out atk, out life);
			BuffInfo buff = AddBuffInfoIfNeeded(card);
			buffInfoContainer.Add(new BuffInfoContainer(card, buff, atk, string.Empty));
			card.SkillApplyInformation.IncrementBuff();
			if (life != 0)
			{
				card.SkillApplyInformation.IncrementChangeMaxLife();
			}
			vfx.RegisterToMainVfx(card.AddBuff(buff, atk, life));
			BattleLog?.AddLogBuff(card, atk, life, this);
		}
		vfx.RegisterToMainVfx(DestroyDeadCards());
		return vfx;
	}

	/// <summary>
	/// Takes the change back from the cards that still have it.
	/// </summary>
	public override VfxWithLoading Stop()
	{
		base.Stop();
		var vfx = SequentialVfxPlayer.Create();
		foreach (var container in buffInfoContainer.ToList())
		{
			if (container._targetCard.BuffInfoList.Contains(container._buffInfo))
			{
				vfx.Register(container._targetCard.RemoveBuffInfo(container._buffInfo));
			}
		}
		buffInfoContainer.Clear();
		vfx.Register(DestroyDeadCards());
		return VfxWithLoading.Create(vfx);
	}
}
