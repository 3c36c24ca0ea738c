using System.Collections.Generic;

/// <summary>
/// What happened when a skill is asked to run: the card that was played, attacked, destroyed,
/// the cards that were drawn... Filters and conditions read the part their timing fills in; the
/// rest stays null.
/// </summary>
public class SkillConditionCheckerOption
{
	/// <summary>
	/// A card picked for a skill, with the skill it was picked for (null when not known).
	/// </summary>
	public class SkillAndSelectTarget
	{
		public BattleCardBase Card { get; private set; }
		public SkillBase Skill { get; private set; }

		public SkillAndSelectTarget(BattleCardBase card, SkillBase skill)
		{
			Card = card;
			Skill = skill;
		}
	}

	/// <summary>
	/// Damage dealt by a skill: the skill (null when the damage came from no skill) and the amount.
	/// </summary>
	public class FixedDamageInfo
	{
		public SkillBase Skill { get; private set; }
		public int Damage { get; private set; }

		public FixedDamageInfo(SkillBase skill, int damage)
		{
			Skill = skill;
			Damage = damage;
		}
	}

	public BattleCardBase PlayedCard { get; set; }
	public BattleCardBase SummonedCard { get; set; }
	public BattleCardBase DestroyedCard { get; set; }
	public BattleCardBase BanishedCard { get; set; }
	public BattleCardBase AttackerCard { get; set; }
	public BattleCardBase AttackTargetCard { get; set; }
	public BattleCardBase AcceleratedCard { get; set; }
	public BattleCardBase CrystallizedCard { get; set; }
	public BattleCardBase EnhanceCard { get; set; }
	public BattleCardBase NecromanceCard { get; set; }
	public List<BattleCardBase> DamageCards { get; set; }
	public List<BattleCardBase> HealingCards { get; set; }
	public List<BattleCardBase> BuffingCards { get; set; }
	public List<BattleCardBase> EvolutionCards { get; set; }
	public List<BattleCardBase> LeftCards { get; set; }
	public List<BattleCardBase> ReanimatedCards { get; set; }
	public List<BattleCardBase> SkillDestroyedCards { get; set; }
	public List<BattleCardBase> SkillDrewCards { get; set; }
	public List<BattleCardBase> TokenDrewCards { get; set; }
	public List<BattleCardBase> FusionIngredientCards { get; set; }
	public List<BattleCardBase> BurialRiteCards { get; set; }
	public AttachingAbilityInfo AttachingAbility { get; set; }
	public FixedDamageInfo FixedDamage { get; set; }

	/// <summary>
	/// Cards already picked in this selection, so a later pick of the same skill can leave them out.
	/// </summary>
	public List<SkillAndSelectTarget> SelectedCards { get; private set; }

	/// <summary>
	/// Judges conditions on hidden cards (the opponent's hand, the decks) as if they could be seen.
	/// </summary>
	public bool IsSkipPrivateCardCheck { get; set; }

	public SkillConditionCheckerOption()
	{
		SelectedCards = new List<SkillAndSelectTarget>();
		AttachingAbility = new AttachingAbilityInfo(null, new List<Wizard.Battle.IReadOnlyBattleCardInfo>());
		FixedDamage = new FixedDamageInfo(null, 0);
	}
}
