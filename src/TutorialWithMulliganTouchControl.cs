using System;
using Wizard.Battle.Mulligan;
using Wizard.Battle.Tutorial;

/// <summary>
/// The touches of a tutorial battle that starts with a mulligan: the cards put back are dragged
/// as the script says, and nothing else can be touched until the script lets the player act.
/// </summary>
public class TutorialWithMulliganTouchControl : TutorialTouchControl
{
    private readonly Func<bool> _canPlayerStartActing;

    public TutorialWithMulliganTouchControl(TutorialBattleMgrBase battleMgr, BattleCamera battleCamera, BackGroundBase backGround, Func<bool> canPlayerStartActing)
        : base(battleMgr, battleCamera, backGround)
    {
        _canPlayerStartActing = canPlayerStartActing;
    }

    public override void Update(float dt)
    {
        if (!(_battleMgr.GetCurrentPhase() is Wizard.Battle.Phase.MulliganPhase) && !_canPlayerStartActing())
        {
            return;
        }
        base.Update(dt);
    }

    protected override MulliganOperateControl CreateMulliganOperateControl(PlayerMulliganCtrl mulliganCtrl)
    {
        return new TutorialMulliganOperateControl(mulliganCtrl, _tutorialBattleMgr);
    }
}
