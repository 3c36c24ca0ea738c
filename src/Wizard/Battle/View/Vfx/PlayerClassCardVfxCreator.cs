/*
 * Leader card effect builder for the player side; it only passes true as the player flag to the
 * shared base.
 */
namespace Wizard.Battle.View.Vfx
{
    public class PlayerClassCardVfxCreator : ClassCardVfxCreatorBase
    {
        public PlayerClassCardVfxCreator(ClassBattleCardViewBase battleCardView, IBattlePlayerView battleView, Resource.IBattleResourceMgr resourceMgr)
            : base(true, battleCardView, battleView, resourceMgr)
        {
        }
    }
}
