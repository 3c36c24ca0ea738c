/*
 * Mirrors one battle card as a plain object the AI can change while it tries out plays. A card is
 * built in one of two ways. From a BattleCardBase, InitializeFromBattleCardBaseBasic copies kind,
 * stats, keywords and damage counts, and InitializeFromBattleCardBase adds identity, tribes,
 * fusion ingredients and the pre-transform card. From another virtual card, CopyFrom is used when
 * a field is copied. Tags come from InitializeTags, which loads them and, for cards in hand,
 * registers their other play costs. IsEqual and IsSameCard match cards across copies by index and
 * side, and GetHash sums selected stats into a state key.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A card as the AI sees it on a virtual field: a copy of a battle card's state that the AI can
	/// play, attack, damage and destroy without touching the battle.
	/// </summary>
	public partial class AIVirtualCard
	{
		protected static readonly ulong[] PRIME_NUMBERS_FOR_CLAN = { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31 };
		protected static readonly ulong[] PRIME_NUMBERS_FOR_TRIBE = { 37, 41, 43, 47, 53, 59, 61, 67, 71, 73, 79, 83, 89, 97, 101, 103, 107, 109, 113, 127 };

		/// <summary>
		/// The field this card belongs to, exposed as SelfField. A copy made for another field
		/// points at that field, not at the original's.
		/// </summary>
		protected AIVirtualField _field;
		/// <summary>
		/// Tribes without repeats. It stays null until AppendTribe first runs, so a card with no
		/// tribes answers false to HasTribe.
		/// </summary>
		protected List<CardBasePrm.TribeType> _tribeList;

		private bool _isCantAttackClass;
		private bool _isDestroyed;
		private int _tempAttackBuff;
		private int _tempLifeBuff;

		#region identity

		public BattleCardBase BaseCard { get; protected set; }
		public int CardIndex { get; protected set; }
		public int BaseId { get; protected set; }
		public string CardName { get; protected set; }
		public CardBasePrm.ClanType Clan { get; protected set; }
		public bool IsPlayer { get; protected set; }
		public bool IsAlly { get; protected set; }
		public bool IsInHand { get; protected set; }
		public bool IsOnField { get; protected set; }
		public bool IsLeader { get; protected set; }
		public bool IsUnit { get; protected set; }
		public bool IsSpell { get; protected set; }
		public bool IsAmulet { get; protected set; }
		public bool IsCountdownAmulet { get; protected set; }
		public bool IsSelfTurn { get; protected set; }
		public int DestroyedTurn { get; protected set; }

		public AIVirtualField SelfField
		{
			get { return _field; }
		}

		#endregion

		#region stats

		public int Cost { get; set; }
		public int BaseCost { get; protected set; }
		public int Attack { get; protected set; }
		public int Life { get; protected set; }
		public int MaxLife { get; protected set; }
		/// <summary>The life printed on the card.</summary>
		public int DefLife { get; protected set; }
		public int EvolutionAttack { get; protected set; }
		public int EvolutionLife { get; protected set; }
		public bool IsEvolved { get; protected set; }
		public int AttackableCount { get; set; }
		public int MaxAttackableCount { get; protected set; }
		public int ChantCount { get; protected set; }
		public int BuffCount { get; protected set; }
		public int HealCount { get; protected set; }
		public int LastHealAmount { get; protected set; }
		public int SelfTurnDamagedCount { get; protected set; }
		public int OpponentTurnDamagedCount { get; protected set; }
		/// <summary>How often the card took damage and lived since its survive effects last ran.</summary>
		public int DamagedIncrement { get; set; }
		public bool IsFirstTurn { get; protected set; }

		/// <summary>
		/// Only cards on the field or leaders can die by life: a card in hand with Life 0 is not
		/// dead, and an amulet is never dead by life. The destroyed flag makes any card dead
		/// regardless.
		/// </summary>
		public bool IsDead
		{
			get { return _isDestroyed || ((IsOnField || IsLeader) && !IsAmulet && Life <= 0); }
		}

		#endregion

		#region abilities

		public bool IsGuard { get; set; }
		public bool IsKiller { get; set; }
		/// <summary>Destroys any follower it attacks.</summary>
		public bool IsDestroyWhenAttack { get; set; }
		public bool IsDrain { get; set; }
		public bool IsIgnoreGuard { get; set; }
		public bool IsRush { get; set; }
		public bool IsQuick { get; set; }
		public bool IsSneak { get; set; }
		public bool IsCantAttack { get; set; }
		/// <summary>Cards no effect of the opponent can touch.</summary>
		public bool IsIndependent { get; set; }
		public bool IsIndestructible { get; set; }
		public bool IsSkillCantAttackUnit { get; set; }
		public bool IsSkillCantAtkUnitNotHasGuard { get; set; }
		public bool IsBurialRited { get; protected set; }

		public SkillCollectionBase BattleSkills { get; protected set; }
		public List<string> BattleSkillHashList { get; protected set; }
		public AIVirtualFusionIngredientsInfo FusionIngredients { get; protected set; }
		/// <summary>The card as it was before it transformed, if it did.</summary>
		public AIVirtualCard BeforeTransformCard { get; protected set; }
		public AIBarrierInfoCollection BarrierInfoCollection { get; protected set; }
		public AITagCollectionContainer TagCollectionContainer { get; protected set; }
		/// <summary>Tags other cards gave this one.</summary>
		public List<AIPlayTag> AttachedTags { get; protected set; }

		public List<AIAccelerateCostInformation> AccelerateCostList { get; set; }
		public List<int> EnhanceCostList { get; set; }
		public List<int> CrystalizeCostList { get; set; }
		public List<AIChoiceTransformCostInformation> ChoiceTransformCostList { get; set; }

		#endregion

		#region construction

		/// <summary>
		/// Gives every card empty barrier, tag and attached-tag collections and an empty name. The
		/// battle-card constructor chains here so that InitializeFromBattleCardBaseBasic can add a
		/// damage-cut barrier to a collection that already exists.
		/// </summary>
		protected AIVirtualCard()
		{
			BarrierInfoCollection = new AIBarrierInfoCollection();
			TagCollectionContainer = new AITagCollectionContainer();
			AttachedTags = new List<AIPlayTag>();
			CardName = string.Empty;
		}

		/// <summary>
		/// A card of the battle on the field given: in play, a leader, or in the AI's own hand.
		/// </summary>
		public AIVirtualCard(BattleCardBase card, AIVirtualField field) : this()
		{
			_field = field;
			// When the field has an AI, that AI decides the side. Without one, a card whose
			// IsPlayer is false counts as an ally.
			IsAlly = field != null && field.AI != null ? field.AI.IsAllyCard(card) : !card.IsPlayer;
			IsInHand = card.IsInHand;
			// Leaders count as on the field, which lets IsDead treat a leader at 0 life as dead.
			IsOnField = card.IsInplay || card.IsClass;
			// Runs after _field and IsAlly are set, because the initializer builds fusion
			// ingredients against _field and builds the pre-transform card only for ally cards.
			InitializeFromBattleCardBase(card);
		}

		/// <summary>
		/// A copy of a virtual card, for another field (or the same one).
		/// </summary>
		public AIVirtualCard(AIVirtualCard original, AIVirtualField field)
		{
			// Does not chain to the empty constructor, because CopyFrom assigns every collection
			// itself and falls back to new empty ones where the original's is null.
			_field = field;
			CopyFrom(original);
		}

		/// <summary>
		/// Copies the state field by field. The base card, skills, skill hashes, pre-transform card
		/// and the four cost lists are the same objects as the original's, so a change to one of
		/// them shows in both copies. Fusion ingredients, attached tags and tribes get new lists,
		/// barriers come from the original's Clone, and the tag container is rebuilt for this card.
		/// </summary>
		protected void CopyFrom(AIVirtualCard original)
		{
			BaseCard = original.BaseCard;
			CardIndex = original.CardIndex;
			BaseId = original.BaseId;
			CardName = original.CardName;
			Clan = original.Clan;
			IsPlayer = original.IsPlayer;
			IsAlly = original.IsAlly;
			IsInHand = original.IsInHand;
			IsOnField = original.IsOnField;
			IsLeader = original.IsLeader;
			IsUnit = original.IsUnit;
			IsSpell = original.IsSpell;
			IsAmulet = original.IsAmulet;
			IsCountdownAmulet = original.IsCountdownAmulet;
			IsSelfTurn = original.IsSelfTurn;
			DestroyedTurn = original.DestroyedTurn;
			Cost = original.Cost;
			BaseCost = original.BaseCost;
			Attack = original.Attack;
			Life = original.Life;
			MaxLife = original.MaxLife;
			DefLife = original.DefLife;
			EvolutionAttack = original.EvolutionAttack;
			EvolutionLife = original.EvolutionLife;
			IsEvolved = original.IsEvolved;
			AttackableCount = original.AttackableCount;
			MaxAttackableCount = original.MaxAttackableCount;
			ChantCount = original.ChantCount;
			BuffCount = original.BuffCount;
			HealCount = original.HealCount;
			LastHealAmount = original.LastHealAmount;
			SelfTurnDamagedCount = original.SelfTurnDamagedCount;
			OpponentTurnDamagedCount = original.OpponentTurnDamagedCount;
			DamagedIncrement = original.DamagedIncrement;
			IsFirstTurn = original.IsFirstTurn;
			IsGuard = original.IsGuard;
			IsKiller = original.IsKiller;
			IsDestroyWhenAttack = original.IsDestroyWhenAttack;
			IsDrain = original.IsDrain;
			IsIgnoreGuard = original.IsIgnoreGuard;
			IsRush = original.IsRush;
			IsQuick = original.IsQuick;
			IsSneak = original.IsSneak;
			IsCantAttack = original.IsCantAttack;
			IsIndependent = original.IsIndependent;
			IsIndestructible = original.IsIndestructible;
			IsSkillCantAttackUnit = original.IsSkillCantAttackUnit;
			IsSkillCantAtkUnitNotHasGuard = original.IsSkillCantAtkUnitNotHasGuard;
			IsBurialRited = original.IsBurialRited;
			_isCantAttackClass = original._isCantAttackClass;
			_isDestroyed = original._isDestroyed;
			_tempAttackBuff = original._tempAttackBuff;
			_tempLifeBuff = original._tempLifeBuff;
			BattleSkills = original.BattleSkills;
			BattleSkillHashList = original.BattleSkillHashList;
			FusionIngredients = original.FusionIngredients == null ? null : new AIVirtualFusionIngredientsInfo(original.FusionIngredients);
			BeforeTransformCard = original.BeforeTransformCard;
			BarrierInfoCollection = original.BarrierInfoCollection == null ? new AIBarrierInfoCollection() : original.BarrierInfoCollection.Clone();
			TagCollectionContainer = original.TagCollectionContainer == null ? new AITagCollectionContainer() : CloneContainer(original.TagCollectionContainer);
			// A null list on the original yields an empty one here, so AttachedTags is never null
			// after a copy.
			AttachedTags = new List<AIPlayTag>(original.AttachedTags ?? new List<AIPlayTag>());
			_tribeList = original._tribeList == null ? null : new List<CardBasePrm.TribeType>(original._tribeList);
			AccelerateCostList = original.AccelerateCostList;
			EnhanceCostList = original.EnhanceCostList;
			CrystalizeCostList = original.CrystalizeCostList;
			ChoiceTransformCostList = original.ChoiceTransformCostList;
		}

		/// <summary>
		/// Keeps the container's kind: an enemy-hand container is copied as one. Both kinds are
		/// built from the original together with this card.
		/// </summary>
		private AITagCollectionContainer CloneContainer(AITagCollectionContainer original)
		{
			return original is AIEnemyHandTagCollectionContainer
				? new AIEnemyHandTagCollectionContainer(original, this)
				: new AITagCollectionContainer(original, this);
		}

		/// <summary>
		/// Takes the card's state from the battle card.
		/// </summary>
		protected virtual void InitializeFromBattleCardBase(BattleCardBase origin)
		{
			InitializeFromBattleCardBaseBasic(origin);
			CardIndex = origin.Index;
			// A leader has no card parameter: its id is its character's.
			CardName = origin.BaseParameter != null ? origin.BaseParameter.CardName : string.Empty;
			// A card with a parameter takes its base card id. Otherwise the battle card's own
			// CardId is used.
			BaseId = origin.BaseParameter != null ? origin.BaseParameter.BaseCardId : origin.CardId;
			IsPlayer = origin.IsPlayer;
			IsLeader = origin.IsClass;
			Cost = origin.Cost;
			BattleSkills = origin.Skills;
			BattleSkillHashList = BattleSkills != null ? CardSkillHashUtility.GetSingleSkillHashStringList(BattleSkills) : null;
			// Goes through AppendTribe, so a tribe listed twice is stored once.
			if (origin.Tribe != null)
			{
				for (int i = 0; i < origin.Tribe.Count; i++)
				{
					AppendTribe(origin.Tribe[i]);
				}
			}
			// Only a non-empty ingredient list creates the info, so a card that has not fused
			// keeps FusionIngredients null.
			if (origin.SkillApplyInformation != null && origin.SkillApplyInformation.FusionIngredients != null && origin.SkillApplyInformation.FusionIngredients.Count > 0)
			{
				FusionIngredients = new AIVirtualFusionIngredientsInfo(origin.SkillApplyInformation.FusionIngredients, _field);
			}
			// Skipped when the transform base is the card itself, and for non-ally cards, whose
			// BeforeTransformCard stays null.
			if (origin.TransformBaseCard != null && origin.TransformBaseCard != origin && IsAlly)
			{
				BeforeTransformCard = new BeforeTransformVirtualCard(origin.TransformBaseCard, _field);
			}
		}

		/// <summary>
		/// The state every kind of virtual card takes: kind, stats, abilities and how often it can
		/// still attack.
		/// </summary>
		protected void InitializeFromBattleCardBaseBasic(BattleCardBase origin)
		{
			BaseCard = origin;
			BaseCost = origin.BaseCost;
			Cost = origin.Cost;
			Clan = GetClan(origin);
			IsUnit = origin.IsUnit;
			IsSpell = origin.IsSpell;
			// Both plain amulets and chant fields count as amulets, but only chant fields count as
			// countdown amulets.
			IsAmulet = origin.IsField || origin.IsChantField;
			IsCountdownAmulet = origin.IsChantField;
			IsSelfTurn = origin.IsSelfTurn;
			DestroyedTurn = origin.DestroyedTurn;
			Attack = origin.Atk;
			Life = origin.Life;
			MaxLife = origin.MaxLife;
			// Without a card parameter, as for a leader, the printed life falls back to the
			// current MaxLife.
			DefLife = origin.BaseParameter != null ? origin.BaseParameter.Life : origin.MaxLife;
			EvolutionAttack = origin.BaseParameter != null ? origin.BaseParameter.EvoAtk : 0;
			EvolutionLife = origin.BaseParameter != null ? origin.BaseParameter.EvoLife : 0;
			IsEvolved = origin.IsEvolution;
			MaxAttackableCount = origin.MaxAttackableCount;
			// A card not in play gets its full count. For example, a card in hand with
			// MaxAttackableCount 1 starts at 1, so it can attack once it is played virtually.
			AttackableCount = origin.IsInplay ? origin.AttackableCount : origin.MaxAttackableCount;
			ChantCount = origin.ChantCount;
			IsFirstTurn = origin.IsFirstTurn;
			SkillApplyInformation info = origin.SkillApplyInformation;
			if (info != null)
			{
				IsGuard = info.IsGuard;
				IsKiller = info.IsKiller;
				IsDrain = info.IsDrain;
				IsIgnoreGuard = info.IsIgnoreGuard;
				IsRush = info.IsRush;
				IsQuick = info.IsQuick;
				IsSneak = info.IsSneak;
				IsCantAttack = info.IsCantAttack;
				IsIndestructible = info.IsIndestructible;
				IsSkillCantAttackUnit = info.IsSkillCantAtkUnit;
				IsSkillCantAtkUnitNotHasGuard = info.IsSkillCantAtkUnitNotHasGuard;
				BuffCount = info.BuffCount;
				// A positive damage cut becomes a barrier against every damage type; zero or less
				// adds nothing.
				if (info.DamageCut > 0)
				{
					BarrierInfoCollection.AddDamageCutInfo(info.DamageCut, AIDamageType.All);
				}
			}
			// The can't-attack-leader state is kept only for cards in play and is false for cards
			// anywhere else.
			_isCantAttackClass = origin.IsInplay && origin.IsCantAttackClass;
			// Without a damage counter, both counts stay at 0.
			if (origin.DamagedCounter != null)
			{
				SelfTurnDamagedCount = origin.DamagedCounter.GetDamageCount(true);
				OpponentTurnDamagedCount = origin.DamagedCounter.GetDamageCount(false);
			}
		}

		/// <summary>
		/// The card's class; a leader's is its character's class.
		/// </summary>
		protected static CardBasePrm.ClanType GetClan(BattleCardBase origin)
		{
			if (origin.BaseParameter != null)
			{
				return origin.BaseParameter.Clan;
			}
			// A card without a parameter takes its leader's class from the character data. If it
			// is not a ClassBattleCardBase, or the manager or data is missing, it gets the enum's
			// default value.
			var leader = origin as ClassBattleCardBase;
			GameMgr gameMgr = GameMgr.GetIns();
			DataMgr dataMgr = gameMgr != null ? gameMgr.GetDataMgr() : null;
			ClassCharacterMasterData chara = leader != null && dataMgr != null ? dataMgr.GetCharaPrmByCharaId(leader.CharaId) : null;
			return chara != null ? chara.clan : default(CardBasePrm.ClanType);
		}

		public void AppendTribe(CardBasePrm.TribeType tribe)
		{
			if (_tribeList == null)
			{
				_tribeList = new List<CardBasePrm.TribeType>();
			}
			if (!_tribeList.Contains(tribe))
			{
				_tribeList.Add(tribe);
			}
		}

		public bool HasTribe(CardBasePrm.TribeType tribe)
		{
			return _tribeList != null && _tribeList.Contains(tribe);
		}

		/// <summary>
		/// Reads the card's tags: its own from the AI data, then those given to it and minus those
		/// taken from it in the real battle.
		/// </summary>
		public virtual void InitializeTags(AIParamQuery query, AIAttachedTagCollection attachedTagCollection, AIRemovedTagCollection removedTagCollection)
		{
			// Loads the card's own tags first, because the cost registration that follows reads
			// the full tag list; removals recorded in the battle run last.
			TagCollectionContainer.InitTags(this, query);
			if (IsInHand)
			{
				RegisterCostTags();
			}
			if (removedTagCollection != null)
			{
				removedTagCollection.RemoveTagFromCard(this);
			}
		}

		/// <summary>
		/// The cheaper or dearer ways to play the card its tags describe.
		/// </summary>
		private void RegisterCostTags()
		{
			// Each tag is matched against the four cost types in order, and at most one registers.
			// Accelerate and choice-transform tags pass the tag's condition along, while enhance
			// and crystalize tags do not, and tags of any other type are ignored.
			List<AIPlayTag> tags = TagCollectionContainer.GetAllTags();
			for (int i = 0; i < tags.Count; i++)
			{
				AIPlayTag tag = tags[i];
				if (tag.ArgumentExpressions is AIAccelerate accelerate)
				{
					accelerate.RegisterSelfToOwner(this, _field, tag.Condition);
				}
				else if (tag.ArgumentExpressions is AIEnhance enhance)
				{
					enhance.RegisterSelfToOwner(this, _field);
				}
				else if (tag.ArgumentExpressions is AICrystalize crystalize)
				{
					crystalize.RegisterSelfToOwner(this, _field);
				}
				else if (tag.ArgumentExpressions is AIChoiceTransform choiceTransform)
				{
					choiceTransform.RegisterSelfToOwner(this, _field, tag.Condition);
				}
			}
		}

		/// <summary>
		/// Whether this is the virtual card of the battle card.
		/// </summary>
		public bool IsEqual(BattleCardBase origin)
		{
			// Matches on battle index and the battle side (IsPlayer), so a copy on any field still
			// matches its source card.
			return origin != null && origin.Index == CardIndex && origin.IsPlayer == IsPlayer;
		}

		/// <summary>
		/// Whether the two virtual cards stand for the same battle card.
		/// </summary>
		public bool IsSameCard(AIVirtualCard card)
		{
			// Compares side by IsAlly and also compares IsLeader, so a leader and a non-leader
			// with the same index and side are different cards.
			return card != null && card.CardIndex == CardIndex && card.IsAlly == IsAlly && card.IsLeader == IsLeader;
		}

		public virtual bool IsFollower(List<int> playPtn)
		{
			// The base version ignores playPtn, and overrides may use it.
			return IsUnit && !IsLeader;
		}

		/// <summary>
		/// A number that is the same for cards in the same state.
		/// </summary>
		public virtual ulong GetHash()
		{
			// Sums weighted stats, covering only index, attack, life, max life, attack count,
			// side, evolution and death, so cards differing only in keywords hash alike. The +100
			// offsets keep stats down to -100 from going negative before the cast to ulong. For
			// example, ally index 4 with 3/2 and max life 2, one attack left, alive and not
			// evolved: 5000015 + 652711 + 1161066 + 17646 + 5806 + 7919 = 6845163.
			ulong hash = (ulong)(CardIndex + 1) * 1000003;
			hash += (ulong)(Attack + 100) * 6337;
			hash += (ulong)(Life + 100) * 11383;
			hash += (ulong)(MaxLife + 100) * 173;
			hash += (ulong)(AttackableCount + 1) * 2903;
			hash += IsAlly ? 7919UL : 0UL;
			hash += IsEvolved ? 104729UL : 0UL;
			hash += IsDead ? 15485863UL : 0UL;
			return hash;
		}

		#endregion
	}
}
