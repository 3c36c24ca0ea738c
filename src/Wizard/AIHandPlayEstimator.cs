/*
 * Estimates which token cards a hand card would add to the ally field when played, and turns each
 * token id into a virtual card collected in InplayEstimations. When the card cannot be played, the
 * list is null. It also stays null when playing produces no tokens, because it is created only
 * when the first token is added.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class AIHandPlayEstimator
	{
        /// <summary>
        /// ハンドカードプレイ後 敵の場のカード情報
        /// </summary>
        public List<AIVirtualCard> InplayEstimations { get; private set; }

        public AIHandPlayEstimator(AIParamQuery paramQuery, int handIndex, AIVirtualCard handOriginal, BattlePlayerPair sourcePair, EnemyAI ai)
        {
            BattleCardBase playCard = handOriginal.BaseCard;

            if (playCard.Movable(true, false))
            {
                //場に出ているカード数 (プレイするカード自身が場に出る場合は加算)
                int inplayCount = ai.CurrentVirtualField.AllyInplayCards.Count;
                if (playCard.IsUnit || playCard.IsField)
                {
                    inplayCount++;
                }

                //トークナイズ 展開
                List<int> tokenIds = AIPlayTokenSimulationUtility.GetAllTokenIdsWhenPlay(ai.CurrentVirtualField, handOriginal, new List<int>() { handOriginal.SelfField.AllyHandCards.FindIndex(c => c.CardIndex == handOriginal.CardIndex) });
                if (tokenIds != null && tokenIds.Count > 0)
                {
                    //トークナイズ化したカードを仮想パラメータ化
                    for (int i = 0; i < tokenIds.Count; i++)
                    {
                        var token = ai.tokenManager.GetTokenFromId(tokenIds[i], true);

                        var tokenVirtualCard = ai.ParamQuery.processToken(token, ai.CurrentVirtualField, null);

                        if (InplayEstimations == null) { InplayEstimations = new List<AIVirtualCard>(); }
                        InplayEstimations.Add(tokenVirtualCard);

                        inplayCount++;
                        // The count starts from the cards already in play, plus one when the
                        // played card itself lands as a unit or field. A token is added before the
                        // check, so with four in play and a unit played (5), exactly one token is
                        // added and the loop stops at 6.
                        if (inplayCount >= 6)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                InplayEstimations = null;
            }
        }
	}
}
