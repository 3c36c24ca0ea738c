/*
 * Clamps an int or a float into a range, either returning the result or writing it back through a
 * ref argument.
 */
namespace MELVEFEN.Main.Utility
{
    // 共通処理
    public static class FlCommon
    {
        // 範囲内に収める(min が max より大きい時は min)
        public static float LimitValue(float value, float min, float max)
        {
            // Max is tested before min, so LimitValue(5, 8, 3) first lowers 5 to 3 and then raises
            // it to 8, while LimitValue(15, 0, 10) gives 10.
            if (value > max)
            {
                value = max;
            }
            if (value < min)
            {
                value = min;
            }
            return value;
        }

        public static int LimitValue(int value, int min, int max)
        {
            if (value > max)
            {
                value = max;
            }
            if (value < min)
            {
                value = min;
            }
            return value;
        }

        public static void LimitValue(ref float value, float min, float max)
        {
            value = LimitValue(value, min, max);
        }

        public static void LimitValue(ref int value, int min, int max)
        {
            value = LimitValue(value, min, max);
        }
    }
}
