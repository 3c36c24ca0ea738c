/*
 * Holds survival-triggered tags for a card and applies them. AddTag keeps every tag in the base
 * list and files buff, damage and token tags into typed sublists, which the Have properties,
 * GetSurvivedBuffValue and GetSurvivedTokenIds read. ApplyAllSurvivedSkills runs the tags in
 * rounds. Each round executes every condition-passing tag, records a survived activation for each
 * survivor if anything ran, then counts down the survivors' DamagedIncrement, repeating while any
 * survivor still has some left. Set-max-life and damage tags can run every round; the other types
 * run only while the owner's own DamagedIncrement is positive.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class SurvivedTagCollection : TagCollection
    {
        /// <summary>
        /// Set-max-life, heal and cant-under-attack are managed here but have no sublist; they live
        /// only in the base list.
        /// </summary>
        private readonly AIPlayTagType[] _managedTagTypes = new[]
        {
            AIPlayTagType.SurvivedBuff, AIPlayTagType.SurvivedDamage, AIPlayTagType.SurvivedToken, AIPlayTagType.SurvivedSetMaxLife
            , AIPlayTagType.SurvivedHeal, AIPlayTagType.SurvivedCantUnderAttack
        };
        protected override AIPlayTagType[] MANAGED_TAG_TYPES => _managedTagTypes;

        /// <summary>
        /// Each typed sublist is null until a tag of its type is added.
        /// </summary>
        public List<AIPlayTag> SurvivedDamageTags { get; private set; }
        
        public List<AIPlayTag> SurvivedBuffTags { get; private set; }
        
        public List<AIPlayTag> SurvivedTokenTags { get; private set; }
        
        public bool HaveSurvivedDamages
        {
            get { return SurvivedDamageTags != null && SurvivedDamageTags.Count > 0; }
        }
        
        public bool HaveSurvivedBuffs
        {
            get { return SurvivedBuffTags != null && SurvivedBuffTags.Count > 0; }
        }
        
        public bool HaveSurvivedTokens
        {
            get { return SurvivedTokenTags != null && SurvivedTokenTags.Count > 0; }
        }
        
        public SurvivedTagCollection() : base()
        {
            SurvivedDamageTags = null;
            SurvivedBuffTags = null;
            SurvivedTokenTags = null;
        }
        
        private SurvivedTagCollection(SurvivedTagCollection param) : base(param)
        {
            // A non-empty sublist becomes a new list holding the same tag objects, while an empty
            // or missing one stays null in the clone.
            if (param != null)
            {
                if (param.HaveSurvivedBuffs)
                {
                    SurvivedBuffTags = new List<AIPlayTag>(param.SurvivedBuffTags);
                }
                
                if (param.HaveSurvivedDamages)
                {
                    SurvivedDamageTags = new List<AIPlayTag>(param.SurvivedDamageTags);
                }
                
                if (param.HaveSurvivedTokens)
                {
                    SurvivedTokenTags = new List<AIPlayTag>(param.SurvivedTokenTags);
                }
            }
        }
        
        public override TagCollection Clone()
        {
            return new SurvivedTagCollection(this);
        }

        public override void AddTag(AIPlayTag tag)
        {
            base.AddTag(tag);
            // Other managed types fall through the switch and get no sublist.
            switch (tag.Type)
            {
                case AIPlayTagType.SurvivedBuff:
                    if (SurvivedBuffTags == null)
                    {
                        SurvivedBuffTags = new List<AIPlayTag>();
                    }
                    SurvivedBuffTags.Add(tag);
                    break;
                case AIPlayTagType.SurvivedDamage:
                    if (SurvivedDamageTags == null)
                    {
                        SurvivedDamageTags = new List<AIPlayTag>();
                    }
                    SurvivedDamageTags.Add(tag);
                    break;
                case AIPlayTagType.SurvivedToken:
                    if (SurvivedTokenTags == null)
                    {
                        SurvivedTokenTags = new List<AIPlayTag>();
                    }
                    SurvivedTokenTags.Add(tag);
                    break;
            }
        }
        
        public override void Clear()
        {
            base.Clear();
            
            // Unlike the other collections, the sublists are emptied but kept allocated; the Have
            // properties still read false afterwards.
            if (HaveSurvivedBuffs)
            {
                SurvivedBuffTags.Clear();
            }
            
            if (HaveSurvivedDamages)
            {
                SurvivedDamageTags.Clear();
            }
            
            if (HaveSurvivedTokens)
            {
                SurvivedTokenTags.Clear();
            }
        }
        
        public void ApplyAllSurvivedSkills(AIVirtualCard tagOwner, AIVirtualField field, List<AIVirtualCard> survivors, List<int> playPtn = null, AISituationInfo situation = null)
        {
            // tagOwner and survivors must be non-null. A dead owner or no tags means nothing runs
            // and no counters change.
            if (tagOwner.IsDead || !HasTag)
            {
                return;
            }
            
            do
            {
                // Set when any tag runs in this round; it drives the activation recording below.
                bool executed = false;
                
                for (int i = 0; i < TagList.Count; i++)
                {
                    AIPlayTag tag = TagList[i];
                    if (!tag.CheckCondition(tagOwner, playPtn, field, situation))
                    {
                        continue;
                    }
                    
                    if (tag.Type == AIPlayTagType.SurvivedSetMaxLife)
                    {
                        (tag.ArgumentExpressions as AISurvivedSetMaxLife).CheckTriggerCardAndExecute(survivors, tagOwner, field, playPtn, situation);
                    }
                    else if (tag.Type == AIPlayTagType.SurvivedDamage)
                    {
                        (tag.ArgumentExpressions as AISurvivedDamage).Execute(tagOwner, field, playPtn, survivors, situation, true);
                    }
                    else
                    {
                        // This gate reads the owner's counter, but the loop below only counts down
                        // survivors. The owner's counter drops only if the owner is in survivors.
                        if (tagOwner.DamagedIncrement <= 0)
                        {
                            continue;
                        }
                        
                        // Trigger-and-target filter tags get both classes and all in-play cards as
                        // candidates; any other argument runs through the plain Execute.
                        if (tag.ArgumentExpressions is AITriggerAndTargetFiltersTagBase)
                        {
                            (tag.ArgumentExpressions as AITriggerAndTargetFiltersTagBase).Execute(
                                tagOwner, field, playPtn, field.CardListSet.BothClassAndInplayCards, situation, true);
                        }
                        else
                        {
                            tag.ArgumentExpressions.Execute(tagOwner, field, playPtn, situation);
                        }
                    }
                    // A tag skipped for a non-positive increment doesn't reach this line, but a
                    // passing set-max-life or damage tag always does.
                    executed = true;
                }
                
                if (executed)
                {
                    // Records one survived activation per survivor for each round in which
                    // something ran, against the field's best play pattern.
                    for (int i = 0; i < survivors.Count; i++)
                    {
                        field.SkillActivateCountRecorder.IncrementSurvived(survivors[i], field.BestPlayPtn, null);
                    }
                }
                
                // Example: survivors with increments 3 and 1 become 2 and 0 (max 2), then 1 and 0,
                // then 0 and 0, and the loop ends after three rounds. Because the max starts at
                // -1, an empty survivors list ends after one round.
                int maxDamagedIncrement = -1;
                for (int i = 0; i < survivors.Count; i++)
                {
                    AIVirtualCard card = survivors[i];
                    if (card.DamagedIncrement > 0)
                    {
                        card.DamagedIncrement--;
                    }
                    
                    if (card.DamagedIncrement > maxDamagedIncrement)
                    {
                        maxDamagedIncrement = card.DamagedIncrement;
                    }
                }
                
                if (maxDamagedIncrement <= 0)
                {
                    break;
                }
            } while (true);
        }
        
        public void GetSurvivedBuffValue(AIVirtualCard tagOwner, List<int> playPtn, out int atkBuff, out int lifeBuff)
        {
            atkBuff = 0;
            lifeBuff = 0;
            // Sums the attack and life of every buff tag without any condition check; both outputs
            // stay 0 when there are no buff tags or the owner is dead.
            if (!HaveSurvivedBuffs || tagOwner.IsDead)
            {
                return;
            }
            
            for (int i = 0; i < SurvivedBuffTags.Count; i++)
            {
                AISurvivedBuff surviedBuffTag = SurvivedBuffTags[i].ArgumentExpressions as AISurvivedBuff;
                if (surviedBuffTag != null)
                {
                    atkBuff += surviedBuffTag.GetAttackBuff(tagOwner, playPtn);
                    lifeBuff += surviedBuffTag.GetLifeBuff(tagOwner, playPtn);
                }
            }
        }
        
        /// <summary>
        /// 残存時に出すトークンのIDリストを返す
        /// </summary>
        /// <param name="tagOwner">タグの持ち主</param>
        /// <param name="playPtn">プレイ位置</param>
        public List<int> GetSurvivedTokenIds(AIVirtualCard tagOwner, List<int> playPtn)
        {
            // Returns null when there are no token tags, the owner is dead or no tag yields ids.
            // Ids from all tags are concatenated in tag order, with duplicates kept.
            if (!HaveSurvivedTokens || tagOwner.IsDead)
            {
                return null;
            }
            
            List<int> idsList = null;
            for (int i = 0; i < SurvivedTokenTags.Count; i++)
            {
                AICommonTokenArgument targetTokenTag = SurvivedTokenTags[i].ArgumentExpressions as AICommonTokenArgument;
                if (targetTokenTag != null)
                {
                    List<int> tempList = targetTokenTag.GetTokenIds(tagOwner, playPtn, null);
                    if (tempList != null && tempList.Count > 0)
                    {
                        if (idsList == null)
                        {
                            idsList = new List<int>();
                        }
                        idsList.AddRange(tempList);
                    }
                }
            }
            
            return idsList;
        }
    }
}
