/*
 * Two battle pass kinds with fixed values: Normal 0 and Premium 1.
 */
namespace Wizard
{
    public enum BattlePassType
    {
        Normal = 0,
        Premium = 1
    }
}
