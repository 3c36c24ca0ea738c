/*
 * Holds burial-rite selection tags for a card and works out how many hand cards it must bury and
 * which ones. AddTag sorts incoming tags into a play list and an evolve list by type. The counting
 * methods sum the first argument of every passing tag in the chosen list. GetSelectInfo turns that
 * count into a selection request over the buriable hand cards, refusing when the count is zero,
 * the field lacks room, or too few candidates exist. The pick methods choose the cards whose cost
 * lies furthest from the ally PP total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    public class BurialSelectTagCollection : TagCollection
    {
        #region fileds
        /// <summary>
        /// BurialSelect tags, used when the card is played; null until the first such tag is added,
        /// and again after Clear.
        /// </summary>
        List<AIPlayTag> _playBurialSelectList;
        /// <summary>
        /// EvoBurialSelect tags, used when the card evolves; follows the same null rules as the
        /// play list.
        /// </summary>
        List<AIPlayTag> _evoBurialSelectList;
        #endregion fileds

        public BurialSelectTagCollection()
        {
            _playBurialSelectList = null;
            _evoBurialSelectList = null;
        }

        BurialSelectTagCollection(BurialSelectTagCollection param) : base(param)
        {
            // Each side list goes through CloneTagList rather than sharing the source's reference.
            _playBurialSelectList = param.ClonePlayBurialSelectList();
            _evoBurialSelectList = param.CloneEvoBurialSelectList();
        }

        public override TagCollection Clone()
        {
            return new BurialSelectTagCollection(this);
        }

        public List<AIPlayTag> ClonePlayBurialSelectList()
        {
            return AIPlayTagInitializingUtility.CloneTagList(_playBurialSelectList);
        }

        public List<AIPlayTag> CloneEvoBurialSelectList()
        {
            return AIPlayTagInitializingUtility.CloneTagList(_evoBurialSelectList);
        }

        /// <summary> プレイ前提で、置きバトル時に最大 </summary>
        public AIVirtualCard GetBurialSelectTarget(AIVirtualCard actCard, AIVirtualField field, List<int> playPtn, List<AIVirtualCard> selectableCards)
        {
            // Only the play list is consulted here; the first tag whose condition passes decides,
            // and the condition is checked without a situation.
            if (_playBurialSelectList == null || _playBurialSelectList.Count <= 0)
            {
                return null;
            }

            for (int i = 0; i < _playBurialSelectList.Count; i++)
            {
                if (_playBurialSelectList[i].CheckCondition(actCard, playPtn, field, null))
                {
                    // Picks the card maximising |AllyPpTotal - Cost|: with 6 PP total, costs 2, 5
                    // and 9 score 4, 1 and 3, so the cost-2 card is chosen.
                    return SkillCompareFuncCreator.FindMax<AIVirtualCard, int>(selectableCards, (AIVirtualCard card) => Mathf.Abs(field.AllyPpTotal - card.Cost));
                }
            }

            return null;
        }

        /// <summary> プレイ前提で、置きバトル時に最大 </summary>
        public List<AIVirtualCard> GetBurialSelectTargets(AISituationInfo situation, AIVirtualField field, List<int> playPtn, List<AIVirtualCard> selectableCards)
        {
            if (!HasTag)
            {
                return null;
            }

            List<AIVirtualCard> ret = null;

            AIVirtualCard actCard = situation.Actor;
            ParamQuery query = field.ParamQuery;

            // The evolve list is counted only when the situation's action is EVOLVE; any other
            // action counts the play tags.
            int burialCount = GetBurialCount(actCard, field, situation, situation.ActionType == AIOperationType.EVOLVE);

            if (burialCount > selectableCards.Count)
            {
                // 捨てる枚数が足りない場合
                return null;
            }

            // Repeats the furthest-cost pick burialCount times and removes each chosen card from
            // selectableCards so it cannot be picked twice, which means the caller's list is
            // modified. With a count of 0 the result stays null.
            for (int i = 0; i < burialCount; i++)
            {
                AIVirtualCard card = SkillCompareFuncCreator.FindMax<AIVirtualCard, int>(selectableCards, (AIVirtualCard c) => Mathf.Abs(field.AllyPpTotal - c.Cost));

                ret = AIParamQuery.AddElementToList(card, ret);
                selectableCards.Remove(card);
            }

            return ret;
        }

        public AIVirtualTargetSelectInfo GetSelectInfo(AIVirtualCard owner, AIVirtualField field, AISituationInfo situation, bool isEvol)
        {
            // isEvol chooses between the evolve and play lists; the counting below matches
            // GetBurialCount.
            List<AIPlayTag> burialSelectList = isEvol ? _evoBurialSelectList : _playBurialSelectList;
            if (burialSelectList == null || burialSelectList.Count <= 0)
            {
                return null;
            }

            int burialCount = 0;
            for (int i = 0; i < burialSelectList.Count; i++)
            {
                AIPlayTag tag = burialSelectList[i];
                if (tag.CheckCondition(owner, null, field, situation))
                {
                    // EvalArg is truncated to int before summing: two passing tags with arguments
                    // 1 and 2 give burialCount 3.
                    burialCount += (int)tag.EvalArg(owner, null, field, situation, 0);
                }
            }

            if (burialCount <= 0)
            {
                return null;
            }

            // 場に出る枚数が５枚より多い場合は出ない
            if (5 - field.AllyInplayCards.Count < burialCount)
            {
                return null;
            }

            // Candidates are the ally hand cards that GetBurialSelectableCards allows for this
            // owner; if fewer than burialCount exist, no selection is offered.
            List<AIVirtualCard> candidates = AIBurialUtility.GetBurialSelectableCards(field.AllyHandCards, owner);
            if (candidates == null || candidates.Count < burialCount)
            {
                return null;
            }

            // Requests exactly burialCount picks of type BurialRite from the candidates.
            return new AIVirtualTargetSelectInfo(burialCount, candidates, TargetSelectType.BurialRite, false);
        }

        /// <summary>
        /// Returns 0 for an empty or null list; otherwise the sum of the truncated first arguments
        /// of the passing tags.
        /// </summary>
        public int GetBurialCount(AIVirtualCard owner, AIVirtualField field, AISituationInfo situation, bool isEvol)
        {
            List<AIPlayTag> burialSelectList = isEvol ? _evoBurialSelectList : _playBurialSelectList;
            if (burialSelectList == null || burialSelectList.Count <= 0)
            {
                return 0;
            }

            int burialCount = 0;

            for (int i = 0; i < burialSelectList.Count; i++)
            {
                AIPlayTag tag = burialSelectList[i];
                if (tag.CheckCondition(owner, null, field, situation))
                {
                    burialCount += (int)tag.EvalArg(owner, null, field, situation, 0);
                }
            }

            return burialCount;
        }

        /// <summary>
        /// Every tag goes into the base list first; only the two burial types are also added to a
        /// side list.
        /// </summary>
        public override void AddTag(AIPlayTag tag)
        {
            base.AddTag(tag);

            if (tag.Type == AIPlayTagType.EvoBurialSelect)
            {
                _evoBurialSelectList = AIParamQuery.AddElementToList(tag, _evoBurialSelectList);
            }
            else if (tag.Type == AIPlayTagType.BurialSelect)
            {
                _playBurialSelectList = AIParamQuery.AddElementToList(tag, _playBurialSelectList);
            }
        }

        public override void Clear()
        {
            base.Clear();

            // Lists are emptied and set back to null, the same state as after construction, which
            // the selectors' null checks treat as having no tags.
            if (_playBurialSelectList != null)
            {
                _playBurialSelectList.Clear();
                _playBurialSelectList = null;
            }

            if (_evoBurialSelectList != null)
            {
                _evoBurialSelectList.Clear();
                _evoBurialSelectList = null;
            }
        }
    }
}
