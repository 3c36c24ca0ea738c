/*
 * Decides whether a card's fanfare bonus may be ignored: true when the owner is alive and at least
 * one tag's condition passes on its own field.
 */
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// 『ファンファーレ所持』を無視するタグコレクション.
    /// </summary>
    public class IgnoreFanfareBonusTagCollection : TagCollection
    {

        // デフォルトコンストラクタ.
        public IgnoreFanfareBonusTagCollection()
        {}

        // コピーコンストラクタ.
        IgnoreFanfareBonusTagCollection(IgnoreFanfareBonusTagCollection param) : base(param){}

        // クローン生成.
        public override TagCollection Clone()
        {
            return new IgnoreFanfareBonusTagCollection(this);
        }



        /// <summary>
        /// ファンファーレボーナスを無視できるか否か.
        /// </summary>
        /// <returns>無視できるならtrue</returns>
        /// <param name="tagOwner">タグ保持者"</param>
        /// <param name="playPtn">tagOwnerの配置位置候補."</param> 
        public bool IsEnableIgnoreFanfareBonus(AIVirtualCard tagOwner, List<int> playPtn)
        {
            // A dead owner is rejected up front, so its tags are never evaluated.
            if(tagOwner == null || tagOwner.IsDead || !HasTag)
            {
                return false;
            }
            AIVirtualField field = tagOwner.SelfField;

            for (int i=0; i < TagList.Count; i++)
            {
                // Only the condition matters; the tag's argument is never read, and the first
                // passing tag ends the loop.
                if (TagList[i].CheckCondition(tagOwner, playPtn, field, null))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
