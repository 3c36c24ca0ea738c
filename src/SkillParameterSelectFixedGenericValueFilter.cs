/*
 * Reads one stored generic value per card. A named entry in SkillGenericKeyAndValue wins;
 * otherwise the key is parsed as an index into SkillGenericValueArray, and -1 marks that no value
 * was found.
 */
using Wizard.Battle;

public class SkillParameterSelectFixedGenericValueFilter : SkillParameterSelectGenericValueFilter
{
	public SkillParameterSelectFixedGenericValueFilter(string index,SkillBase skill) : base(index, skill) { }

	protected override int GetGenericValue(BattleCardBase card)
	{
		if(card.SkillApplyInformation.IsContainGenericValueKey(_key)) { 
			return card.SkillApplyInformation.SkillGenericKeyAndValue[_key];
		}

		int genericValueIndex;
		// A key that is neither stored nor numeric yields -1.
		if (!int.TryParse(_key, out genericValueIndex)) return -1;
		if (card.SkillApplyInformation.SkillGenericValueArray == null ||
			genericValueIndex < 0 ||
			genericValueIndex >= card.SkillApplyInformation.SkillGenericValueArray.Length)
		{
			return -1;
		}

		return card.SkillApplyInformation.SkillGenericValueArray[genericValueIndex];
	}
}
