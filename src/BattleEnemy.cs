using Wizard.Battle.Player.Emotion;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>The opposing side, played by the computer or by the other device.</summary>
public class BattleEnemy : BattlePlayerBase
{
    /// <summary>How long the computer is shown thinking when a rebuilt battle resumes in its turn.</summary>
    private const float THINKING_SECONDS = 1f;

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

    /// <summary>
    /// The computer is shown thinking over its turn (a rebuilt battle resumed in it): a pause
    /// before it acts again.
    /// </summary>
    public VfxBase CreateThinkingVfx(BattleManagerBase battleMgr)
    {
        if (battleMgr == null || battleMgr.IsBattleEnd || !IsSelfTurn)
        {
            return NullVfx.GetInstance();
        }
        return WaitVfx.Create(THINKING_SECONDS);
    }
}
