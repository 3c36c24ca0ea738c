/*
 * Holds tag-removal tags for a card and runs them. AddTag keeps every tag in the base list and
 * also files the tags timed for last word or necromance into two sublists, which the two Has
 * properties report on; Clear empties all three. Execute runs each tag whose condition passes and
 * whose timing matches, optionally recording what was removed. GetConditionPassedList only returns
 * the matching tags, and also requires the trigger card to pass each tag's filters. Both use the
 * field's best play pattern and no situation info.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class RemoveTagTagCollection : TagCollection
    {
        /// <summary>
        /// Both sublists stay null until a tag with their timing is added, and they return to null
        /// after Clear.
        /// </summary>
        private List<AIPlayTag> _whenLastwordList = null;
        private List<AIPlayTag> _whenNecromanceList = null;
        
        public bool HasWhenLastwordRemoveTag => _whenLastwordList != null && _whenLastwordList.Count > 0;
        
        public bool HasWhenNecromanceRemoveTag => _whenNecromanceList != null && _whenNecromanceList.Count > 0;
        
        public RemoveTagTagCollection() : base()
        {
            _whenLastwordList = null;
            _whenNecromanceList = null;
        }
        
        private RemoveTagTagCollection(RemoveTagTagCollection param) : base(param)
        {
            // The sublists are copied from the source, so the clone reports the same Has values as
            // the original.
            _whenLastwordList = AIPlayTagInitializingUtility.CloneTagList(param._whenLastwordList);
            _whenNecromanceList = AIPlayTagInitializingUtility.CloneTagList(param._whenNecromanceList);
        }
        
        public override TagCollection Clone()
        {
            return new RemoveTagTagCollection(this);
        }
        
        public void Execute(AIVirtualCard owner, AIVirtualField field, AIScriptTokenArgType timing, List<AIVirtualCard> triggers, AIRemovedTagCollection collection = null)
        {
            if (!HasTag)
            {
                return;
            }
            
            // The play pattern comes from the field, not from the caller, so the condition checks
            // follow the field's current best pattern.
            List<int> playPtn = field.BestPlayPtn;
            
            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                // Here the condition is tested before the timing, the reverse of
                // GetConditionPassedList; both must pass either way.
                if (!tag.CheckCondition(owner, playPtn, field, null))
                {
                    continue;
                }
                
                AIRemoveTag removeTag = tag.ArgumentExpressions as AIRemoveTag;
                if (removeTag.RemoveTiming != timing)
                {
                    continue;
                }
                
                // タグを除去する
                removeTag.Execute(owner, field, playPtn, triggers, null, true);
                
                if (collection != null)
                {
                    // モーションでタグが除去されたことを表示するために、除去されたタグの情報を記録しておく
                    AIRemovedTagInformation info = removeTag.CreateRemovedTagInformation(owner);
                    collection.Add(info);
                }
            }
        }
        
        /// <summary>
        /// 条件項目が真になっている、指定タイミングの除去タグのリストを返す
        /// </summary>
        /// <param name="owner">除去タグの持ち主</param>
        /// <param name="field">盤面情報</param>
        /// <param name="timing">除去のタイミング種別</param>
        /// <param name="trigger">トリガーとなるカード</param>
        /// <returns>指定条件に合致する除去タグのリスト</returns>
        public List<AIPlayTag> GetConditionPassedList(AIVirtualCard owner, AIVirtualField field, AIScriptTokenArgType timing, AIVirtualCard trigger)
        {
            // Returns null rather than an empty list when there are no tags or none pass, so
            // callers must test for null.
            if (!HasTag)
            {
                return null;
            }
            
            List<int> playPtn = field.BestPlayPtn;

            List<AIPlayTag> conditionPassedList = null;
            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (!tag.CheckCondition(owner, playPtn, field, null))
                {
                    continue;
                }
                
                AIRemoveTag removeTag = tag.ArgumentExpressions as AIRemoveTag;
                // The trigger card must match the tag's filters, which are evaluated against every
                // referable card on the field.
                if (removeTag.RemoveTiming != timing || !AIFilteringUtility.CheckMatchTargetFiltering(trigger, field.CardListSet.AllReferableCards, removeTag.Filters, playPtn, owner, null))
                {
                    continue;
                }

                conditionPassedList = AIParamQuery.AddElementToList(tag, conditionPassedList);
            }
            
            return conditionPassedList;
        }
        
        public override void AddTag(AIPlayTag tag)
        {
            base.AddTag(tag);

            AIRemoveTag removeTag = tag.ArgumentExpressions as AIRemoveTag;
            // Tags with any other removal timing stay only in the base list.
            if (removeTag.RemoveTiming == AIScriptTokenArgType.WHEN_LASTWORD)
            {
                _whenLastwordList = AIParamQuery.AddElementToList(tag, _whenLastwordList);
            }
            else if (removeTag.RemoveTiming == AIScriptTokenArgType.WHEN_NECROMANCE)
            {
                _whenNecromanceList = AIParamQuery.AddElementToList(tag, _whenNecromanceList);
            }
        }
        
        public override void Clear()
        {
            base.Clear();

            // Each sublist is emptied and then set to null, so both Has properties read false
            // afterwards.
            if (_whenLastwordList != null)
            {
                _whenLastwordList.Clear();
                _whenLastwordList = null;
            }
            
            if (_whenNecromanceList != null)
            {
                _whenNecromanceList.Clear();
                _whenNecromanceList = null;
            }
        }
    }
}
