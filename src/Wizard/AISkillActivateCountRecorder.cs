/*
 * Counts how many times each activate-count tag on each card of a simulated field has fired, so AI
 * scripts can ask for summed counts or whether a per-turn cap has been reached.
 * UpdateFromVirtualField syncs the table of per-card collections to a field, and the summon and
 * leave methods adjust it as cards enter or leave during simulation. The Increment* methods bump
 * counters when events happen, and ResetOnTurnStart clears them by side. GetSkillActivateCount and
 * IsSkillOccurred filter owner cards through AIFilteringUtility and match counters by skill owner
 * id and skill index. Clone makes new collection and counter objects, so simulation branches can
 * change counts without affecting each other.
 */
using System.Collections.Generic;

namespace Wizard {
    public class AISkillActivateCountRecorder {

        /// <summary>
        /// One counter per activate-count tag. Hash identifies the tag within the owner's tag
        /// collection, and resyncing matches counters to tags by this hash, not by list position.
        /// </summary>
        class ActivateCounter {

            public AIPlayTag Tag {
                get; private set;
            }

            public int ActivateCount {
                get; private set;
            }

            /// <summary>
            /// Upper bound for ActivateCount. A value of -1 means there is no cap, which is the
            /// default when the tag's arguments are not AIActivateCountTagArgument.
            /// </summary>
            public int TurnMaxActivateCount {
                get; private set;
            }

            /// <summary>
            /// Read by ResetOnTurnStart to decide at which turn starts the count goes back to zero.
            /// NONE means the count is never reset.
            /// </summary>
            public AIScriptTokenArgType ResetSideType {
                get; private set;
            }

            public int SkillOwnerId {
                get; private set;
            }

            public int SkillIndex {
                get; private set;
            }

            public ulong Hash {
                get; private set;
            }

            public ActivateCounter( AIPlayTag tag, ulong hash ) {
                this.ActivateCount = 0;
                this.Tag = tag;
                this.Hash = hash;

                // Arguments of any other type, or null, leave the counter uncapped and never
                // reset, with skill owner id -1 and skill index 0. These are the same defaults
                // that CheckActivateCounterFilteringArgument writes before it parses.
                AIActivateCountTagArgument args = tag.ArgumentExpressions as AIActivateCountTagArgument;
                if ( args != null ) {
                    this.TurnMaxActivateCount = args.TurnMaxActivateCount;
                    this.ResetSideType = args.ResetSideType;
                    this.SkillOwnerId = args.SkillOwnerId;
                    this.SkillIndex = args.SkillIndex;
                } else {
                    this.TurnMaxActivateCount = -1;
                    this.ResetSideType = AIScriptTokenArgType.NONE;
                    this.SkillOwnerId = -1;
                    this.SkillIndex = 0;
                }
            }

            /// <summary>
            /// Copies every field, including the current count, so a cloned recorder starts from
            /// the same counts as the original.
            /// </summary>
            public ActivateCounter( ActivateCounter original ) {
                this.ActivateCount = original.ActivateCount;
                this.Tag = original.Tag;
                this.TurnMaxActivateCount = original.TurnMaxActivateCount;
                this.ResetSideType = original.ResetSideType;
                this.SkillOwnerId = original.SkillOwnerId;
                this.SkillIndex = original.SkillIndex;
                this.Hash = original.Hash;
            }

            /// <summary>
            /// Stops at the cap instead of passing it. With a cap of 2 the count goes 0, 1, 2 and
            /// then stays at 2 on later calls. An uncapped counter grows by one on every call.
            /// </summary>
            public void Increment() {
                if ( this.TurnMaxActivateCount != -1 &&
                     this.ActivateCount >= this.TurnMaxActivateCount )
                    return;
                ++this.ActivateCount;
            }

            public void Reset() {
                this.ActivateCount = 0;
            }

            /// <summary>
            /// An uncapped counter never counts as occurred. A capped one counts as occurred once
            /// its count reaches the cap.
            /// </summary>
            public bool IsOccurred() {
                if ( this.TurnMaxActivateCount == -1 )
                    return false;
                return this.ActivateCount >= this.TurnMaxActivateCount;
            }

            public void Validate( ActivateCounter counter ) {
            }
        }

        /// <summary>
        /// Holds all counters for one owner card. OwnerCard is matched to field cards through
        /// IsSameCard and FindSameCardFromList.
        /// </summary>
        class ActivateCounterCollection {
            public AIVirtualCard OwnerCard {
                get; private set;
            }

            public List<ActivateCounter> ActivateCounterList {
                get; private set;
            }

            public ActivateCounterCollection( AIVirtualCard owner ) {
                this.OwnerCard = owner;
                this.ActivateCounterList = new List<ActivateCounter>();
            }

            /// <summary>
            /// Builds a new list holding a copy of each counter, so incrementing counters in a
            /// clone leaves the original's counts unchanged.
            /// </summary>
            public ActivateCounterCollection( ActivateCounterCollection original ) {
                this.OwnerCard = original.OwnerCard;
                this.ActivateCounterList = new List<ActivateCounter>();
                for (int i = 0; i < original.ActivateCounterList.Count; ++i) {
                    this.ActivateCounterList.Add( new ActivateCounter( original.ActivateCounterList[i] ) );
                }
            }
            
            public void UpdateOwnerCard( AIVirtualCard newOwner ) {
                this.OwnerCard = newOwner;
            }

            /// <summary>
            /// Pairs counters by position, and only when both lists have the same length. When the
            /// lengths differ it returns without visiting any counter.
            /// </summary>
            public void Validate( ActivateCounterCollection collection ) {
                if ( this.ActivateCounterList.Count != collection.ActivateCounterList.Count )
                    return;

                for ( int i = 0; i < this.ActivateCounterList.Count; ++i ) {
                    this.ActivateCounterList[i].Validate( collection.ActivateCounterList[i] );
                }
            }
        }

        /// <summary>
        /// Holds one entry per registered owner card, in registration order. Every lookup is a
        /// linear scan using IsSameCard.
        /// </summary>
        private List<ActivateCounterCollection> _activateCounterTable = new List<ActivateCounterCollection>();

        public AISkillActivateCountRecorder() {
        }

        public AISkillActivateCountRecorder Clone() {
            AISkillActivateCountRecorder newObj = new AISkillActivateCountRecorder();

            if ( this._activateCounterTable.Count <= 0 )
                return newObj;

            for ( int i = 0; i < this._activateCounterTable.Count; ++i ) {
                newObj._activateCounterTable.Add( new ActivateCounterCollection( this._activateCounterTable[i] ) );
            }

            return newObj;
        }

        /// <summary>
        /// Pruning runs first. It drops collections whose card is no longer referable or has no
        /// tags, and drops counters whose tag hash has disappeared. After that, each referable card
        /// with tags either has its collection refreshed, keeping existing counts and adding
        /// counters for new tags, or gets a new collection with zero counts.
        /// </summary>
        public void UpdateFromVirtualField( AIVirtualField field ) {
            this.RemoveNoneExistsOnFileld( field );
            
            for ( int i = 0; i < field.CardListSet.AllReferableCards.Count; ++i ) {
                AIVirtualCard card = field.CardListSet.AllReferableCards[i];

                ActivateCountTagCollection tagCol = card.TagCollectionContainer.ActivateCountTags;
                if ( tagCol == null )
                    continue;

                ActivateCounterCollection collection = this.GetActivateCounterCollectionFromOwner( card );
                if ( collection != null ) {
                    // The owner is replaced by a new AIVirtualCard built from this field's card,
                    // so later reads of OwnerCard (IsAlly, IsInHand, SelfField) use the card as it
                    // is on this field.
                    collection.UpdateOwnerCard( new AIVirtualCard( card, card.SelfField ) );
                    this.UpdateRegistedActivateCounterCollection( collection, tagCol );
                } else {
                    this.RegistActivateCounterOneCard( card, tagCol );
                }
            }
        }

        /// <summary>
        /// Cards without activate-count tags are skipped. Otherwise a new collection with zero
        /// counts is appended, without first looking up an existing collection for the card.
        /// </summary>
        public void UpdateWhenSummonCardInSimulation( AIVirtualCard card ) {
            ActivateCountTagCollection tagCol = card.TagCollectionContainer.ActivateCountTags;
            if ( tagCol == null )
                return;

            this.RegistActivateCounterOneCard( card, tagCol );
        }

        /// <summary>
        /// Removes only the first collection whose owner IsSameCard the given card, and that card's
        /// counts are discarded with it.
        /// </summary>
        public void UpdateWhenLeaveCardInSimulation( AIVirtualCard card ) {
            ActivateCounterCollection collection = this.GetActivateCounterCollectionFromOwner( card );
            if ( collection != null ) {
                this._activateCounterTable.Remove( collection );
            }
        }

        /// <summary>
        /// Only adds counters; removing them is left to RemoveAllRemovedSkillCounter during
        /// pruning. For example, with counters hashed A and B and tags A, B and C, only C gets a
        /// new counter at zero, while A and B keep their counts.
        /// </summary>
        private void UpdateRegistedActivateCounterCollection( ActivateCounterCollection collection, ActivateCountTagCollection activateCountTags ) {

            List<int> newTagIndexList = null;

            for ( int i = 0; i < activateCountTags.TagList.Count; ++i ) {

                bool isNew = true;
                AIPlayTag tag = activateCountTags.TagList[i];

                for ( int c = 0; c < collection.ActivateCounterList.Count; ++c ) {
                    if ( collection.ActivateCounterList[c].Hash == activateCountTags.GetTagHash(i) ) {
                        isNew = false;
                        break;
                    }
                }

                // Because a tag skipped here is still unmatched on later calls, it gets its
                // counter on the first update after the owner has left the hand.
                if ( isNew ) {
                    // カウンタが手札で発動はありえないので無視する
                    if ( tag.Type == AIPlayTagType.TurnEndActivateCount ||
                         !collection.OwnerCard.IsInHand ) {
                        newTagIndexList = AIParamQuery.AddElementToList<int>( i, newTagIndexList, false );
                    }
                }
            }

            // New indices are collected first and added afterwards, so the hash scan above only
            // compares against counters that existed before this call.
            if ( newTagIndexList != null ) {
                for ( int i = 0; i < newTagIndexList.Count; ++i ) {
                    int tagIdx = newTagIndexList[i];
                    collection.ActivateCounterList.Add( new ActivateCounter( activateCountTags.TagList[tagIdx], activateCountTags.GetTagHash(tagIdx) ) );
                }
            }
        }

        /// <summary>
        /// Applies the same hand rule as UpdateRegistedActivateCounterCollection. The collection is
        /// added even if every tag was skipped, so later updates find it and go through
        /// UpdateRegistedActivateCounterCollection.
        /// </summary>
        private void RegistActivateCounterOneCard( AIVirtualCard owner, ActivateCountTagCollection activateCountTags ) {
            ActivateCounterCollection collection = new ActivateCounterCollection( new AIVirtualCard( owner, owner.SelfField ) );

            for ( int i = 0; i < activateCountTags.TagList.Count; ++i ) {
                // カウンタが手札で発動はありえないので無視する
                if ( activateCountTags.TagList[i].Type == AIPlayTagType.TurnEndActivateCount ||
                     !owner.IsInHand ) {
                    collection.ActivateCounterList.Add( new ActivateCounter( activateCountTags.TagList[i], activateCountTags.GetTagHash(i) ) );
                }
            }

            this._activateCounterTable.Add( collection );
        }

        /// <summary>
        /// A collection is removed when its owner is not among the field's referable cards, or is
        /// found but has no activate-count tags. Otherwise only its counters for tags that have
        /// gone away are dropped.
        /// </summary>
        private void RemoveNoneExistsOnFileld( AIVirtualField field ) {
            if ( this._activateCounterTable.Count <= 0 )
                return;

            List<ActivateCounterCollection> removeActivateCounterCollectionList = null;
            for ( int i = 0;i < this._activateCounterTable.Count; ++i ) {
                ActivateCounterCollection collection = this._activateCounterTable[i];

                AIVirtualCard sameCard = AIFieldDifferenceDetector.FindSameCardFromList( collection.OwnerCard, field.CardListSet.AllReferableCards );
                if ( sameCard != null ) {
                    if ( sameCard.TagCollectionContainer.ActivateCountTags == null ) {
                        removeActivateCounterCollectionList = AIParamQuery.AddElementToList<ActivateCounterCollection>( collection, removeActivateCounterCollectionList, false );
                    } else {
                        this.RemoveAllRemovedSkillCounter( collection, sameCard.TagCollectionContainer.ActivateCountTags );
                    }
                } else {
                    removeActivateCounterCollectionList = AIParamQuery.AddElementToList<ActivateCounterCollection>( collection, removeActivateCounterCollectionList, false );
                }
            }

            // Removals are gathered first and applied after the loop, so the index-based loop over
            // the table is not shifted while it runs.
            if ( removeActivateCounterCollectionList != null ) {
                for ( int i = 0; i < removeActivateCounterCollectionList.Count; ++i ) {
                    this._activateCounterTable.Remove( removeActivateCounterCollectionList[i] );
                }
            }
        }

        /// <summary>
        /// Keeps a counter only if its Hash is still registered in the card's current tag
        /// collection. Counters that are kept keep their counts.
        /// </summary>
        private void RemoveAllRemovedSkillCounter( ActivateCounterCollection collection, ActivateCountTagCollection activateCountTags ) {

            List<ActivateCounter> removeCounterList = null;

            for ( int i = 0; i < collection.ActivateCounterList.Count; ++i ) {
                ActivateCounter counter = collection.ActivateCounterList[i];
                if ( !activateCountTags.IsRegistedTagHash( counter.Hash ) ) {
                    removeCounterList = AIParamQuery.AddElementToList<ActivateCounter>( counter, removeCounterList, false );
                }
            }

            if ( removeCounterList != null ) {
                for ( int i = 0; i < removeCounterList.Count; ++i ) {
                    collection.ActivateCounterList.Remove( removeCounterList[i] );
                }
            }
        }

        /// <summary>
        /// Returns the first collection whose owner IsSameCard the card, or null when the table is
        /// empty or nothing matches.
        /// </summary>
        private ActivateCounterCollection GetActivateCounterCollectionFromOwner( AIVirtualCard card ) {
            if ( this._activateCounterTable.Count <= 0 )
                return null;

            for ( int i = 0; i < this._activateCounterTable.Count; ++i ) {
                if ( this._activateCounterTable[i].OwnerCard.IsSameCard( card ) )
                    return this._activateCounterTable[i];
            }

            return null;
        }

        /// <summary>
        /// Adds up ActivateCount over every counter with matching skill owner id and index, on
        /// every owner card that passes the filters, using tagOwner as the filtering reference. For
        /// example, two matching cards with counts 1 and 2 give 3. The result is 0 when nothing
        /// matches.
        /// </summary>
        public int GetSkillActivateCount( AIVirtualCard tagOwner, List<AIScriptTokenBase> filters, List<int> playPtn, AISituationInfo situation, int skillOwnerId, int skillIndex ) {
            int cnt = 0;

            // カードごとの総数で調べる
            for ( int i = 0; i < this._activateCounterTable.Count; ++i ) {
                ActivateCounterCollection collection = this._activateCounterTable[i];
                if ( AIFilteringUtility.CheckMatchTargetFiltering(collection.OwnerCard, null, filters, playPtn, tagOwner, situation ) ) {
                    List<ActivateCounter> counterList = collection.ActivateCounterList;
                    for ( int p = 0; p < counterList.Count; ++p ) {
                        ActivateCounter counter = counterList[p];

                        if ( counter.SkillOwnerId == skillOwnerId &&
                             counter.SkillIndex == skillIndex ) {
                            cnt += counter.ActivateCount;
                        }
                    }
                }
            }

            return cnt;
        }

        /// <summary>
        /// Returns true only when at least one counter matches and every matching counter has
        /// reached its cap. For example, caps of 2 with counts 2 and 1 give false. The first
        /// matching counter still below its cap, or an uncapped one, returns false at once, and no
        /// match at all also gives false.
        /// </summary>
        public bool IsSkillOccurred( AIVirtualCard tagOwner, List<AIScriptTokenBase> filters, List<int> playPtn, AISituationInfo situation, int skillOwnerId, int skillIndex ) {
            bool foundCounter = false;

            // カードごとの総数で調べる
            for ( int i = 0; i < this._activateCounterTable.Count; ++i ) {
                ActivateCounterCollection collection = this._activateCounterTable[i];
                if ( AIFilteringUtility.CheckMatchTargetFiltering( collection.OwnerCard, null, filters, playPtn, tagOwner, situation ) ) {
                    List<ActivateCounter> counterList = collection.ActivateCounterList;
                    for ( int p = 0; p < counterList.Count; ++p ) {
                        ActivateCounter counter = counterList[p];

                        if ( counter.SkillOwnerId == skillOwnerId &&
                             counter.SkillIndex == skillIndex ) {
                            if ( !counter.IsOccurred() )
                                return false;
                            foundCounter = true;
                        }
                    }
                }
            }

            return foundCounter;
        }

        /// <summary>
        /// Consumes argList in place and needs at least two tokens, because argList[0] on an empty
        /// list throws ArgumentOutOfRangeException. The first token must be numeric (skill index)
        /// and the second an ID token (skill owner id). The remaining tokens are reversed and
        /// returned as filters, which is the caller's own list object.
        /// </summary>
        public bool CheckActivateCounterFilteringArgument( List<AIScriptTokenBase> argList, out List<AIScriptTokenBase> filters, out int skillOwnerId, out int skillIndex ) {
            filters = null;
            skillOwnerId = -1;
            skillIndex = 0;

            // 1個目はSkillIndex
            AIScriptNumericToken skillIndexToken = argList[0] as AIScriptNumericToken;
            if ( skillIndexToken == null )
                return false;
            skillIndex = (int)skillIndexToken.Value;
            argList.RemoveAt( 0 );

            // 2個目はSkillOwnerId
            AIScriptIDToken idToken = argList[0] as AIScriptIDToken;
            // On this failure skillIndex has already been set and the first token already removed
            // from argList.
            if ( idToken == null )
                return false;
            skillOwnerId = idToken.ID;
            argList.RemoveAt( 0 );

            argList.Reverse();
            filters = argList;
            return true;
        }

        /// <summary>
        /// This is the path for turn-end counters. It uses the owner's own field and BestPlayPtn
        /// with a null situation, and it checks no trigger card filter, unlike
        /// IncrementActivateCountCollectionWithFiltering.
        /// </summary>
        private void Increment( ActivateCounterCollection collection, AIPlayTagType activateCountType ) {
            AIVirtualField field = collection.OwnerCard.SelfField;

            for ( int i = 0; i < collection.ActivateCounterList.Count; ++i ) {
                ActivateCounter counter = collection.ActivateCounterList[i];
                if ( counter.Tag.Type != activateCountType )
                    continue;
                if ( !counter.Tag.CheckCondition( collection.OwnerCard, field.BestPlayPtn, field, null ) )
                    continue;
                counter.Increment();
            }
        }

        /// <summary>
        /// A null trigger increments nothing. Otherwise every collection in the table is checked
        /// against the same trigger.
        /// </summary>
        private void IncrementWithFiltering( AIVirtualCard triggerCard, List<int> playPtn, AISituationInfo situationInfo, AIPlayTagType activateType ) {
            if ( triggerCard == null )
                return;

            for ( int i = 0; i < this._activateCounterTable.Count; ++i ) {
                ActivateCounterCollection collection = this._activateCounterTable[i];
                this.IncrementActivateCountCollectionWithFiltering( collection, triggerCard, playPtn, situationInfo, activateType );
            }
        }

        /// <summary>
        /// The field and BestPlayPtn used here come from the trigger card, not the owner. A counter
        /// increments, within its cap, only when its arguments are
        /// AIFilteringActivateCountArgument, its tag type matches, its condition holds for the
        /// owner, and the trigger passes its filters with the owner as reference.
        /// </summary>
        private void IncrementActivateCountCollectionWithFiltering( ActivateCounterCollection collection, AIVirtualCard triggerCard, List<int> playPtn, AISituationInfo situation, AIPlayTagType activateType ) {
            AIVirtualField field = triggerCard.SelfField;

            for ( int i = 0; i < collection.ActivateCounterList.Count; ++i ) {
                ActivateCounter counter = collection.ActivateCounterList[i];
                AIFilteringActivateCountArgument args = counter.Tag.ArgumentExpressions as AIFilteringActivateCountArgument;

                if ( args == null )
                    continue;

                if ( counter.Tag.Type != activateType )
                    continue;

                if ( !counter.Tag.CheckCondition( collection.OwnerCard, field.BestPlayPtn, field, situation ) )
                    continue;

                if ( !AIFilteringUtility.CheckMatchTargetFiltering( triggerCard, null, args.Filters, playPtn, collection.OwnerCard, situation ) )
                    continue;
                counter.Increment();
            }
        }

        public void IncrementPlay( AIVirtualCard playedCard, List<int> playPtn ) {
            this.IncrementWithFiltering( playedCard, playPtn, null, AIPlayTagType.PlayActivateCount );
        }

        /// <summary>
        /// Only card actions count. The actor is the trigger, and the actor's field supplies the
        /// play pattern.
        /// </summary>
        public void IncrementAttack( AISituationInfo situation ) {
            if ( situation.ActionType != AIActionType.CARD )
                return;
            this.IncrementWithFiltering( situation.Actor, situation.Actor.SelfField.BestPlayPtn, situation, AIPlayTagType.AttackActivateCount );
        }

        /// <summary>
        /// Only card actions count. The clash card is the trigger, and its own field supplies the
        /// play pattern.
        /// </summary>
        public void IncrementClash( AIVirtualCard clashCard, AISituationInfo situation ) {
            if ( situation.ActionType != AIActionType.CARD )
                return;
            this.IncrementWithFiltering( clashCard, clashCard.SelfField.BestPlayPtn, situation, AIPlayTagType.ClashActivateCount );
        }

        /// <summary>
        /// Like the following event wrappers, this only picks the tag type. A null situation is
        /// passed through unchanged to CheckCondition and to filtering.
        /// </summary>
        public void IncrementBreak( AIVirtualCard triggerCard, List<int> playPtn, AISituationInfo situationInfo = null ) {
            this.IncrementWithFiltering( triggerCard, playPtn, situationInfo, AIPlayTagType.BreakActivateCount );
        }

        public void IncrementBanish( AIVirtualCard triggerCard, List<int> playPtn, AISituationInfo situationInfo = null ) {
            this.IncrementWithFiltering( triggerCard, playPtn, situationInfo, AIPlayTagType.BanishActivateCount );
        }

        public void IncrementSurvived( AIVirtualCard triggerCard, List<int> playPtn, AISituationInfo situation = null ) {
            this.IncrementWithFiltering( triggerCard, playPtn, situation, AIPlayTagType.SurvivedActivateCount );
        }

        public void IncrementBuff( AIVirtualCard triggerCard, List<int> playPtn, AISituationInfo situation = null ) {
            this.IncrementWithFiltering( triggerCard, playPtn, situation, AIPlayTagType.BuffActivateCounnt );
        }

        public void IncrementHeal( AIVirtualCard triggerCard, List<int> playPtn, AISituationInfo situation = null ) {
            this.IncrementWithFiltering( triggerCard, playPtn, situation, AIPlayTagType.HealActivateCount );
        }

        /// <summary>
        /// Runs turn-end counters on every card of the given side that passes its tag condition.
        /// </summary>
        public void IncrementAllTurnEnd( bool isAlly ) {
            for ( int i = 0; i < this._activateCounterTable.Count; ++i ) {
                if ( this._activateCounterTable[i].OwnerCard.IsAlly == isAlly )
                    this.Increment( this._activateCounterTable[i], AIPlayTagType.TurnEndActivateCount );
            }
        }

        /// <summary>
        /// Limited to collections whose owner is the given card and belongs to the side whose turn
        /// is ending.
        /// </summary>
        public void IncrementTurnEnd( AIVirtualCard ownerCard, bool isAllyTurn ) {
            for ( int i = 0; i < this._activateCounterTable.Count; ++i ) {
                if ( this._activateCounterTable[i].OwnerCard.IsSameCard( ownerCard ) &&
                     this._activateCounterTable[i].OwnerCard.IsAlly == isAllyTurn ) {
                    this.Increment( this._activateCounterTable[i], AIPlayTagType.TurnEndActivateCount );
                }
            }
        }

        /// <summary>
        /// serOwnerAlly is true when the owner is on the side whose turn is starting. BOTH resets
        /// at every turn start, ALLY at the owner's own turn, and OPPONENT at the other side's
        /// turn. For example, an ally owner at the start of the opponent's turn has serOwnerAlly
        /// false, so only BOTH and OPPONENT counters reset.
        /// </summary>
        public void ResetOnTurnStart( bool isAllyTurn ) {
            for ( int i = 0; i < this._activateCounterTable.Count; ++i ) {

                ActivateCounterCollection collection = this._activateCounterTable[i];
                bool serOwnerAlly = ( collection.OwnerCard.IsAlly == isAllyTurn );

                for ( int t = 0; t < collection.ActivateCounterList.Count; ++t ) {

                    ActivateCounter counter = collection.ActivateCounterList[t];

                    if ( counter.ResetSideType == AIScriptTokenArgType.NONE )
                        continue;
                    
                    if ( counter.ResetSideType == AIScriptTokenArgType.BOTH ) {
                        counter.Reset();
                        continue;
                    }

                    if ( serOwnerAlly && counter.ResetSideType == AIScriptTokenArgType.ALLY ) {
                        counter.Reset();
                        continue;
                    }

                    if ( !serOwnerAlly && counter.ResetSideType == AIScriptTokenArgType.OPPONENT ) {
                        counter.Reset();
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Pairs collections by table position, and only when both tables have the same number of
        /// collections. Otherwise it returns without visiting any collection.
        /// </summary>
        public void Validate( AISkillActivateCountRecorder activateCountRecorder ) {
            if ( this._activateCounterTable.Count != activateCountRecorder._activateCounterTable.Count )
                return;

            for ( int i = 0; i < this._activateCounterTable.Count; ++i ) {
                this._activateCounterTable[i].Validate( activateCountRecorder._activateCounterTable[i] );
            }
        }
    }
}
