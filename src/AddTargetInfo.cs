/// <summary>
/// A target added to a card's skills by Skill_add_target: under a condition, the skills of a kind
/// ("skill") on cards of a type also reach the pronoun's cards.
/// </summary>
public class AddTargetInfo
{
	public BattleCardBase Card { get; private set; }
	public string Condition { get; private set; }
	public string Pronoun { get; private set; }
	public string SkillText { get; private set; }
	public string CardType { get; private set; }
	public SkillBase Skill { get; private set; }

	public AddTargetInfo(BattleCardBase card, string condition, string pronoun, string skillText, string cardType, SkillBase skill)
	{
		Card = card;
		Condition = condition;
		Pronoun = pronoun;
		SkillText = skillText;
		CardType = cardType;
		Skill = skill;
	}
}
