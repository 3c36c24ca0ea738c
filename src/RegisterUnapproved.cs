/// <summary>
/// A skill of this side whose result the opponent's screen waits for before it plays it (its
/// targets or a lot were chosen here).
/// </summary>
public class RegisterUnapproved
{
    public SkillBase Skill { get; private set; }

    public RegisterUnapproved(SkillBase skill)
    {
        Skill = skill;
    }
}
