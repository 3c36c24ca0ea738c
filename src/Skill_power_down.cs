/// <summary>
/// Lowers the targets' attack and life by add_offense and add_life (given as amounts to lower);
/// a unit left without life is destroyed.
/// </summary>
public class Skill_power_down : Skill_powerup
{
	public Skill_power_down(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override void GetChange(BattleCardBase card, out int atk, out int life)
	{
		atk = -System.Math.Abs(OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_offense, 0));
		life = -System.Math.Abs(OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_life, 0));
		// attack cannot go below zero
		atk = System.Math.Max(atk, -card.Atk);
	}
}
