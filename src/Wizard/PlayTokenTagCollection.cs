/*
 * Collects the token IDs that a card's play-token tags would summon. Both methods walk the tags in
 * order and read each argument as an AIPlayToken. Each non-empty ID list is appended to one
 * result, which stays null until the first ID arrives. The methods differ in whether conditions
 * can be skipped, and in whether a played card and a situation are handed to the argument.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class PlayTokenTagCollection : TagCollection
    {
        /******************************
         * 明示的にコンストラクタを定義
         ******************************/
        //基本コンストラクタ
        public PlayTokenTagCollection()
        {
        }

        //クローン用コンストラクタ
        public PlayTokenTagCollection(PlayTokenTagCollection tagCollection)
            : base(tagCollection)
        {
        }

        /******************************
         * Overrides
         ******************************/
        public override TagCollection Clone()
        {
            return new PlayTokenTagCollection(this);
        }

        /******************************
         * Behavior
         ******************************/
        public List<int> GetPlayTokenIds (AIVirtualCard tagOwner, List<int> playPtn, bool isCheckCondition)
		{
			if (null == tagOwner) {
                return null;
            }

            // This stays null unless some tag yields at least one ID. An empty collection, or tags
            // that all fail, give null rather than an empty list.
            List<int> tokenIds = null;
            
            AIVirtualField field = tagOwner.SelfField;

            for (int i = 0; i < this.TagList.Count; ++i) {
                AIPlayTag tag = this.TagList [i];
                // When isCheckCondition is false, every tag contributes even if its condition
                // fails. When it is true, only passing tags contribute.
                if (isCheckCondition == false || tag.CheckCondition (tagOwner, playPtn, field, null)) {
                    // The argument is cast with as and used at once, so each tag here must carry
                    // an AIPlayToken argument.
                    List<int> summonIds = (tag.ArgumentExpressions as AIPlayToken).GetTokenIds (tagOwner, playPtn, null);
                    if (null != summonIds && summonIds.Count > 0) {
                        if (null == tokenIds) {
                            tokenIds = new List<int> ();
                        }
                        // IDs are appended in tag order and duplicates across tags are kept, so
                        // two tags each yielding [7] give [7, 7].
                        tokenIds.AddRange (summonIds);
                    }
                }
            }
            return tokenIds;
		}

        public List<int> GetTokenIdsWithPlayedCardFiltering(AIVirtualCard tagOwner, AIVirtualCard playedCard, List<int> playPtn, AISituationInfo situation)
        {
            // Both the owner and the played card are required; if either is null, the result is
            // null.
            if (null == tagOwner || null == playedCard) {
                return null;
            }

            List<int> tokenIds = null;

            AIVirtualField field = tagOwner.SelfField;

            for (int i = 0; i < this.TagList.Count; ++i) {
                AIPlayTag tag = this.TagList[i];
                // Unlike GetPlayTokenIds, the condition is always checked, and it receives the
                // caller's situation.
                if (tag.CheckCondition(tagOwner, playPtn, field, situation)) {
                    // The played card and situation are passed to the argument's
                    // GetTokenIdsWithPlayedCardFiltering, which decides this tag's IDs.
                    List<int> summonIds = (tag.ArgumentExpressions as AIPlayToken).GetTokenIdsWithPlayedCardFiltering(tagOwner, playedCard, playPtn, situation);
                    if (null != summonIds && summonIds.Count > 0) {
                        if (null == tokenIds) {
                            tokenIds = new List<int>();
                        }
                        tokenIds.AddRange(summonIds);
                    }
                }
            }
            return tokenIds;
        }
    }
}
