/// <summary>
/// Which skills the other screen works out alone. A skill whose targets its filter finds (all the
/// cards it names, with no choice of the player and no lot) gives the same targets on both
/// screens, so nothing of it is recorded or sent: only chosen targets and targets drawn by lot
/// travel over the network.
/// </summary>
public static class RegisterFilter
{
    /// <summary>Whether the skill's targets are found by its filter alone.</summary>
    public static bool IsFilterCard(SkillBase skill)
    {
        if (skill == null)
        {
            return false;
        }
        return !skill.IsSelectType && !(skill.ApplySelectFilter is SkillRandomSelectFilter);
    }
}
