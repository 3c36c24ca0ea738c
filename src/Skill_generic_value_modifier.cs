using Wizard.Battle.View.Vfx;

/// <summary>
/// Keeps a value on the targets for later skills: under the key option ("0" without it), the
/// value of the set option, or the kept value raised by the add option. Values may be variables
/// ("set={selected_cards.cost}").
/// </summary>
public class Skill_generic_value_modifier : SkillBase
{
	public Skill_generic_value_modifier(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		string key = OptionValue.GetString(SkillFilterCreator.ContentKeyword.key, "0");
		if (HasIndividualId)
		{
			key += IndividualId;
		}
		foreach (BattleCardBase card in parameter.targetCards)
		{
			var info = card.SkillApplyInformation;
			int value;
			if (OptionValue.HasInfoByName(SkillFilterCreator.ContentKeyword.set))
			{
				value = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.set, 0);
			}
			else
			{
				int current = info.IsContainGenericValueKey(key) ? info.SkillGenericKeyAndValue[key] : 0;
				value = current + OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add, 0);
			}
			info.SetGenericValue(key, value);
		}
		return NullVfxWithLoading.GetInstance();
	}
}
