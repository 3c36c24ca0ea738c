/*
 * Two ways a hand card's cost can be displayed.
 */
namespace Wizard.Battle.View
{
    public enum HandCostViewType
    {
        Simple,
        FixedUse,
    }
}
