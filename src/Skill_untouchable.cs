/*
 * Grants target cards an untouchable status of a configured type and takes it away again. Start
 * reads the type from the skill option, applies the status to each target and records a buff entry
 * for it. It also hooks each card's one-time skill-loss event so that losing the skill undoes the
 * grant. Stop undoes every entry still recorded. Both methods return the visual effects for their
 * changes.
 */
using System.Linq;

public class Skill_untouchable : SkillBase
{
	public const string UNTOUCHBLE_TYPE_ALL = "all";

	public const string UNTOUCHBLE_TYPE_SPELL = "spell";

	private string _cardType;

	public Skill_untouchable(SkillParameter skillPrm, string option)
		: base(skillPrm, option)
	{
	}

	public override Wizard.Battle.View.Vfx.VfxWithLoading Start(SkillBase.CallParameter parameter)
	{
		// The type falls back to "all" when the option has none, and Stop reuses this field, so
		// Start must run first.
		_cardType = OptionValue.GetString(SkillFilterCreator.ContentKeyword.type, UNTOUCHBLE_TYPE_ALL);
		Wizard.Battle.View.Vfx.ParallelVfxPlayer parallelVfxPlayer = Wizard.Battle.View.Vfx.ParallelVfxPlayer.Create(System.Array.Empty<Wizard.Battle.View.Vfx.VfxBase>());
		foreach (BattleCardBase targetCard in parameter.targetCards)
		{
			Wizard.Battle.View.Vfx.VfxBase vfx = targetCard.SkillApplyInformation.GiveUntouchable(_cardType);
			BattleCardBase copiedCardForEvent = targetCard;
			BuffInfo buff = AddBuffInfoIfNeeded(targetCard);
			SkillBase.BuffInfoContainer item = new SkillBase.BuffInfoContainer(copiedCardForEvent, buff, -1, string.Empty);
			buffInfoContainer.Add(item);
			// The handler removes the buff and its container entry, so a later Stop skips this
			// card; it uses the forced deprive call.
			targetCard.OnLoseSkillOneTime += (SkillBase loseSkill) =>
			{
				copiedCardForEvent.RemoveBuffInfo(buff);
				buffInfoContainer.Remove(item);
				return copiedCardForEvent.SkillApplyInformation.FourceDepriveUntouchable(_cardType);
			};
			parallelVfxPlayer.Register(vfx);
		}
		if (IsBattleLog)
		{
			Wizard.Battle.UI.BattleLogManager.GetInstance().AddLogSkillGain(parameter.targetCards.ToList(), this, Wizard.Battle.UI.SkillGainType.Untouchable);
		}
		Wizard.Battle.View.Vfx.VfxWithLoadingSequential vfxWithLoadingSequential = Wizard.Battle.View.Vfx.VfxWithLoadingSequential.Create(System.Array.Empty<Wizard.Battle.View.Vfx.VfxBase>());
		vfxWithLoadingSequential.RegisterVfxWithLoading(CreateSkillEffect(SkillPrm.resourceMgr, parameter.targetCards));
		vfxWithLoadingSequential.RegisterToMainVfx(parallelVfxPlayer);
		return vfxWithLoadingSequential;
	}

	public override Wizard.Battle.View.Vfx.VfxWithLoading Stop()
	{
		base.Stop();
		Wizard.Battle.View.Vfx.ParallelVfxPlayer parallelVfxPlayer = Wizard.Battle.View.Vfx.ParallelVfxPlayer.Create(System.Array.Empty<Wizard.Battle.View.Vfx.VfxBase>());
		foreach (SkillBase.BuffInfoContainer item in buffInfoContainer)
		{
			Wizard.Battle.View.Vfx.VfxBase vfx = item._targetCard.SkillApplyInformation.DepriveUntouchable(_cardType);
			item._targetCard.RemoveBuffInfo(item._buffInfo);
			parallelVfxPlayer.Register(vfx);
		}
		// Clearing keeps a second Stop from depriving the same cards again.
		buffInfoContainer.Clear();
		return Wizard.Battle.View.Vfx.VfxWithLoading.Create(parallelVfxPlayer);
	}
}
