/*
 * Board views for each side lay out played cards through inPlayCardControl.RearrangePlayerInplay.
 * During battle recovery or watch recovery they force the rearrange time to zero, so cards appear
 * in place at once. The null view ignores card removal.
 */
using Wizard;
using Wizard.Battle.View;

public class PlayerInplayView : InPlayViewBase
{
    public PlayerInplayView(UnityEngine.GameObject gameObject) : base(gameObject)
    {
    }

    /// <summary>
    /// A zero time places the cards immediately; otherwise they move over rearrangeTime.
    /// </summary>
    protected override void RearrangeInplay(float rearrangeTime)
    {
        if(BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
        {
            rearrangeTime = 0.0f;
        }

        inPlayCardControl.RearrangePlayerInplay(rearrangeTime, battleCardViewList);
    }
}


public class EnemyInplayView : InPlayViewBase
{
    public EnemyInplayView(UnityEngine.GameObject gameObject) : base(gameObject)
    {
    }

    /// <summary>
    /// The opponent's board uses the same rearrange as the player's, on its own field; during
    /// recovery, cards are placed instantly instead of animated.
    /// </summary>
    protected override void RearrangeInplay(float rearrangeTime)
    {
        if(BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
        {
            rearrangeTime = 0.0f;
        }

        inPlayCardControl.RearrangePlayerInplay(rearrangeTime, battleCardViewList);
    }
}


public class NullInPlayView : InPlayViewBase
{
    protected override void RearrangeInplay(float rearrangeTime)
    {
        if(BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
        {
            rearrangeTime = 0.0f;
        }
    }

    public override void RemoveCardFromView(IBattleCardView cardViewToRemove, float deckRearrangeTime)
    {
    }
}
