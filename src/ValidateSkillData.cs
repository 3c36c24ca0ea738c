/// <summary>A skill of a card that was checked to take effect, by the card's index.</summary>
public class ValidateSkillData
{
    public int CardIndex { get; private set; }
    public SkillBase Skill { get; private set; }

    public ValidateSkillData(int cardIndex, SkillBase skill)
    {
        CardIndex = cardIndex;
        Skill = skill;
    }
}
