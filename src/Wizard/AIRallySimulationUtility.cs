/// <summary>
/// ラリーシミュレートクラス
/// </summary>
namespace Wizard
{
    using System.Collections.Generic;

    /// <summary>
    /// ラリーのシミュレート関係のユーティリティ
    /// </summary>
    public static class AIRallySimulationUtility
    {
        /// <summary>
        /// ラリーアピール処理
        /// </summary>
        /// <param name="field">場</param>
        /// <param name="summonCardList">召喚するカードリスト</param>
        public static void ExecuteAppendRallyCount(AIVirtualField field, List<AIVirtualCard> summonCardList)
        {
            // A null or empty list adds nothing.
            if (summonCardList == null || summonCardList.Count <= 0) return;

            for(int i=0; i< summonCardList.Count; i++)
            {
                AIVirtualCard card = summonCardList[i];
                if (CanAppendRallyCount(field, card))
                {
                    // Each qualifying card adds 1 to its own side's rally count. For example, two
                    // ally units plus one ally non-unit, with no permitting tag holder, add 2.
                    field.AddRallyCount(1, card.IsAlly);
                }
            }
        }

		/// <summary>
		/// ラリーアピール量産でき得るか
		/// </summary>
		/// <param name="field">場</param>
		/// <param name="summonCard">召喚するカード</param>
		/// <returns>量産出来るかどうか</returns>
		public static bool CanAppendRallyCount(AIVirtualField field, AIVirtualCard summonCard)
        {
            // ユニットだと無条件でアピール量産
            if (summonCard.IsUnit) return true;

            // A non-unit counts only when some card holding a RallyCountPlus tag allows this
            // summon.
            var tagHolders = field.CardListSet.GetTagHolders(CardListsForReference.TagHolderReferenceType.RallyCountPlus);
            if (tagHolders == null) return false;

            for(int i=0; i< tagHolders.Count; i++)
            {
                AIVirtualCard owner = tagHolders[i];
                // The first holder that allows it ends the search with true.
                if((owner.TagCollectionContainer.GetTagCollection(AIPlayTagType.RallyCountPlus) as RallyCountPlusTagCollection).CanAppendRallyCount(owner, summonCard))
                {
                    return true;
                }
            }

            // This is reached with an empty holder list or when no holder allows the summon.
            return false;
        }
    }
}
