/*
 * Caches how much PP and how many draws each step costs when the ally hand is played in a given
 * order, so later lookups can reuse the longest recorded matching prefix instead of simulating
 * again. RegistAllPlayPtnCache sends each distinct sorted play pattern to RegisterPlayPtnCostInfo.
 * That method simulates the plays on the virtual field, stores every prefix in _playPtnRecordList,
 * and keeps patterns that pass both the cost and discard checks in ValidPlayPtnList. The cost,
 * rest-PP and draw queries all look up records through FindBestMatchPlayPtn.
 * GetFixedCostWithCheckingPlayType also records new prefixes when no record matches. Each
 * simulation run ends with ResetVirtualFieldAfterEvaluation, and Clear empties all three caches.
 */
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
	public class AIPlayPtnRecord
	{
		/// <summary>
		/// Told about every simulated play; its CheckIsValidPlayDiscardPattern result decides
		/// whether a fully priced pattern joins ValidPlayPtnList.
		/// </summary>
		public AIPlayDiscardPatternRecorder PlayDiscardRecorder { get; private set; } = null;
		
		private readonly AIVirtualField _field = null;
		
		/// <summary>
		/// UseCost is what the step paid; RestPp is the PP left after paying and adding recovered
		/// PP, and lookups treat a negative RestPp as a dead end.
		/// </summary>
		private struct UseCostData { public int UseCost; public int RestPp; }
		/// <summary>
		/// One step of a simulated play order; stored by reference, so fields set after recording
		/// still show in the cached prefix.
		/// </summary>
		private class PlayedCardInfo
		{
			public int HandIndex = 0;
			public AIVirtualCard Card = null;
			public UseCostData CostData = default;
			public int DrawCount = 0;
			public PlaySimulationType PlayType = PlaySimulationType.Undefined;
		}
		/// <summary>
		/// Each entry is a separate list holding one prefix of some play order, kept until Clear;
		/// prefixes of orders that later fail are kept too.
		/// </summary>
		private List<List<PlayedCardInfo>> _playPtnRecordList = new List<List<PlayedCardInfo>>();

		/// <summary>
		/// Patterns that could be fully paid for and passed the discard check, each copied together
		/// with the fusion situation used to price it.
		/// </summary>
		public List<Tuple<List<int>, AIFusionSituationInfo>> ValidPlayPtnList = new List<Tuple<List<int>, AIFusionSituationInfo>>();

		
		public AIPlayPtnRecord(AIVirtualField field)
		{
			PlayDiscardRecorder = new AIPlayDiscardPatternRecorder();
			_field = field;
		}

		public void Clear()
		{
			PlayDiscardRecorder.Clear();
			_playPtnRecordList.Clear();
			ValidPlayPtnList.Clear();
		}

		/// <summary>
		/// 手札からプレイするすべてのパターンをキャッシュしておく
		/// </summary>
		public void RegistAllPlayPtnCache(EnemyAI ai, out AIFusionPatternRecorder fusionRecorder)
		{
			List<AIVirtualCard> baseHandCards = ai.CurrentVirtualField.AllyHandCards;
			int baseHandCount = baseHandCards.Count;
			// Number of hand subsets, used as the fusion recorder's cache size; for example 5 hand
			// cards give 2^5 = 32.
			int ptnCacheableMax = (int)Mathf.Pow(2, baseHandCount);
			
			//融合素材パターンをキャッシュしておく
			fusionRecorder = null;
			List<int> ptnList;
			//試し用の手札から融合素材になるカードを抽出する
			List<AIVirtualCard> handFusionCardList = AIBestFusionPatternCalculator.GetFusionCardsFromList(baseHandCards);
			// The fusion recorder is only built when the hand holds fusion material; otherwise the
			// out value stays null and every pattern is priced with no fusion.
			if (handFusionCardList != null && handFusionCardList.Count > 0)
			{
				fusionRecorder = new AIFusionPatternRecorder(handFusionCardList, baseHandCards, ptnCacheableMax);
			}
			
			var playPtnList = AIHandPtnCalculator.CreateSortedPlayPtnList(ai);
			var registedHashes = new List<ulong>();
			for (var playPtnIndex = 0; playPtnIndex < playPtnList.Count; playPtnIndex++)
			{
				int cost = playPtnList[playPtnIndex].first;
				ptnList = playPtnList[playPtnIndex].second;
				ulong hash = AIHandPtnCalculator.CalculatePlayPtnHash(ai, ptnList);
				// Patterns with the same hash are priced only once; the hash list is scanned
				// linearly.
				if (registedHashes.Contains(hash)) continue;
				
				//融合状態を探索
				AIFusionSituationInfo bestFusion = null;
				if (handFusionCardList != null && handFusionCardList.Count > 0)
				{
					bestFusion = AIBestFusionPatternCalculator.GetBestFusionSituation(fusionRecorder, baseHandCards, ptnList, cost);
				}
				RegisterPlayPtnCostInfo(ptnList, bestFusion, ai.CurrentVirtualField, ai.CurrentVirtualField.AllyBattlePlayer.Pp);
				registedHashes.Add(hash);
			}
		}

        public void RegisterPlayPtnCostInfo(List<int> playPtn, AIFusionSituationInfo fusion, AIVirtualField field, int maxPp)
        {
            if (playPtn == null)
            {
                return;
            }

            int restPp = maxPp;
            int startPtnIdx = 0;
            List<AIVirtualCard> handList = field.AllyHandCards;
            List<PlayedCardInfo> playedCardInfoStack = null;

            // 既存のプレイ順パターンに一致する順序がないかを探す。
            List<PlayedCardInfo> matchPattern = FindBestMatchPlayPtn(playPtn, handList);
            // A recorded prefix is replayed without recalculating its costs: each step is pushed
            // onto the stack, reported to the discard recorder and applied to the field, then
            // pricing resumes after it.
            if (matchPattern.IsNotNullOrEmpty())
            {
                // If the matched prefix already ended below zero PP, the whole pattern is dropped
                // before the field is touched.
                if (matchPattern[matchPattern.Count - 1].CostData.RestPp < 0)
                {
                    return;
                }

                for (int j = 0; j < matchPattern.Count; j++)
                {
                    PlayedCardInfo cardInfo = matchPattern[j];
                    playedCardInfoStack = AIParamQuery.AddElementToList(cardInfo, playedCardInfoStack, false);
                    PlayDiscardRecorder.RegistPlayDiscardPattern(cardInfo.Card, handList, playPtn, fusion);
                    field.UpdateVirtualFieldWhenEvaluation(cardInfo.Card, playPtn);
                }
                
                restPp = matchPattern[matchPattern.Count - 1].CostData.RestPp;
                startPtnIdx = matchPattern.Count;
            }
            
            // Because of the early return above, this only turns false later when a card returns a
            // negative cost.
            bool isSuccessFinishied = (restPp >= 0);
            for(int ptnIdx = startPtnIdx; ptnIdx < playPtn.Count; ptnIdx++)
            {
                AIVirtualCard card = handList[playPtn[ptnIdx]];
                AISituationInfo situation = new AIPlayEvaluationInfo(card, null, fusion);    //評価時なので、有効先参照アビリティIDは見る必要がない。
                // Prefix up to and including this card; for playPtn [3,0,2] at ptnIdx 1 it is
                // [3,0].
                List<int> currPtn = playPtn.GetRange(0, ptnIdx + 1);
                int cost = card.GetUseCost(restPp, currPtn, situation, out var playType);
                if (cost < 0)
                {
                    isSuccessFinishied = false;
                    break;
                }
                
                var info = new PlayedCardInfo()
                {
                    HandIndex = playPtn[ptnIdx], 
                    Card = card, 
                    PlayType = playType, 
                    CostData = new UseCostData { UseCost = cost }
                };

                playedCardInfoStack = AIParamQuery.AddElementToList(info, playedCardInfoStack, false);
                // Copies the stack so later steps do not lengthen this record, which must stay
                // exactly this prefix.
                _playPtnRecordList.Add(new List<PlayedCardInfo>(playedCardInfoStack));	//失敗していても登録しておく。

                PlayDiscardRecorder.RegistPlayDiscardPattern(card, handList, playPtn, fusion);
                // For example restPp 5, cost 3 and 1 PP recovered leave 3, which is written into
                // the already recorded info.
                restPp -= cost;
                restPp += AIEvaluateBonusFromOhterUtility.GetTotalRecoverPp(card, playPtn, situation);
                info.CostData.RestPp = restPp;
                info.DrawCount = card.GetPlayDrawCount(currPtn, situation);
                _field.UpdateVirtualFieldWhenEvaluation(card, playPtn);
            }

            // Undoes the field changes made while simulating, so the next pattern starts from the
            // same state.
            field.ResetVirtualFieldAfterEvaluation();
            if(!isSuccessFinishied ||!PlayDiscardRecorder.CheckIsValidPlayDiscardPattern(playPtn))
            {
                return;
            }

            // Copies playPtn so the stored pattern does not change if the caller reuses its list.
            Tuple<List<int>, AIFusionSituationInfo> validSet = new Tuple<List<int>, AIFusionSituationInfo>(new List<int>(playPtn), fusion);
            ValidPlayPtnList.Add(validSet);
        }

        /// <summary>
        /// コストの記録状況を参照して、プレイ順のコスト数を考慮したコストを返却する
        /// コスト解決状態, プレイタイプを記録したPlayedCardInfoの記録があるので参照する。
        /// ない場合は、新規に計算を行う。自分の実際のカードのみ。
        /// </summary>
        public int GetFixedCostWithCheckingPlayType(AIVirtualCard card, List<int> playPtn, out PlaySimulationType playType)
        {
	        int restPp = card.IsAlly ? _field.AllyPp :  _field.EnemyBattlePlayer.Pp;
	        int cost;

	        // Enemy cards and empty orders bypass the cache and are priced directly with no
	        // situation.
	        if (playPtn == null || playPtn.Count <= 0 || !card.IsAlly)
	        {
		        cost = card.GetUseCost(restPp, playPtn, null, out playType);
		        return cost;
	        }

	        // A negative value means no recorded prefix contains this card.
	        int matchCost = GetMatchPlayPtnPlayCost(card, playPtn, out playType);
	        if (matchCost >= 0)
	        {
		        return matchCost;
	        }

	        List<PlayedCardInfo> playedCardInfoStack =null;
	        int fixedCost = -1;
	        playType = PlaySimulationType.Undefined;
	        // Simulates from the first position, recording each prefix, until the requested card
	        // is reached; if a step cannot be priced or the card is never reached, -1 and
	        // Undefined are returned.
	        for(int ptnIdx = 0; ptnIdx < playPtn.Count; ptnIdx++)
	        {
		        int handIndex = playPtn[ptnIdx];
		        AIVirtualCard currCard = _field.AllyHandCards[handIndex];
		        AISituationInfo situation = new AIPlayEvaluationInfo(currCard, null, null);    //評価時なので、有効先参照アビリティIDは見る必要がない。
		        List<int> currPtn = playPtn.GetRange(0, ptnIdx + 1);
		        cost = currCard.GetUseCost(restPp, currPtn, situation, out var playType2);
		        if (cost < 0)
		        {
			        break;
		        }

		        var info = new PlayedCardInfo() 
			        { HandIndex = handIndex, Card = currCard, PlayType = playType2, CostData = new UseCostData { UseCost = cost } };
		        playedCardInfoStack = AIParamQuery.AddElementToList(info, playedCardInfoStack, false);
		        _playPtnRecordList.Add(new List<PlayedCardInfo>(playedCardInfoStack));	//失敗していても登録しておく。

		        restPp -= cost;
		        restPp += AIEvaluateBonusFromOhterUtility.GetTotalRecoverPp(currCard, playPtn, situation);
		        info.CostData.RestPp = restPp;
		        info.DrawCount = currCard.GetPlayDrawCount(currPtn, situation);
		        _field.UpdateVirtualFieldWhenEvaluation(currCard, playPtn);
		        if (currCard.IsSameCard(card))
		        {
			        fixedCost = cost;
			        playType = playType2;
			        break;
		        }
	        }
	        // Restores the field that UpdateVirtualFieldWhenEvaluation changed during the walk.
	        _field.ResetVirtualFieldAfterEvaluation();

	        return fixedCost;
        }

        /// <summary>
        /// プレイ順のコスト数を考慮した残りの魔力を返却する。コストの記録状況を参照。
        /// コスト解決状態, プレイタイプを記録したPlayedCardInfoの記録があるので参照する。
        /// 指定したプレイ順を今まで解決していない場合はavailablePpと等価。
        /// </summary>
        public int GetRestPp(AIVirtualField field, List<int> playPtn, AISituationInfo situation = null)
		{
			int restPp = 0;
			restPp = field.AllyPp;
			// With no play order, the result is simply the ally's current PP.
			if (!playPtn.IsNotNullOrEmpty())
			{
				return restPp;
			}
			
			List<PlayedCardInfo> match = FindBestMatchPlayPtn(playPtn, field.AllyHandCards);
			if (match == null)
			{
				return restPp;
			}
			
			restPp = match[match.Count - 1].CostData.RestPp;	//プレイ時にmaxPP補正がかかることはない。
			// Clamps a negative recorded RestPp to 0; for example -2 gives 0.
			return Mathf.Max(0, restPp);
		}

		public int GetTotalDrawCountBeforePlayPtn(AIVirtualCard playCard, List<int> playPtn, AIScriptTokenArgType turnOrGame)
		{
			// Draws earlier in the given order count only for ally cards; draws already made this
			// turn or game count for both sides.
			int value = 0;
			
			if (playCard.IsAlly)
			{
				value += GetDrawCountPlayPtn(playCard, playPtn);
			} 
			
			value += GetDrawCountPlayed(playCard, turnOrGame);

			return value;
		}

		/// <summary>
		/// このターン、またはこのゲームですでにドローした枚数
		/// </summary>
		public int GetDrawCountPlayed(AIVirtualCard playCard, AIScriptTokenArgType turnOrGame)
		{
			int value = 0;
			
			BattlePlayerBase player = playCard.IsAlly ? playCard.SelfField.AllyBattlePlayer : playCard.SelfField.EnemyBattlePlayer;
			// Any other argument type leaves the count at 0.
			if (turnOrGame == AIScriptTokenArgType.TURN)
			{
				value = player.TurnDrawCards.Count;
			} else if (turnOrGame == AIScriptTokenArgType.GAME)
			{
				value = player.GameDrawCards.Count;
			}
			
			return value;
		}

		/// <summary>
		///  playPtnをプレイした場合の、playCardの時点でのドロー枚数
		/// </summary>
		public int GetDrawCountPlayPtn(AIVirtualCard playCard, List<int> playPtn)
		{
			if (!playPtn.IsNotNullOrEmpty() || !playCard.IsAlly)
			{
				return 0;
			}
			
			List<PlayedCardInfo> match = FindBestMatchPlayPtn(playPtn, playCard.SelfField.AllyHandCards);
			// A partial match gives 0, because draws after the matched prefix are unknown.
			if (match == null || match.Count != playPtn.Count)
			{
				return 0; //そもそもplayPtnがマッチしていない
			}

			int draw = 0;
			// Sums DrawCount for steps before the first step holding the same card; if the card is
			// not in the order, every step is summed.
			for (var j = 0; j < match.Count; j++)
			{
				PlayedCardInfo plCardInfo = match[j];
				if (plCardInfo.Card.IsSameCard(playCard))
				{
					break;
				}

				draw += plCardInfo.DrawCount;
			}
			
			return draw;
		}

		/// <summary>
		/// 保存したプレイ順パターンから、該当カードのコストを取り出し、そのカードのみのプレイタイプを返す。
		/// からむことのない過去に保存されたプレイ順からだけ参照
		/// </summary>
		public int GetMatchPlayPtnPlayCost(AIVirtualCard card, List<int> playPtn, out PlaySimulationType playType)
		{
			playType = PlaySimulationType.Undefined;
			List<PlayedCardInfo> matchPattern = FindBestMatchPlayPtn(playPtn, _field.AllyHandCards);
			if (matchPattern == null)
			{
				return -1;
			}
            
			// Returns the first step that holds the same card; a card missing from the matched
			// record gives -1.
			for (int i = 0; i < matchPattern.Count; i++)
			{
				PlayedCardInfo cardInfo = matchPattern[i];
				if (cardInfo.Card.IsSameCard(card))
				{
					playType = cardInfo.PlayType;
					return cardInfo.CostData.UseCost;
				}
			}

			return -1;
		}
		
		/// <summary>
		/// playPtnパターンに一致するプレイ順を過去に登録していないか探索する。
		/// </summary>
		/// <returns>一致した場合は、そのプレイ順も返す。</returns>
		private List<PlayedCardInfo> FindBestMatchPlayPtn(List<int> playPtn, List<AIVirtualCard> handCardList)
		{
			// Keeps the record whose leading steps equal playPtn for the most positions, comparing
			// hand index and CardIndex. Records longer than playPtn, or no longer than the best so
			// far, are skipped.
			List<PlayedCardInfo> matchPattern = null;
			int maxMatchCount = 0;
			for (int i = 0; i < _playPtnRecordList.Count; i++)
			{
				int currMatchCount = 0;
				List<PlayedCardInfo> existPlPtn = _playPtnRecordList[i];
				if (playPtn.Count < existPlPtn.Count)
				{
					continue;	//しようとしているプレイ順がすでに登録されているプレイ順よりも短い場合マッチすることはない。
				}

				// A record can match at most its own length, so it cannot beat the current best
				// match.
				if (existPlPtn.Count <= maxMatchCount)
				{
					continue; //マッチしたとしても最大マッチ数よりも少ない。
				}
				
				for (int j = 0; j < playPtn.Count; j++)
				{
					//少ないカードしか登録さてれいない場合は、一致しない場合もあるので確認する。
					//少ない登録ないの場合は、ここで失敗。一致しないので次のループへ
					if (existPlPtn.Count <= j
					    || playPtn[j] != existPlPtn[j].HandIndex
					    || handCardList[playPtn[j]].CardIndex != existPlPtn[j].Card.CardIndex)
					{
						break;
					}

					//以遠同じカードが継続するプレイ順
					if (existPlPtn[j].CostData.RestPp < 0)
					{
						return existPlPtn;
					}
					
					currMatchCount++;
				}
				
				//一番最大一致しかプレイ順を参照する。
				if (maxMatchCount < currMatchCount)
				{
					matchPattern = existPlPtn;
					maxMatchCount = currMatchCount;
				}
			}

			return matchPattern;
		}
    }
}
