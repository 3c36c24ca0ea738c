namespace Wizard
{
    /// <summary>
    /// デッキ属性
    /// </summary>
    public enum DeckAttributeType
    {
        /// <summary>
        /// 不正・無効
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// カスタムデッキ
        /// </summary>
        CustomDeck = 1,
        /// <summary>
        /// ビルドデッキ
        /// </summary>
        BuildDeck = 2,
        /// <summary>
        /// トライアルデッキ
        /// </summary>
        TrialDeck = 3,
        /// <summary>
        /// デフォルトデッキ
        /// </summary>
        DefaultDeck = 4,
        /// <summary>
        /// その他
        /// </summary>
        Other = 5,
        /// <summary>
        /// おすすめデッキ
        /// </summary>
        RecommendDeck = 6
    }
}
