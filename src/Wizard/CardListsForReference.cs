using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The lists of a virtual field's cards the simulation reads again and again: the leaders and
	/// cards in play in the orders used, the cards that hold certain tags, and the cards that left
	/// play. They are made again after every change of the field.
	/// </summary>
	public class CardListsForReference
	{
		public enum TagHolderReferenceType
		{
			Summon,
			PlayAttach,
			Remove,
			WhenNecromance,
			SelfTurnEnd,
			Resonance,
			AttackableClass,
			ForceBerserk,
			ForceAttackUnit,
			WhenHeal,
			RallyCountPlus,
		}

		private static readonly Dictionary<TagHolderReferenceType, AIPlayTagType[]> _holderTagTypes = new Dictionary<TagHolderReferenceType, AIPlayTagType[]>
		{
			{ TagHolderReferenceType.Summon, new[] { AIPlayTagType.SummonAttachTag } },
			{ TagHolderReferenceType.PlayAttach, new[] { AIPlayTagType.PlayAttachTag } },
			{ TagHolderReferenceType.Remove, new[] { AIPlayTagType.RemoveTag } },
			{ TagHolderReferenceType.WhenNecromance, new[] { AIPlayTagType.NecromanceAttachTag } },
			{ TagHolderReferenceType.SelfTurnEnd, new[] { AIPlayTagType.TurnEndAttachTag } },
			{ TagHolderReferenceType.Resonance, new[] { AIPlayTagType.ResonanceAttachTag, AIPlayTagType.ResonanceDamage } },
			{ TagHolderReferenceType.AttackableClass, new[] { AIPlayTagType.AttackableClass } },
			{ TagHolderReferenceType.ForceBerserk, new[] { AIPlayTagType.ForceBerserk } },
			{ TagHolderReferenceType.ForceAttackUnit, new[] { AIPlayTagType.ForceAttackUnit } },
			{ TagHolderReferenceType.WhenHeal, new[] { AIPlayTagType.HealAttachTag } },
			{ TagHolderReferenceType.RallyCountPlus, new[] { AIPlayTagType.RallyCountPlus } },
		};

		private readonly AIVirtualField _field;
		private bool _isDirty = true;

		private List<AIVirtualCard> _allyClassAndInplayCards = new List<AIVirtualCard>();
		private List<AIVirtualCard> _bothClassAndInplayCards = new List<AIVirtualCard>();
		private List<AIVirtualCard> _bothInplayCards = new List<AIVirtualCard>();
		private List<AIVirtualCard> _allReferableCards = new List<AIVirtualCard>();
		private Dictionary<TagHolderReferenceType, List<AIVirtualCard>> _holders = new Dictionary<TagHolderReferenceType, List<AIVirtualCard>>();

		public List<AIVirtualCard> AllyDestroyedCards { get; private set; }
		public List<AIVirtualCard> EnemyDestroyedCards { get; private set; }
		public List<AIVirtualCard> AllyBurialCards { get; private set; }
		public List<AIVirtualCard> EnemyBurialCards { get; private set; }

		public CardListsForReference(AIVirtualField field)
		{
			_field = field;
			AllyDestroyedCards = new List<AIVirtualCard>();
			EnemyDestroyedCards = new List<AIVirtualCard>();
			AllyBurialCards = new List<AIVirtualCard>();
			EnemyBurialCards = new List<AIVirtualCard>();
		}

		/// <summary>
		/// The lists that record what left play are carried over to the copy's own lists.
		/// </summary>
		public void CopyHistoryFrom(CardListsForReference original, AIVirtualField field)
		{
			AllyDestroyedCards = CopyCards(original.AllyDestroyedCards, field);
			EnemyDestroyedCards = CopyCards(original.EnemyDestroyedCards, field);
			AllyBurialCards = CopyCards(original.AllyBurialCards, field);
			EnemyBurialCards = CopyCards(original.EnemyBurialCards, field);
		}

		private static List<AIVirtualCard> CopyCards(List<AIVirtualCard> cards, AIVirtualField field)
		{
			var copy = new List<AIVirtualCard>(cards.Count);
			for (int i = 0; i < cards.Count; i++)
			{
				copy.Add(new AIVirtualCard(cards[i], field));
			}
			return copy;
		}

		public void MarkDirty()
		{
			_isDirty = true;
		}

		private void Refresh()
		{
			if (!_isDirty)
			{
				return;
			}
			_isDirty = false;
			// New lists each time, so a caller still walking the old ones is not disturbed.
			_allyClassAndInplayCards = new List<AIVirtualCard>();
			_bothClassAndInplayCards = new List<AIVirtualCard>();
			_bothInplayCards = new List<AIVirtualCard>();
			_allReferableCards = new List<AIVirtualCard>();
			_holders = new Dictionary<TagHolderReferenceType, List<AIVirtualCard>>();
			if (_field.AllyClass != null)
			{
				_allyClassAndInplayCards.Add(_field.AllyClass);
				_bothClassAndInplayCards.Add(_field.AllyClass);
			}
			if (_field.EnemyClass != null)
			{
				_bothClassAndInplayCards.Add(_field.EnemyClass);
			}
			_allyClassAndInplayCards.AddRange(_field.AllyInplayCards);
			_bothClassAndInplayCards.AddRange(_field.AllyInplayCards);
			_bothClassAndInplayCards.AddRange(_field.EnemyInplayCards);
			_bothInplayCards.AddRange(_field.AllyInplayCards);
			_bothInplayCards.AddRange(_field.EnemyInplayCards);
			_allReferableCards.AddRange(_bothClassAndInplayCards);
			_allReferableCards.AddRange(_field.AllyHandCards);
			foreach (var pair in _holderTagTypes)
			{
				List<AIVirtualCard> holders = null;
				for (int i = 0; i < _allReferableCards.Count; i++)
				{
					AIVirtualCard card = _allReferableCards[i];
					for (int j = 0; j < pair.Value.Length; j++)
					{
						if (card.TagCollectionContainer.HasTag(pair.Value[j]))
						{
							holders = AIParamQuery.AddElementToList(card, holders, false);
							break;
						}
					}
				}
				if (holders != null)
				{
					_holders.Add(pair.Key, holders);
				}
			}
		}

		public List<AIVirtualCard> AllyClassAndInplayCards { get { Refresh(); return _allyClassAndInplayCards; } }
		/// <summary>The ally leader, the enemy leader, the ally's cards in play, then the enemy's.</summary>
		public List<AIVirtualCard> BothClassAndInplayCards { get { Refresh(); return _bothClassAndInplayCards; } }
		public List<AIVirtualCard> BothInplayCards { get { Refresh(); return _bothInplayCards; } }
		/// <summary>Both leaders, the cards in play and the ally's hand.</summary>
		public List<AIVirtualCard> AllReferableCards { get { Refresh(); return _allReferableCards; } }

		/// <summary>
		/// The cards holding the tags of the kind; null when none does.
		/// </summary>
		public List<AIVirtualCard> GetTagHolders(TagHolderReferenceType type)
		{
			Refresh();
			List<AIVirtualCard> holders;
			return _holders.TryGetValue(type, out holders) ? holders : null;
		}

		public List<AIVirtualCard> SummonTagHolders { get { return GetTagHolders(TagHolderReferenceType.Summon); } }
		public List<AIVirtualCard> PlayAttachTagHolders { get { return GetTagHolders(TagHolderReferenceType.PlayAttach); } }
		public bool HasPlayAttachTagHolders { get { return PlayAttachTagHolders != null; } }
		public List<AIVirtualCard> RemoveTagHolders { get { return GetTagHolders(TagHolderReferenceType.Remove); } }
		public bool HasRemoveTagHolders { get { return RemoveTagHolders != null; } }
		public List<AIVirtualCard> WhenNecromanceTagHolders { get { return GetTagHolders(TagHolderReferenceType.WhenNecromance); } }
		public bool HasWhenNecromanceHolder { get { return WhenNecromanceTagHolders != null; } }
		public List<AIVirtualCard> SelfTurnEndTagHolders { get { return GetTagHolders(TagHolderReferenceType.SelfTurnEnd); } }
		public bool HasSelfTurnEndHolder { get { return SelfTurnEndTagHolders != null; } }
		public List<AIVirtualCard> ResonanceTagHolders { get { return GetTagHolders(TagHolderReferenceType.Resonance); } }
		public bool HasResonanceHolder { get { return ResonanceTagHolders != null; } }
		public List<AIVirtualCard> AttackableClassHolders { get { return GetTagHolders(TagHolderReferenceType.AttackableClass); } }
		public bool HasAttackableClassHolder { get { return AttackableClassHolders != null; } }
		public List<AIVirtualCard> ForceBerserkTagHolders { get { return GetTagHolders(TagHolderReferenceType.ForceBerserk); } }
		public List<AIVirtualCard> ForceAttackUnitTagHolders { get { return GetTagHolders(TagHolderReferenceType.ForceAttackUnit); } }

		/// <summary>
		/// A card got a tag: the holder lists are made again when next read.
		/// </summary>
		public void AddCardToTagHolder(AIVirtualCard card, AIPlayTag tag)
		{
			_isDirty = true;
		}

		/// <summary>
		/// A card lost its last tag of a type: the holder lists are made again when next read.
		/// </summary>
		public void RemoveCardFromTagHolder(AIVirtualCard card, AIPlayTag tag)
		{
			_isDirty = true;
		}

		public void RemoveCardFromAllTagHolders(AIVirtualCard card)
		{
			_isDirty = true;
		}

		/// <summary>
		/// Records a card that left play by destruction (or burial rite).
		/// </summary>
		public void AddDestroyedCard(AIVirtualCard card)
		{
			(card.IsAlly ? AllyDestroyedCards : EnemyDestroyedCards).Add(card);
			if (card.IsBurialRited)
			{
				(card.IsAlly ? AllyBurialCards : EnemyBurialCards).Add(card);
			}
			_isDirty = true;
		}
	}
}
