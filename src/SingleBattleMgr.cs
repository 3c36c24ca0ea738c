using Wizard.BattleMgr;

/// <summary>
/// A battle against the computer (practice, story, quests): the turns pass from one side to the
/// other as each finishes its turn end.
/// </summary>
public class SingleBattleMgr : BattleManagerBase
{
    public SingleBattleMgr(IBattleMgrContentsCreator contentsCreator) : base(contentsCreator)
    {
    }

    protected override void SetupEvent()
    {
        base.SetupEvent();
        BattlePlayer.OnTurnEndFinish += ControlTurnStartOpponent;
        BattleEnemy.OnTurnEndFinish += ControlTurnStartPlayer;
    }
}
