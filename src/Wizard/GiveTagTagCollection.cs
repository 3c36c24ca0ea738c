/*
 * Groups tag-granting tags by when they grant: each tag stays in the inherited tag list and also
 * goes into a destroy-time or an attack-time list. AddTag is the only place that fills the timing
 * lists, reading TimingType from each tag's AIGiveTag argument, and Clear resets them.
 * ExecuteGiveTag and GetConditionPassedTagList pick a timing list and test each tag's condition
 * against the owner's own field and an optional battle situation. The first then runs the passing
 * tags' AIGiveTag, and the second returns the passing tags. Each timing list stays null until its
 * first tag arrives.
 */
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// タグ付与タグ集合.
    /// </summary>
    public class GiveTagTagCollection : TagCollection
    {
        /// <summary>
        /// 'バトル終了時'にタグ付与＝[破壊]時に付与されるタグのリスト.
        /// </summary>
        public List<AIPlayTag> WhenDestroyGiveTagList { get; private set; }

        /// <summary>
        /// 'バトル開始時'にタグ付与＝[攻撃時]に付与されるタグのリスト.
        /// </summary>
        public List<AIPlayTag> WhenAttackGiveTagList{ get; private set; }

        public bool HasWhenDestroyGiveTag
        {
            get
            {
                // True only when the list exists and holds at least one tag; a null list and an
                // empty one both count as absent.
                return (WhenDestroyGiveTagList != null) && (WhenDestroyGiveTagList.Count > 0);
            }
        }
        public bool HasWhenAttackGiveTag
        {
            get
            {
                return (WhenAttackGiveTagList != null) && (WhenAttackGiveTagList.Count > 0);
            }
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public GiveTagTagCollection()
        {
            WhenDestroyGiveTagList = null;
            WhenAttackGiveTagList = null;
        }

        /// <summary>
        /// コピーコンストラクタ.
        /// </summary>
        GiveTagTagCollection(GiveTagTagCollection param) : base(param)
        {
            // Each timing list is copied into a new list holding the same tag references; a null
            // or empty list in the source stays null in the clone.
            if(param.HasWhenAttackGiveTag)
            {
                WhenAttackGiveTagList = new List<AIPlayTag>(param.WhenAttackGiveTagList);
            }
            if (param.HasWhenDestroyGiveTag)
            {
                WhenDestroyGiveTagList = new List<AIPlayTag>(param.WhenDestroyGiveTagList);
            }
        }

        /// <summary>
        /// クローン生成.
        /// </summary>
        public override TagCollection Clone()
        {
            return new GiveTagTagCollection(this);
        }

        /// <summary>
        /// タグ付与タグを実行.
        /// </summary>
        /// <param name="tagOwner">このタグを保有しているカード.複数ユーザーのカードに適用されるタグがあるので、わざわざ引数で受け取ることになった.</param>
        /// <param name="playPtn">フィールド上の配置候補.</param>
        /// <param name="timing">付与されるタイミング種別</param>
        /// <param name="situation">戦闘時の戦況. nullのことがある</param>
        public void ExecuteGiveTag(AIVirtualCard tagOwner, List<int> playPtn,AIScriptTokenArgType timing ,AISituationInfo situation)
        {
            List<AIPlayTag> tagList = null;
            // Any timing other than WHEN_DESTROY or WHEN_ATTACK leaves the list null, so the
            // method does nothing for it.
            switch(timing)
            {
                case AIScriptTokenArgType.WHEN_DESTROY:
                    tagList = WhenDestroyGiveTagList;
                    break;

                case AIScriptTokenArgType.WHEN_ATTACK:
                    tagList = WhenAttackGiveTagList;
                    break;
            }
            if (tagList == null || tagList.Count <= 0)
            {
                return;
            }

            // tagOwner is dereferenced only after a non-empty timing list is found, so a null
            // owner goes unnoticed when there is nothing to run.
            AIVirtualField field = tagOwner.SelfField;

            for(int i = 0;i < tagList.Count;i++)
            {
                AIPlayTag tag = tagList[i];
                if (tag.CheckCondition(tagOwner, playPtn, field, situation))
                {
                    // A passing tag whose argument is not an AIGiveTag is skipped; every passing
                    // AIGiveTag runs, in list order, with the same situation.
                    if (tag.ArgumentExpressions is AIGiveTag)
                    {
                        (tag.ArgumentExpressions as AIGiveTag).Execute(tagOwner, field, playPtn, situation);
                    }
                }
            }

        }


        /// <summary>
        /// 条件判定が通ったタグのリストを返す.
        /// </summary>
        /// <param name="tagOwner">このタグを保有しているカード.</param>
        /// <param name="playPtn">フィールド上の配置候補.</param> 
        /// <param name="timing">付与されるタイミング種別</param> 
        /// <param name="situation">戦闘時の戦況. nullのことがある</param>
        public List<AIPlayTag> GetConditionPassedTagList(AIVirtualCard tagOwner, List<int> playPtn, AIScriptTokenArgType timing, AISituationInfo situation)
        {
            List<AIPlayTag> tagList = null;
            switch (timing)
            {
                case AIScriptTokenArgType.WHEN_DESTROY:
                    tagList = WhenDestroyGiveTagList;
                    break;

                case AIScriptTokenArgType.WHEN_ATTACK:
                    tagList = WhenAttackGiveTagList;
                    break;
            }
            if (tagList == null || tagList.Count <= 0)
            {
                return null;
            }

            AIVirtualField field = tagOwner.SelfField;

            // Created only when the first tag passes. The method therefore returns null, not an
            // empty list, when no tag passes, when the timing is not one of the two, or when the
            // timing list is empty, and callers must check for null.
            List<AIPlayTag> retTagList = null;

            for (int i = 0; i < tagList.Count; i++)
            {
                AIPlayTag tag = tagList[i];
                if (tag.CheckCondition(tagOwner, playPtn, field, situation))
                {
                    if (retTagList == null)
                    {
                        retTagList = new List<AIPlayTag>();
                    }
                    retTagList.Add(tag);
                }
            }

            return retTagList;
        }


        /// <summary>
        /// タグを追加.
        /// TagCollectionの基本機能に加え、タイミング毎に集計を行う.
        /// </summary>
        /// <param name="tag">Tag.</param>
        public override void AddTag(AIPlayTag tag)
        {
            // The tag first goes into the base collection and is then routed by its AIGiveTag
            // timing. The cast is not null-checked, so every tag added here must carry an
            // AIGiveTag argument; tags with any other timing stay only in the base list.
            base.AddTag(tag);
            //タグリストを振り分ける.
            switch ((tag.ArgumentExpressions as AIGiveTag).TimingType)
            {
                case AIScriptTokenArgType.WHEN_DESTROY:
                    if (WhenDestroyGiveTagList == null)
                    {
                        WhenDestroyGiveTagList = new List<AIPlayTag>();
                    }
                    WhenDestroyGiveTagList.Add(tag);
                    break;

                case AIScriptTokenArgType.WHEN_ATTACK:
                    if (WhenAttackGiveTagList == null)
                    {
                        WhenAttackGiveTagList = new List<AIPlayTag>();
                    }
                    WhenAttackGiveTagList.Add(tag);
                    break;
            }
        }

        /// <summary>
        /// タグ情報をクリア.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // Both timing lists end up null, the same state the default constructor leaves.
            if(HasWhenDestroyGiveTag)
            {
                WhenDestroyGiveTagList.Clear();
                WhenDestroyGiveTagList = null;
            }
            if(HasWhenAttackGiveTag)
            {
                WhenAttackGiveTagList.Clear();
                WhenAttackGiveTagList = null;
            }
        }
    }
}
