/*
 * Decides whether the player's own card may be moved, returning false on the first blocking
 * condition: no player view, a base veto, an active selection, player motion, a draw in progress,
 * or the card sitting in the play queue.
 */
using Wizard.Battle.View;

namespace Wizard.Battle.Card.InnerOptions
{
    /// <summary>プレイヤー用カードの中に収めておくオプション</summary>
    public class PlayerCardInnerOptions : CardInnerOptionsBase
    {
        /// <summary>動ける状態にあるか？</summary>
        public override bool CheckMovable(IBattlePlayerView selfPlayerBattleView, IBattleCardView selfBattleCardView, bool isOnDraw, bool isSkipSelecting)
        {
            if (selfPlayerBattleView == null)
            {
                return false;
            }

            if (!base.CheckMovable(selfPlayerBattleView, selfBattleCardView, isOnDraw, isSkipSelecting))
            {
                return false;
            }

            // The view must be the concrete BattlePlayerView here, or this cast throws
            // InvalidCastException.
            var battlePlayerView = (BattlePlayerView) selfPlayerBattleView;

            //選択対象のものにズームする場合を阻害しないため
            if (battlePlayerView.IsSelecting && !isSkipSelecting)
            {
                return false;
            }

            // Reached when no selection is active, or when isSkipSelecting lets an active
            // selection pass; with both flags true the card can still be movable if nothing below
            // blocks it.
            if (battlePlayerView.IsMoving())
            {
                return false;
            }

            //ドロー中なら動かせない
            if (isOnDraw)
            {
                return false;
            }

            //プレイキュー内にあれば動かせない
            if (selfPlayerBattleView.PlayQueueView.IsCardInQueue(selfBattleCardView))
            {
                return false;
            }

            return true;
        }
    }
}
