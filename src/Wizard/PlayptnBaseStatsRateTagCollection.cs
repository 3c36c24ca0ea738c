/*
 * Finds which cards each base-stats-rate tag would affect for a play pattern, and at what rate.
 * PlayptnBaseStatsRateInfo pairs one tag's filtered targets with its rate. GetExecuteInfo makes
 * one such entry, in tag order, for each tag whose condition holds and whose filter leaves at
 * least one candidate.
 */
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// This is a value type, so copying an entry copies the Targets reference, not the list. All
    /// copies share the same target list.
    /// </summary>
    public struct PlayptnBaseStatsRateInfo
    {
        public List<AIVirtualCard> Targets;
        public int Rate;
        public PlayptnBaseStatsRateInfo (List<AIVirtualCard> targets, int rate)
        {
            Targets = targets;
            Rate = rate;
        }
    }

    public class PlayptnBaseStatsRateTagCollection : TagCollection
    {
        /******************************
         * 明示的にコンストラクタを定義
         ******************************/
        //基本コンストラクタ 
        public PlayptnBaseStatsRateTagCollection ()
        {
        }

        //クローン用コンストラクタ 
        private PlayptnBaseStatsRateTagCollection (PlayptnBaseStatsRateTagCollection tagCollection) : base (tagCollection)
        {
        }

        /******************************
         * Overrides
         ******************************/
        public override TagCollection Clone ()
        {
            return new PlayptnBaseStatsRateTagCollection (this);
        }

        /******************************
         * Behavior
         ******************************/
        public List<PlayptnBaseStatsRateInfo> GetExecuteInfo (AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, List<AIVirtualCard> candidates)
        {
            // The field comes from the caller rather than from tagOwner.SelfField, so conditions
            // and rates are evaluated against whatever field is supplied. Only an empty collection
            // returns early.
            if (!this.HasTag) {
                return null;
            }

            List<PlayptnBaseStatsRateInfo> resultInfo = null;

            for (int i = 0; i < this.TagList.Count; ++i) {
                AIPlayTag tag = this.TagList [i];
                if (tag.CheckCondition (tagOwner, playPtn, field, null))
                {
                    AIPlayptnBaseStatsRate statsRateArg = tag.ArgumentExpressions as AIPlayptnBaseStatsRate;
                    // Targets are filtered from the caller's candidates. A null or empty result
                    // means the tag adds no entry, even though its condition passed.
                    List<AIVirtualCard> targets = statsRateArg.GetFilteredTargets (candidates, tagOwner, playPtn, null, true);
					if ( null != targets && targets.Count > 0)
                    {
                        // The rate is evaluated only once targets exist, so a tag with no targets
                        // never has its rate computed.
                        int rate = statsRateArg.GetRateValue (tagOwner, field, playPtn);
                        var info = new PlayptnBaseStatsRateInfo (targets, rate);

                        if (null == resultInfo) {
                            resultInfo = new List<PlayptnBaseStatsRateInfo> ();
                        }
                        resultInfo.Add (info);
                    }
                }
            }
            // The result is null when no tag produced an entry. For example, two passing tags
            // where only the second finds targets give a one-entry list.
            return resultInfo;
        }
    }
}
