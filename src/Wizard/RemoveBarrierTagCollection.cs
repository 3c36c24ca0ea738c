/*
 * Strips damage-cut and damage-clipping barriers when a card's remove-barrier tags fire at a given
 * timing. One pair of methods works on the virtual field itself. It filters
 * field.CardListSet.BothClassAndInplayCards using the field's best play pattern and changes each
 * target's BarrierInfoCollection directly. The other pair serves play simulation. It filters only
 * the caller's candidates under the caller's pattern and leaves the cards alone, updating the
 * matching AIRemoveBarrierSimulationInfo entries in the caller's list instead. Both pairs run only
 * the tags whose timing equals the current one.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public class RemoveBarrierTagCollection : TagCollection
    {
        /******************************
         * 明示的にコンストラクタを定義
         ******************************/
        //基本コンストラクタ
        public RemoveBarrierTagCollection ()
        {
        }

        //クローン用コンストラクタ
        private RemoveBarrierTagCollection (RemoveBarrierTagCollection param)
            : base (param)
        {
        }

        /******************************
         * Overrides
         ******************************/
        public override TagCollection Clone ()
        {
            return new RemoveBarrierTagCollection (this);
        }

        /******************************
         * Behavior
         ******************************/
		//実行！
		public void ExecuteCurrentTimingRemoveBarrier (AIVirtualField field, AIVirtualCard tagOwner, AIScriptTokenArgType currentTiming)
		{
			// Each tag's argument is read as an AIRemoveBarrier and its Timing is compared first.
			// The same collection can therefore be run at several timings, with each tag acting
			// only at its own.
			if (this.HasTag) {
				for (int i = 0; i < this.TagList.Count; ++i) {
					var removeBarrierArg = this.TagList [i].ArgumentExpressions as AIRemoveBarrier;
					// The condition and, further on, every evaluated value use field.BestPlayPtn,
					// not a pattern supplied by the caller.
					if (removeBarrierArg.Timing == currentTiming && this.TagList [i].CheckCondition (tagOwner, field.BestPlayPtn, field)) {
						this.ExecuteRemoveBarrier (removeBarrierArg, field, tagOwner);
					}
				}
			}
		}

		private void ExecuteRemoveBarrier (AIRemoveBarrier arg, AIVirtualField field, AIVirtualCard tagOwner)
		{
            // The targets are the field's card set narrowed by the argument's filters; a null or
            // empty result changes nothing.
            var targets = AIFilteringUtility.MultipleFiltering<AIVirtualCard> (field.CardListSet.BothClassAndInplayCards, arg.Filters, tagOwner, field.BestPlayPtn);
			if (null != targets && targets.Count > 0) {
				// Any damage type other than SKILL_DAMAGE is treated as Attack.
				AIDamageType damageType = (arg.DamageType == AIScriptTokenArgType.SKILL_DAMAGE) ? AIDamageType.Skill : AIDamageType.Attack;
				// One value serves as either the cut amount or the clipping value, depending on
				// BarrierType. The int cast drops any fraction.
				int cutOrClippingValue = (int)arg.CutOrClippingValue.EvalArg (tagOwner, field.BestPlayPtn, field);
                if (arg.BarrierType == AIScriptTokenArgType.DAMAGE_CLIP) {
                    // A null ClippingRange falls back to 9999. The range is evaluated only for
                    // DAMAGE_CLIP, and a barrier type that is neither clip nor cut changes
                    // nothing.
                    int clippingRange = (arg.ClippingRange == null) ? 9999 : (int)arg.ClippingRange.EvalArg(tagOwner, field.BestPlayPtn, field);
                    for (int i = 0; i < targets.Count; ++i) {
                        targets[i].BarrierInfoCollection.DepriveDamageClipping(cutOrClippingValue, damageType, clippingRange);
                    }
                } else if (arg.BarrierType == AIScriptTokenArgType.DAMAGE_CUT) {
                    for (int i = 0; i < targets.Count; ++i) {
                        targets[i].BarrierInfoCollection.DepriveDamageCut(cutOrClippingValue, damageType);
                    }
                }
            }
        }

        /// <summary>
        /// プレイブックシミュレーション用関数
        /// 初期設定されている使用者のタグとプレイブックを見て、群れバリア除去をシミュレートする関数
        /// </summary>
        public void ExecuteCurrentTimingRemoveBarrier(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, List<AIVirtualCard> candidates, List<AIRemoveBarrierSimulationInfo> removeBarrierCloneList, AIScriptTokenArgType currentTiming)
        {
            // With no candidates there is nothing to simulate, so the method returns before any
            // tag is looked at.
            if (null == candidates || candidates.Count == 0)
            {
                return;
            }

            if (this.HasTag)
            {
                for (int i = 0; i < this.TagList.Count; ++i)
                {
                    var removeBarrierArg = this.TagList[i].ArgumentExpressions as AIRemoveBarrier;
                    // This is the same timing gate as the live version, but the condition uses the
                    // caller's playPtn instead of field.BestPlayPtn.
                    if (removeBarrierArg.Timing == currentTiming && this.TagList[i].CheckCondition(tagOwner, playPtn, field))
                    {
                        this.ExecuteRemoveBarrier(removeBarrierArg, tagOwner, field, playPtn, candidates, removeBarrierCloneList);
                    }
                }
            }
        }

        private void ExecuteRemoveBarrier(AIRemoveBarrier arg, AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, List<AIVirtualCard> candidates, List<AIRemoveBarrierSimulationInfo> removeBarrierCloneList)
        {
            // Only the caller's candidates are filtered here, not the field's card set.
            var targets = AIFilteringUtility.MultipleFiltering(candidates, arg.Filters, tagOwner, playPtn);
            if (null != targets && targets.Count > 0)
            {
                int cutOrClippingValue = (int)arg.CutOrClippingValue.EvalArg(tagOwner, playPtn, field);
                // Unlike the live path, the clipping range is evaluated for every barrier type,
                // with 9999 when it is absent, although only DAMAGE_CLIP uses it.
                int clippingRange = (arg.ClippingRange == null) ? 9999 : (int)arg.ClippingRange.EvalArg(tagOwner, playPtn, field);
                AIDamageType damageType = (arg.DamageType == AIScriptTokenArgType.SKILL_DAMAGE) ? AIDamageType.Skill : AIDamageType.Attack;
                for (int i = 0; i < targets.Count; ++i)
                {
                    AIRemoveBarrierSimulationInfo removeInfo = null;
                    // A null clone list leaves removeInfo null, so every target is skipped.
                    if (null != removeBarrierCloneList)
                    {
                        // Entries match by CardIndex, and the first match wins. A target without
                        // an entry is left untouched, so only cards the caller listed are
                        // simulated.
                        removeInfo = removeBarrierCloneList.FirstOrDefault(info => info.Owner.CardIndex == targets[i].CardIndex);
                    }

                    if (null != removeInfo)
                    {
                        // Only the simulation entry changes; the AIVirtualCard's own barriers stay
                        // as they are.
                        if (arg.BarrierType == AIScriptTokenArgType.DAMAGE_CLIP)
                        {
                            removeInfo.DepriveDamageClippingInfo(cutOrClippingValue, clippingRange, damageType);
                        }
                        else if (arg.BarrierType == AIScriptTokenArgType.DAMAGE_CUT)
                        {
                            removeInfo.DepriveDamageCutAmount(cutOrClippingValue, damageType);
                        }
                    }
                }
            }
        }
    }
}
