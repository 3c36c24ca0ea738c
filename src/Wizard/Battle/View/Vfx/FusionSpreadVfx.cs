/*
 * Fans the given cards out face up, setting visibility before the spread is built so the sort
 * transforms use it, and leaves out the spawn sparks and their sound.
 */
namespace Wizard.Battle.View.Vfx
{
    using System.Collections.Generic;

    public class FusionSpreadVfx : SpreadOutVfx
    {
        protected override bool IsPlaySparkEffect => false;

        public FusionSpreadVfx(List<BattleCardBase> cards)
        {
            this._isVisible = true;

            this.Register(this.CreateSpreadOutVfx(cards));
        }
    }
}
