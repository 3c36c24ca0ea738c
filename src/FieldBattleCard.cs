using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>An amulet: it stays on the field but does not attack; a countdown amulet counts down each turn.</summary>
public class FieldBattleCard : BattleCardBase
{
    public FieldBattleCard(BuildInfo buildInfo) : base(buildInfo)
    {
    }

    protected override IBattleCardView CreateView(BattleCardView.BuildInfo buildInfo, bool isNullView)
    {
        return isNullView ? (IBattleCardView)new NullFieldBattleCardView(buildInfo) : new FieldBattleCardView(buildInfo);
    }

    protected override ICardVfxCreator CreateVfxCreator(bool isPlayer, IBattleCardView battleCardView, bool isNullView)
    {
        return isNullView ? (ICardVfxCreator)NullCardVfxCreator.GetInstance() : new FieldCardVfxCreator(isPlayer, battleCardView, _buildInfo.ResourceMgr);
    }
}
