using Wizard.Battle.Player.Emotion;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>The side the device's user plays.</summary>
public class BattlePlayer : BattlePlayerBase
{
    public BattlePlayer(BattleManagerBase battleMgr) : base(battleMgr, true)
    {
        BattleView = new DetailPanelPlayerView();
    }

    public IPlayerView PlayerBattleView { get { return BattleView as IPlayerView; } }
    public IPlayerEmotion PlayerEmotion { get { return Emotion as IPlayerEmotion; } }
    /// <summary>Play points at the player's first turn, for the result report.</summary>
    public int NtFisrtPp { get; private set; }
    /// <summary>The most play points the player reached, for the result report.</summary>
    public int NtMaxPp { get; private set; }
    /// <summary>How often the player touched a card to play it.</summary>
    public int PlayCardTouchCount;

    /// <summary>The player's turn start has played out: the player may act now.</summary>
    public event System.Action OnPlayerActive;

    public override void TurnStartEffectEnd()
    {
        base.TurnStartEffectEnd();
        OnPlayerActive?.Invoke();
    }

    public override System.Collections.Generic.List<BattleCardBase> TurnStart()
    {
        var drawn = base.TurnStart();
        if (Turn == 1)
        {
            NtFisrtPp = PpTotal;
        }
        NtMaxPp = System.Math.Max(NtMaxPp, PpTotal);
        return drawn;
    }

    /// <summary>Whether any follower on the field may attack now.</summary>
    public bool CheckAttackableCards()
    {
        return InPlayCards.Exists(c => c.Attackable);
    }

    public void SetView(IPlayerView view, IPlayerEmotion emotion)
    {
        BattleView = view;
        Emotion = emotion;
    }

    /// <summary>Puts the side's hand, field and panels back as they were, after a resume.</summary>
    public VfxBase Recovery()
    {
        return BattleView.Recovery(IsGameFirst);
    }
}
