/*
 * Two Pick formats; None is 0, the enum's default value.
 */
namespace Wizard
{
    public enum TwoPickFormat
    {
        None,
        Normal,
        Backdraft,
        Cube,
        Chaos,
    }
}
