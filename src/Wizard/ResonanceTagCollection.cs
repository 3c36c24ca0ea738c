/*
 * Manages resonance tags of two types, attach-tag and damage, for one card. AddTag keeps every tag
 * in the base list and also files the attach-tag ones in a separate sublist. Copy construction,
 * Clear and the attach queries work from that sublist. Execute runs every tag whose condition
 * passes, using the caller's play pattern. The two query methods read the sublist to return either
 * receiver information for condition-passing attach tags or the tag carried by each attach tag.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class ResonanceTagCollection : TagCollection
    {
        private List<AIPlayTag> _resonanceAttachTagList = null;
        /// <summary>
        /// The tag types this collection handles, exposed to the base class through
        /// MANAGED_TAG_TYPES.
        /// </summary>
        private readonly AIPlayTagType[] _managedTagTypes = new[]
        {
            AIPlayTagType.ResonanceAttachTag, AIPlayTagType.ResonanceDamage
        };
        protected override AIPlayTagType[] MANAGED_TAG_TYPES => _managedTagTypes;

        /// <summary>
        /// Gives 0 rather than throwing when no attach tag has been added or the collection was
        /// cleared.
        /// </summary>
        public int ResonanceAttachTagCount {
            get
            {
                if (_resonanceAttachTagList != null)
                {
                    return _resonanceAttachTagList.Count;
                }

                return 0;
            }
        }
        
        public ResonanceTagCollection() : base()
        {
            _resonanceAttachTagList = null;

        }
        
        private ResonanceTagCollection(ResonanceTagCollection param) : base(param)
        {
            // CreateLastwordAttachTagListClone copies _resonanceAttachTagList, so the clone gets
            // its own attach sublist next to the base list copied by base(param).
            _resonanceAttachTagList = param.CreateLastwordAttachTagListClone();
        }

        public override TagCollection Clone()
        {
            return new ResonanceTagCollection(this);
        }
        
        public List<AIPlayTag> CreateLastwordAttachTagListClone()
        {
            return AIPlayTagInitializingUtility.CloneTagList(_resonanceAttachTagList);
        }

        /// <summary>
        /// プレイ時共鳴の処理を実行する
        /// </summary>
        /// <param name="owner">タグの持ち主</param>
        /// <param name="field">盤面情報</param>
        /// <param name="playPtn">プレイ位置</param>
        /// <param name="situation">シチュエーション情報</param>
        public void Execute(AIVirtualCard owner, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
        {
            if (!HasTag)
            {
                return;
            }

            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                // Each passing tag runs independently; a failed condition skips only that tag, and
                // every passing tag runs, not just the first.
                if (tag.CheckCondition(owner, playPtn, field, situation))
                {
                    tag.ArgumentExpressions.Execute(owner, field, playPtn, situation);
                }
            }
        }
        
        /// <summary>
        /// 条件項目が真になっている付与タグの受け手情報のリストを返す
        /// </summary>
        /// <param name="tagOwner">付与タグの持ち主</param>
        /// <param name="field">盤面情報</param>
        /// <returns>付与タグの受け手情報のリスト</returns>
        public List<AIAttachTagReceiverInformation> GetConditionPassedAttachTagReceiverInfoList(AIVirtualCard tagOwner, AIVirtualField field)
        {
            // Returns null rather than an empty list when there are no attach tags or none pass.
            // Conditions use the field's best play pattern and no situation.
            if (_resonanceAttachTagList == null || _resonanceAttachTagList.Count <= 0)
            {
                return null;
            }
            
            List<int> playPtn = field.BestPlayPtn;

            List<AIAttachTagReceiverInformation> retList = null;
            for (int i = 0; i < _resonanceAttachTagList.Count; i++)
            {
                AIPlayTag tag = _resonanceAttachTagList[i];
                if (!tag.CheckCondition(tagOwner, playPtn, field, null))
                {
                    continue;
                }

                // Tags reach this sublist by their Type in AddTag, and their argument is read here
                // as AIResonanceAttachTag.
                AIResonanceAttachTag attachTag = tag.ArgumentExpressions as AIResonanceAttachTag;
                if (retList == null)
                {
                    retList = new List<AIAttachTagReceiverInformation>();
                }
                retList.Add(attachTag.CreateReceiverInformation());
            }
            
            return retList;
        }

        /// <summary>
        /// 該当タグ情報のリストを返す
        /// </summary>
        /// <returns>該当タグ情報のリスト</returns>
        public List<AIPlayTag> GetResonanceAttachTagContents()
        {
            // Null only when the sublist doesn't exist. Otherwise there is one entry per attach
            // tag in insertion order, with no condition check.
            if (_resonanceAttachTagList == null)
            {
                return null;
            }

            List<AIPlayTag> tagList = new List<AIPlayTag>();
            for (int i = 0; i < _resonanceAttachTagList.Count; i++)
            {
                AIResonanceAttachTag attachTag = _resonanceAttachTagList[i].ArgumentExpressions as AIResonanceAttachTag;
                tagList.Add(attachTag.AttachedTag);
            }

            return tagList;
        }
        
        public override void AddTag(AIPlayTag tag)
        {
            base.AddTag(tag);

            // Resonance damage tags stay only in the base list.
            if (tag.Type == AIPlayTagType.ResonanceAttachTag)
            {
                if (_resonanceAttachTagList == null)
                {
                    _resonanceAttachTagList = new List<AIPlayTag>();
                }
                _resonanceAttachTagList.Add(tag);
            }
        }
        
        public override void Clear()
        {
            base.Clear();

            if (_resonanceAttachTagList != null)
            {
                _resonanceAttachTagList.Clear();
                _resonanceAttachTagList = null;
            }
        }
    }
}
