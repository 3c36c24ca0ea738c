using Wizard.Battle.Player.Emotion;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>The opposing side, played by the computer or by the other device.</summary>
public class BattleEnemy : BattlePlayerBase
{
    public BattleEnemy(BattleManagerBase battleMgr) : base(battleMgr, false)
    {
        BattleView = new NullBattlePlayerView();
    }

    public BattleEnemyView BattleEnemyView { get { return BattleView as BattleEnemyView; } }

    /// <summary>While true the computer plays this side's turns.</summary>
    public bool EnableEnemyAI { get; set; }

    public void SetView(IBattlePlayerView view, IEmotion emotion)
    {
        BattleView = view;
        Emotion = emotion;
    }

    public VfxBase Recovery()
    {
        return BattleView.Recovery(IsGameFirst);
    }
}
