/*
 * Builds localized battle-log phrases that describe a card skill by reading the skill's apply
 * filters, condition filters, preprocess steps, condition checkers and option values, then looking
 * up text by key through Wizard.Data.SystemText.Get with the pieces as arguments. Subclasses
 * implement BuildTextAttachSkill, and the static helpers are the building blocks they assemble.
 * _GetSkillTarget and _GetSkillTiming call _GetSpecificCard, which in turn combines the cost,
 * tribe or clan, card type, exclusion and target-count helpers. On the condition side, several
 * helpers take the first variable compare filter's left-hand expression and rebuild a
 * VariableSkillFilterCollection from it with SkillFilterCreator.SetupVariable, so its card filters
 * can be inspected. No mutable state is shared: every helper is static and only reads the skill.
 * An empty string throughout means "no phrase for this part".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Battle;



/// <summary>
/// The only abstract member is BuildTextAttachSkill. Every helper is static, so subclasses call
/// them directly without any setup or call order.
/// </summary>
public abstract class BattleLogTextBuilderAttachSkill
{
    /// <summary>
    /// Matched as a substring of a cost filter's parameter text to recognise a "maximum cost"
    /// filter, which gets its own wording in _GetSpecificCardCostInformation.
    /// </summary>
    private static readonly string COST_MAX = "cost.max";
    /// <summary>
    /// Substring looked for in the trimmed left-hand side of the first condition compare filter. It
    /// selects the "opponent has units / has none" wording.
    /// </summary>
    private const string OP_INPLAY_UNIT_COUNT = "op.inplay.unit.count";
    /// <summary>
    /// Used together with ME_HAND. When some compare filter mentions each of them with right-hand
    /// side "0", the condition reads as "neither in play nor in hand". Both are substring tests, so
    /// any longer expression that starts the same also matches.
    /// </summary>
    private const string ME_INPLAY = "me.inplay";
    private const string ME_HAND = "me.hand";
    private const string ME_INPLAY_UNIT = "me.inplay.unit";
    /// <summary>
    /// A condition on this expression yields a fixed phrase in _GetSkillDetailCondition, whatever
    /// the comparison.
    /// </summary>
    private const string ME_INPLAY_CLASS_EP = "me.inplay.class.ep";
    /// <summary>
    /// Hand-count conditions are phrased as an inclusive upper or lower bound. Strict comparisons
    /// are shifted by one first.
    /// </summary>
    private const string ME_HAND_COUNT = "me.hand.count";
    /// <summary>
    /// In _GetSkillCondition, compare filters whose left-hand side contains this or ME_INPLAY_SELF
    /// do not count as extra conditions beyond the card-type filter.
    /// </summary>
    private const string PLAYED_CARD = "played_card";
    private const string ME_INPLAY_SELF = "me.inplay_self.count";
    private const string ME_INPLAY_CLASS_PP = "me.inplay.class.pp";
    /// <summary>
    /// Unlike the other keys, this one keeps its braces because _CombineSkillCondition compares it
    /// with == against the raw, untrimmed Lhs.
    /// </summary>
    private const string ME_TURN_COUNT = "{me.inplay.class.turn}";
    /// <summary>
    /// Deck-uniqueness condition: "=" selects one phrase and any other comparison selects the
    /// other.
    /// </summary>
    private const string ME_DECK_NOT_DUPLICATION = "me.deck.unique_base_card_id_card";
    /// <summary>
    /// isBuffText chooses the buff-style wording over the plain one in the helpers. isNow is the
    /// flag _GetSkillPeriod uses to pick between its two in-play-period phrases.
    /// </summary>
    public abstract string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow);

    /// <summary>
    /// 指定されたカードのコスト情報を文言化して返却する
    /// </summary>
    /// <returns></returns>
    public static string _GetSpecificCardCostInformation(SkillBase skill, bool isTarget)
    {
        // isTarget picks which side of the skill is described: the apply filters (the cards the
        // effect acts on) or the condition filters (the cards that trigger or qualify it).
        if (isTarget)
        {
            // コストに関するフィルターで最大コストを条件とするものは特殊文言を返却する
            if (skill.ApplyCardFilterList.Any(f => f is SkillParameterCostFilter))
            {
                // Only the first cost filter is read. The max test comes before the operator
                // tests, so a max filter returns BattleLog_0165 whatever its operator is.
                SkillParameterCostFilter f = skill.ApplyCardFilterList.First(f => f is SkillParameterCostFilter) as SkillParameterCostFilter;
                if (f.GetParameterText().Contains(COST_MAX))
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0165");
                }
                else if (f.GetParameterOptionText() == ">=")
                {
                    // The filter's parameter text is passed as the argument. If the operator is
                    // neither ">=" nor "<=", control falls through to the base-cost check below.
                    return Wizard.Data.SystemText.Get("BattleLog_0182", f.GetParameterText());
                }
                else if (f.GetParameterOptionText() == "<=")
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0230", f.GetParameterText());
                }
            }
            // Also reached when a cost filter exists but matched none of the three cases above.
            if (skill.ApplyCardFilterList.Any(f => f is SkillParameterBaseCostFilter))
            {
                // FirstOrDefault cannot give null here because the Any check just succeeded.
                SkillParameterBaseCostFilter f = skill.ApplyCardFilterList.FirstOrDefault(f => f is SkillParameterBaseCostFilter) as SkillParameterBaseCostFilter;
                // Only an upper bound on base cost is phrased. Other operators fall through to the
                // empty result.
                if(f.GetParameterOptionText() == "<=")
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0164", f.GetParameterText());
                }
            }
        }
        else
        {
            // Condition side: only the first variable compare filter is examined.
            if (skill.ConditionFilterCollection.VariableCompareFilter.Count > 0)
            {
                // Braces are stripped so the expression can be parsed, e.g. "{me.hand.count}"
                // becomes "me.hand.count".
                string conditionLhs = skill.ConditionFilterCollection.VariableCompareFilter.First().Lhs.Trim('{', '}');
                VariableSkillFilterCollection collection = new VariableSkillFilterCollection();
                // Rebuilds the filters the variable expression stands for, using the skill's owner
                // card, so its base-cost filter can be read like an apply filter.
                SkillFilterCreator.SetupVariable(collection, conditionLhs, skill.SkillPrm.ownerCard, skill);
                if (collection.CardFilterList.Any(f => f is SkillParameterBaseCostFilter))
                {
                    SkillParameterBaseCostFilter f = collection.CardFilterList.First(f => f is SkillParameterBaseCostFilter) as SkillParameterBaseCostFilter;
                    if(f.GetParameterOptionText() == "<=")
                    {
                        return Wizard.Data.SystemText.Get("BattleLog_0164", f.GetParameterText());
                    }
                    else if (f.GetParameterOptionText() == "=")
                    {
                        // An exact base-cost condition gets its own wording, while "<=" reuses the
                        // target-side upper-bound phrase.
                        return Wizard.Data.SystemText.Get("BattleLog_0194", f.GetParameterText());
                    }
                }
            }
        }

        // Empty means no cost phrase. _GetSpecificCard relies on this when it tests for a
        // description with nothing specific.
        return "";
    }

    /// <summary>
    /// The order of the checks sets the priority: the first matching filter type wins. For example,
    /// a list holding both a unit filter and a spell filter reads as the unit word. Returns empty
    /// when no type filter is present, and callers treat that as "try the next source".
    /// </summary>
    public static string _GetCardTypeByFilterList(List<ISkillCardFilter> filters)
    {
        if (filters.Any(f => f is SkillUnitFilter))
        {
            return Wizard.Data.SystemText.Get("BattleLog_0172");
        }
        else if (filters.Any(f => f is SkillSpellFilter))
        {
            return Wizard.Data.SystemText.Get("BattleLog_0173");
        }
        else if (filters.Any(f => f is SkillChantFieldFilter))
        {
            return Wizard.Data.SystemText.Get("BattleLog_0176");
        }
        else if (filters.Any(f => f is SkillFieldFilter))
        {
            return Wizard.Data.SystemText.Get("BattleLog_0175");
        }
        else if (filters.Any(f => f is SkillSpellAndFieldFilter))
        {
            return Wizard.Data.SystemText.Get("BattleLog_0183");
        }
        return string.Empty;
    }

    /// <summary>
    /// 指定されたカードのCardType情報を文言化して返却する
    /// </summary>
    /// <returns></returns>
    public static string _GetSpecificCardType(SkillBase skill, bool isTarget)
    {
        string ret;
        if (isTarget)
        {
            // Target side has a single source, the apply filters. If it yields nothing, control
            // goes to the generic fallback at the end.
            ret = _GetCardTypeByFilterList(skill.ApplyCardFilterList);
            if (ret != string.Empty)
            {
                return ret;
            }
        }
        else
        {
            // Condition side tries the condition card filters first, then the filters rebuilt from
            // the first variable compare expression.
            if(skill.ConditionCardFilterList.Count > 0)
            {
                ret = _GetCardTypeByFilterList(skill.ConditionCardFilterList);
                if (ret != string.Empty)
                {
                    return ret;
                }
            }
           if(skill.ConditionFilterCollection.VariableCompareFilter.Count > 0)
            {
                string conditionLhs = skill.ConditionFilterCollection.VariableCompareFilter.First().Lhs.Trim('{', '}');
                VariableSkillFilterCollection collection = new VariableSkillFilterCollection();
                SkillFilterCreator.SetupVariable(collection, conditionLhs, skill.SkillPrm.ownerCard, skill);
                // Skips the type lookup when the rebuilt collection has no card filters.
                if (collection.CardFilterList.Count > 0)
                {
                    ret = _GetCardTypeByFilterList(collection.CardFilterList);
                    if (ret != string.Empty)
                    {
                        return ret;
                    }
                }
            }
        }
        // Generic "card" word. _GetSpecificCard compares type against this same key's text to tell
        // that no specific type was found, so the two must stay the same key.
        return Wizard.Data.SystemText.Get("BattleLog_0174");
    }

    /// <summary>
    /// 指定されたカードのTribe情報・Clan情報を文言化して返却する
    /// </summary>
    /// <returns></returns>
    public static string _GetSpecificCardTribeClan(SkillBase skill, bool isTarget)
    {
        // Clan filters take priority over tribe filters on both sides. Only the first filter of
        // the chosen kind is read.
        if (isTarget)
        {
            // タグ指定のクラン種族系のフィルターがある場合特定文言を返す
            if (skill.ApplyCardFilterList.Any(f => f is SkillClanFilter))
            {
                var conditions = skill.ApplyCardFilterList.First(f => f is SkillClanFilter) as SkillClanFilter;
                // The clan enum is cast to int to look up its display name.
                string tag = GameMgr.GetIns().GetDataMgr().GetClanNameByKey((int)conditions._clan);
                // A NOTEQUAL clan filter adds a negation word as the second argument. Otherwise
                // that argument is empty.
                string not = conditions.OptionText == SkillFilterCreator.NOTEQUAL ? Wizard.Data.SystemText.Get("BattleLog_0238") : "";
                return Wizard.Data.SystemText.Get("BattleLog_0234", tag, not);
            }
            else if (skill.ApplyCardFilterList.Any(f => f is SkillTribeFilter))
            {
                // Tribe filters return the bare tribe name, with no wrapping phrase or negation.
                return DataMgr.GetTribeNameByKey((int)(skill.ApplyCardFilterList.First(f => f is SkillTribeFilter) as SkillTribeFilter)._type);
            }
        }
        else
        {
            // タグ指定のクラン種族系のフィルターがある場合特定文言を返す
            if (skill.ConditionCardFilterList.Any(f => f is SkillClanFilter))
            {
                var conditions = skill.ConditionCardFilterList.First(f => f is SkillClanFilter) as SkillClanFilter;
                // On the condition side the clan name is returned bare, and any NOTEQUAL option is
                // not reflected.
                return GameMgr.GetIns().GetDataMgr().GetClanNameByKey((int)conditions._clan);
            }
            else if (skill.ConditionCardFilterList.Any(f => f is SkillTribeFilter))
            {
                return DataMgr.GetTribeNameByKey((int)(skill.ConditionCardFilterList.First(f => f is SkillTribeFilter) as SkillTribeFilter)._type);
            }
            else if (skill.ConditionFilterCollection.VariableCompareFilter.Any(f => f.Lhs.Contains(SkillFilterCreator.ContentKeyword.tribe.ToString())))
            {
                // FirstOrDefault is non-null here because Any just matched the same predicate.
                string conditionLhs = skill.ConditionFilterCollection.VariableCompareFilter.FirstOrDefault(f => f.Lhs.Contains(SkillFilterCreator.ContentKeyword.tribe.ToString())).Lhs.Trim('{', '}');
                VariableSkillFilterCollection collection = new VariableSkillFilterCollection();
                SkillFilterCreator.SetupVariable(collection, conditionLhs, skill.SkillPrm.ownerCard, skill);
                ISkillCardFilter tribeFilter = collection.CardFilterList.FirstOrDefault(f => f is SkillTribeFilter);
                // The rebuilt collection may still lack a tribe filter, in which case no tribe
                // phrase is produced.
                if (tribeFilter != null)
                {
                    return DataMgr.GetTribeNameByKey((int)(tribeFilter as SkillTribeFilter)._type);
                }
            }
        }
        return "";
    }

    /// <summary>
    /// 例外指定された場合その指定情報を文言化して返却する
    /// </summary>
    /// <returns></returns>
    public static string _GetSpecificCardException(SkillBase skill)
    {
        // Only an exclusion ("!=") on card id is phrased. Only the first id in the filter is
        // named, and the target/condition side is not considered: the apply filters are always
        // read.
        if (skill.ApplyCardFilterList.Any(f => f is SkillParameterIdFilter))
        {
            SkillParameterIdFilter conditions = skill.ApplyCardFilterList.First(f => f is SkillParameterIdFilter) as SkillParameterIdFilter;
            if (conditions.GetOptionText() == "!=")
            {
                // The filter id is text parsed with int.Parse, so it must be numeric, and the card
                // master must know that id.
                CardParameter card = CardMaster.GetInstanceForBattle().GetCardParameterFromId(int.Parse(conditions.GetFilterId().First()));
                return Wizard.Data.SystemText.Get("BattleLog_0166", card.CardName);
            }
        }
        return "";
    }

    /// <summary>
    /// 何体対象を指定できる場合の情報を文言化して返却する
    /// </summary>
    /// <param name="skill"></param>
    /// <returns></returns>
    public static string _GetSpecificCardTargetCount(SkillBase skill, bool isTarget)
    {
        // ターゲットでなければ取得不要
        if (!isTarget)
        {
            // Counts are only phrased for the cards an effect acts on, never for condition cards.
            return "";
        }

        // The select filter type decides where the count comes from. A random select filter is
        // checked before a user select filter.
        if (skill.ApplySelectFilter is SkillRandomSelectFilter)
        {
            SkillRandomSelectFilter selectFilter = (skill.ApplySelectFilter as SkillRandomSelectFilter);
            // Counts that depend on a variable are not resolved here, so they produce no count
            // phrase.
            if (selectFilter.IsContainVariableValue() == false)
            {
                // The literal context is the count, e.g. "2" gives BattleLog_0163 with "2". Zero
                // or less gives empty.
                int count = int.Parse(selectFilter.Context);
                if (count >= 1)
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0163", count.ToString());
                }
            }
            return "";
        }
        else if (skill.ApplySelectFilter is SkillUserSelectFilter)
        {
            SkillUserSelectFilter selectFilter = (skill.ApplySelectFilter as SkillUserSelectFilter);
            // The player-chosen count is computed from the skill's option values.
            return Wizard.Data.SystemText.Get("BattleLog_0163", selectFilter.CalcCount(skill.OptionValue).ToString());
        }
        else if (skill.ApplyingTargetFilter is SkillTargetLastTargetFilter)
        {
            // The count is the number of targets last recorded on the owning battle player at the
            // moment the text is built.
            int cnt = skill.SkillPrm.selfBattlePlayer.SkillInfoLastTargets.Count();
            return Wizard.Data.SystemText.Get("BattleLog_0163", cnt.ToString());
        }
        else if(skill.ApplyingTargetFilter is SkillTargetSkillDrewCardFilter)
        {
            // The count is the number of cards this skill drew that are currently in hand.
            int cnt = skill.GetDrewCardInHand().Count();
            return Wizard.Data.SystemText.Get("BattleLog_0163", cnt.ToString());
        }
        else if(skill.ConditionTargetFilter is SkillTargetPlayedCardFilter)
        {
            return "";
        }
        // Default count wording when no specific count source applies.
        return Wizard.Data.SystemText.Get("BattleLog_0171");
    }

    /// <summary>
    /// 特定できるカード情報を文言化して返却する(条件に入っていたらターゲットと組み合わせてかえす)
    /// </summary>
    /// <returns></returns>
    public static string _GetSpecificCard(SkillBase skill, bool isBuffText, bool isTarget)
    {
        // 該当コストの取得：tのフィルターにCostがあり>=かつmaxではない場合取得
        string cost = _GetSpecificCardCostInformation(skill, isTarget);
        // 該当種族の取得：tのフィルターにSkillTribeFilterがある場合取得
        string tribe = _GetSpecificCardTribeClan(skill, isTarget);
        // 該当カードタイプの取得：tのフィルターにタイプのフィルターが複数選択系はなく１種のみで、Parameterフィルターが=なら取得。なければ「カード」と表示する
        string type = _GetSpecificCardType(skill, isTarget);
        // An exact card-id filter on the apply list overrides the description on both sides. The
        // tribe is cleared and the type word becomes the card's name, while cost and exclusion
        // stay.
        if (skill.ApplyCardFilterList.Any(f => f is SkillParameterIdFilter))
        {
            SkillParameterIdFilter conditions = skill.ApplyCardFilterList.First(f => f is SkillParameterIdFilter) as SkillParameterIdFilter;
            if (conditions.GetOptionText() == SkillFilterCreator.EQUAL)
            {
                CardParameter card = CardMaster.GetInstanceForBattle().GetCardParameterFromId(int.Parse(conditions.GetFilterId().First()));
                tribe = "";
                type = card.CardName;
            }
        }
        // The exclusion is always taken from the apply filters, even when describing the condition
        // side.
        string exception = _GetSpecificCardException(skill);
        string cntStr = _GetSpecificCardTargetCount(skill, isTarget);

        // 構築
        if (isBuffText)
        {
            // バフ効果のテキストであれば
            string tribeText = String.Empty;
            // Adds the tribe tag phrase only when a tribe filter or tribe-keyword condition exists
            // on the side being described. This mirrors the tribe checks in
            // _GetSpecificCardTribeClan but not its clan checks.
            if ((isTarget && skill.ApplyCardFilterList.Any(f => f is SkillTribeFilter)) ||
                (isTarget == false && (skill.ConditionCardFilterList.Any(f => f is SkillTribeFilter) ||
                skill.ConditionFilterCollection.VariableCompareFilter.Any(f => f.Lhs.Contains(SkillFilterCreator.ContentKeyword.tribe.ToString())))))
            {
                // ターゲット情報：パーティタグ文言:maxコスト＋tagXXXx枚
                tribeText = Wizard.Data.SystemText.Get("BattleLog_0252");
            }
            // The buff wording receives all six pieces: cost, tribe, type, exclusion, count and
            // tribe tag.
            return Wizard.Data.SystemText.Get("BattleLog_0156", cost, tribe, type, exception, cntStr, tribeText);
        }
        else
        {
            // In the non-buff wording, cost, tribe, type and exclusion are used only to decide
            // whether this qualifier phrase appears.
            string tribeText = Wizard.Data.SystemText.Get("BattleLog_0225");
            // The qualifier is dropped when nothing specific was found: empty cost, empty tribe,
            // the generic card word and no exclusion. For example, a plain "all cards" target
            // gives only the count phrase.
            if (cost == string.Empty && tribe == string.Empty && type == Wizard.Data.SystemText.Get("BattleLog_0174") && exception == string.Empty)
            {
                tribeText = string.Empty;
            }
            // それ以外のテキストであるなら、ターゲット情報：（aoeの枚数情報）対象のカードx枚をXXX状態にする。
            return Wizard.Data.SystemText.Get("BattleLog_0161", cntStr, tribeText);
        }
    }

    /// <summary>
    /// スキルの対象プレイヤー・場所を文言化して返却する
    /// </summary>
    /// <returns></returns>
    public static string _GetSkillTarget(SkillBase skill, bool isBuffText)
    {
        // Special case checked before the target filter type: an effect whose apply filters cover
        // both opponent units and the player's own class gets BattleLog_0147. If only the first
        // part holds, control continues to the chain below.
        if (skill.ApplyFilterCollection.ApplyAndFilter.Any(f => f.BattlePlayerFilter is OpponentBattlePlayerFilter &&
            f.CardFilterList.Any(c => c is SkillUnitFilter)))
        {
            if (skill.ApplyFilterCollection.ApplyAndFilter.Any(f => f.BattlePlayerFilter is SelfBattlePlayerFilter &&
            f.CardFilterList.Any(c => c is SkillClassFilter)))
            {
                return Wizard.Data.SystemText.Get("BattleLog_0147");
            }
        }
        // The applying target filter type selects the phrase. Only the first matching branch runs.
        if (skill.ApplyingTargetFilter is SkillTargetBeAttackedFilter)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0063");
        }
        else if(skill.ApplyingTargetFilter is SkillTargetAttackerFilter)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0101");
        }
        else if (skill.ApplyingTargetFilter is SkillTargetFightTargetFilter)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0103");
        }
        else if (skill.ApplyingTargetFilter is SkillTargetSelfFilter)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0064");
        }
        else if (skill.ApplyingTargetFilter is SkillTargetSkillDrewCardFilter)
        {
            // A drew-card target in buff text shares BattleLog_0118 with the played-card and
            // last-target branches.
            if (isBuffText)
            {
                return Wizard.Data.SystemText.Get("BattleLog_0118");
            }
            return Wizard.Data.SystemText.Get("BattleLog_0065");
        }
        else if (skill.ApplyingTargetFilter is SkillTargetHandOtherSelfFilter ||
            skill.ApplyingTargetFilter is SkillTargetHandFilter)
        {
            // Hand and deck targets embed the full target-side card description from
            // _GetSpecificCard.
            return Wizard.Data.SystemText.Get("BattleLog_0082", _GetSpecificCard(skill, isBuffText, isTarget: true));
        }
        else if(skill.ApplyingTargetFilter is SkillTargetDeckFilter)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0083", _GetSpecificCard(skill, isBuffText, isTarget: true));
        }
        else if (skill.ApplyingTargetFilter is SkillTargetSummonedCardFilter)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0093");
        }
        else if (skill.ApplyingTargetFilter is SkillTargetPlayedCardFilter)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0118");
        }
        else if (skill.ApplyingTargetFilter is SkillTargetInPlayFilter)
        {
            // Walks the apply card filters and returns at the first one that yields a phrase. A
            // filter that yields nothing lets the loop continue, and if none yields a phrase the
            // method ends with empty.
            for (int j = 0; j < skill.ApplyCardFilterList.Count; j++)
            {
                if (skill.ApplyCardFilterList[j] is SkillClassFilter)
                {
                    // A class filter with neither a self nor an opponent player filter produces
                    // nothing, and the loop moves on.
                    if (skill.ApplyBattlePlayerFilter is SelfBattlePlayerFilter)
                    {
                        return Wizard.Data.SystemText.Get("BattleLog_0115");
                    }
                    else if (skill.ApplyBattlePlayerFilter is OpponentBattlePlayerFilter)
                    {
                        return Wizard.Data.SystemText.Get("BattleLog_0004");
                    }
                }
                else if (skill.ApplyCardFilterList[j] is SkillUnitAndClassFilter)
                {
                    if (skill.ApplySelectFilter != null)
                    {
                        // For unit-and-class filters, any selection other than "all" or "null" is
                        // phrased as a choice, regardless of which player is targeted.
                        if (!(skill.ApplySelectFilter is SkillSelectAllFilter) &&
                            !(skill.ApplySelectFilter is SkillSelectNullFilter))
                        {
                            return Wizard.Data.SystemText.Get("BattleLog_0120");
                        }
                        else if (skill.ApplyBattlePlayerFilter is OpponentBattlePlayerFilter)
                        {
                            return Wizard.Data.SystemText.Get("BattleLog_0112");
                        }
                        else if (skill.ApplyBattlePlayerFilter is SelfBattlePlayerFilter)
                        {
                            return Wizard.Data.SystemText.Get("BattleLog_0190");
                        }
                    }
                    else
                    {
                        // A missing select filter is only logged, and the loop continues with the
                        // next filter.
                        Debug.LogError("ApplySelectFilter is not allowed null!");
                    }
                }
                else if (skill.ApplyCardFilterList[j] is SkillUnitFilter)
                {
                    if (skill.ApplySelectFilter != null)
                    {
                        // The player word comes from the keyword conversion. An opponent filter
                        // maps to "op" and anything else to "me".
                        string word = _ConvertSkillConditionCharacter(skill.ApplyBattlePlayerFilter is OpponentBattlePlayerFilter ? SkillFilterCreator.ContentKeyword.op.ToStringCustom() : SkillFilterCreator.ContentKeyword.me.ToStringCustom());
                        if (!(skill.ApplySelectFilter is SkillSelectAllFilter) && !(skill.ApplySelectFilter is SkillSelectNullFilter))
                        {
                            // The count comes from the select filter's CalcCount on the option
                            // values, as in _GetSkillTargetCount.
                            string targetCount = _GetSkillTargetCount(skill);
                            return Wizard.Data.SystemText.Get("BattleLog_0133", targetCount, word);
                        }
                        else
                        {
                            return Wizard.Data.SystemText.Get("BattleLog_0124", word);
                        }
                    }
                    else
                    {
                        Debug.LogError("ApplySelectFilter is not allowed null!");
                    }
                }
            }
        }
        else if (skill.ApplyingTargetFilter is SkillTargetInPlayOtherSelfFilter)
        {
            // Targeting in-play cards other than itself reads differently when the pick is random.
            if (skill.ApplySelectFilter is SkillRandomSelectFilter)
            {
                return Wizard.Data.SystemText.Get("BattleLog_0146");
            }
            else return Wizard.Data.SystemText.Get("BattleLog_0121");
        }
        else if (skill.ApplyingTargetFilter is SkillTargetLastTargetFilter)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0118");
        }
        else if (skill.ApplyingTargetFilter is SkillTargetInplaySelfAndClassFilter)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0214");
        }
        else if (skill.ApplyingTargetFilter is SkillTargetTokenDrawCardFilter)
        {
            // Token-draw and returned-card targets produce no target phrase.
            return "";
        }
        else if(skill.ApplyingTargetFilter is SkillTargetReturnCardFilter)
        {
            return "";
        }

        // Empty when the target filter type has no phrase here.
        return "";
    }

    /// <summary>
    /// スキルの対象と関連した期間を文言化して返却する
    /// </summary>
    /// <returns></returns>
    public static string _GetSkillPeriod(SkillBase skill, bool isNow)
    {
        // 判定タイミング情報を出す
        if(skill.PreprocessList.FirstOrDefault(pre => pre is SkillPreprocessInPlayPeriodOfTime) is SkillPreprocessInPlayPeriodOfTime)
        {
            // isNow picks between two wordings of the in-play period, which is checked before the
            // turn-based periods.
            return isNow ? Wizard.Data.SystemText.Get("BattleLog_0091") : Wizard.Data.SystemText.Get("BattleLog_0159");
        }
        else if (skill.ConditionCheckerList.Any(a => a is SkillPreprocessTurnStartStop && ((a as SkillPreprocessTurnStartStop).Target == "op")))
        {
            // Only a turn-start stop aimed at "op" is phrased. A turn-start stop with another
            // target falls through.
            return Wizard.Data.SystemText.Get("BattleLog_0189");
        }
        else if(skill.ConditionCheckerList.Any(a => a is SkillConditionTurn && ((a as SkillConditionTurn).judgeFlg ==true)))
        {
            // This matches the turn condition that makes _GetSkillCondition return empty, so the
            // turn wording appears here as a period rather than as a condition.
            return Wizard.Data.SystemText.Get("BattleLog_0126");
        }
        else if (skill.ConditionCheckerList.Any(a => a is SkillPreprocessTurnEndStop))
        {
            return Wizard.Data.SystemText.Get("BattleLog_0215");
        }

        return "";
    }

    /// <summary>
    /// スキルの誘引タイミングを文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillTiming(SkillBase skill, bool isBuffText)
    {

        // The order is the priority: on-play skills get no timing phrase even if they also carry
        // other triggers.
        if (skill.IsWhenPlaySkill)
        {
            return "";
        }
        else if (skill.IsWhenDestroySkill)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0066");
        }
        else if (skill.IsBeforAttackSkill || skill.IsBeforeAttackSelfAndOtherSkill)
        {
            // Before-attack skills triggered by another attacker get a separate phrase.
            if (skill.ConditionCheckerList.Any(f => f is SkillConditionAttakerIsOther))
            {
                return Wizard.Data.SystemText.Get("BattleLog_0192");
            }
            return Wizard.Data.SystemText.Get("BattleLog_0067");
        }
        // The On...Start members are read as flags: any non-zero value marks that trigger.
        if (skill.OnAfterAttackStart != 0)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0254");
        }
        else if (skill.IsWhenFightSkill)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0102");
        }
        else if (skill.OnSelfTurnStartStart != 0)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0068");
        }
        else if (skill.OnSelfTurnEndStart != 0)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0069");
        }
        else if (skill.OnWhenSummonOtherStart != 0)
        {
            // A summon-other trigger is phrased only for a self player filter. Other player
            // filters give empty.
            if (skill.ApplyBattlePlayerFilter is SelfBattlePlayerFilter)
            {
                return Wizard.Data.SystemText.Get("BattleLog_0092", _GetSpecificCard(skill, isBuffText, isTarget: false));
            }
            return "";
        }
        else if (skill.OnWhenPlayOtherStart != 0)
        {
            // A played-card condition that names spells gets the spell-specific phrase. All other
            // play-other triggers embed the condition-side card description.
            if (skill.ConditionTargetFilter is SkillTargetPlayedCardFilter)
            {
                if (skill.ConditionCardFilterList.Any(c => c is SkillSpellFilter))
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0108");
                }
            }
            return Wizard.Data.SystemText.Get("BattleLog_0117", _GetSpecificCard(skill, isBuffText, isTarget: false));
        }
        else if (skill.OnWhenDamageStart != 0)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0127");
        }
        else if (skill.OnWhenDestroyOtherStart != 0)
        {
            // A destroy-other trigger embeds the condition-side card description.
            return Wizard.Data.SystemText.Get("BattleLog_0257", _GetSpecificCard(skill, isBuffText, isTarget: false));
        }
        else if(skill.OnWhenDrawOtherStart != 0)
        {
            // Draw-other, PP-heal and opponent-turn-end triggers produce no timing phrase.
            return "";
        }
        else if(skill.OnWhenPpHealStart != 0)
        {
            return "";
        }
        else if(skill.OnOpponentTurnEndStart != 0)
        {
            return "";
        }
        else if(skill.OnWhenReturnOtherStart != 0)
        {
            // A return-other trigger has a fixed phrase.
            return Wizard.Data.SystemText.Get("BattleLog_0264");
        }
        return "";
    }

    /// <summary>
    /// スキルの対象数を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillTargetCount(SkillBase skill)
    {
        // With no select filter there is no count, and an empty string is returned.
        if (skill.ApplySelectFilter != null)
        {
            return skill.ApplySelectFilter.CalcCount(skill.OptionValue).ToString();
        }
        return "";
    }

    /// <summary>
    /// スキルの前処理を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillPreProcessText(SkillBase skill)
    {
        // Only the first PP-use preprocess is read, e.g. a consume value of 2 gives BattleLog_0236
        // with "2".
        SkillPreprocessBase preProcessUsePp = skill.PreprocessList.FirstOrDefault(s => s is SkillPreprocessUsePp);
        if (preProcessUsePp != null)
        {
            int consumeValue = (preProcessUsePp as SkillPreprocessUsePp).ConsumeValue;
            return Wizard.Data.SystemText.Get("BattleLog_0236", consumeValue.ToString());
        }

        return string.Empty;
    }

    /// <summary>
    /// Cost上書きのオプションを文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillOptionSetCost(SkillBase skill)
    {
        // int.MinValue marks an absent option. "set" wins over "add", e.g. set=1 with add=-2 gives
        // "1". A stored value equal to int.MinValue would also read as absent.
        int setInt = skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.set, int.MinValue);
        int addInt = skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add, int.MinValue);
        if (setInt != int.MinValue)
        {
            return setInt.ToString();
        }
        else if (addInt != int.MinValue)
        {
            return addInt.ToString();
        }
        return "";
    }

    /// <summary>
    /// スキルの条件中身を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillDetailCondition(SkillBase skill)
    {
        // A resonance checker is phrased only when its judge flag is set, and this takes priority
        // over all compare conditions.
        if (skill.ConditionCheckerList.Any(f => f is SkillConditionResonance))
        {
            if ((skill.ConditionCheckerList.First(f => f is SkillConditionResonance) as SkillConditionResonance).judgeFlg)
            {
                return Wizard.Data.SystemText.Get("BattleLog_0169");
            }
        }
        // Most branches read only the first compare filter, but the in-play/hand check below scans
        // every one of them.
        List<SkillVariableComareFilter> conditions = skill.ConditionFilterCollection.VariableCompareFilter;
        if (conditions.Count > 0)
        {
            SkillVariableComareFilter conditionCompareFilter = conditions.First();
            string compare = conditionCompareFilter.Compare;
            string left = conditionCompareFilter.Lhs.Trim('{', '}');
            VariableSkillFilterCollection collection = new VariableSkillFilterCollection();
            // The collection is built once from the first expression and reused by the player,
            // count, id, turn-damage and in-play tests that follow.
            SkillFilterCreator.SetupVariable(collection, left, skill.SkillPrm.ownerCard, skill);
            if (left.Contains(ME_DECK_NOT_DUPLICATION))
            {
                if(compare == "=")
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0260");
                }
                else
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0259");
                }
            }
            // Only "> 0" and "= 0" are phrased for opponent units. Other comparisons skip the two
            // branches below and continue at the hand-count test.
            if (left.Contains(OP_INPLAY_UNIT_COUNT))
            {
                string right = conditionCompareFilter.Rhs;
                if (compare == ">" && right == "0")
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0158");
                }
                else if (compare == "=" && right == "0")
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0181");
                }
            }
            else if (collection.CardCountFilter != null && collection.BattlePlayerFilter is SelfBattlePlayerFilter)
            {
                string right = conditionCompareFilter.Rhs;
                if (collection.CardFilterList.Any(f => f is SkillParameterIdFilter))
                {
                    SkillParameterIdFilter idFilter = collection.CardFilterList.FirstOrDefault(f => f is SkillParameterIdFilter) as SkillParameterIdFilter;
                    // The first id in the rebuilt id filter is parsed as an int and resolved to
                    // the card's display name.
                    string name = CardMaster.GetInstanceForBattle().GetCardParameterFromId(int.Parse(idFilter.GetFilterId().First())).CardName;
                    // When one compare filter requires none in play and another none in hand, the
                    // card name is combined with the phrase used for the EP condition.
                    if (conditions.Any(f => f.Lhs.Contains(ME_INPLAY) && f.Rhs == "0"))
                    {
                        if (conditions.Any(f => f.Lhs.Contains(ME_HAND) && f.Rhs == "0"))
                        {
                            return Wizard.Data.SystemText.Get("BattleLog_0193", name, Wizard.Data.SystemText.Get("BattleLog_0177"));
                        }
                    }
                    // For "= 0", the place word is the in-play word unless the rebuilt target is
                    // the hand. These are the same keys _ConvertSkillConditionTarget uses.
                    if (compare == "=" && right == "0")
                    {
                        string building = Wizard.Data.SystemText.Get("BattleLog_0205");
                        if(collection.TargetFilter is SkillTargetHandFilter)
                        {
                            building = Wizard.Data.SystemText.Get("BattleLog_0206");
                        }
                        return Wizard.Data.SystemText.Get("BattleLog_0193", name, building);
                    }
                }

                if (compare == ">" && right == "0")
                {
                    // Field filters are checked before unit filters, so a collection holding both
                    // reads as the field phrase.
                    if (collection.CardFilterList.Any(f => f is SkillFieldFilter))
                    {
                        return Wizard.Data.SystemText.Get("BattleLog_0149");
                    }
                    else if (collection.CardFilterList.Any(f => f is SkillUnitFilter))
                    {
                        return Wizard.Data.SystemText.Get("BattleLog_0148");
                    }
                }
            }
            else if (collection.ParameterSelectFilter is SkillParameterTurnDamageValueFilter)
            {
                // The right-hand side must parse as an int here.
                int rightInt = int.Parse((conditionCompareFilter.Rhs).ToString());
                if(compare == ">=")
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0197", rightInt.ToString());
                }
                else if(compare == "<")
                {
                    // A strict bound is shown as an inclusive one, e.g. "< 5" is shown with 4.
                    return Wizard.Data.SystemText.Get("BattleLog_0198", (rightInt - 1).ToString());
                }

            }
            if(left.Contains(ME_HAND_COUNT))
            {
                string right = conditionCompareFilter.Rhs;
                // Strict bounds are shifted to inclusive ones: "< 3" gives BattleLog_0187 with 2,
                // and "> 3" gives BattleLog_0188 with 4. Inclusive bounds pass the right-hand side
                // through unchanged.
                if(compare == "<=")
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0187", right);
                }
                else if(compare == "<")
                {
                    int temp = int.Parse(right) - 1;
                    return Wizard.Data.SystemText.Get("BattleLog_0187", temp.ToString());
                }
                else if (compare == ">=")
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0188", right);
                }
                else if (compare == ">")
                {
                    int temp = int.Parse(right) + 1;
                    return Wizard.Data.SystemText.Get("BattleLog_0188", temp.ToString());
                }
            }
            if (left.Contains(ME_INPLAY_CLASS_EP))
            {
                return Wizard.Data.SystemText.Get("BattleLog_0177");
            }
            if (collection.BattlePlayerFilter != null && collection.TargetFilter is SkillTargetInPlayFilter && collection.CardFilterList.Count > 0 && collection.CardCountFilter != null)
            {
                // The first three dot-separated parts are read as player, place and card type,
                // e.g. "me.inplay.unit.count" gives "me", "inplay" and "unit". The expression
                // needs at least three parts, and an unrecognised part converts to empty.
                string[] buildingText = left.Split('.');
                string playerText = _ConvertSkillConditionCharacter(buildingText[0]);
                string placeText = _ConvertSkillConditionTarget(buildingText[1]);
                string cardText = _ConvertSkillConditionCardType(buildingText[2]);
                string rightString = conditionCompareFilter.Rhs;
                // Only "=", ">=" and "<=" are phrased. Other comparisons fall through to the tests
                // below.
                switch(compare)
                {
                    case "=":
                        return Wizard.Data.SystemText.Get("BattleLog_0200", playerText, placeText, cardText, rightString);
                    case ">=":
                        return Wizard.Data.SystemText.Get("BattleLog_0209", playerText, placeText, cardText, rightString);
                    case "<=":
                        return Wizard.Data.SystemText.Get("BattleLog_0210", playerText, placeText, cardText, rightString);
                    default:
                        break;
                }

            }
            // A PP condition is phrased only for ">=".
            if(left.Contains(ME_INPLAY_CLASS_PP))
            {
                string right = conditionCompareFilter.Rhs;
                if(compare == ">=")
                {
                    return Wizard.Data.SystemText.Get("BattleLog_0235", right);
                }
            }
            if(left.Contains(SkillFilterCreator.ContentKeyword.turn_play_cards.ToString()))
            {
                // A turn-played-cards condition shows the right-hand side as the count plus the
                // condition-side card description in buff wording.
                return Wizard.Data.SystemText.Get("BattleLog_0191", conditionCompareFilter.Rhs, _GetSpecificCard(skill, isBuffText: true, isTarget: false));
            }
        }
        // These checker and preprocess tests run only if no compare-based phrase was returned
        // above.
        if (skill.ConditionCheckerList.Any(f => f is SkillConditionTurn))
        {
            if ((skill.ConditionCheckerList.First(f => f is SkillConditionTurn) as SkillConditionTurn).judgeFlg)
            {
                return Wizard.Data.SystemText.Get("BattleLog_0126");
            }
        }
        if (skill.ConditionCheckerList.Any(s => s is SkillConditionPlayCount))
        {
            // The play-count checker supplies its own count, and the phrase is the same one used
            // for turn-played-cards conditions.
            SkillConditionPlayCount condition = (SkillConditionPlayCount)skill.ConditionCheckerList.First(s => s is SkillConditionPlayCount);
            return Wizard.Data.SystemText.Get("BattleLog_0191", condition.GetCount().ToString(), _GetSpecificCard(skill, isBuffText: true, isTarget: false));
        }
        if(skill.PreprocessList.Any(p => p is SkillPreprocessOncePerTurn))
        {
            return Wizard.Data.SystemText.Get("BattleLog_0196");
        }
        // Empty when no condition has a phrase.
        return "";
    }

    /// <summary>
    /// 条件にターンが入っている場合まとめて返却する
    /// </summary>
    protected static string _CombineSkillCondition(SkillBase skill, string condition)
    {
        // A destroy-tribe preprocess flagged as white ritual wraps the condition text and takes
        // precedence over the turn-count wrapping.
        if(skill.PreprocessList.Any(p => p is SkillPreprocessDestroyTribe && (p as SkillPreprocessDestroyTribe).IsWhiteRitual == true))
        {
            return Wizard.Data.SystemText.Get("BattleLog_0178", condition);
        }
        // Exact match against the braced expression, because Lhs is not trimmed here.
        SkillVariableComareFilter conditions = skill.ConditionFilterCollection.VariableCompareFilter.FirstOrDefault(f => f.Lhs == ME_TURN_COUNT);
        if (conditions != null)
        {
            // The right-hand side must be an integer, e.g. "5" wraps the condition as
            // BattleLog_0150 with "5".
            int right = int.Parse(conditions.Rhs);
            return Wizard.Data.SystemText.Get("BattleLog_0150", right.ToString(), condition);
        }
        return condition;
    }

    /// <summary>
    /// スキルの条件を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillCondition(SkillBase skill, bool isBuffText)
    {
        // A turn condition with its judge flag set is phrased by _GetSkillPeriod, so no condition
        // text is produced here.
        if (skill.ConditionCheckerList.Any(a => a is SkillConditionTurn && (a as SkillConditionTurn).judgeFlg))
        {
            return "";
        }

        // コンディションフィルターカード
        if (skill.ConditionCardFilterList.Any(
            s => s is SkillAllCardFilter || s is SkillUnitFilter || s is SkillClassFilter || s is SkillFieldFilter ||
            s is SkillChantFieldFilter || s is SkillNotChantFieldFilter || s is SkillSpellFilter || s is SkillUnitAndClassFilter ||
            s is SkillUnitAndAllFieldFilter || s is SkillSpellAndFieldFilter))
        {
            // When a card-type condition filter exists, every compare filter mentions only the
            // played card or self-in-play, there is no once-per-turn preprocess and none of the
            // listed checkers is present, the card filter alone describes the condition, and empty
            // is returned.
            if (!skill.ConditionFilterCollection.VariableCompareFilter.Any(f => !f.Lhs.Contains(PLAYED_CARD) && !f.Lhs.Contains(ME_INPLAY_SELF)))
            {
                if(!skill.PreprocessList.Any(p => p is SkillPreprocessOncePerTurn))
                {
                    if (!skill.ConditionCheckerList.Any(f => f is SkillConditionResonance || f is SkillConditionHalfLife || f is SkillConditionTurn || f is SkillPreprocessDestroyTribe || f is SkillConditionPlayCount))
                    {
                        return "";
                    }
                }
            }
        }
        // Buff text gets the detailed condition, wrapped by the turn or ritual phrase. Other text
        // gets a single generic condition word.
        if (isBuffText)
        {
            return _CombineSkillCondition(skill, _GetSkillDetailCondition(skill));
        }
        return Wizard.Data.SystemText.Get("BattleLog_0113");

    }
    /// <summary>
    /// スキルの対象プレイヤーを文言化して返却する
    /// </summary>
    /// <param name="character"></param>
    /// <returns></returns>
    public static string _ConvertSkillConditionCharacter(string character)
    {
        // Names outside the player name list become empty before any keyword parsing.
        if (!SkillFilterCreator.PLAYER_FILTER_NAMES.Contains(character))
            return "";

        // Only me, op and both have words. Any other keyword in the list gives empty.
        switch (SkillFilterCreator.Str2ContentKeyword(character))
        {
            case SkillFilterCreator.ContentKeyword.me:
                return Wizard.Data.SystemText.Get("BattleLog_0218");
            case SkillFilterCreator.ContentKeyword.op:
                return Wizard.Data.SystemText.Get("BattleLog_0219");
            case SkillFilterCreator.ContentKeyword.both:
                return Wizard.Data.SystemText.Get("BattleLog_0208");
            default:
                return "";
        }
    }
    /// <summary>
    /// スキルの対象を文言化して返却する
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    protected static string _ConvertSkillConditionTarget(string target)
    {
        string ret = "";

        // Only in-play, hand and deck have words. Names outside the target list, or other keywords
        // in it, give empty.
        if (!SkillFilterCreator.PLAYER_TARGET_FILTER_NAMES.Contains(target))
            return ret;

        switch (SkillFilterCreator.Str2ContentKeyword(target))
        {
            case SkillFilterCreator.ContentKeyword.inplay:
                ret = Wizard.Data.SystemText.Get("BattleLog_0205"); break;
            case SkillFilterCreator.ContentKeyword.hand:
                ret = Wizard.Data.SystemText.Get("BattleLog_0206"); break;
            case SkillFilterCreator.ContentKeyword.deck:
                ret = Wizard.Data.SystemText.Get("BattleLog_0207"); break;
        }
        return ret;
    }
    /// <summary>
    /// スキルの対象カードタイプのを文言化して返却する
    /// </summary>
    /// <param name="cardType"></param>
    /// <returns></returns>
    protected static string _ConvertSkillConditionCardType(string cardType)
    {
        string ret = "";
        // Only unit, spell, field and chant field have words. These keys match those in
        // _GetCardTypeByFilterList.
        if (!SkillFilterCreator.CARD_TYPE_FILTER_NAMES.Contains(cardType))
            return ret;


        switch (SkillFilterCreator.Str2ContentKeyword(cardType))
        {
            case SkillFilterCreator.ContentKeyword.unit:
                ret = Wizard.Data.SystemText.Get("BattleLog_0172"); break;
            case SkillFilterCreator.ContentKeyword.spell:
                ret = Wizard.Data.SystemText.Get("BattleLog_0173"); break;
            case SkillFilterCreator.ContentKeyword.field:
                ret = Wizard.Data.SystemText.Get("BattleLog_0175"); break;
            case SkillFilterCreator.ContentKeyword.chant_field:
                ret = Wizard.Data.SystemText.Get("BattleLog_0176"); break;
        }
        return ret;
    }
    /// <summary>
    /// スキルのオプションによるダメージを文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillOptionDamage(SkillBase skill)
    {
        // Default 0. Negative values are clamped, e.g. -3 is shown as "0". The other clamped
        // option helpers below follow this same pattern.
        int intOptionValue = skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.damage, 0);
        intOptionValue = Mathf.Max(0, intOptionValue);
        return intOptionValue.ToString();
    }

    /// <summary>
    /// スキルのオプションによるダメージ（加算）を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillOptionAddDamage(SkillBase skill)
    {
        int intOptionValue = skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_damage, 0);
        intOptionValue = Mathf.Max(0, intOptionValue);
        return intOptionValue.ToString();
    }

    /// <summary>
    /// スキルのオプションによるダメージ軽減を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillOptionDamageCut(SkillBase skill)
    {
        int intOptionValue = skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.cut_amount, 0);
        intOptionValue = Mathf.Max(0, intOptionValue);
        return intOptionValue.ToString();
    }

    /// <summary>
    /// スキルのオプションによるダメージ軽減の上限を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static int _GetSkillOptionDamageClipping(SkillBase skill)
    {
        // Returns an int, not text. A missing option gives int.MaxValue, so no clipping limit
        // applies.
        return skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.cut_clipping, int.MaxValue);
    }

    /// <summary>
    /// スキルのオプションによる回復量を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillOptionHealing(SkillBase skill)
    {
        int intOptionValue = skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.healing, 0);
        intOptionValue = Mathf.Max(0, intOptionValue);
        return intOptionValue.ToString();
    }

    /// <summary>
    /// スキルのオプションによる増加PPを文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillOptionAddPp(SkillBase skill)
    {
        int intOptionValue = skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_pp, 0);
        intOptionValue = Mathf.Max(0, intOptionValue);
        return intOptionValue.ToString();
    }

    /// <summary>
    /// スキルのオプションによる増加攻撃力を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillOptionAddOffense(SkillBase skill)
    {
        // Not clamped, so a negative value such as -2 is shown as "-2". The same is true for added
        // life.
        int intOptionValue = skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_offense, 0);
        return intOptionValue.ToString();
    }

    /// <summary>
    /// スキルのオプションによる増加ライフを文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillOptionAddLife(SkillBase skill)
    {
        var intOptionValue = skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_life, 0);
        return intOptionValue.ToString();
    }

    /// <summary>
    /// スキルのオプションによる攻撃力係数を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillOptionMultiplyOffense(SkillBase skill)
    {
        // A missing multiplier defaults to 1, meaning unchanged. The same applies to the life
        // multiplier below.
        var intOptionValue = skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.multiply_offense, 1);
        return intOptionValue.ToString();
    }

    /// <summary>
    /// スキルのオプションによるライフ係数を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillOptionMultiplyLife(SkillBase skill)
    {
        var intOptionValue = skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.multiply_life, 1);
        return intOptionValue.ToString();
    }

    /// <summary>
    /// スキルのオプションによるライフ最小値を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static int _GetSkillOptionLifeLowerLimit(SkillBase skill)
    {
        // Returns an int. A missing lower limit gives 0.
        return skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.life_lower_limit, 0);
    }

    /// <summary>
    /// スキルの回数を文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillCallCount(SkillBase skill)
    {
        int callCount = skill.CallCount;
        // A count of 0 or 1 gives no phrase. From 2 on, the count is shown, e.g. 3 gives
        // BattleLog_0114 with "3".
        if (callCount >= 2)
        {
            return Wizard.Data.SystemText.Get("BattleLog_0114", new string[]{callCount.ToString()});
        }
        return "";
    }

    /// <summary>
    /// スキルのオプションによる増加EPを文言化して返却する
    /// </summary>
    /// <returns></returns>
    protected static string _GetSkillOptionAddEp(SkillBase skill)
    {
        int intOptionValue = skill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_ep, 0);
        // A negative EP increase is clamped to 0 before display.
        intOptionValue = Mathf.Max(0, intOptionValue);
        return intOptionValue.ToString();
    }

}
