/*
 * Base for per-card options: it reports every card as movable and clones to a fresh base instance,
 * so subclasses override both to add their own rules or state.
 */
using Wizard.Battle.View;

namespace Wizard.Battle.Card.InnerOptions
{
    /// <summary>カードの中に収めておくオプションの基底クラス</summary>
    public class CardInnerOptionsBase
    {
        /// <summary>動ける状態にあるか？</summary>
        public virtual bool CheckMovable(IBattlePlayerView selfPlayerBattleView, IBattleCardView selfBattleCardView, bool isOnDraw, bool isSkipSelecting)
        {
            return true;
        }

        /// <summary>仮想クローン作成</summary>
        public virtual CardInnerOptionsBase VirtualClone()
        {
            return new CardInnerOptionsBase();
        }
    }
}
