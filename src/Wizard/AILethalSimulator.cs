/*
 * Searches for a line of play that brings the opponent leader's life to zero this turn, given a
 * chosen order of hand cards. Simulate is a coroutine. It clones the player pair and expands the
 * play order with the tokens the cards add. Then, for each candidate evolve slot, it replays the
 * cards on a fresh temporary virtual field, runs evolve-and-attack through SimulateBattleOnField,
 * and simulates turn end and the opponent's turn start. Each step is recorded as an
 * AIPlayOutAction. The first sequence that ends with the opponent at zero life (or dead, at some
 * checks) is stored on the AI, and the search stops. SimulatePlay and SimulateEvolution choose
 * skill targets through GetSimpleSkillTargets before handing the action to the operator accessor,
 * whose CurrentField is the field every lookup reads.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    /// <summary>
    /// ライフを削りきるアクションの探索
    /// </summary>
    public class AILethalSimulator
    {
        /// <summary>
        /// Reads through the current operator, so it points at whichever temporary field was built
        /// for the latest evolve pass in Simulate.
        /// </summary>
        public AIVirtualField CurrentField
        {
            get { return _operator.CurrentField; }
        }

        private EnemyAI _ai;
        private AIParamQuery _paramQuery;
        /// <summary>
        /// The pair being advanced by the simulated actions; each operator call returns a pair that
        /// is stored back here before the next step.
        /// </summary>
        private BattlePlayerPair _currentPair;
        /// <summary>
        /// Replaced in every pass of Simulate's evolve loop; the one built in the constructor wraps
        /// the AI without a temporary field.
        /// </summary>
        private AIOperationSimulatorAccessor _operator;

        public AILethalSimulator(EnemyAI ai)
        {
            _ai = ai;
            _paramQuery = ai.ParamQuery;
            _operator = new AIOperationSimulatorAccessor(_ai);
        }

        /// <summary>
        /// ライフ削りきるまでのシミュレーション
        /// </summary>
        /// <param name="orgSourcePair"></param>
        /// <param name="playPtn">指定された手札のプレイ順 </param>
        public System.Collections.IEnumerator Simulate(BattlePlayerPair orgSourcePair, List<int> playPtn)
        {
            // A null play order yields nothing and leaves the AI's stored sequence untouched.
            if(playPtn == null)
            {
                yield break;
            }
            //ハンドのPLAN上のカード
            //手札のCLASSから逆引きでは、重複したカードが複数ある場合に対応できない為、手札のpランの引数から引っ張り込むよう 修正
            List<AIVirtualCard> cardsToPlay = new List<AIVirtualCard>();
            for (int i = 0; i < playPtn.Count; i++)
            {
                // playPtn holds positions in the AI's current virtual hand, so each entry must be
                // a valid index there.
                cardsToPlay.Add(_ai.CurrentVirtualField.AllyHandCards[playPtn[i]]);
            }

            //-------------------------

            var sourcePair = orgSourcePair.VirtualClone( CloneActualFlags.All );

            //累積値系の数値 以下修正
            AIPlayptnBaseStatsRateUtility.Execute(sourcePair.Self.ClassAndInPlayCardList.ToList(), sourcePair.Self.HandCardList, playPtn ,_ai.CurrentVirtualField);

            //プレイするカードにトークンが付随していた場合、プレイ前に付随トークンのトークンをプレイして消費
            var cardsToPlayIncludingToken = GetAllCardsToPlay(cardsToPlay, playPtn,( sourcePair ));

            //サモンしてエボルヴする系の展開を想定し、5枚分計算
            int loopNum = sourcePair.Self.ClassAndInPlayCardList.Count;
            // loopNum starts at the number of class and in-play cards and grows by the tokens each
            // planned card would produce, stopping once it reaches six; e.g. class plus two
            // followers is 3, and a card adding 4 tokens makes 7 and ends the loop.
            for (int i = 0; i < playPtn.Count; i++)
            {
                var playCard = _ai.CurrentVirtualField.AllyHandCards[playPtn[i]];
                if (playCard == null)
                {
                    continue;
                }
                var tokenIds = AIPlayTokenSimulationUtility.GetAllTokenIdsWhenPlay(_ai.CurrentVirtualField, playCard, playPtn);
                if(tokenIds != null && tokenIds.Count > 0)
                {
                    //調整
                    loopNum += tokenIds.Count;
                    if (loopNum >= 6)
                    {
                        break;
                    }
                }
            }

            //エボルヴ可能な場合、サモンとエボルヴの検証を分ける必要がある。
            loopNum = sourcePair.Self.CanEvolveThisTurn ? loopNum : 0;

            //仮想フィールドと盤面情報のデフォルトを作成
            var beforePlayIndexs = sourcePair.Self.ClassAndInPlayCardList.Select(c => c.Index).ToList();
            // The count includes the entry at position 0, which the summon-recording loop below
            // skips by starting at k = 1.
            var beforePlayCount = beforePlayIndexs.Count();
            var startBuildParameter = AIVirtualFieldInitializeUtility.GenerateBuildParameter(_ai.CurrentVirtualField, _ai.AttachedTagCollection, _ai.RemovedTagCollection);

            // Without an evolve this turn, loopNum is 0 at first, so only the pass with evoIndex 0
            // is planned. Otherwise indexes 1..loopNum each try a different unit. loopNum may be
            // raised inside the loop once the real number of summoned cards is known.
            for (int evoIndex = 0; evoIndex <= loopNum; evoIndex++) {
                var playCardIndexs = new List<int>();
                // Each pass restarts from sourcePair and builds a new temporary virtual field from
                // the parameters captured before the loop.
                _currentPair = sourcePair;
                //シミュレーター用の仮想フィールドを新規作成
                _operator = new AIOperationSimulatorAccessor(_ai, AIVirtualField.CreateTemporaryVirtualField(_ai, _paramQuery, _ai.StyleQuery, _currentPair, playPtn, startBuildParameter));

                List<AIPlayOutAction> playoutActionSequence = new List<AIPlayOutAction>();
                //前提として ハンドから プレイされたカードは何かを疑似的に実行
                for (int j = 0; j < cardsToPlayIncludingToken.Count; j++)
                {
                    var orgHandCard = cardsToPlayIncludingToken[j].BaseCard;
                    //手札のいずれかと インデックスか カードIDが同一のものを検索
                    if (_currentPair.Self.HandCardList.Any(card => card.Index == orgHandCard.Index || card.CardId == orgHandCard.CardId))
                    {
                        //敵の場にいるクラスカードとトークンカードの配列取得
                        var tempHandCard = _currentPair.Self.HandCardList.First(card => card.Index == orgHandCard.Index || card.CardId == orgHandCard.CardId);      // 実施するカードを 手札から引っ張ってきた仮想手札カード情報を 結果格納用にドルマー
                        var handCardInfo = _operator.CurrentField.SearchVirtualCard(tempHandCard);

                        //プレイ可能かのみ検索　プレイしてエボルヴ系の場合プレイ不可の場合があるため
                        if (handCardInfo != null && tempHandCard.Movable(true,false))
                        {
                            // ptn is the field's best play order at this moment; it is used both
                            // for the play-skip record and for this play's targeting.
                            var ptn = CurrentField.BestPlayPtn;

                            // With play-skip tags, the current board is first simulated (evolve
                            // slot evoIndex, then attacks) before the card is played, to see
                            // whether lethal is already reachable without it.
                            if (handCardInfo.TagCollectionContainer.HasPlaySkipTags())
                            {
                                var psinfo = (handCardInfo.TagCollectionContainer.GetTagCollection(AIPlayTagType.PlaySkip) as PlaySkipTagCollection).RegisterPlaySkipInfo(handCardInfo, ptn);

                                // evoIndex is 1-based over the ally in-play cards; 0 or a value
                                // past the list gives no evolve card, e.g. evoIndex 2 with three
                                // in-play cards selects the second.
                                AIVirtualCard evoCard = ((evoIndex <= 0 || evoIndex > CurrentField.AllyInplayCards.Count )? null : CurrentField.AllyInplayCards[evoIndex - 1]);


                                // プレイスキップ情報が登録済みで サモンされていて、メインとエボを入れ替えていない(フレックスサイクロン)、なおかつ 指定したインデックス分のエボカードが存在し、エボ可能
                                if (psinfo != null && psinfo.IsEvoCardLegal(evoCard))
                                {

                                    //プレイ前の時点でのシミュレート
                                    yield return SimulateBattleOnField(playoutActionSequence, evoIndex, ptn);

                                    //プレイ式前の場で 攻撃の想定などを実行
                                    if (_currentPair.Self.Class.Life > 0 && (_currentPair.Opponent.Class.Life <= 0 || _currentPair.Opponent.Class.IsDead))
                                    {
                                        _ai.Cr_playoutActionSequence = playoutActionSequence;
                                        yield break;
                                    }

                                }


                            }

                            //再計算
                            List<BattleCardBase> skillTargets = null;
                            // The resolved targets come back through skillTargets and are stored
                            // with the PLAY action, so the sequence can be carried out later.
                            _currentPair = SimulatePlay(_currentPair, tempHandCard, cardsToPlayIncludingToken, ref skillTargets, ptn);
                            playoutActionSequence.Add(new AIPlayOutAction(AIOperationType.PLAY, orgHandCard, skillTargets));

                            // Own life must stay positive; a play that also kills the own leader
                            // does not count as lethal.
                            if (_currentPair.Self.Class.Life > 0 && _currentPair.Opponent.Class.Life <= 0)
                            {
                                _ai.Cr_playoutActionSequence = playoutActionSequence;//取れた行動を代入　
                                yield break;
                            }
                            
                            //プレイすることで場に出たカードインデックスを記録 ( サモン行動後 敵を殺せる場合のみ 早期決着の可能性があるため)
                            for (int k = 1; k < _currentPair.Self.ClassAndInPlayCardList.Count; k++)
                            {
                                var inplayIndex = _currentPair.Self.ClassAndInPlayCardList[k].Index;
                                if (!beforePlayIndexs.Any((int bi) => bi == inplayIndex) && !playCardIndexs.Contains(inplayIndex))
                                {
                                    playCardIndexs.Add(inplayIndex);                                    
                                }
                            }                            
                            //再計算終了
                        }
                    }
                }

                //実際にサモンされた数で再計算しなおす。
                if (loopNum < beforePlayCount + playCardIndexs.Count)
                {
                    loopNum = beforePlayCount + playCardIndexs.Count;
                }

                //立っているカードを展開
                int evoUnitIndex = 0; //0の場合　リーダーへの攻撃
                // Slots below beforePlayCount address cards that were on the field before the
                // plays, and higher slots address newly summoned cards offset by beforePlayCount.
                // E.g. beforePlayCount 3 and evoIndex 4 picks playCardIndexs[1]. If no such summon
                // exists, inplayCardIndex stays 0.
                bool isUseSummonCount = evoIndex >= beforePlayCount;
                int calcEvoIndex = isUseSummonCount ? evoIndex - beforePlayCount : evoIndex;
                int inplayCardIndex = 0;
                if (isUseSummonCount)
                {
                    if(playCardIndexs.Count > 0 && playCardIndexs.Count > calcEvoIndex)
                    {
                        inplayCardIndex = playCardIndexs[calcEvoIndex];
                    }
                }
                else
                {
                    inplayCardIndex = beforePlayIndexs[calcEvoIndex];
                }
                //Index指定にて検索
                for (int j = 0; j < _currentPair.Self.ClassAndInPlayCardList.Count; j++)
                {

                    if (_currentPair.Self.ClassAndInPlayCardList[j].Index == inplayCardIndex)
                    {
                        evoUnitIndex = j;
                        break;
                    }
                }



                //次のターンの挙動

                //エボして攻撃して倒すだけの行動
                yield return SimulateBattleOnField(playoutActionSequence, evoUnitIndex ,EnemyAI.EmptyPlayPtn);


                // && binds tighter than ||, so a dead opponent class ends the search here even
                // when own life is not positive.
                if (_currentPair.Self.Class.Life > 0 && _currentPair.Opponent.Class.Life <= 0 || _currentPair.Opponent.Class.IsDead)
                {
                    _ai.Cr_playoutActionSequence = playoutActionSequence;
                    yield break;
                }



                //EOTアビリティ(My ターンエンド時)を実行しておく。
                _currentPair = _operator.CallTurnEnd(_currentPair);
                playoutActionSequence.Add(new AIPlayOutAction(AIOperationType.TURNEND, null, null));

                if (_currentPair.Self.Class.Life > 0 && _currentPair.Opponent.Class.Life <= 0)
                {
                    _ai.Cr_playoutActionSequence = playoutActionSequence;
                    yield break;
                }


                //敵のターンの解消
                _currentPair = _operator.CallOpponentTurnStart(_currentPair);

                if (_currentPair.Self.Class.Life > 0 && _currentPair.Opponent.Class.Life <= 0)
                {
                    _ai.Cr_playoutActionSequence = playoutActionSequence;
                    yield break;
                }
                // Yields once per unsuccessful pass so the caller regains control between passes;
                // after the last pass the coroutine ends without storing a sequence.
                yield return null;
            }
        }


        /// <summary>
        /// プレイするカードから 付随しているトークンもプレイ候補に入れる。
        /// </summary>
        /// <param name="cardsToPlay">プレイするカード配列</param>
        /// <param name="playPtn">プレイパターン、コストを考慮して、優先して取得する</param>
        /// <returns></returns>
        List<AIVirtualCard> GetAllCardsToPlay(List<AIVirtualCard> cardsToPlay, List<int>playPtn, BattlePlayerPair pair)
        {
            //プレイスキップ以外は計算が無駄になるので、プレイ前トークン処理をむりくりここで実施

            //※PP消費する場合Curr計算が異なるときがある
            //探索対象カードが コストが変動する能力を持つ場合、コスト再計算(仮想ナイズが必要)が必要
            int restPp = _ai.CurrentVirtualField.PlayPtnRecord.GetRestPp(_ai.CurrentVirtualField, playPtn);
            var result = new List<AIVirtualCard>(cardsToPlay);

            //プレイパターンの順序に従い計算
            for (int i = 0; i < cardsToPlay.Count; i++)
            {
                var tokenIds = cardsToPlay[i].GetAddedCardIdsWhenPlayout(_ai.CurrentVirtualField, playPtn);

                if (tokenIds != null && tokenIds.Count > 0 )
                {
                    foreach (var tokenId in tokenIds)
                    {
                        var token = _ai.tokenManager.GetTokenFromId(tokenId, true);

                        bool isPlayable = false;
                        //全員 プレイ候補に 挿入
                        if (token.FixedUseCost != -1 && token.FixedUseCost <= restPp)
                        {
                            restPp -= token.FixedUseCost;
                            isPlayable = true;
                        }
                        else if (token.Cost <= restPp)
                        {
                            restPp -= token.Cost;
                            isPlayable = true;
                        }


                        if (isPlayable)
                        {
                            var tokenVirtualCard = _paramQuery.processToken(token, _ai.CurrentVirtualField, null);
                            float tokenPriority = tokenVirtualCard.GetPriority(EnemyAI.EmptyPlayPtn);

                            // The token goes after its source card, before the first later card
                            // with lower priority (or equal priority and lower cost), or at the
                            // end. E.g. a token of priority 5 facing next cards of 7 and 4 lands
                            // between them.
                            for (int j = i + 1; j <= result.Count; j++)
                            {
                                //一番最後か、優先順位が次のカードより一緒覧場合
                                if (j == result.Count)
                                {
                                    result.Add(tokenVirtualCard);
                                    break;
                                }
                                else
                                {
                                    float nextCardValue = result[j].GetPriority(EnemyAI.EmptyPlayPtn);
                                    if (nextCardValue < tokenPriority || (nextCardValue == tokenPriority && result[j].Cost < tokenVirtualCard.Cost))
                                    {
                                        result.Insert(j, tokenVirtualCard);
                                        break;
                                    }
                                }

                            }
                        }
                    }
                }


                //トークン情報のほうは再度計算しなくても良いはず なので ここだけでOK
            }

            foreach (var card in cardsToPlay)
            {
                //bordに出す効果のは、ロスラスが名前確認して強化があるので、ここは計算不要
                //そもそもここではprocessで計算した数値しかはいっていないはず、 なので、StaticBufffの、VirEval等で計算し直す必要あり
            }
            return result;
        }


        /// <summary>
        /// アクションのシミュレート全般
        /// </summary>
        /// <returns></returns>
        System.Collections.IEnumerator SimulateBattleOnField(List<AIPlayOutAction> playoutActionSequence, int evoIndex, List<int> playPtn)
        {
            //エボルヴの発動
            //チェイサートークンなどをエボする前に破壊する場合などがあるので、再度nullチェック
            if (evoIndex > 0 && _currentPair.Self.ClassAndInPlayCardList.Count > evoIndex && CurrentField.AllyInplayCards[evoIndex - 1].IsAbleEvolution())
            {
                var playCard = _currentPair.Self.ClassAndInPlayCardList[evoIndex];

                //evoCardを元に 再計算 .HandCardList[evoIndex]はExceptionになってしまう
                List<BattleCardBase> skillTargets = null;
                _currentPair = SimulateEvolution(_currentPair, playCard, ref skillTargets, playPtn);
                playoutActionSequence.Add(new AIPlayOutAction(AIOperationType.EVOLVE, playCard, skillTargets));

                if (_currentPair.Self.Class.Life > 0 && _currentPair.Opponent.Class.Life <= 0)
                {
                    yield break;
                }
            }

            //攻撃可能なカードが存在する限り 攻撃を繰り返す。 攻撃可能カードが 存在しないか、相手を殺すまで
            do
            {
                //シミュレートした場の
                AIVirtualCard attackerCard = null;

                // Takes the first ally card, class included, that can attack the enemy class and
                // would not be destroyed by attack tags; the search restarts from the front after
                // each attack.
                for (int i = 0; i < CurrentField.CardListSet.AllyClassAndInplayCards.Count; i++)
                {
                    var unitCard = CurrentField.CardListSet.AllyClassAndInplayCards[i];
                    var condInfo = new AIVirtualAttackInfo(unitCard, CurrentField.EnemyClass);
                    if (AIVirtualAttackSimulator.IsAttackPossible(CurrentField, condInfo) && !CurrentField.CheckDestroyByAttackTags(condInfo, unitCard))
                    {
                        attackerCard = unitCard;
                        break;
                    }
                }

                // With no attacker left, the coroutine ends without a result of its own; the
                // caller checks life totals itself.
                if (attackerCard == null)
                {
                    yield break;
                }

                //攻撃シーン
                //攻撃対象は、 敵のリーダー固定？ 分からないのでシミュレータ側で
                _currentPair = _operator.CallAttack(_currentPair, attackerCard.BaseCard, _currentPair.Opponent.Class, CurrentField.BestPlayPtn);
                playoutActionSequence.Add(new AIPlayOutAction(AIOperationType.ATTACK, attackerCard.BaseCard, new List<BattleCardBase>() { _currentPair.Opponent.Class }));
            } while (_currentPair.Self.Class.Life <= 0 || _currentPair.Opponent.Class.Life > 0);//敵のライフが0になるまで 攻撃対象がなくなるまで
        }


        /// <summary>
        /// シミュレートエボルーション
        /// </summary>
        /// <param name="sourcePair"></param>
        /// <param name="evoCard">evolveの対象を明示的に指定する必要性があり</param>
        /// <param name="skillTarget">エボルヴ時に 選択したカード 明示的に指定する必要性有。　パラメータ参照された場合 なかみが変わることへの対応</param>
        /// <returns></returns>
        BattlePlayerPair SimulateEvolution(BattlePlayerPair sourcePair, BattleCardBase evoCard, ref List<BattleCardBase>skillTarget, List<int> playPtn)
        {
            //選択式候補取得
            var evoSelectCandidates = _paramQuery.GetEvoSelectCandidates(evoCard, sourcePair);
            // Targets are gathered only when the evolve has selectable candidates; otherwise
            // skillTarget keeps the caller's value (null from this class) and goes to CallEvolve
            // as is.
            if (evoSelectCandidates != null && evoSelectCandidates.Count > 0) {
                skillTarget = new List<BattleCardBase>();//セレクトする場合選択したカードを取得できるようにする場合は使う。
                //AIはパラメータを都合の良い場所に入れ変えるので。
                AIVirtualCard sourceCard = CurrentField.SearchVirtualCard(evoCard);

                //選択限定
                var evoSelectSkils = evoCard.GetSelectTypeSkill(true, false, false, false);
                // Every select-type evolve skill adds to the same list, so picks made for earlier
                // skills are already present for later ones.
                foreach (var skill in evoSelectSkils)
                {
                    GetSimpleSkillTargets(sourcePair, sourceCard, skill, playPtn, ref skillTarget);
                }

            }

            // The operator applies the evolve with the field's BestPlayPtn, not with the playPtn
            // used for targeting.
            return _operator.CallEvolve(sourcePair, evoCard ,skillTarget, CurrentField.BestPlayPtn);
        }

        /// <summary>
        /// シミュレートプレイ
        /// </summary>
        /// <param name="sourcePair"></param>
        /// <param name="playCard"></param>
        /// <param name="playPlan"></param>
        /// <param name="targetCardList">実行したターゲット一覧</param>
        /// <returns></returns>
        BattlePlayerPair SimulatePlay(BattlePlayerPair sourcePair, BattleCardBase playCard, List<AIVirtualCard> playPlan, ref List<BattleCardBase> targetCardList, List<int>playPtn)
        {
            AIVirtualCard sourceCard = CurrentField.SearchVirtualCard(playCard);

            List<BattleCardBase> skillTargets = new List<BattleCardBase>();
            //セレクトの場合
            //選択限定
            var playSelectSkills = playCard.GetSelectTypeSkill(false, false, false, false);
            foreach (var skill in playSelectSkills)
            {
                //バーリアルカードのみ 場に出ていない必要度もあるので、いったん 場を対象カードに しているが、プレイ順を避けて選ぶ必要あり
                var burialTargets = AIBurialUtility.GetBurialSelectableCards(skill, playCard);
                if (burialTargets.IsNotNullOrEmpty())
                {
                    BattleCardBase lastBurialTarget = null;
                    //self位置のプレイアウトで使うから、優先的に自己捨て捨て
                    foreach (var burialCard in burialTargets)
                    {
                        if (skillTargets.Contains(burialCard) || playPlan.Any(c => c.CardIndex == burialCard.Index))
                        {
                            continue;
                        }
                        lastBurialTarget = burialCard;
                        break;
                    }

                    if (lastBurialTarget != null)
                    {
                        skillTargets.Add(lastBurialTarget);
                    }
                    else
                    {
                        //全プレイ順のカードが存在する場合の捨てる対象の策定　手払い１など
                        skillTargets.Add(burialTargets.First(c => !skillTargets.Contains(c)));
                    }
                }


                //他の処理
                GetSimpleSkillTargets(sourcePair, sourceCard, skill, playPtn, ref skillTargets);
            }

            // The list handed to CallPlay is also returned to the caller through targetCardList.
            targetCardList = skillTargets;
            return _operator.CallPlay(sourcePair, playCard, skillTargets, CurrentField.BestPlayPtn);
        }



        /// <summary>
        /// 単純なターゲット選択 (選択するターゲットがなく、他のターゲットを探さない場合でもからのりすと誓い・・はだめ)
        /// </summary>
        /// <param name="sourcePair">プレイヤーペア</param>
        /// <param name="sourceCard">ターゲット選択を行う 情報カード　なお CDはオリジナルのカード</param>
        /// <param name="skill">参照するスキル スプレイスキルターゲット限定</param>
        /// <param name="resultTargets"></param>
        void GetSimpleSkillTargets(BattlePlayerPair sourcePair, AIVirtualCard sourceCard, SkillBase skill, List<int>playPtn,  ref List<BattleCardBase> resultTargets)
        {
            // Nothing is added when the skill has no selectable cards.
            var selectableCards = _paramQuery.GetSelectableCards(skill, sourcePair);

            if (selectableCards.IsNotNullOrEmpty())
            {
                //チョイス系の優先順位
                if (skill.IsChoiceType)
                {
                    //プレイ後の割り振りは、能力ごとの分類なので、汎用処理でよい
                    var condChoiceResults = sourceCard.GetCondChoiceTargets(CurrentField, playPtn, selectableCards);

                    if (condChoiceResults == null)
                    {
                        //エラーかキャンセル選択可能な選択肢で何も当てはまらず、選択しえない状態の場合はnull
                        return;
                    }
                    
                    int chiceCount = Battle.Touch.ChoiceUtility.GetNumberOfCardsToSelect(skill);
                    int choiceTargetCount = condChoiceResults.Count;
                    for (int i = 0; i < chiceCount; i++)
                    {
                        BattleCardBase candicateCard = null;
                        if (i < condChoiceResults.Count)
                        {
                            candicateCard = condChoiceResults[i];
                        }

                        // A slot whose preferred card is missing, not selectable or already chosen
                        // gets the first selectable card not yet chosen. E.g. needing 2 with the
                        // single preference A gives A first, then the first other selectable card.
                        if (candicateCard == null ||　!selectableCards.Contains(candicateCard) || resultTargets.Contains(candicateCard))
                        {
                            foreach (var last in selectableCards)
                            {
                                if (!resultTargets.Contains(last))
                                {
                                    resultTargets.Add(last);
                                    break;
                                }
                            }
                            //別のところで破棄されている可能性あり。 
                        }
                        else
                        {
                            resultTargets.Add(candicateCard);
                        }
                    }
                    // ここまで
                    
                }else
                {//残りの選択権限系の処理
                    //全体指定があるかどうか判定 AI 選択権限　プレイアウトターゲットなしパターン対策
                    var selectableVCards = GetVirtualCardList(selectableCards);

                    //プレイアウトターゲット
                    List<AIVirtualCard> targetableCardsIncludingAll = null;
                    // Without a PlayoutTarget tag, every selectable card is a candidate; with one,
                    // the tag's collection narrows the list.
                    if (!sourceCard.TagCollectionContainer.HasTag(AIPlayTagType.PlayoutTarget))
                    {
                        targetableCardsIncludingAll = selectableVCards;
                    }
                    else
                    {
                        targetableCardsIncludingAll = (sourceCard.TagCollectionContainer.GetTagCollection(AIPlayTagType.PlayoutTarget, true) as PlayoutTargetTagCollection).GetPlayoutTargets(sourceCard,CurrentField, selectableVCards);
                    }
                    int selectCount =  skill.GetSkillSelectCount();

                    List<int> scores = new List<int>();
                    List<BattleCardBase> targetableCards = new List<BattleCardBase>();

                    // scores and targetableCards form selectCount slots, each starting at -1 and
                    // null, so any candidate scoring 0 or more can fill an empty slot.
                    for (int i = 0; i < selectCount; i++)
                    {
                        scores.Add(-1);
                        targetableCards.Add((BattleCardBase)null);
                    }

                    // Scoring: a unit that can attack under playPtn gets 1, an enemy leader gets
                    // 1, and anything else gets 0.
                    for (int i = 0; i < targetableCardsIncludingAll.Count; i++)
                    {
                        // カードが選ばれるかどうかの情報をスコア化
                        int value = 0;
                        if (targetableCardsIncludingAll[i].IsUnit && targetableCardsIncludingAll[i].IsAttackable(playPtn))
                        {
                            //フォロワーの場合　攻撃可能かプレイページ見ておく
                            value += 1;
                        }
                        if (targetableCardsIncludingAll[i].IsLeader && targetableCardsIncludingAll[i].IsAlly == false)
                        {
                            //リーダーの場合
                            value += 1;
                        }

                        // A candidate takes the first slot whose score it beats and stops there.
                        // E.g. with 2 slots and scores 0, 1, 1 arriving: the first fills slot 0,
                        // the second replaces it (1 > 0), and the third beats slot 1's -1.
                        for (int j = 0; j < selectCount; j++)
                        {
                            if (value > scores[j])
                            {
                                scores[j] = value;
                                targetableCards[j] = targetableCardsIncludingAll[i].BaseCard;
                                //ループから抜ける
                                break;
                            }
                        }
                    }
                        // Slots left unfilled stay null and are dropped, so fewer than selectCount
                        // targets may be added.
                        resultTargets.AddRange(targetableCards.Where(c => c != null));
                }
            }
        }

        /// <summary>
        /// 単純なカードから バーチャルカードに変換
        /// </summary>
        /// <param name="cardList"></param>
        /// <returns></returns>
        List<AIVirtualCard> GetVirtualCardList(IEnumerable<BattleCardBase> cardList)
        {
            // Cards the current field cannot find are skipped, so the result keeps input order but
            // can be shorter than the input.
            var result = new List<AIVirtualCard>();
            foreach (var basecard in cardList)
            {
                var vcard = CurrentField.SearchVirtualCard(basecard);
                if(vcard != null)
                {
                    result.Add(vcard);
                }
            }

            return result;
        }
    }
}
