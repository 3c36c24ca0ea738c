/*
 * Creates vfx for cards on the field, using the card view and resource manager kept by
 * CardVfxCreatorBase. Destruction plays two steps in order. Masking returns
 * FieldMaskCardInPlayVfx.
 */
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
    public class FieldCardVfxCreator : CardVfxCreatorBase
    {
        public FieldCardVfxCreator(bool isPlayer, IBattleCardView battleCardView, IBattleResourceMgr resourceMgr): base(isPlayer, battleCardView, resourceMgr)
        {
        }

		public override VfxBase CreateDestroy(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
		{
			var vfxSequencePlayer = SequentialVfxPlayer.Create();
			// Resident effects are stopped before the destroy vfx starts.
			vfxSequencePlayer.Register(new ResidentEffectStopVfx(_battleCardView));
			vfxSequencePlayer.Register(new DestroyInPlayCardVfx(_battleCardView, deathTypes, battlePlayerBase, _resourceMgr));
			return vfxSequencePlayer;
		}

		public override VfxBase CreateMaskCardInPlay()
		{
			return new FieldMaskCardInPlayVfx(_battleCardView);
		}
    }
}
