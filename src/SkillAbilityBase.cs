using System.Linq;
using Wizard.Battle.UI;
using Wizard.Battle.View.Vfx;

/// <summary>
/// A skill that gives its targets an ability while it lasts: Start gives it to each target and
/// marks the target with the skill's buff; Stop takes it back from the cards that still have it.
/// A target that loses its skills loses the ability at once, and Stop then leaves it alone.
/// </summary>
public abstract class SkillAbilityBase : SkillBase
{
	protected SkillAbilityBase(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected abstract VfxBase Give(BattleCardBase card);

	protected abstract VfxBase Deprive(BattleCardBase card);

	/// <summary>What the targets gain, as the battle log names it (none: no entry).</summary>
	protected virtual SkillGainType GainType
	{
		get { return SkillGainType.Null; }
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		vfx.RegisterVfxWithLoading(CreateSkillEffect(SkillPrm.resourceMgr, parameter.targetCards));
		foreach (BattleCardBase targetCard in parameter.targetCards)
		{
			BattleCardBase card = targetCard;
			vfx.RegisterToMainVfx(Give(card));
			BuffInfo buff = AddBuffInfoIfNeeded(card);
			var item = new BuffInfoContainer(card, buff);
			buffInfoContainer.Add(item);
			card.OnLoseSkillOneTime += (SkillBase loseSkill) =>
			{
				if (!buffInfoContainer.Contains(item))
				{
					return NullVfx.GetInstance();
				}
				buffInfoContainer.Remove(item);
				card.RemoveBuffInfo(buff);
				return Deprive(card);
			};
		}
		if (IsBattleLog && GainType != SkillGainType.Null && parameter.targetCards.Count > 0)
		{
			BattleLogManager.GetInstance().AddLogSkillGain(parameter.targetCards.ToList(), this, GainType);
		}
		return vfx;
	}

	public override VfxWithLoading Stop()
	{
		base.Stop();
		var vfx = SequentialVfxPlayer.Create();
		foreach (var item in buffInfoContainer.ToList())
		{
			vfx.Register(Deprive(item._targetCard));
			item._targetCard.RemoveBuffInfo(item._buffInfo);
			buffInfoContainer.Remove(item);
			RegisterStop(item._targetCard);
		}
		return VfxWithLoading.Create(vfx);
	}
}
