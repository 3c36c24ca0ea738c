/*
 * Hand card frame effects; values count from 0, so MAX is 4, and NULL is set to -1, outside that
 * range.
 */
namespace Wizard.Battle.View
{
    /// <summary>手札フレームエフェクトタイプ</summary>
    public enum HandCardFrameEffectType
    {
        /// <summary>しなし</summary>
        NONE,

        /// <summary>黄色の枠</summary>
        YELLOW,

        /// <summary>水色の枠</summary>
        LIGHT_BLUE,

        SELECTABLE,

        /// <summary>最大値</summary>
        MAX,

        /// <summary>Null</summary>
        NULL = -1,
    }
}
