/*
 * Effect builder for spell cards. Picking starts spell play and destruction uses the action card
 * destroy effect. Hand destruction uses that same destroy effect while the supplied isActionCard
 * check returns true, and falls back to the base hand destroy otherwise.
 */
using System;

namespace Wizard.Battle.View.Vfx
{
    public class SpellCardVfxCreator : CardVfxCreatorBase
    {
        private Func<bool> isActionCard;

        public SpellCardVfxCreator(bool isPlayer, IBattleCardView battleCardView, Resource.IBattleResourceMgr resourceMgr, Func<bool> isActionCard)
            : base(isPlayer, battleCardView, resourceMgr)
        {
            this.isActionCard = isActionCard;
        }

        public override VfxBase CreatePick()
        {
            return new StartPlaySpellVfx(_battleCardView);
        }

        public override VfxBase CreateDestroy(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
        {
            return new DestroyActionCardVfx(_battleCardView, battlePlayerBase, _resourceMgr);
        }

        public override VfxBase CreateDestroyHand(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
        {
            // isActionCard is evaluated at destruction time, not at construction, so a change in
            // the card's state is picked up.
            if (isActionCard())
            {
                return CreateDestroy(deathTypes, battlePlayerBase);
            }
            return base.CreateDestroyHand(deathTypes, battlePlayerBase);
        }
    }
}
