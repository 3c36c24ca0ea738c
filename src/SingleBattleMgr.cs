using Wizard;
using Wizard.BattleMgr;

/// <summary>
/// A battle against the computer (practice, story, quests): the turns pass from one side to the
/// other as each finishes its turn end, and a side that must draw from an empty deck loses.
/// </summary>
public class SingleBattleMgr : BattleManagerBase
{
    public SingleBattleMgr(IBattleMgrContentsCreator contentsCreator) : base(contentsCreator)
    {
        TouchControl = new TouchControl(this, _battleCamera, _backGround);
    }

    protected override void SetupEvent()
    {
        base.SetupEvent();
        BattlePlayer.OnShortageDeck += () => OnShortageDeck(BattlePlayer);
        BattleEnemy.OnShortageDeck += () => OnShortageDeck(BattleEnemy);
        BattlePlayer.OnTurnEndFinish += ControlTurnStartOpponent;
        BattleEnemy.OnTurnEndFinish += ControlTurnStartPlayer;
    }

    /// <summary>The computer plays the enemy's side, with the deck, style and level set for the battle.</summary>
    public override void SetupEnemyAI()
    {
        var enemyAI = new EnemyAI();
        enemyAI.LoadBufferedBattleState();
        EnemyAI = enemyAI;
        EnemyAI.InitOnGame(BattleEnemy, BattlePlayer);
        BattleEnemy.EnableEnemyAI = true;
    }
}
