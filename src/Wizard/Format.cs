namespace Wizard
{
    /// <summary>
    /// 環境
    /// </summary>
    public enum Format
    {
        Rotation = 0,
        Unlimited = 1,
        // Other names the ranking and colosseum screens use for the two formats
        Reset = Rotation,
        Standard = Unlimited,
        /// <summary>
        /// Max and None are both 2, so Format.Max == Format.None and one switch cannot case both.
        /// </summary>
        Max = 2,
        None = 2,
        PreRotation = 3,
        Sealed = 4,
        /// <summary>Formats of the ranking menus: none chosen yet, and the Blue format.</summary>
        Unset = -1,
        Blue = 5,
        TwoPick = 10,
        Hof = 31,
        Windfall = 33,
        All = 100,
    }
}
