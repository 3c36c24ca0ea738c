using Wizard.Battle.Player.Emotion;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>The side the device's user plays.</summary>
public class BattlePlayer : BattlePlayerBase
{
    public BattlePlayer(BattleManagerBase battleMgr) : base(battleMgr, true)
    {
        BattleView = new NullPlayerView();
    }

    public IPlayerView PlayerBattleView { get { return BattleView as IPlayerView; } }
    public IPlayerEmotion PlayerEmotion { get { return Emotion as IPlayerEmotion; } }
    public IClassInfomationUI ClassInformationUIController { get; set; }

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
