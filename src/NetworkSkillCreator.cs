/// <summary>
/// The skills of a network battle: a kind that has a network form (NetworkSkill_..., which
/// records what it chose to send or logs what the other side opened) is made in that form; the
/// other kinds as usual.
/// </summary>
public class NetworkSkillCreator : SkillCreator
{
    public NetworkSkillCreator(BattleCardBase ownerCard, BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer, Wizard.Battle.Resource.IBattleResourceMgr resourceMgr)
        : base(ownerCard, selfBattlePlayer, opponentBattlePlayer, resourceMgr)
    {
    }

    protected override SkillBase CreateSkill(string type, SkillParameter skillPrm, string option)
    {
        System.Type networkType = FindSkillType("NetworkSkill_" + type) ?? FindSkillType("Wizard.NetworkSkill_" + type);
        if (networkType != null)
        {
            return (SkillBase)System.Activator.CreateInstance(networkType, skillPrm, option);
        }
        return base.CreateSkill(type, skillPrm, option);
    }
}
