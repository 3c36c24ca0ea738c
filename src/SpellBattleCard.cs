/*
 * Builds a spell card's view and effects creator: a null view and the shared null creator when a
 * null view is asked for, and otherwise the spell view and the spell effects creator.
 */
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>A spell: played from hand, its skills run and it goes to the cemetery.</summary>
public class SpellBattleCard : BattleCardBase
{
    public SpellBattleCard(BuildInfo buildInfo) : base(buildInfo)
    {
    }

    protected override IBattleCardView CreateView(BattleCardView.BuildInfo buildInfo, bool isNullView)
    {
        return isNullView ? (IBattleCardView)new NullBattleCardView(buildInfo) : new SpellBattleCardView(buildInfo);
    }

    protected override ICardVfxCreator CreateVfxCreator(bool isPlayer, IBattleCardView battleCardView, bool isNullView)
    {
        // The closure runs whenever the creator calls it, so it reads the turn and whether the
        // card can move at that moment, not at creation.
        return isNullView ? (ICardVfxCreator)NullCardVfxCreator.GetInstance() : new SpellCardVfxCreator(isPlayer, battleCardView, _buildInfo.ResourceMgr, () => IsSelfTurn && Movable(true, false));
    }
}
