using Wizard.Battle.Resource;

/// <summary>
/// Where a skill belongs: its card, the card's side and the other side, the resources its effects
/// load, and the text it was built from.
/// </summary>
public class SkillParameter
{
	public BattleCardBase ownerCard;
	public BattlePlayerBase selfBattlePlayer;
	public BattlePlayerBase opponentBattlePlayer;
	public IBattleResourceMgr resourceMgr;
	public SkillCreator.SkillBuildInfo buildInfo;

	public SkillParameter(BattleCardBase ownerCard, BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer, IBattleResourceMgr resourceMgr, SkillCreator.SkillBuildInfo buildInfo)
	{
		this.ownerCard = ownerCard;
		this.selfBattlePlayer = selfBattlePlayer;
		this.opponentBattlePlayer = opponentBattlePlayer;
		this.resourceMgr = resourceMgr;
		this.buildInfo = buildInfo;
	}
}
