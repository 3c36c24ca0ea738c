using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// A skill that puts cards into play: what it summoned, and what found no room.
/// </summary>
public abstract class SkillBaseSummon : SkillBase
{
	/// <summary>
	/// The cards a summon put into play and the cards it could not, each with the effect of its
	/// arrival (null for none).
	/// </summary>
	public class SummonedCardsList : IEnumerable<BattleCardBase>
	{
		public class CardEffectPair
		{
			public BattleCardBase card;
			public VfxBase summonEffect;

			public CardEffectPair(BattleCardBase card, VfxBase summonEffect)
			{
				this.card = card;
				this.summonEffect = summonEffect;
			}
		}

		private readonly List<CardEffectPair> _summoned = new List<CardEffectPair>();
		private readonly List<CardEffectPair> _overflow = new List<CardEffectPair>();

		public IEnumerable<BattleCardBase> summonedCards
		{
			get { return _summoned.Select(p => p.card); }
		}

		public IEnumerable<BattleCardBase> overflowCards
		{
			get { return _overflow.Select(p => p.card); }
		}

		public ReadOnlyCollection<CardEffectPair> summonedCardEffectPairList
		{
			get { return _summoned.AsReadOnly(); }
		}

		public ReadOnlyCollection<CardEffectPair> overflowCardEffectPairList
		{
			get { return _overflow.AsReadOnly(); }
		}

		public void AddSummoned(BattleCardBase card, VfxBase summonEffect)
		{
			_summoned.Add(new CardEffectPair(card, summonEffect));
		}

		public void AddOverflow(BattleCardBase card, VfxBase summonEffect)
		{
			_overflow.Add(new CardEffectPair(card, summonEffect));
		}

		/// <summary>The cards that came into play.</summary>
		public IEnumerator<BattleCardBase> GetEnumerator()
		{
			return summonedCards.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	protected SkillBaseSummon(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	/// <summary>
	/// What the skill summoned the last time it ran.
	/// </summary>
	public SummonedCardsList LastSummonedCards { get; private set; }

	/// <summary>
	/// Puts the cards into play on their sides while there is room; of the rest, tokens vanish and
	/// other cards go to the cemetery.
	/// </summary>
	protected SummonedCardsList Summon(IEnumerable<BattleCardBase> cards, SkillProcessor skillProcessor, bool isToken)
	{
		var summoned = new SummonedCardsList();
		foreach (var card in cards.ToList())
		{
			var player = card.SelfBattlePlayer;
			player.RemoveFromPlaces(card);
			if (player.IsInPlayFull)
			{
				if (!isToken)
				{
					player.AddCemetery(card);
				}
				summoned.AddOverflow(card, null);
				continue;
			}
			player.AddInPlay(card, true, skillProcessor);
			summoned.AddSummoned(card, null);
		}
		LastSummonedCards = summoned;
		BattleLog?.AddLogSummon(summoned.summonedCards, this);
		return summoned;
	}
}
