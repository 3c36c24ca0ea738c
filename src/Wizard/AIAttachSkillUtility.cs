/*
 * Gathers "attach tag" effects for the AI's virtual field and applies them to cards. Each public
 * Get…Info entry point maps real battle cards to virtual cards through field.SearchVirtualCard. It
 * then asks the relevant tag holders for their receiver lists and packs any non-empty result into
 * an AIAttachTagExecutingInformation keyed by providing card. ExecuteAttachTagOnField later runs
 * that package: it filters triggers and receivers and routes each tag to the card, an attached-tag
 * collection, or both by select type. The rest reads tags already attached to battle cards (skill
 * owners, rob-skill buffs) and counts attached skills by owner base id.
 */
using System.Linq;
using System.Collections.Generic;
using Cute;
using Wizard.Battle;


namespace Wizard
{
    /// <summary>
    /// スキルをアタッチするにあたってアタッチ可能時等の判定を集めたユーティリティ
    /// </summary>
    public static class AIAttachSkillUtility
    {
        /// <summary>
        /// Play-time entry point. The result comes back through the ref parameter, which is
        /// assigned only when some provider yields receiver info; otherwise the caller's existing
        /// value is left untouched. Tag and style work both happen in
        /// AttachTagAndStyleWhenPlayCard, with style attachment limited to real plays.
        /// </summary>
        public static void OnSetCardSuccess(
            BattleCardBase originalCard,
            BattleCardBase playCard,
            IEnumerable<BattleCardBase> selectedCards,
            AIVirtualField field,
            List<int> playPtn,
            bool isReal,
            ref AIAttachTagExecutingInformation information)
        {
            // If the played card has no virtual counterpart, nothing is attached and information
            // keeps its incoming value.
            AIVirtualCard originalVirtual = field.SearchVirtualCard(originalCard);
            if (originalVirtual == null)
            {
                return;
            }
            AIVirtualCard firstTarget = null;
            AIVirtualCard secondTarget = null;
            // Only the first two selected cards are considered. A selected card whose Index is at
            // or above EnemyAI_Skill.CHOICE_CARD_INDEX_THRESHOLD is not looked up, so that slot
            // stays null. For example, a first pick above the threshold with an ordinary second
            // pick gives (null, second).
            if (selectedCards.IsNotNullOrEmpty())
            {
                if (selectedCards.First().Index < EnemyAI_Skill.CHOICE_CARD_INDEX_THRESHOLD)
                {
                    firstTarget = field.SearchVirtualCard(selectedCards.First());
                }
                // ElementAtOrDefault(1) returns null when fewer than two cards were selected, so a
                // single selection leaves secondTarget null.
                BattleCardBase _secondTarget = selectedCards.ElementAtOrDefault(1);
                if (_secondTarget != null && _secondTarget.Index < EnemyAI_Skill.CHOICE_CARD_INDEX_THRESHOLD)
                {
                    secondTarget = field.SearchVirtualCard(_secondTarget);
                }
            }
            // The situation records the actor plus up to two targets. Later,
            // ExecuteAttachTagOnField uses the actor as the default trigger, and AttachTagToTarget
            // reads the targets back through GetSituationTarget.
            AISituationInfo when = new AISituationInfo(originalVirtual, firstTarget, secondTarget, AIOperationType.PLAY);
            AttachTagAndStyleWhenPlayCard(when, field, playPtn, isReal, ref information);
        }
        /// <summary>
        /// Builds attack-time attach info for the attacker only. It returns null when either card
        /// has no virtual counterpart or the attacker provides no receiver info.
        /// </summary>
        public static AIAttachTagExecutingInformation GetWhenAttackAttachTagExecutingInfo(
            BattleCardBase attacker,
            BattleCardBase attackTarget,
            AIVirtualField field)
        {
            AIVirtualCard attackerVirtual = field.SearchVirtualCard(attacker);
            AIVirtualCard targetVirtual = field.SearchVirtualCard(attackTarget);
            // Both sides must resolve. A missing target aborts the lookup even though only the
            // attacker's tags are queried.
            if (attackerVirtual == null || targetVirtual == null)
            {
                return null;
            }
            // The attack target fills the first-target slot and the second slot is null. The
            // ATTACK type set here is what AttachTagWhenAttack checks before doing anything.
            AISituationInfo when = new AISituationInfo(attackerVirtual, targetVirtual, null, AIOperationType.ATTACK);
            return AttachTagWhenAttack(when, field);
        }
        /// <summary>
        /// Returns the last-word tags of the destroyed card combined with break tags from every
        /// class and in-play card, or null when none apply or the card cannot be resolved.
        /// </summary>
        public static AIAttachTagExecutingInformation GetWhenDestroyAttachTagExecutingInfo(
            BattleCardBase destroyCard,
            AIVirtualField field)
        {
            AIVirtualCard destroyVirtual = field.SearchVirtualCard(destroyCard);
            if (destroyVirtual == null)
            {
                return null;
            }
            return AttachTagWhenDestroyCard(destroyVirtual, field);
        }
        /// <summary>
        /// Evolution counterpart of OnSetCardSuccess. It uses the same two-target selection and
        /// threshold rule, but it returns the result instead of writing through a ref parameter,
        /// and only the evolver's own tags are consulted.
        /// </summary>
        public static AIAttachTagExecutingInformation GetWhenEvoAttachTagExecutingInfo(
            BattleCardBase originalEvolver,
            IEnumerable<BattleCardBase> selectedTargets,
            AIVirtualField field)
        {
            AIVirtualCard originalVirtual = field.SearchVirtualCard(originalEvolver);
            if (originalVirtual == null)
            {
                return null;
            }
            AIVirtualCard firstTarget = null;
            AIVirtualCard secondTarget = null;
            // Same rule as at play time: at most two targets, and any selected card at or above
            // CHOICE_CARD_INDEX_THRESHOLD leaves its slot null.
            if (selectedTargets.IsNotNullOrEmpty())
            {
                if (selectedTargets.First().Index < EnemyAI_Skill.CHOICE_CARD_INDEX_THRESHOLD)
                {
                    firstTarget = field.SearchVirtualCard(selectedTargets.First());
                }
                BattleCardBase _secondTarget = selectedTargets.ElementAtOrDefault(1);
                if (_secondTarget != null && _secondTarget.Index < EnemyAI_Skill.CHOICE_CARD_INDEX_THRESHOLD)
                {
                    secondTarget = field.SearchVirtualCard(_secondTarget);
                }
            }
            AISituationInfo when = new AISituationInfo(originalVirtual, firstTarget, secondTarget, AIOperationType.EVOLVE);
            return AttachTagWhenEvolution(when, field);
        }
        /// <summary>
        /// Collects summon-triggered attach tags from SummonTagHolders for an already virtual
        /// summoned card. summonedCardInplayIndex is the summoned card's position in
        /// BothClassAndInplayCards, and it limits which in-play holders may react.
        /// </summary>
        public static AIAttachTagExecutingInformation GetSummonAttachTagExecutingInfo(
            AIVirtualCard summonedCard,
            AIVirtualField field,
            List<int> playPtn,
            int summonedCardInplayIndex,
            AISituationInfo situation)
        {
            // A null or empty holder list short-circuits to null before any dictionary is built.
            List<AIVirtualCard> summonTagHolders = field.CardListSet.SummonTagHolders;
            if (summonTagHolders == null || summonTagHolders.Count <= 0)
            {
                return null;
            }
            Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>> providerAndAttachTagList = new Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>>();
            for (int i = 0; i < summonTagHolders.Count; i++)
            {
                AIVirtualCard summonTagHolderCard = summonTagHolders[i];
                List<AIVirtualCard> bothClassAndInPlaySet = field.CardListSet.BothClassAndInplayCards;
                // A holder is considered if it is not in BothClassAndInplayCards (for example, it
                // is elsewhere) or if it sits at or before the summoned card in that list.
                // Example: with the summoned card at index 2, holders at indices 0–2 react, a
                // holder at index 3 is skipped, and a holder absent from the list reacts.
                if (!bothClassAndInPlaySet.Contains(summonTagHolderCard) || bothClassAndInPlaySet.IndexOf(summonTagHolderCard) <= summonedCardInplayIndex)
                {
                    if (summonTagHolderCard.TagCollectionContainer.SummonTags.HasSummonAttachTag)
                    {
                        // A null list means this holder has nothing to attach for this summon, so
                        // it contributes no entry. Dictionary.Add throws on a repeated key, so
                        // each holder must appear only once in SummonTagHolders.
                        List<AIAttachTagReceiverInformation> summonerAttachTagReceiverInfoList = summonTagHolderCard.GetSummonAttachTagReceiverInfoList(summonedCard, playPtn, situation);
                        if (summonerAttachTagReceiverInfoList != null)
                        {
                            providerAndAttachTagList.Add(summonTagHolderCard, summonerAttachTagReceiverInfoList);
                        }
                    }
                }
            }
            // An empty map is reported as null rather than as an empty package, so callers only
            // need a null check.
            if (providerAndAttachTagList.Count <= 0)
            {
                return null;
            }
            return new AIAttachTagExecutingInformation(situation, providerAndAttachTagList);
        }
        /// <summary>
        /// Heal counterpart of the summon lookup, using the WhenHeal tag-holder list. Unlike
        /// summons, there is no position filter; every holder with a heal attach tag is asked.
        /// </summary>
        public static AIAttachTagExecutingInformation GetHealAttachTagExecutingInfo(
            AIVirtualCard healedCard,
            AIVirtualField field,
            List<int> playPtn,
            AISituationInfo situation)
        {
            // GetTagHolders picks the holder list by reference type. A null or empty list ends the
            // lookup with null.
            List<AIVirtualCard> healTagHolders = field.CardListSet.GetTagHolders(CardListsForReference.TagHolderReferenceType.WhenHeal);
            if (healTagHolders == null || healTagHolders.Count <= 0)
            {
                return null;
            }
            Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>> providerAndAttachTagList = new Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>>();
            for (int i = 0; i < healTagHolders.Count; i++)
            {
                AIVirtualCard summonTagHolderCard = healTagHolders[i];
                // Holders without HasHealAttachTag are skipped before their receiver list is
                // requested.
                if (summonTagHolderCard.TagCollectionContainer.HealTags.HasHealAttachTag)
                {
                    List<AIAttachTagReceiverInformation> summonerAttachTagReceiverInfoList = summonTagHolderCard.GetHealAttachTagReceiverInfoList(healedCard, playPtn, situation);
                    if (summonerAttachTagReceiverInfoList != null)
                    {
                        providerAndAttachTagList.Add(summonTagHolderCard, summonerAttachTagReceiverInfoList);
                    }
                }
            }
            if (providerAndAttachTagList.Count <= 0)
            {
                return null;
            }
            return new AIAttachTagExecutingInformation(situation, providerAndAttachTagList);
        }
        /// <summary>
        /// Necromance, resonance and self-turn-end lookups just forward to private builders. Those
        /// builders all pass a null situation, so trigger filtering is skipped for them when
        /// executed.
        /// </summary>
        public static AIAttachTagExecutingInformation GetNecromanceAttachTagExecutingInfo(AIVirtualField field)
        {
            return AttachTagWhenNecromance(field);
        }
        public static AIAttachTagExecutingInformation GetResonanceAttachTagExecutingInfo(AIVirtualField field, bool isAlly)
        {
            return AttachTagResonance(field, isAlly);
        }
        public static AIAttachTagExecutingInformation GetSelfTurnEndAttachTagExecutingInfo(AIVirtualField field, bool isAlly)
        {
            return AttachTagSelfTurnEnd(field, isAlly);
        }
        /// <summary>
        /// Style attachment runs before tag collection, and only when isReal is true. Simulated
        /// plays gather tags without applying the actor's AttachStyle effect.
        /// </summary>
        public static void AttachTagAndStyleWhenPlayCard(AISituationInfo play, AIVirtualField field, List<int> playPtn, bool isReal, ref AIAttachTagExecutingInformation information)
        {
            if (isReal)
            {
                AttachStyleWhenPlayCard(play, field, playPtn);
            }
            AttachTagWhenPlayCard(play, field, playPtn, ref information);
        }
        /// <summary>
        /// Applies the actor's own when-play AttachStyle tags immediately through the collection.
        /// It stops at the first missing piece: no container, no AttachStyle tag, or no when-play
        /// entry.
        /// </summary>
        private static void AttachStyleWhenPlayCard(AISituationInfo play, AIVirtualField field, List<int> playPtn)
        {
            AIVirtualCard providerCard = play.Actor;
            if (providerCard.TagCollectionContainer == null)
            {
                return;
            }
            if (!providerCard.TagCollectionContainer.HasTag(AIPlayTagType.AttachStyle))
            {
                return;
            }
            // The 'as' cast relies on AttachStyle tags always being stored as
            // AttachStyleTagCollection. Any other type would give null here and fail on the next
            // property access.
            AttachStyleTagCollection styleTagCollection = providerCard.TagCollectionContainer.GetTagCollection(AIPlayTagType.AttachStyle) as AttachStyleTagCollection;
            if (!styleTagCollection.HasWhenPlayTag)
            {
                return;
            }
            styleTagCollection.ExecuteAttachStyleWhenPlay(providerCard, field, playPtn, play);
        }
        /// <summary>
        /// Gathers when-play attach tags from the actor itself and then from every registered
        /// PlayAttachTagHolder on the field. information is replaced only when at least one
        /// provider returns a list.
        /// </summary>
        private static void AttachTagWhenPlayCard(AISituationInfo play, AIVirtualField field, List<int> playPtn, ref AIAttachTagExecutingInformation information)
        {
            AIVirtualCard selfCard = play.Actor;

            Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>> providerAndAttachTagList =
                new Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>>();

            // The actor is asked first, so it is the first key added. Because Dictionary.Add
            // throws on duplicates, the actor must not also appear in PlayAttachTagHolders with a
            // non-null list.
            List<AIAttachTagReceiverInformation> selfAttachTagReceiverInfoList = selfCard.GetPlayAttachTagReceiverInfoList(play, field, playPtn);
            if (selfAttachTagReceiverInfoList != null)
            {
                providerAndAttachTagList.Add(selfCard, selfAttachTagReceiverInfoList);
            }

            // HasPlayAttachTagHolders guards the loop so an absent holder list is never indexed.
            if (field.CardListSet.HasPlayAttachTagHolders)
            {
                for (int i = 0; i < field.CardListSet.PlayAttachTagHolders.Count; i++)
                {
                    AIVirtualCard holderCard = field.CardListSet.PlayAttachTagHolders[i];
                    List<AIAttachTagReceiverInformation> selfAttachTagReceiverInfoList2 = holderCard.GetPlayAttachTagReceiverInfoList(play, field, playPtn);
                    if (selfAttachTagReceiverInfoList2 != null)
                    {
                        providerAndAttachTagList.Add(holderCard, selfAttachTagReceiverInfoList2);
                    }
                }
            }
            // With no providers, the method returns without touching information, keeping whatever
            // the caller passed in.
            if (providerAndAttachTagList.Count <= 0)
            {
                return;
            }

            // The play situation travels with the package, so execution can use the actor as the
            // default trigger and resolve chosen targets.
            information = new AIAttachTagExecutingInformation(play, providerAndAttachTagList);
        }
        /// <summary>
        /// Only the attacking card's own attack attach tags are read; other cards on the field are
        /// not queried here.
        /// </summary>
        private static AIAttachTagExecutingInformation AttachTagWhenAttack(AISituationInfo attackSituation, AIVirtualField field)
        {
            // Rejects situations that are not ATTACK or have no actor. When called from
            // GetWhenAttackAttachTagExecutingInfo, both conditions already hold.
            if (attackSituation.ActionType != AIOperationType.ATTACK || attackSituation.Actor == null)
            {
                return null;
            }

            Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>> providerAndAttachTagList = new Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>>();

            AIVirtualCard attacker = attackSituation.Actor;
            List<AIAttachTagReceiverInformation> attackerAttachTagReceiverInfoList = attacker.GetAttackAttachTagReceiveInfoList(attackSituation, field);
            if (attackerAttachTagReceiverInfoList != null)
            {
                providerAndAttachTagList.Add(attacker, attackerAttachTagReceiverInfoList);
            }

            if (providerAndAttachTagList.Count <= 0)
            {
                return null;
            }

            return new AIAttachTagExecutingInformation(attackSituation, providerAndAttachTagList);
        }

        /// <summary>
        /// Combines the destroyed card's last-word attach list with break attach lists from all
        /// class and in-play cards. If the destroyed card is itself in that list and returns break
        /// info too, Add would throw on the duplicate key.
        /// </summary>
        private static AIAttachTagExecutingInformation AttachTagWhenDestroyCard(AIVirtualCard destroyCard, AIVirtualField field)
        {
            Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>> providerAndAttachTagList =
                new Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>>();

            // The destroyed card is added first as provider of its own last-word tags.
            List<AIAttachTagReceiverInformation> lastwordAttachTagReceiverInfoList = destroyCard.GetLastwordAttachTagReceiverInfoList(field);
            if (lastwordAttachTagReceiverInfoList != null)
            {
                providerAndAttachTagList.Add(destroyCard, lastwordAttachTagReceiverInfoList);
            }

            // Every class and in-play card is asked for break tags, so one destruction can trigger
            // several providers.
            List<AIVirtualCard> bothClassAndInPlayCards = field.CardListSet.BothClassAndInplayCards;
            foreach (AIVirtualCard card in bothClassAndInPlayCards)
            {
                List<AIAttachTagReceiverInformation> breakAttachTagReceiverInfoList = card.GetBreakAttachTagReceiverInfoList(field);
                if (breakAttachTagReceiverInfoList != null)
                {
                    providerAndAttachTagList.Add(card, breakAttachTagReceiverInfoList);
                }
            }
            if (providerAndAttachTagList.Count <= 0)
            {
                return null;
            }

            // The situation is null here, so execution falls back to a null trigger list and
            // trigger filters are not applied.
            return new AIAttachTagExecutingInformation(null, providerAndAttachTagList);
        }
        /// <summary>
        /// Evolution only consults the evolving card itself; no field-wide holder list is scanned,
        /// unlike play.
        /// </summary>
        private static AIAttachTagExecutingInformation AttachTagWhenEvolution(AISituationInfo evolution, AIVirtualField field)
        {
            AIVirtualCard selfCard = evolution.Actor;
            Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>> providerAndAttachTagList = 
                new Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>>();

            List<AIAttachTagReceiverInformation> selfAttachTagReceiverInfoList = selfCard.GetEvoAttachTagReceiverInfoList(field, evolution);
            if (selfAttachTagReceiverInfoList != null)
            {
                providerAndAttachTagList.Add(selfCard, selfAttachTagReceiverInfoList);
            }
            if (providerAndAttachTagList.Count <= 0)
            {
                return null;
            }

            return new AIAttachTagExecutingInformation(evolution, providerAndAttachTagList);
        }

        /// <summary>
        /// Scans WhenNecromanceTagHolders from both sides (no ally filter) and packages their
        /// necromance attach lists with a null situation.
        /// </summary>
        private static AIAttachTagExecutingInformation AttachTagWhenNecromance(AIVirtualField field)
        {
            Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>> providerAndAttachTagList =
                new Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>>();

            // Returns null early when no holder exists. The dictionary allocated above is simply
            // dropped in that case.
            if (!field.CardListSet.HasWhenNecromanceHolder)
            {
                return null;
            }
            List<AIVirtualCard> necromanceCards = field.CardListSet.WhenNecromanceTagHolders;
            for (int i = 0; i < necromanceCards.Count; i++)
            {
                AIVirtualCard card = necromanceCards[i];
                List<AIAttachTagReceiverInformation> necromanceAttachTagReceiverInfoList = card.GetNecromanceAttachTagReceiverInfoList(field);
                if (necromanceAttachTagReceiverInfoList != null)
                {
                    providerAndAttachTagList.Add(card, necromanceAttachTagReceiverInfoList);
                }
            }
            if (providerAndAttachTagList.Count <= 0)
            {
                return null;
            }

            return new AIAttachTagExecutingInformation(null, providerAndAttachTagList);
        }

        /// <summary>
        /// Like the necromance builder, but only holders whose IsAlly matches isAlly are asked, so
        /// each side's resonance is gathered separately.
        /// </summary>
        private static AIAttachTagExecutingInformation AttachTagResonance(AIVirtualField field, bool isAlly)
        {
            Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>> providerAndAttachTagList =
                new Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>>();

            if (!field.CardListSet.HasResonanceHolder)
            {
                return null;
            }
            List<AIVirtualCard> resonanceCards = field.CardListSet.ResonanceTagHolders;
            for (int i = 0; i < resonanceCards.Count; i++)
            {
                AIVirtualCard card = resonanceCards[i];
                // Cards of the other side are skipped. For isAlly = true, only ally resonance
                // holders contribute.
                if (card.IsAlly == isAlly)
                {
                    List<AIAttachTagReceiverInformation> resonanceAttachTagReceiverInfoList = card.GetResonanceAttachTagReceiverInfoList(field);
                    if (resonanceAttachTagReceiverInfoList != null)
                    {
                        providerAndAttachTagList.Add(card, resonanceAttachTagReceiverInfoList);
                    }
                }
            }
            if (providerAndAttachTagList.Count <= 0)
            {
                return null;
            }

            return new AIAttachTagExecutingInformation(null, providerAndAttachTagList);
        }

        /// <summary>
        /// Collects turn-end attach tags for one side only. Holders are filtered by IsAlly in the
        /// same way as resonance.
        /// </summary>
        private static AIAttachTagExecutingInformation AttachTagSelfTurnEnd(AIVirtualField field, bool isAlly)
        {
            Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>> providerAndAttachTagList =
                new Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>>();

            if (!field.CardListSet.HasSelfTurnEndHolder)
            {
                return null;
            }
            List<AIVirtualCard> selfTurnEndCards = field.CardListSet.SelfTurnEndTagHolders;
            for (int i = 0; i < selfTurnEndCards.Count; i++)
            {
                AIVirtualCard card = selfTurnEndCards[i];
                if (card.IsAlly == isAlly)
                {
                    List<AIAttachTagReceiverInformation> selfTurnEndAttachTagReceiverInfoList = card.GetSelfTurnEndAttachTagReceiverInfoList(field);
                    if (selfTurnEndAttachTagReceiverInfoList != null)
                    {
                        providerAndAttachTagList.Add(card, selfTurnEndAttachTagReceiverInfoList);
                    }
                }
            }
            if (providerAndAttachTagList.Count <= 0)
            {
                return null;
            }

            return new AIAttachTagExecutingInformation(null, providerAndAttachTagList);
        }
        
        
        /// <summary>
        /// Applies a prepared package. For every provider and every receiver info entry, it
        /// resolves triggers and receivers and attaches the tag. realDecidedTargets replaces the
        /// field-wide candidate search when given. attachedTagCollection and
        /// isApplyToBothCollectionAndCard decide where each tag is stored.
        /// </summary>
        public static void ExecuteAttachTagOnField(AIAttachTagExecutingInformation information,
                                                   AIVirtualField field,
                                                   AIAttachedTagCollection attachedTagCollection,
                                                   List<AIVirtualCard> realDecidedTargets = null,
                                                   List<AIVirtualCard> triggerList = null,
                                                   bool isApplyToBothCollectionAndCard = false)
        {
            AISituationInfo situation = information.Situation;
            // When no trigger list is given, the situation's actor becomes the only trigger.
            // Packages built with a null situation keep a null trigger list, so their trigger
            // filters are never checked.
            if (triggerList == null && situation != null)
            {
                triggerList = new List<AIVirtualCard> { situation.Actor };
            }
            foreach (KeyValuePair<AIVirtualCard, List<AIAttachTagReceiverInformation>> attachTagInfo in information.ProviderAndAttachTagList)
            {
                AIVirtualCard tagOwner = attachTagInfo.Key;
                List<AIAttachTagReceiverInformation> receiveInfoList = attachTagInfo.Value;
                for (int i = 0; i < receiveInfoList.Count; i++)
                {
                    // field.BestPlayPtn is passed as the play pattern for filtering, not any
                    // pattern used when the package was built.
                    ExecuteAttachTagFromReceiveInfo(receiveInfoList[i],
                                                    tagOwner,
                                                    field,
                                                    field.BestPlayPtn,
                                                    triggerList,
                                                    situation,
                                                    attachedTagCollection,
                                                    realDecidedTargets,
                                                    isApplyToBothCollectionAndCard);
                }
            }
        }
        /// <summary>
        /// Resolves one receiver info entry. It checks trigger filters first, then finds receivers
        /// either among realDecidedTargets or among all referable cards plus the enemy hand, and
        /// finally attaches according to SelectType.
        /// </summary>
        private static void ExecuteAttachTagFromReceiveInfo(AIAttachTagReceiverInformation info,
                                                           AIVirtualCard owner,
                                                           AIVirtualField field,
                                                           List<int> playPtn,
                                                           List<AIVirtualCard> triggerList,
                                                           AISituationInfo situation,
                                                           AIAttachedTagCollection attachedTagCollection,
                                                           List<AIVirtualCard> realDecidedTargets,
                                                           bool isApplyToBothCollectionAndCard)
        {
            bool isPerformedTag = true;
            List<AIVirtualCard> results;
            // Trigger filters are only checked when both a trigger list and filters exist. If
            // filtering yields null or nothing, the tag is not performed at all.
            if (triggerList != null && info.TriggerFilters != null)
            {
                List<AIVirtualCard> triggerResults = AIFilteringUtility.MultipleFiltering(triggerList,
                                                                                           info.TriggerFilters,
                                                                                           owner,
                                                                                           playPtn,
                                                                                           situation);
                if (triggerResults == null || triggerResults.Count <= 0)
                {
                    isPerformedTag = false;
                }
            }
            if (!isPerformedTag)
            {
                return;
            }
            
            // With realDecidedTargets, receivers must pass ReceiverFilters within that list.
            // Target-select types still go through the situation's chosen targets, checked against
            // the whole realDecidedTargets list. All other types attach to every filtered result,
            // ignoring random and select count.
            if (realDecidedTargets != null)
            {
                results = AIFilteringUtility.MultipleFiltering(realDecidedTargets, info.ReceiverFilters, owner, playPtn, situation);
                if (results == null || results.Count <= 0)
                {
                    return;
                }
                // For TARGET_SELECT and SECOND_TARGET_SELECT, the unfiltered realDecidedTargets
                // list is passed as candidates. The filter result only decides whether anything
                // happens at all.
                if (info.SelectType == AIScriptTokenArgType.TARGET_SELECT || info.SelectType == AIScriptTokenArgType.SECOND_TARGET_SELECT)
                {
                    AttachTagToTarget(situation, realDecidedTargets, owner, field, info.ReceiveTag, info.RemoveTiming, info.SelectType, attachedTagCollection, isApplyToBothCollectionAndCard);
                    return;
                }
                AttachTagToAll(results, owner, field, info.ReceiveTag, info.RemoveTiming, attachedTagCollection, isApplyToBothCollectionAndCard);
                return;
            }

            // Copies AllReferableCards into a new list before adding the enemy hand, so AddRange
            // extends the copy and not the field's own list.
            List<AIVirtualCard> allRefenableCards = new List<AIVirtualCard>(field.CardListSet.AllReferableCards);
            allRefenableCards.AddRange(field.EnemyHandCards);

            results = AIFilteringUtility.MultipleFiltering(allRefenableCards, info.ReceiverFilters, owner, playPtn, situation);
            if (results == null || results.Count <= 0)
            {
                return;
            }
            
            // SelectCount only matters to the random select types; all-select and target-select
            // ignore it.
            AttachTagAtSelectType(results,
                                  owner,
                                  field,
                                  situation,
                                  info.ReceiveTag,
                                  info.RemoveTiming,
                                  info.SelectType,
                                  isApplyToBothCollectionAndCard,
                                  info.SelectCount,
                                  attachedTagCollection);
        }
        /// <summary>
        /// Stores one attached tag and then registers remove-on-attach handling for the owner.
        /// Independent receivers get nothing and skip that registration as well.
        /// </summary>
        public static void AttachTagToCardOrAttachedTagCollection(AIVirtualCard tagOwner,
                                                                  AIVirtualCard receiver,
                                                                  AIVirtualField field,
                                                                  AIAttachedTagInformation info,
                                                                  AIAttachedTagCollection attachedTagCollection,
                                                                  bool isApplyToBothCollectionAndCard)
        {
            // IsIndependent receivers are skipped before any storage or removal registration.
            if (receiver.IsIndependent)
            {
                return;
            }
            // Routing: a null collection writes to the card only. A non-null collection writes to
            // the collection only, unless isApplyToBothCollectionAndCard is true, in which case it
            // writes to both.
            bool applyToCard = attachedTagCollection == null || isApplyToBothCollectionAndCard;
            bool applyToCollection = attachedTagCollection != null || isApplyToBothCollectionAndCard;
            if (applyToCard)
            {
                receiver.TagCollectionContainer.AttachTag(info, receiver);
            }
            if (applyToCollection)
            {
                attachedTagCollection.AddAttachedTagInformation(info);
            }
            // RegisterWhenAttachRemoveTag is called once per attached tag, with the owner, not the
            // receiver, and the AI's RemovedTagCollection.
            AIRemoveTagUtility.RegisterWhenAttachRemoveTag(field, tagOwner, field.AI.RemovedTagCollection);
        }
        /// <summary>
        /// Dispatches on select type. An unknown type falls through to default and attaches
        /// nothing. selectCount defaults to 1 and attachedTagCollection to null, which means
        /// card-only storage.
        /// </summary>
        public static void AttachTagAtSelectType(List<AIVirtualCard> targets,
                                                AIVirtualCard owner,
                                                AIVirtualField field,
                                                AISituationInfo situation,
                                                AIPlayTag tag,
                                                AIScriptTokenArgType removeTiming,
                                                AIScriptTokenArgType selectType,
                                                bool isApplyToBothCollectionAndCard,
                                                int selectCount = 1,
                                                AIAttachedTagCollection attachedTagCollection = null)
        {
            switch (selectType)
            {
                case AIScriptTokenArgType.ALL_SELECT:
                    AttachTagToAll(targets, owner, field, tag, removeTiming, attachedTagCollection, isApplyToBothCollectionAndCard);
                    break;
                case AIScriptTokenArgType.RANDOM_SELECT:
                    AttachTagToRandomTarget(targets, owner, field, tag, removeTiming, selectCount, attachedTagCollection, isApplyToBothCollectionAndCard);
                    break;
                case AIScriptTokenArgType.RANDOM_MULTI_SELECT:
                    AttachTagToRandomMultiTarget(targets, owner, field, tag, removeTiming, selectCount, attachedTagCollection, isApplyToBothCollectionAndCard);
                    break;
                case AIScriptTokenArgType.TARGET_SELECT:
                case AIScriptTokenArgType.SECOND_TARGET_SELECT:
                    AttachTagToTarget(situation, targets, owner, field, tag, removeTiming, selectType, attachedTagCollection, isApplyToBothCollectionAndCard);
                    break;
                // Any select type outside the four handled cases is ignored without error.
                default:
                    break;
            }
        }
        /// <summary>
        /// Builds a fresh AIAttachedTagInformation for each target, so every receiver gets its own
        /// record with the same tag, remove timing and owner. An empty list attaches nothing.
        /// </summary>
        public static void AttachTagToAll(List<AIVirtualCard> targets,
                                         AIVirtualCard owner,
                                         AIVirtualField field,
                                         AIPlayTag tag,
                                         AIScriptTokenArgType removeTiming,
                                         AIAttachedTagCollection attachedTagCollection,
                                         bool isApplyToBothCollectionAndCard = false)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                AIVirtualCard target = targets[i];
                AIAttachedTagInformation info = new AIAttachedTagInformation(tag, removeTiming, owner, target);
                AttachTagToCardOrAttachedTagCollection(owner, target, field, info, attachedTagCollection, isApplyToBothCollectionAndCard);
            }
        }
        /// <summary>
        /// Attaches to targets[0] selectCount times, so the order of the incoming list decides the
        /// receiver. With selectCount 3, that one card receives three records. An empty or null
        /// list returns at once.
        /// </summary>
        public static void AttachTagToRandomTarget(List<AIVirtualCard> targets,
                                                  AIVirtualCard owner,
                                                  AIVirtualField field,
                                                  AIPlayTag tag,
                                                  AIScriptTokenArgType removeTiming,
                                                  int selectCount,
                                                  AIAttachedTagCollection attachedTagCollection,
                                                  bool isApplyToBothCollectionAndCard = false)
        {
            if (targets == null || targets.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < selectCount; i++)
            {
                // Index 0 is read on every pass, so repeated iterations target the same card.
                AIVirtualCard target = targets[0];
                AIAttachedTagInformation info = new AIAttachedTagInformation(tag, removeTiming, owner, target);
                AttachTagToCardOrAttachedTagCollection(owner, target, field, info, attachedTagCollection, isApplyToBothCollectionAndCard);
            }
        }
        /// <summary>
        /// Attaches to the first selectCount cards in list order, capped at the list length.
        /// </summary>
        public static void AttachTagToRandomMultiTarget(List<AIVirtualCard> targets,
                                                       AIVirtualCard owner,
                                                       AIVirtualField field,
                                                       AIPlayTag tag,
                                                       AIScriptTokenArgType removeTiming,
                                                       int selectCount,
                                                       AIAttachedTagCollection attachedTagCollection,
                                                       bool isApplyToBothCollectionAndCard = false)
        {
            if (targets == null || targets.Count <= 0)
            {
                return;
            }

            // Clamps the count to the list size. For example, selectCount 5 with 3 candidates
            // gives 3, so indexing never runs past the end.
            int selectedCount = selectCount > targets.Count ? targets.Count
                                                            : selectCount;
            for (int i = 0; i < selectedCount; i++)
            {
                // Each iteration uses the next candidate, so every attachment lands on a distinct
                // card.
                AIVirtualCard target = targets[i];
                AIAttachedTagInformation info = new AIAttachedTagInformation(tag, removeTiming, owner, target);
                AttachTagToCardOrAttachedTagCollection(owner, target, field, info, attachedTagCollection, isApplyToBothCollectionAndCard);
            }
        }
        /// <summary>
        /// Attaches to the situation's first or second chosen targets, but only to those also
        /// present among the candidates. whichTarget picks the slot. A missing situation target or
        /// an empty one ends the call with no attachment.
        /// </summary>
        public static void AttachTagToTarget(AISituationInfo situation,
                                            List<AIVirtualCard> candidates,
                                            AIVirtualCard owner,
                                            AIVirtualField field,
                                            AIPlayTag tag,
                                            AIScriptTokenArgType removeTiming,
                                            AIScriptTokenArgType whichTarget,
                                            AIAttachedTagCollection attachedTagCollection,
                                            bool isApplyToBothCollectionAndCard = false)
        {
            // ターゲットの取得とチェック
            AISelectedTargetInfo target = situation.GetSituationTarget(whichTarget);
            if (target == null || !target.HasTarget)
            {
                return;
            }
            // Each chosen target is tested separately, so a slot holding several cards can yield
            // several attachments.
            List<AIVirtualCard> targets = target.Targets;

            for (int i = 0; i < targets.Count; i++)
            {
                AIVirtualCard card = targets[i];
                // When a collection is supplied, a match by IsSameCard is enough. Otherwise the
                // card must be in the candidates list by Contains equality. Example: a candidate
                // list of field copies matches chosen targets through IsSameCard only when
                // attachedTagCollection is non-null.
                if ((attachedTagCollection != null && candidates.Any(c => c.IsSameCard(card)))
                    || candidates.Contains(card))
                {
                    AIAttachedTagInformation info = new AIAttachedTagInformation(tag, removeTiming, owner, card);
                    AttachTagToCardOrAttachedTagCollection(owner, card, field, info, attachedTagCollection, isApplyToBothCollectionAndCard);
                }
            }
        }
        /// <summary>
        /// Removes temporary tags from the owner's own attached collection. Only WHEN_TURNEND is
        /// acted on; any other timing leaves the tags in place.
        /// </summary>
        public static void RemoveTemporarilyAttachedTag(AIVirtualCard owner, AIScriptTokenArgType timing, AIVirtualField field)
        {
            // 除去対象のタグがなければ終了
            AIAttachedTagCollection attachedTagCollection = owner.TagCollectionContainer.AttachedTags;
            // A card with no AttachedTags collection has nothing to remove.
            if (attachedTagCollection == null)
            {
                return;
            }
            // ターンの終了時
            if (timing == AIScriptTokenArgType.WHEN_TURNEND)
            {
                attachedTagCollection.RemoveAttachTagAtTurnEnd(owner, field);
            }
        }
        /// <summary>
        /// Rebuilds the play tags a battle card has gained from other cards. Tags from each
        /// attaching owner are repeated once per attached copy, and last-word tags come from
        /// rob-skill buffs. It returns null when nothing is found or when the attached-skill
        /// bookkeeping is inconsistent.
        /// </summary>
        public static List<AIPlayTag> GetAttachTagsOrNull(AIVirtualCard card, EnemyAI enemyAI)
        {
            List<AIPlayTag> attachTags = null;
            BattleCardBase battleCard = card.BaseCard;
            // The pattern match both checks the type and binds the info, so a card whose
            // AttachedSkillsInfo is not AttachedSkillInformation skips straight to the buff scan.
            if (battleCard.SkillApplyInformation.AttachedSkillsInfo is AttachedSkillInformation respectedAttachSkillInfo)
            {
                // OwnerCardIdList, OwnerCardNameList and CreatorSkillIndexList are read in
                // parallel by index. A length mismatch aborts with null instead of risking
                // misaligned reads.
                if (respectedAttachSkillInfo.OwnerCardIdList.Count != respectedAttachSkillInfo.OwnerCardNameList.Count
                    || respectedAttachSkillInfo.OwnerCardIdList.Count != respectedAttachSkillInfo.CreatorSkillIndexList.Count)
                {
                    return null;
                }

                if (respectedAttachSkillInfo.AttachedSkills.IsNotNullOrEmpty())
                {
                    List<string> nameList = new List<string>();
                    List<int> idList = new List<int>();
                    List<List<int>> skillIndexListList = new List<List<int>>();
                    List<int> skillCountList = new List<int>();

                    // Groups entries by owner name. For each group it keeps the first id seen, the
                    // distinct skill indices, and the total entry count, in parallel lists indexed
                    // the same way as nameList.
                    for (int i = 0; i < respectedAttachSkillInfo.OwnerCardNameList.Count; i++)
                    {
                        SkillBase skill = respectedAttachSkillInfo.CreatorSkillList[i];
                        // An entry is skipped when the creating skill's owner card and the owner
                        // of that skill's attached skill both have the name checked here. Such
                        // entries add nothing to the counts.
                        bool isAttachSkillReciprocalAttach = skill.SkillPrm.ownerCard.GetName() == "e0" &&
                                                             skill.GetAttachSkill != null &&
                                                             skill.GetAttachSkill.SkillPrm.ownerCard.GetName() == "e0";
                        if (isAttachSkillReciprocalAttach)
                        {
                            continue;
                        }

                        string ownerName = respectedAttachSkillInfo.OwnerCardNameList[i];
                        int ownerId = respectedAttachSkillInfo.OwnerCardIdList[i];
                        int skillIndex = respectedAttachSkillInfo.CreatorSkillIndexList[i];

                        // A repeated owner name adds its skill index only if it is new, but always
                        // increments the count. For example, indices 0,1,0,1 give a distinct list
                        // of [0,1] and a count of 4.
                        var index = nameList.IndexOf(ownerName);
                        if (index >= 0)
                        {
                            if (!skillIndexListList[index].Contains(skillIndex))
                            {
                                skillIndexListList[index].Add(skillIndex);
                            }
                            skillCountList[index]++;
                        }
                        else
                        {
                            List<int> list = new List<int>
                            {
                                skillIndex
                            };
                            nameList.Add(ownerName);
                            idList.Add(ownerId);
                            skillIndexListList.Add(list);
                            skillCountList.Add(1);
                        }
                    }

                    // The ally flag comes from the owner name's first character being 'p'. It is
                    // then compared with whether this AI's ally battle player is the player, so
                    // that the tag lookup searches the right side.
                    for (int i = 0; i < nameList.Count; i++)
                    {
                        bool isAlly = nameList[i].First() == 'p';
                        bool isAllyTag = isAlly == enemyAI.CurrentVirtualField.AllyBattlePlayer.IsPlayer;
                        int id = idList[i];

                        // The count must be a whole multiple of the distinct index count, and at
                        // least that large. Counts 4 with 2 indices pass. Counts 3 with 2 indices
                        // fail, and then the whole method returns null, discarding tags gathered
                        // for earlier owners.
                        if (skillCountList[i] < skillIndexListList[i].Count
                            || skillCountList[i] % skillIndexListList[i].Count != 0)
                        {
                            return null;
                        }
                        // Copies per owner equals count divided by distinct indices. With 4
                        // entries over 2 indices, the owner's attach tags are appended twice.
                        int skillCopyCount = skillCountList[i] / skillIndexListList[i].Count;
                        List<AIPlayTag> tags = GetAttachTags(enemyAI, id, isAllyTag);
                        if (tags != null)
                        {
                            if (attachTags == null)
                            {
                                attachTags = new List<AIPlayTag>();
                            }
                            for (int s = 0; s < skillCopyCount; s++)
                            {
                                attachTags.AddRange(tags);
                            }
                        }
                    }
                }
            }
            // Independently of attached skills, each buff carrying a previous owner id and coming
            // from Skill_rob_skill contributes the last-word tags of the card data for
            // BaseCardIDFrom.
            for (int i = 0; i < battleCard.BuffInfoList.Count; i++)
            {
                BuffInfo buffInfo = battleCard.BuffInfoList[i];
                if (buffInfo.PreviousOwnerId >= 0 && buffInfo.SkillFrom is Skill_rob_skill)
                {
                    // The side for this card-data lookup is taken from the battle card itself via
                    // IsAllyCard, not from any owner name.
                    var respectedCardData = enemyAI.ParamQuery.SearchAICardData(buffInfo.BaseCardIDFrom, enemyAI.IsAllyCard(battleCard));
                    if (respectedCardData != null && respectedCardData.TagList != null)
                    {
                        for (int s = 0; s < respectedCardData.TagList.Count; s++)
                        {
                            if (respectedCardData.TagList[s].IsLastwordTag())
                            {
                                if (attachTags == null)
                                {
                                    attachTags = new List<AIPlayTag>();
                                }
                                attachTags.Add(respectedCardData.TagList[s]);
                            }
                        }
                    }
                }
            }
            return attachTags;
        }
        /// <summary>
        /// Resolves the tags an owner attaches to others by unwrapping each AttachTag-type tag's
        /// ArgumentExpressions into its inner tag. Owner id 0 reads the side's class card; any
        /// other id reads card data by base id. The result is null when nothing applies.
        /// </summary>
        public static List<AIPlayTag> GetAttachTags(EnemyAI enemyAI, int ownerID, bool isOwnerAlly)
        {
            List<AIPlayTag> attachTags = null;
            AICardData cardData = null;
            // An ownerID of 0 is handled as the class card of the chosen side rather than as a
            // card-data lookup.
            if (ownerID != 0)
            {
                cardData = enemyAI.ParamQuery.SearchAICardData(EnemyAI.GetBaseId(ownerID), isOwnerAlly);                  // ownerIDをそのまま掲出するのとは違い、basicIDを取得

                // ownerのタグのアタッチスキル型のタグをリストにまとめる
                if (cardData != null)
                {
                    if (cardData.TagList.Any(tag => tag.Type == AIPlayTagType.AttachTag))
                    {
                        attachTags = new List<AIPlayTag>();
                        for (int s = 0; s < cardData.TagList.Count; s++)
                        {
                            AIPlayTag _tag = cardData.TagList[s];
                            if (_tag.Type == AIPlayTagType.AttachTag)
                            {
                                // The cast assumes every AttachTag-type tag carries an AIAttachTag
                                // as its arguments. The inner Tag, not the wrapper, is what gets
                                // attached.
                                AIPlayTag respectedTag = ((AIAttachTag)_tag.ArgumentExpressions).Tag;  // ownerのタグのアタッチスキル型のタグ
                                attachTags.Add(respectedTag);
                            }

                        }
                    }
                }
            }
            else
            {
                // Unlike the card-data branch, a non-null AttachedTags list returns an empty list
                // instead of null even when it holds no AttachTag entries.
                AIVirtualCard classCard = isOwnerAlly ? enemyAI.CurrentVirtualField.AllyClass : enemyAI.CurrentVirtualField.EnemyClass;
                if (classCard.AttachedTags != null)
                {
                    attachTags = new List<AIPlayTag>();
                    for (int s = 0; s < classCard.AttachedTags.Count; s++)
                    {
                        AIPlayTag _tag = classCard.AttachedTags[s];
                        if (_tag.Type == AIPlayTagType.AttachTag)
                        {
                            AIPlayTag respectedTag = ((AIAttachTag)_tag.ArgumentExpressions).Tag;  // ownerのタグのアタッチスキル型のタグ
                            attachTags.Add(respectedTag);
                        }
                    }
                }
            }
            return attachTags;
        }
        /// <summary>
        /// Counts how many attached skills from a given owner sit on the cards that pass the
        /// filters. Filtering runs over the tag owner's own field's class and in-play cards. It
        /// returns 0 when filtering yields nothing.
        /// </summary>
        public static int GetSkillCountFromID(List<AIScriptTokenBase> filters, int skillOwnerId, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
        {
            // 対象を取得
            List<AIVirtualCard> targets = AIFilteringUtility.MultipleFiltering(tagOwner.SelfField.CardListSet.BothClassAndInplayCards,
                                                                               filters,
                                                                               tagOwner,
                                                                               playPtn,
                                                                               situation);
            // 絞り込めなかった場合は0を返す
            if (targets == null || targets.Count <= 0)
            {
                return 0;
            }

            // Sums per-card counts. For example, two matching cards carrying the owner's skill
            // once and twice give 3.
            int result = 0;
            for (int i = 0; i < targets.Count; i++)
            {
                result += GetAttachedSkillCount(targets[i].BaseCard, skillOwnerId);
            }
            return result;
        }
        /// <summary>
        /// 渡されたバトルカードにくっついているスキルからID
        /// </summary>
        public static int GetAttachedSkillCount(BattleCardBase targetCard, int skillOwnerId)
        {
            // Counts entries in the card's OwnerCardIdList whose base id equals skillOwnerId, so
            // skillOwnerId must already be a base id. Several entries from the same owner each add
            // one.
            int result = 0;
            var attachedSkillId = targetCard.SkillApplyInformation.AttachedSkillsInfo.OwnerCardIdList;
            for (int i = 0; i < attachedSkillId.Count; i++)
            {
                // GetBaseId normalizes each stored owner id before comparison, so different ids
                // sharing a base id all count toward the same owner.
                if (EnemyAI.GetBaseId(attachedSkillId[i]) == skillOwnerId)
                {
                    result++;
                }
            }
            return result;
        }
    }
}
