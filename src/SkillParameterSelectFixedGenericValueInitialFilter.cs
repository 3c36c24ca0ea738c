/*
 * Falls back to a default parsed from the option text whenever the base lookup returns -1; an
 * unparseable option leaves that default at 0.
 */
using Wizard.Battle;
public class SkillParameterSelectFixedGenericValueInitialFilter : SkillParameterSelectFixedGenericValueFilter
{
	private readonly int _initalValue;
	public SkillParameterSelectFixedGenericValueInitialFilter(string index,string option, SkillBase skill) : base(index, skill) 
	{
		int.TryParse(option, out _initalValue);
	}

	protected override int GetGenericValue(BattleCardBase card)
	{

		var value = base.GetGenericValue(card);
		if(value==-1)
		{
			return _initalValue;
		}
		return value;
	}
}
