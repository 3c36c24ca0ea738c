namespace Wizard
{
    /// <summary>
    /// AIの思考ロジックレベル
    /// </summary>
    public enum AI_LOGIC_LV
    {
        /// <summary>
        /// 弱
        /// </summary>
        WEAK = 0,
        /// <summary>
        /// 中
        /// </summary>
        MIDDLE = 1,
        /// <summary>
        /// 強
        /// </summary>
        STRONG = 2
    }
}
