/*
 * Declares AI barrier types and a constant, CLIPPING_RANGE_MAX, set to 9999, compiled into every
 * caller.
 */
using Extension;

namespace Wizard
{
    public static class AIBarrierGlobal
    {
        public const int CLIPPING_RANGE_MAX = 9999;
    }

    public enum AIBarrierType
    {
        None,
        DamageCut,
        DamageClipping,
        DamageClippingLifeLowerLimit,
    }
}
