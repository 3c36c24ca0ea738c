namespace Wizard
{
    /// <summary>
    /// 評価タイプ
    /// </summary>
    public enum EvaluationType
    {
        /// <summary>
        /// 行動1つ1つ評価差を拾いまくる
        /// </summary>
        FULL = 0,
        /// <summary>
        /// 自身のターン中はレアニメイトやドラゴクラフトを行う時しか評価が入らないパターン
        /// </summary>
        SELF_TURN = 1,
        /// <summary>
        /// Values are explicit, so reordering members keeps each member's number.
        /// </summary>
        SIMPLE = 2
    }
}
