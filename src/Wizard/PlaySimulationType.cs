/*
 * Ways a card play is simulated; Undefined comes last, at 5.
 */
namespace Wizard
{
    public enum PlaySimulationType
    {
        Normal,
        Enhance,
        Accelerate,
        Crystalize,
        ChoiceTransform,
        Undefined,
    }
}
