/*
 * Leader card effect builder for the enemy side. It passes false as the player flag to the shared
 * base.
 */
using UnityEngine;
using Wizard.Battle.Player.ClassCharacter;

namespace Wizard.Battle.View.Vfx
{
    public class EnemyClassCardVfxCreator : ClassCardVfxCreatorBase
    {
        public EnemyClassCardVfxCreator(ClassBattleCardViewBase battleCardView, IBattlePlayerView battleView, Resource.IBattleResourceMgr resourceMgr)
            : base(false, battleCardView, battleView, resourceMgr)
        {
        }

        /// <summary>
        /// Delegates straight to the base damage voice setup.
        /// </summary>
        protected override void SetupDamageVfxEvent(DamageVfx vfx)
        {
            base.SetupDamageVfxEvent(vfx);
        }
    }
}
