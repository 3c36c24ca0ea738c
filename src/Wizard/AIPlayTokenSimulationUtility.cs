/*
 * Simulates which token IDs appear when a card is played. GetFanfareOrPlayTokenIds merges two
 * sources from one card: its FanfareToken IDs, taken only when that card is the played card, and
 * its PlayToken IDs, filtered against the played card. GetAllTokenIdsWhenPlay runs this for the
 * played card, for both class cards and in-play cards, and for hand cards earlier in the play
 * pattern. GetPlayTokenCount runs GetAllTokenIdsWhenPlay for each card in the pattern and counts
 * the IDs from plays whose token cards pass the filters.
 */
using Cute;
using System.Collections.Generic;

/// <summary>
/// トークン発生シミュレートクラス
/// </summary>
namespace Wizard
{
    /// <summary>
    /// プレイを契機に起こるトークン発生のシミュレート関係のユーティリティ
    /// </summary>
    public static class AIPlayTokenSimulationUtility
    {
        /// <summary>
        /// 演出 or PlayトークンIDリスト取得（演出中心）
        /// </summary>
        /// <param name="tagOwner">campt演出 or playが付いているカード</param>
        /// <param name="playedCard">実際にプレイされたカード</param>
        /// <param name="playPtn">プレイの流れを汲んでいる時はそのリスト</param>
        /// <param name="situation">状況情報</param>
        /// <param name="isCheckCondition">発動条件のチェックをするかどうか</param>
        /// <returns>IDリスト。発生するものがない場合nullを返す</returns>
        public static List<int> GetFanfareOrPlayTokenIds(AIVirtualCard tagOwner, AIVirtualCard playedCard, List<int> playPtn, AISituationInfo situation, bool isCheckCondition)
        {
            List<int> resultIds = null; List<int> fanfareIds = null; List<int> playTokenIds = null;

            // 演出があればIDを取る
            if (tagOwner.IsSameCard(playedCard) && tagOwner.TagCollectionContainer.HasTag(AIPlayTagType.FanfareToken))
            {
                fanfareIds = (tagOwner.TagCollectionContainer.GetTagCollection(AIPlayTagType.FanfareToken) as FanfareTokenTagCollection)
                    .GetFanfareTokenIds(tagOwner, playPtn, isCheckCondition);
            }

            // playがあればIDを取る
            if (tagOwner.TagCollectionContainer.HasTag(AIPlayTagType.PlayToken))
            {
                // playされたカードは限定されていないか
                playTokenIds = (tagOwner.TagCollectionContainer.GetTagCollection(AIPlayTagType.PlayToken) as PlayTokenTagCollection)
                    .GetTokenIdsWithPlayedCardFiltering(tagOwner, playedCard, playPtn, situation);
            }

            // Null means neither tag type gave a list. An empty list can still be returned when a
            // tag collection itself returns an empty list.
            if (fanfareIds == null && playTokenIds == null) return null;

            resultIds = new List<int>();
            // Fanfare IDs come first in the result, then play-token IDs.
            if (fanfareIds != null) resultIds.AddRange(fanfareIds);
            if (playTokenIds != null) resultIds.AddRange(playTokenIds);

            return resultIds;
        }

        /// <summary>
        /// 自分プレイ前提の演出・Playトークンの取得（演出中心 alwaysは含まない ウィル用、他で使うことなくなるはず）
        /// </summary>
        /// <param name="field">場情報</param>
        /// <param name="playedCard">プレイされたカード</param>
        /// <param name="playPtn">プレイパターン</param>
        /// <param name="situation">状況情報</param>
        /// <param name="isCheckCondition">発動条件のチェックをするかどうか</param>
        /// <returns>トークンIDのリスト 発生するものがない場合はnullを返す</returns>
        public static List<int> GetAllTokenIdsWhenPlay(AIVirtualField field, AIVirtualCard playedCard, List<int> playPtn, AISituationInfo situation = null, bool isCheckCondition = true)
        {
            List<int> resultIds = null; List<int> fanfareOrPlayTokenIds = null;

            // 顕現（Playされたカードの）
            fanfareOrPlayTokenIds = GetFanfareOrPlayTokenIds(playedCard, playedCard, playPtn, situation,isCheckCondition);
            if (fanfareOrPlayTokenIds != null)
            {
                resultIds = new List<int>();
                resultIds.AddRange(fanfareOrPlayTokenIds);
            }

            // 両クラスと場のカード
            List<AIVirtualCard> cards = new List<AIVirtualCard>(field.CardListSet.BothClassAndInplayCards);

            // playの流れを組んでいる手札分発生するトークン
            for (int i = 0; i < playPtn.Count; i++)
            {
                AIVirtualCard playCard = field.AllyHandCards[playPtn[i]];
                // The loop stops at the first spell, at the first card IsAccelerated reports for
                // the pattern up to and including that card, or at the played card itself. No
                // later pattern card is added after that.
                if (playCard.IsSpell || playCard.IsAccelerated(field, playPtn.GetRange(0, i + 1), situation) || playCard.IsSameCard(playedCard)) break;
                cards.Add(playCard);
            }

            AIVirtualCard tagOwner = null;
            // Other cards can contribute PlayToken IDs here; FanfareToken IDs come only from a
            // card that is the played card.
            for (int i = 0; i < cards.Count; i++)
            {
                tagOwner = cards[i];
                fanfareOrPlayTokenIds = GetFanfareOrPlayTokenIds(tagOwner, playedCard, playPtn, situation, isCheckCondition);

                // 演出とPlayがなかったらcontinue
                if (fanfareOrPlayTokenIds == null || fanfareOrPlayTokenIds.Count < 1) continue;

                // 一つでも出現するトークンがあったら
                if (resultIds == null) resultIds = new List<int>();

                resultIds.AddRange(fanfareOrPlayTokenIds);
            }

            // Returns null when no card produced any ID.
            return resultIds;
        }

        /// <summary>
        /// Playトークンが発生する回数
        /// </summary>
        /// <param name="filters">Playトークンのカードをフィルタリングする条件</param>
        /// <param name="tagOwner">プレイタグを持っている人</param>
        /// <param name="playPtn">プレイの流れ</param>
        /// <param name="situation">状況情報</param>
        /// <returns>回数</returns>
        public static int GetPlayTokenCount(List<AIScriptTokenBase> filters, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
        {
            // A null or empty pattern means nothing is played, so the count is 0.
            if (playPtn == null || playPtn.Count <= 0) return 0;

            int count = 0;
            AIVirtualField field = tagOwner.SelfField;

            for(int i=0; i<playPtn.Count; i++)
            {
                // Pattern indices outside the current ally hand are skipped.
                if (field.AllyHandCards.Count <= playPtn[i]) continue;

                AIVirtualCard playCard = field.AllyHandCards[playPtn[i]];
                // Each pattern card is treated as the played card in turn, with the whole pattern
                // passed along.
                List<int> Playtokenids = GetAllTokenIdsWhenPlay(field, playCard, playPtn, situation, true);

                if (Playtokenids == null) continue;

                // カードに変換
                List<AIVirtualCard> tokenCards = new List<AIVirtualCard>();
                for(int j=0; j< Playtokenids.Count;j++)
                {
                    // Each ID becomes a token for the played card's side and is converted by
                    // processToken into a virtual card so that it can be filtered.
                    tokenCards.Add((field.ParamQuery.processToken(field.AI.tokenManager.GetTokenFromId(Playtokenids[j], playCard.IsAlly), field)) as AIVirtualCard);
                }

                // filtering
                tokenCards = AIFilteringUtility.MultipleFiltering<AIVirtualCard>(tokenCards, filters, tagOwner, playPtn, situation, true);

                // フィルタリング可能で、残ったカードがあることが条件
                if (tokenCards.IsNotNullOrEmpty())
                {
                    // All IDs from this play are added once any token card passes. For example, 3
                    // IDs with 1 match adds 3, not 1.
                    count += Playtokenids.Count;
                }
            }
            return count;
        }
    }
}
