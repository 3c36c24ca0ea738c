/*
 * Sorts a card's AI play tags into TagCollection objects, one per collection class, using a static
 * table that maps each tag type to the class that handles it. Types missing from the table fall
 * into a plain TagCollection. AddTag creates a collection on first use through Activator and
 * stores the tag. When the card is on a field, AddTag also runs the collection's add hook and
 * registers the card with the field's tag holders. Find, GetTagCollection and HasTag all route a
 * tag type through the same table, so readers and writers agree on where a tag lives. Tags given
 * by other cards go through AddTag as well and are also recorded in AttachedTags.
 */
using System;
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// All the tags of one card, sorted into the collections that read them. Several tag types can
	/// share one collection.
	/// </summary>
	public class AITagCollectionContainer
	{
		/// <summary>
		/// Built once for the class. Each tag type maps to exactly one collection class, while one
		/// class can serve many types, such as the nine ActivateCount types.
		/// </summary>
		private static readonly Dictionary<AIPlayTagType, Type> _collectionTypes = CreateCollectionTypes();

		/// <summary>
		/// Keyed by collection class, not by tag type. For example, a SurvivedBuff tag and a
		/// SurvivedDamage tag share one SurvivedTagCollection instance.
		/// </summary>
		private readonly Dictionary<Type, TagCollection> _collections = new Dictionary<Type, TagCollection>();

		/// <summary>
		/// The tags other cards gave this card.
		/// </summary>
		public AIAttachedTagCollection AttachedTags { get; private set; }

		/// <summary>
		/// These properties return null both when no such collection exists and when it exists but
		/// holds no tag.
		/// </summary>
		public HealTagCollection HealTags { get { return Find<HealTagCollection>(); } }

		public ActivateCountTagCollection ActivateCountTags { get { return Find<ActivateCountTagCollection>(); } }

		public RemoveTagTagCollection RemoveTags { get { return Find<RemoveTagTagCollection>(); } }

		public RemoveBarrierTagCollection RemoveBarrierTags { get { return Find<RemoveBarrierTagCollection>(); } }

		public SummonTagCollection SummonTags { get { return Find<SummonTagCollection>(); } }

		public CountdownShieldTagCollection CountdownShieldTags { get { return Find<CountdownShieldTagCollection>(); } }

		public SurvivedTagCollection SurvivedTags { get { return Find<SurvivedTagCollection>(); } }

		public TurnEndTagCollection TurnEndTags { get { return Find<TurnEndTagCollection>(); } }

		public AITagCollectionContainer()
		{
		}

		/// <summary>
		/// Each collection is replaced by its Clone() result rather than shared with the original,
		/// and AttachedTags is cloned the same way.
		/// </summary>
		public AITagCollectionContainer(AITagCollectionContainer original, AIVirtualCard owner)
		{
			if (original == null)
			{
				return;
			}
			foreach (var pair in original._collections)
			{
				_collections[pair.Key] = pair.Value.Clone();
			}
			if (original.AttachedTags != null)
			{
				AttachedTags = original.AttachedTags.Clone();
			}
		}

		private static Dictionary<AIPlayTagType, Type> CreateCollectionTypes()
		{
			var table = new Dictionary<AIPlayTagType, Type>();
			// Maps every listed tag type to the given class. A later call naming the same tag
			// would overwrite the earlier mapping.
			Action<Type, AIPlayTagType[]> add = (type, tags) =>
			{
				foreach (var tag in tags)
				{
					table[tag] = type;
				}
			};
			add(typeof(ActivateCountTagCollection), new[] { AIPlayTagType.PlayActivateCount, AIPlayTagType.AttackActivateCount, AIPlayTagType.ClashActivateCount, AIPlayTagType.BreakActivateCount, AIPlayTagType.BanishActivateCount, AIPlayTagType.SurvivedActivateCount, AIPlayTagType.BuffActivateCounnt, AIPlayTagType.TurnEndActivateCount, AIPlayTagType.HealActivateCount });
			add(typeof(AllyClashDamageTagCollection), new[] { AIPlayTagType.AllyClashDamage });
			add(typeof(AttachStyleTagCollection), new[] { AIPlayTagType.AttachStyle });
			add(typeof(AttackableClassTagCollection), new[] { AIPlayTagType.AttackableClass });
			add(typeof(BuffTriggerTagCollection), new[] { AIPlayTagType.BuffDamage, AIPlayTagType.BuffRecoverPP, AIPlayTagType.BuffRush, AIPlayTagType.BuffBarrier, AIPlayTagType.BuffHeal, AIPlayTagType.BuffBuff, AIPlayTagType.BuffDestroy });
			add(typeof(BurialSelectTagCollection), new[] { AIPlayTagType.BurialSelect, AIPlayTagType.EvoBurialSelect });
			add(typeof(CantAttackTagCollection), new[] { AIPlayTagType.CantAttack });
			add(typeof(CantBeAttackedTagCollection), new[] { AIPlayTagType.CantBeAttacked });
			add(typeof(ChoiceTagCollection), new[] { AIPlayTagType.EvoChoice });
			add(typeof(ClashBonusTagCollection), new[] { AIPlayTagType.ClashBonus });
			add(typeof(ClashTagCollection), new[] { AIPlayTagType.ClashBarrier, AIPlayTagType.ClashBuff, AIPlayTagType.ClashDamage, AIPlayTagType.ClashDestroy, AIPlayTagType.ClashHeal, AIPlayTagType.ClashRemoveSkill, AIPlayTagType.ClashSkill });
			add(typeof(CondChoiceTagCollection), new[] { AIPlayTagType.CondChoice });
			add(typeof(CostBonusTagCollection), new[] { AIPlayTagType.CostBonus });
			add(typeof(CountdownShieldTagCollection), new[] { AIPlayTagType.CountdownShield });
			add(typeof(DamageEvoTagCollection), new[] { AIPlayTagType.DamageEvo });
			add(typeof(DiscardedBonusTagCollection), new[] { AIPlayTagType.DiscardedBonus });
			add(typeof(FanfareTokenTagCollection), new[] { AIPlayTagType.FanfareToken });
			add(typeof(ForceAttackUnitTagCollection), new[] { AIPlayTagType.ForceAttackUnit });
			add(typeof(ForceBerserkTagCollection), new[] { AIPlayTagType.ForceBerserk });
			add(typeof(FusionTagCollection), new[] { AIPlayTagType.Fusion, AIPlayTagType.FusionBonus });
			add(typeof(GiveQuickTagCollection), new[] { AIPlayTagType.GiveQuick });
			add(typeof(GiveSkillTagCollection), new[] { AIPlayTagType.GiveSkill });
			add(typeof(GiveTagTagCollection), new[] { AIPlayTagType.GiveTag });
			add(typeof(HandBonusTagCollection), new[] { AIPlayTagType.HandBonus });
			add(typeof(HandPlusTagCollection), new[] { AIPlayTagType.HandPlus });
			add(typeof(HealTagCollection), new[] { AIPlayTagType.HealAttachTag, AIPlayTagType.HealDamage, AIPlayTagType.HealBuff, AIPlayTagType.HealToken, AIPlayTagType.HealHeal });
			add(typeof(IgnoreBreakTagCollection), new[] { AIPlayTagType.IgnoreBreak });
			add(typeof(IgnoreFanfareBonusTagCollection), new[] { AIPlayTagType.IgnoreFanfareBonus });
			add(typeof(IgnoreTargetTagCollection), new[] { AIPlayTagType.IgnoreTarget });
			add(typeof(LeaveBonusTagCollection), new[] { AIPlayTagType.LeaveBonus });
			add(typeof(PlayDiscardTagCollection), new[] { AIPlayTagType.PlayDiscard });
			add(typeof(PlayPlusTagCollection), new[] { AIPlayTagType.PlayPlus });
			add(typeof(PlayPtnBonusTagCollection), new[] { AIPlayTagType.PlayptnBonus });
			add(typeof(PlayReanimateTagCollection), new[] { AIPlayTagType.PlayReanimate });
			add(typeof(PlayRecoverPpTagCollection), new[] { AIPlayTagType.PlayRecoverPP });
			add(typeof(PlaySkipTagCollection), new[] { AIPlayTagType.PlaySkip, AIPlayTagType.PlaySkipWithEvo });
			add(typeof(PlayTokenTagCollection), new[] { AIPlayTagType.PlayToken });
			add(typeof(PlayoutTargetTagCollection), new[] { AIPlayTagType.PlayoutTarget });
			add(typeof(PlayptnBaseStatsRateTagCollection), new[] { AIPlayTagType.PlayptnBaseStatsRate });
			add(typeof(PriorityTagCollection), new[] { AIPlayTagType.Priority });
			add(typeof(RallyCountPlusTagCollection), new[] { AIPlayTagType.RallyCountPlus });
			add(typeof(ReanimateBonusTagCollection), new[] { AIPlayTagType.ReanimateBonus });
			add(typeof(ReanimateEvoTagCollection), new[] { AIPlayTagType.ReanimateEvo });
			add(typeof(ReincarnationSimulationTagCollection), new[] { AIPlayTagType.ReincarnationSimulation });
			add(typeof(RemoveAllGuardTagCollection), new[] { AIPlayTagType.RemoveAllGuard });
			add(typeof(RemoveBarrierTagCollection), new[] { AIPlayTagType.RemoveBarrier });
			add(typeof(RemoveSkillTagCollection), new[] { AIPlayTagType.RemoveSkill });
			add(typeof(RemoveTagTagCollection), new[] { AIPlayTagType.RemoveTag });
			add(typeof(ResonanceTagCollection), new[] { AIPlayTagType.ResonanceAttachTag, AIPlayTagType.ResonanceDamage });
			add(typeof(SetAITribeTagCollection), new[] { AIPlayTagType.SetAITribe });
			add(typeof(SortBySimulationTagCollection), new[] { AIPlayTagType.SortBySimulation });
			add(typeof(SummonTagCollection), new[] { AIPlayTagType.SummonBuff, AIPlayTagType.SummonEvo, AIPlayTagType.SummonRush, AIPlayTagType.SummonDamage, AIPlayTagType.SummonSkill, AIPlayTagType.SummonGiveTribe, AIPlayTagType.SummonBanish, AIPlayTagType.SummonRecoverPp, AIPlayTagType.SummonHeal, AIPlayTagType.SummonAttachTag });
			add(typeof(SurvivedBonusTagCollection), new[] { AIPlayTagType.SurvivedBonus });
			add(typeof(SurvivedTagCollection), new[] { AIPlayTagType.SurvivedBuff, AIPlayTagType.SurvivedDamage, AIPlayTagType.SurvivedToken, AIPlayTagType.SurvivedSetMaxLife, AIPlayTagType.SurvivedHeal, AIPlayTagType.SurvivedCantUnderAttack });
			add(typeof(TargetTagCollection), new[] { AIPlayTagType.Target });
			add(typeof(TokenProcessTagCollection), new[] { AIPlayTagType.ActivateTokenEvolution, AIPlayTagType.RemoveTokenSkill, AIPlayTagType.SetTokenLifeToOne });
			add(typeof(TurnEndTagCollection), new[] { AIPlayTagType.TurnEndDestroy, AIPlayTagType.TurnEndBanish, AIPlayTagType.TurnEndDamage, AIPlayTagType.TurnEndHeal, AIPlayTagType.TurnEndSetMaxLife, AIPlayTagType.TurnEndDiscard, AIPlayTagType.TurnEndBuff, AIPlayTagType.TurnEndSubtractCountdown, AIPlayTagType.TurnEndToken, AIPlayTagType.TurnEndBounce, AIPlayTagType.TurnEndBarrier, AIPlayTagType.TurnEndMetamorphose });
			add(typeof(WhenNecromanceTagCollection), new[] { AIPlayTagType.NecromanceAttachTag, AIPlayTagType.Necromance });
			return table;
		}

		private static Type GetCollectionType(AIPlayTagType tagType)
		{
			Type type;
			// Every type missing from the table resolves to the base TagCollection class. All such
			// tags therefore end up in one collection keyed by typeof(TagCollection).
			return _collectionTypes.TryGetValue(tagType, out type) ? type : typeof(TagCollection);
		}

		private T Find<T>() where T : TagCollection
		{
			TagCollection collection;
			// A collection that exists but has lost all its tags counts as absent.
			return _collections.TryGetValue(typeof(T), out collection) && collection.HasTag ? (T)collection : null;
		}

		/// <summary>
		/// Reads the card's tags from the AI data.
		/// </summary>
		public virtual void InitTags(AIVirtualCard card, AIParamQuery query)
		{
			// A null query or a card with no tags leaves the container unchanged. Each tag goes
			// through AddTag so that the field hooks run for it.
			List<AIPlayTag> tags = query == null ? null : query.GetCardTags(card);
			if (tags == null)
			{
				return;
			}
			for (int i = 0; i < tags.Count; i++)
			{
				AddTag(tags[i], card);
			}
		}

		/// <summary>
		/// Whether the tag type matters for this container's card.
		/// </summary>
		protected virtual bool IsAcceptedTag(AIPlayTagType type)
		{
			// Every type is accepted here. An override can reject types before any collection is
			// created for them.
			return true;
		}

		public void AddTag(AIPlayTag tag, AIVirtualCard card)
		{
			if (tag == null || !IsAcceptedTag(tag.Type))
			{
				return;
			}
			TagCollection collection = GetOrCreate(tag.Type);
			collection.AddTag(tag);
			// For a card on no field, the add hook and tag-holder registration are skipped. The
			// tag is still stored and readable, but the field is not told that the card holds it.
			if (card != null && card.SelfField != null)
			{
				collection.ExecuteWhenAddTag(card, card.SelfField, tag);
				card.SelfField.CardListSet.AddCardToTagHolder(card, tag);
			}
		}

		/// <summary>
		/// Takes a tag another card gives this one, remembering it as given.
		/// </summary>
		public void AttachTag(AIAttachedTagInformation info, AIVirtualCard receiver)
		{
			if (info == null || info.Tag == null)
			{
				return;
			}
			// AddTag runs first and may reject the tag through IsAcceptedTag. The information is
			// recorded in AttachedTags either way.
			AddTag(info.Tag, receiver);
			if (AttachedTags == null)
			{
				// Created on first use, so AttachedTags stays null for a card that never received
				// a tag.
				AttachedTags = new AIAttachedTagCollection();
			}
			AttachedTags.AddAttachedTagInformation(info);
		}

		private TagCollection GetOrCreate(AIPlayTagType tagType)
		{
			Type type = GetCollectionType(tagType);
			TagCollection collection;
			if (!_collections.TryGetValue(type, out collection))
			{
				// Activator needs each mapped class to have a public parameterless constructor.
				collection = (TagCollection)Activator.CreateInstance(type);
				_collections.Add(type, collection);
			}
			return collection;
		}

		public bool HasTag(AIPlayTagType tagType)
		{
			TagCollection collection;
			// Asks for the exact type because a shared collection holds several types. Example:
			// HasTag(SummonRush) is false for a card holding only SummonBuff, although
			// SummonTagCollection exists.
			return _collections.TryGetValue(GetCollectionType(tagType), out collection) && collection.HasTagOfType(tagType);
		}

		/// <summary>
		/// The collection that reads the tag type. With returnNullIfNotActive the card must hold
		/// such a tag, or null comes back; otherwise a card without one gets an empty collection.
		/// </summary>
		public TagCollection GetTagCollection(AIPlayTagType tagType, bool returnNullIfNotActive = false)
		{
			TagCollection collection;
			if (_collections.TryGetValue(GetCollectionType(tagType), out collection) && collection.HasTag)
			{
				return collection;
			}
			// The fresh collection is not stored, so any tag added to it is lost. It lets callers
			// iterate or call methods without a null check.
			return returnNullIfNotActive ? null : (TagCollection)Activator.CreateInstance(GetCollectionType(tagType));
		}

		/// <summary>
		/// Removes the tag; true when the card then holds no tag of its type.
		/// </summary>
		public bool RemoveTagAndCheckIsRemovedAllThisType(AIPlayTag tag)
		{
			if (tag == null)
			{
				return false;
			}
			TagCollection collection;
			// With no collection, nothing of this type remains, so the result is true.
			if (!_collections.TryGetValue(GetCollectionType(tag.Type), out collection))
			{
				return true;
			}
			// When the exact instance is not in the list, the first tag with the same type and the
			// same argument text is removed instead.
			if (!collection.RemoveTag(tag))
			{
				AIPlayTag same = collection.TagList.Find(t => t.Type == tag.Type && t.ArgumentExpressions.Text == tag.ArgumentExpressions.Text);
				if (same != null)
				{
					collection.RemoveTag(same);
				}
			}
			// Also true when the tag was never found, as long as no tag of its type remains.
			return !collection.HasTagOfType(tag.Type);
		}

		public bool HasPlaySkipTags()
		{
			// Both types map to PlaySkipTagCollection, so each one is checked by exact type.
			return HasTag(AIPlayTagType.PlaySkip) || HasTag(AIPlayTagType.PlaySkipWithEvo);
		}

		/// <summary>
		/// Whether tags change how much the card is worth while it is in hand.
		/// </summary>
		public bool HasHandEvaluationTags()
		{
			return HasTag(AIPlayTagType.HandBonus) || HasTag(AIPlayTagType.HandPlus);
		}

		/// <summary>
		/// Every tag the card holds.
		/// </summary>
		public List<AIPlayTag> GetAllTags()
		{
			var tags = new List<AIPlayTag>();
			foreach (var collection in _collections.Values)
			{
				// Tags are gathered collection by collection in the dictionary's enumeration
				// order.
				tags.AddRange(collection.TagList);
			}
			return tags;
		}

		/// <summary>
		/// Forgets every tag, as when a card loses all its abilities.
		/// </summary>
		public void ClearAll()
		{
			foreach (var collection in _collections.Values)
			{
				// Collections are cleared as well as dropped, so a reference obtained earlier
				// through GetTagCollection sees no tags afterwards.
				collection.Clear();
			}
			_collections.Clear();
		}
	}
}
