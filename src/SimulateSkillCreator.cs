using Wizard.Battle.Resource;

/// <summary>
/// Builds the skills of a card of a simulated battle (the computer trying its moves): the same
/// skills, but what they do is not written in the battle log.
/// </summary>
public class SimulateSkillCreator : SkillCreator
{
    public SimulateSkillCreator(BattleCardBase ownerCard, BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer, IBattleResourceMgr resourceMgr)
        : base(ownerCard, selfBattlePlayer, opponentBattlePlayer, resourceMgr)
    {
    }

    protected override bool IsWriteBattleLog
    {
        get { return false; }
    }
}
