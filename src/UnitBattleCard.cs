/*
 * Gives a follower card its unit-specific view and vfx creator. When isNullView is set, both
 * factories return null versions instead, so the card runs without any display.
 */
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>A follower: it stays on the field, attacks and may evolve.</summary>
public class UnitBattleCard : BattleCardBase
{
    public UnitBattleCard(BuildInfo buildInfo) : base(buildInfo)
    {
    }

    protected override IBattleCardView CreateView(BattleCardView.BuildInfo buildInfo, bool isNullView)
    {
        return isNullView ? (IBattleCardView)new NullBattleCardView(buildInfo) : new UnitBattleCardView(buildInfo);
    }

    protected override ICardVfxCreator CreateVfxCreator(bool isPlayer, IBattleCardView battleCardView, bool isNullView)
    {
        // The null creator is a shared instance, while the real one is built for each card with
        // the build info's resource manager.
        return isNullView ? (ICardVfxCreator)NullCardVfxCreator.GetInstance() : new UnitCardVfxCreator(isPlayer, battleCardView, _buildInfo.ResourceMgr);
    }
}
