/*
 * Four UI directions numbered 0 to 3, one below FlFillType's matching members.
 */
namespace MELVEFEN.Main.Utility
{
    public enum FlUIDirectionTypes
    {
        TopToButtom = 0,
        BottomToTop = 1,
        LeftToRight = 2,
        RightToLeft = 3,
    }
}
