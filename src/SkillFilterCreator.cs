/*
 * Turns the words of skill texts into filter objects. The entry points SetupCondition,
 * CreateApplyFilter and SetupVariable cut a text with SplitTopLevel and read each term with
 * ParseContentInfo into a ContentInfo, whose keyword comes from the _keywords table. Each term
 * then goes, by its keyword, to the Create factories, which return null for words they do not
 * know. Callers try the factories in a fixed order and log a warning for a term that none of them
 * takes, so an unknown word never throws. Slots left empty get defaults at the end, such as the
 * self side, and no state is kept between calls beyond the read-only tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Wizard.Battle;

/// <summary>
/// Reads the words of the skill texts (targets, conditions, variables) and builds the filters
/// they name.
/// A target or condition is a list of terms joined by '&amp;', each "key", "key=value" or
/// "key&lt;op&gt;value" (as in "character=op&amp;target=inplay&amp;card_type=unit"). A variable is
/// written in braces as words joined by '.': the side, the place, the kinds of card, then what is
/// counted or read ("{me.inplay.unit.count}", "{op.hand.cost.max}", "{me.inplay.class.turn}").
/// </summary>
public static class SkillFilterCreator
{
	/// <summary>
	/// Each member's name is the word as written in skill texts; the groups only order the members,
	/// and text is matched against them through _keywords.
	/// </summary>
	public enum ContentKeyword
	{
		/// <summary>
		/// The result for an unknown, null or empty word, so several factories treat it as no word
		/// given.
		/// </summary>
		none,

		// sides
		me,
		op,
		both,
		self,
		other,
		all,

		// places
		inplay,
		hand,
		deck,
		cemetery,
		banish,
		necromance_zone,
		main_place,
		inplay_self,
		inplay_other_self,
		inplay_self_and_class,
		hand_self,
		hand_other_self,
		deck_self,
		last_target,
		load_target,
		load_burial_rite_target,
		played_card,
		summoned_card,
		destroyed_card,
		banished_card,
		attacker,
		be_attacked,
		fight_target,
		skill_drew_card,
		token_drew_card,
		skill_summoned_card,
		skill_destroyed_card,
		damaged_card,
		not_damaged_card,
		healing_card,
		evolution_card,
		left_card,
		reanimated_card,
		necromance_card,
		enhance_card,
		accelerated_card,
		crystallized_card,
		burial_rite_card,
		fusion_ingredient_card,
		buffing_card,
		give_damage_card,
		received_damage_card,
		chosen_cards,
		selected_cards,
		attaching_ability,
		turn_destroyed,

		// kinds of card
		unit,
		spell,
		field,
		chant_field,
		not_chant_field,
		spell_and_field,
		unit_and_class,
		unit_and_all_field,
		/// <summary>
		/// The @ lets the C# keyword be a member name; its name as text is "class", the word
		/// matched in skill texts.
		/// </summary>
		@class,
		tribe,
		clan,
		card_id,
		base_card_id,

		// what is read from the cards or the sides
		count,
		unique_base_card_id_card,
		max,
		min,
		sum,
		cost,
		base_cost,
		life,
		max_life,
		base_life,
		last_life,
		offense,
		base_offense,
		attack_count,
		max_attack_count,
		buff_count,
		chant_count,
		charge_count,
		change_max_life_count,
		damage_count,
		fixed_generic_value,
		fixed_generic_value_initial,
		random_generic_value,
		turn_damage_value,
		turn_damage_count,
		turn_heal_value,
		turn_heal_count,
		turn_heal_count_text,
		turn_amount_value,
		turn_caused_damage_from_unit,
		is_turn,
		turn,
		pp,
		pp_total,
		ep,
		turn_play_cards,
		past,

		// condition words
		character,
		target,
		card_type,
		condition,
		awake,
		wrath,
		resonance,
		berserk,
		trigger,
		play_count,
		attacker_is,
		be_attacked_is,
		select,
		random,
		user,
		cost_no_duplication_random,

		// option words
		add,
		set,
		add_damage,
		add_ep,
		add_life,
		add_offense,
		add_pp,
		add_rally_count,
		call_count,
		cut_amount,
		cut_clipping,
		damage,
		gain_skybound_art_count,
		gain_super_skybound_art_count,
		gain_union_burst_count,
		guard,
		healing,
		is_evolve,
		life_lower_limit,
		mission_info,
		multiply_life,
		multiply_offense,
		random_count,
		repeat_count,
		rush,
		save_target,
		select_count,
		skill,
		summon_token,
		token_draw,
		type,
		timing,
		preprocess,
		option,
		voice,
		key,
		multiply_count,
		effect_path,
		se_path,
		effect_time,
		effect_move_type,
		effect_target_type,
		v,
	}

	/// <summary>
	/// One term of a skill text: "name", or "name", a comparison sign and a value.
	/// </summary>
	public class ContentInfo
	{
		/// <summary>
		/// Keyword is computed once from Name, so a name with no matching word keeps its text while
		/// Keyword is none. Operator and Value are empty strings, not null, when the term has no
		/// sign.
		/// </summary>
		public string Name { get; private set; }
		public ContentKeyword Keyword { get; private set; }
		public string Operator { get; private set; }
		public string Value { get; private set; }

		public ContentInfo(string name, string op, string value)
		{
			Name = name;
			Keyword = Str2ContentKeyword(name);
			Operator = op;
			Value = value;
		}

		/// <summary>
		/// Joins the trimmed parts again, so "cost &lt;= 3" comes back as "cost&lt;=3".
		/// </summary>
		public override string ToString()
		{
			return Name + Operator + Value;
		}
	}

	public const string EQUAL = "=";
	public const string NOTEQUAL = "!=";

	/// <summary>
	/// The words SetupVariable takes as a side; "self" and "all" are not among them, so in a
	/// variable they are not read as a side.
	/// </summary>
	public static readonly string[] PLAYER_FILTER_NAMES = { "me", "op", "both" };

	public static readonly string[] PLAYER_TARGET_FILTER_NAMES = { "inplay", "hand", "deck", "cemetery", "banish", "necromance_zone", "main_place" };

	public static readonly string[] CARD_TYPE_FILTER_NAMES = { "unit", "spell", "field", "chant_field", "not_chant_field", "spell_and_field", "unit_and_class", "unit_and_all_field", "class", "all" };

	/// <summary>
	/// Keywords whose "=value" in a variable is an argument for the reader rather than a
	/// comparison, so SetupVariable passes them to CreateParameterSelectFilter despite the sign.
	/// </summary>
	private static readonly ContentKeyword[] VALUED_PARAMETERS =
	{
		ContentKeyword.damage_count, ContentKeyword.fixed_generic_value, ContentKeyword.fixed_generic_value_initial,
		ContentKeyword.random_generic_value, ContentKeyword.turn_damage_value, ContentKeyword.turn_damage_count,
		ContentKeyword.turn_heal_value, ContentKeyword.turn_heal_count, ContentKeyword.turn_heal_count_text,
		ContentKeyword.turn_amount_value, ContentKeyword.turn_caused_damage_from_unit, ContentKeyword.is_turn,
	};

	/// <summary>
	/// Built once, when the class is first used, and keyed by each member's name as text. Enum
	/// names are unique, so ToDictionary meets no duplicate key, and lookups are case-sensitive.
	/// </summary>
	private static readonly Dictionary<string, ContentKeyword> _keywords = Enum.GetValues(typeof(ContentKeyword)).Cast<ContentKeyword>().ToDictionary(k => k.ToStringCustom(), k => k);

	public static ContentKeyword Str2ContentKeyword(string text)
	{
		ContentKeyword keyword;
		// Surrounding spaces are trimmed first, so " op " finds op; null or any other text gives
		// none.
		return text != null && _keywords.TryGetValue(text.Trim(), out keyword) ? keyword : ContentKeyword.none;
	}

	/// <summary>
	/// The value of an enum named by text (case ignored), or defaultValue when no value has that name.
	/// </summary>
	public static T ParseEnum<T>(string text, T defaultValue) where T : struct
	{
		T value;
		// IsDefined rejects number text such as "5", which TryParse accepts but no member is
		// defined for, so the default is returned instead.
		if (!string.IsNullOrEmpty(text) && Enum.TryParse<T>(text, true, out value) && Enum.IsDefined(typeof(T), value))
		{
			return value;
		}
		return defaultValue;
	}

	#region text splitting

	/// <summary>
	/// Splits text at the separators that stand outside any (), {} or [] pair. Empty parts are kept.
	/// </summary>
	public static List<string> SplitTopLevel(string text, params char[] separators)
	{
		var parts = new List<string>();
		// Null gives no parts, while an empty string gives one empty part through the final Add.
		if (text == null)
		{
			return parts;
		}
		int depth = 0;
		var current = new StringBuilder();
		foreach (char c in text)
		{
			// All three kinds of bracket share one counter, so they are counted rather than
			// matched: "(a}" closes back to depth 0.
			if (c == '(' || c == '{' || c == '[')
			{
				depth++;
			}
			else if ((c == ')' || c == '}' || c == ']') && depth > 0)
			{
				// A closer at depth 0 is ignored, so stray closers never make depth negative.
				depth--;
			}
			// Only top-level separators cut: "a&(b&c)&d" split on '&' gives "a", "(b&c)" and "d".
			if (depth == 0 && separators.Contains(c))
			{
				parts.Add(current.ToString());
				// Clears the builder so it can be reused for the next part.
				current.Length = 0;
				continue;
			}
			current.Append(c);
		}
		// The text after the last separator is always added, so "a&" gives "a" and an empty part.
		parts.Add(current.ToString());
		return parts;
	}

	/// <summary>
	/// Reads one term into its name, comparison sign and value: "cost&lt;=3" gives "cost", "&lt;=",
	/// "3"; a name in braces stays whole ("{me.hand.count}&gt;2").
	/// </summary>
	public static ContentInfo ParseContentInfo(string term)
	{
		// The term must not be null, because it is trimmed directly.
		term = term.Trim();
		int i = 0;
		// Signs inside braces or brackets are passed over, so "{me.hand.count}>2" breaks at the
		// '>' after the closing brace.
		int depth = 0;
		for (; i < term.Length; i++)
		{
			char c = term[i];
			if (c == '{' || c == '(' || c == '[')
			{
				depth++;
			}
			else if (c == '}' || c == ')' || c == ']')
			{
				depth--;
			}
			else if (depth == 0 && (c == '=' || c == '<' || c == '>' || c == '!' || c == ':'))
			{
				// ':' alone separates a value ("target:offset"), it is a sign only before '='
				if (c == ':' && (i + 1 >= term.Length || term[i + 1] != '='))
				{
					continue;
				}
				break;
			}
		}
		// With no sign at the top level, the whole term is the name, as with "unit" or
		// "target:offset".
		if (i >= term.Length)
		{
			return new ContentInfo(term, string.Empty, string.Empty);
		}
		int start = i;
		// The whole run of sign characters becomes the operator, so "<=", "!=" and ":=" each stay
		// one sign. In "cost<=3" the scan stops at index 4, the run is "<=" and the value is "3".
		while (i < term.Length && "<>!:=".IndexOf(term[i]) >= 0)
		{
			i++;
		}
		return new ContentInfo(term.Substring(0, start).Trim(), term.Substring(start, i - start), term.Substring(i).Trim());
	}

	private static string StripBrackets(string text)
	{
		text = text.Trim();
		while (text.Length >= 2 && ((text[0] == '(' && text[text.Length - 1] == ')') || (text[0] == '[' && text[text.Length - 1] == ']')))
		{
			text = text.Substring(1, text.Length - 2).Trim();
		}
		return text;
	}

	#endregion

	#region filters of a kind

	/// <summary>
	/// op gives the opponent, both or all gives both sides, and anything else, null and me
	/// included, gives the self side.
	/// </summary>
	public static ISkillBattlePlayerFilter CreateBattlePlayerFilter(string text)
	{
		switch (Str2ContentKeyword(text))
		{
		case ContentKeyword.op:
			return new OpponentBattlePlayerFilter();
		case ContentKeyword.both:
		case ContentKeyword.all:
			return new BothBattlePlayerFilter();
		default:
			return new SelfBattlePlayerFilter();
		}
	}

	/// <summary>
	/// The filter of a place or of a card the timing gave (null for a word that names none).
	/// </summary>
	public static ISkillTargetFilter CreateTargetFilter(string text, BattleCardBase ownerCard)
	{
		switch (Str2ContentKeyword(text))
		{
		case ContentKeyword.inplay:
		case ContentKeyword.main_place:
			return new SkillTargetInPlayFilter();
		case ContentKeyword.hand:
			return new SkillTargetHandFilter();
		case ContentKeyword.deck:
			return new SkillTargetDeckFilter();
		case ContentKeyword.cemetery:
			return new SkillTargetDestroyedCardListFilter();
		case ContentKeyword.banish:
			return new SkillTargetBanishedCardListFilter();
		case ContentKeyword.necromance_zone:
			return new SkillTargetBurialRiteCardListFilter();
		case ContentKeyword.self:
			return new SkillTargetSelfFilter(ownerCard);
		case ContentKeyword.inplay_self:
			return new SkillTargetInPlaySelfFilter(ownerCard);
		case ContentKeyword.inplay_other_self:
			return new SkillTargetInPlayOtherSelfFilter(ownerCard);
		case ContentKeyword.inplay_self_and_class:
			return new SkillTargetInplaySelfAndClassFilter(ownerCard);
		case ContentKeyword.hand_self:
			return new SkillTargetHandSelfFilter(ownerCard);
		case ContentKeyword.hand_other_self:
			return new SkillTargetHandOtherSelfFilter(ownerCard);
		case ContentKeyword.deck_self:
			return new SkillTargetDeckSelfFilter(ownerCard);
		case ContentKeyword.last_target:
			return new SkillTargetLastTargetFilter(ownerCard);
		case ContentKeyword.load_target:
			return new SkillTargetLoadTargetFilter(ownerCard);
		case ContentKeyword.load_burial_rite_target:
			return new SkillTargetLoadBurialRiteTargetFilter(ownerCard);
		case ContentKeyword.played_card:
			return new SkillTargetPlayedCardFilter();
		case ContentKeyword.summoned_card:
			return new SkillTargetSummonedCardFilter();
		case ContentKeyword.destroyed_card:
			return new SkillTargetDestroyedCardFilter();
		case ContentKeyword.banished_card:
			return new SkillTargetBanishedCardFilter();
		case ContentKeyword.attacker:
			return new SkillTargetAttackerFilter();
		case ContentKeyword.be_attacked:
			return new SkillTargetBeAttackedFilter();
		case ContentKeyword.fight_target:
			return new SkillTargetFightTargetFilter(ownerCard);
		case ContentKeyword.skill_drew_card:
			return new SkillTargetSkillDrewCardFilter();
		case ContentKeyword.token_drew_card:
			return new SkillTargetTokenDrawCardFilter();
		case ContentKeyword.skill_summoned_card:
			return new SkillTargetSkillSummonedCardFilter();
		case ContentKeyword.skill_destroyed_card:
			return new SkillTargetSkillDestroyedCardFilter();
		case ContentKeyword.damaged_card:
			return new SkillTargetDamagedCardFilter();
		case ContentKeyword.not_damaged_card:
			return new SkillTargetNotDamagedCardFilter();
		case ContentKeyword.healing_card:
			return new SkillTargetHealingCardFilter();
		case ContentKeyword.evolution_card:
			return new SkillTargetEvolutionCardFilter();
		case ContentKeyword.left_card:
			return new SkillTargetLeftCardsFilter();
		case ContentKeyword.reanimated_card:
			return new SkillTargetReanimatedCardFilter();
		case ContentKeyword.necromance_card:
			return new SkillTargetNecromanceFilter();
		case ContentKeyword.enhance_card:
			return new SkillTargetEnhanceCardfilter();
		case ContentKeyword.accelerated_card:
			return new SkillTargetAcceleratedCardfilter();
		case ContentKeyword.crystallized_card:
			return new SkillTargetCrystallizedCardfilter();
		case ContentKeyword.burial_rite_card:
			return new SkillTargetBurialRiteCardFilter();
		case ContentKeyword.fusion_ingredient_card:
			return new SkillTargetFusionIngredientCardsFilter();
		case ContentKeyword.buffing_card:
			return new SkillTargetBuffingCardsFilter();
		case ContentKeyword.give_damage_card:
			return new SkillTargetGiveDamageCardFilter();
		case ContentKeyword.received_damage_card:
			return new SkillTargetReceivedDamageCardFilter();
		case ContentKeyword.chosen_cards:
		case ContentKeyword.selected_cards:
			return new SkillTargetChosenCardsFilter();
		default:
			return null;
		}
	}

	/// <summary>
	/// The filter of a kind of card: a type word ("unit") or a term on the cards' values
	/// ("tribe=2", "cost&lt;=3", "card_id=100011010:100011020"). Null for a term that names none.
	/// </summary>
	public static ISkillCardFilter CreateCardFilter(ContentInfo info)
	{
		// Without a sign, the term is a bare word naming a kind of card.
		if (string.IsNullOrEmpty(info.Operator))
		{
			switch (info.Keyword)
			{
			case ContentKeyword.all:
				return new SkillAllCardFilter();
			case ContentKeyword.unit:
				return new SkillUnitFilter();
			case ContentKeyword.spell:
				return new SkillSpellFilter();
			case ContentKeyword.field:
				return new SkillFieldFilter();
			case ContentKeyword.chant_field:
				return new SkillChantFieldFilter();
			case ContentKeyword.not_chant_field:
				return new SkillNotChantFieldFilter();
			case ContentKeyword.spell_and_field:
				return new SkillSpellAndFieldFilter();
			case ContentKeyword.unit_and_class:
				return new SkillUnitAndClassFilter();
			case ContentKeyword.unit_and_all_field:
				return new SkillUnitAndAllFieldFilter();
			case ContentKeyword.@class:
				return new SkillClassFilter();
			case ContentKeyword.none:
				// An empty name yields SkillNullFilter while an unknown word yields null, so
				// callers can tell an empty term from one they should warn about.
				return info.Name == string.Empty ? new SkillNullFilter() : null;
			default:
				return null;
			}
		}
		switch (info.Keyword)
		{
		case ContentKeyword.card_type:
			// card_type=unit recurses with "unit" as a bare word and gets the same filter as
			// "unit" alone; a value that names no kind gives null.
			return CreateCardFilter(new ContentInfo(info.Value, string.Empty, string.Empty));
		case ContentKeyword.tribe:
			// The value and operator go on as text; the comparison is left to the filter.
			return new SkillTribeFilter(info.Value, info.Operator);
		case ContentKeyword.clan:
			return new SkillClanFilter(info.Value, info.Operator);
		case ContentKeyword.cost:
			return new SkillParameterCostFilter(info.Value, info.Operator);
		case ContentKeyword.base_cost:
			return new SkillParameterBaseCostFilter(info.Value, info.Operator);
		case ContentKeyword.card_id:
			return new SkillParameterIdFilter(info.Value, info.Operator, false);
		case ContentKeyword.base_card_id:
			return new SkillParameterIdFilter(info.Value, info.Operator, true);
		default:
			return null;
		}
	}

	/// <summary>
	/// The filter that reads one value of each card (cost, life, a stored value...), or null.
	/// The value after '=' carries the words some of them need ("fixed_generic_value=2").
	/// </summary>
	public static ISkillParameterSelectFilter CreateParameterSelectFilter(ContentInfo info, SkillBase skill)
	{
		// Chooses by keyword only; whether a signed term may reach this method is decided by the
		// callers.
		switch (info.Keyword)
		{
		case ContentKeyword.cost:
			return new SkillParameterSelectCostFilter();
		case ContentKeyword.base_cost:
			return new SkillParameterSelectBaseCostFilter();
		case ContentKeyword.life:
			return new SkillParameterSelectLifeFilter();
		case ContentKeyword.max_life:
			return new SkillParameterSelectMaxLifeFilter();
		case ContentKeyword.base_life:
			return new SkillParameterSelectBaseLifeFilter();
		case ContentKeyword.last_life:
			return new SkillParameterSelectLastLifeFilter();
		case ContentKeyword.offense:
			return new SkillParameterSelectOffenseFilter();
		case ContentKeyword.base_offense:
			return new SkillParameterSelectBaseOffenseFilter();
		case ContentKeyword.attack_count:
			return new SkillParameterSelectAttackCountFilter();
		case ContentKeyword.max_attack_count:
			return new SkillParameterSelectMaxAttackCountFilter();
		case ContentKeyword.buff_count:
			return new SkillParameterSelectBuffCountFilter();
		case ContentKeyword.chant_count:
			return new SkillParameterSelectChantCountFilter();
		case ContentKeyword.charge_count:
			return new SkillParameterSelectChargeCountFilter();
		case ContentKeyword.change_max_life_count:
			return new SkillParameterSelectChangeMaxLifeCountFilter();
		case ContentKeyword.card_id:
			return new SkillParameterSelectIdFilter();
		case ContentKeyword.base_card_id:
			return new SkillParameterSelectBaseCardIdFilter();
		case ContentKeyword.damage_count:
			return new SkillParameterSelectDamageCount(info.Value);
		case ContentKeyword.fixed_generic_value:
			return new SkillParameterSelectFixedGenericValueFilter(info.Value, skill);
		case ContentKeyword.fixed_generic_value_initial:
			{
				// "key:initial value"
				var args = SplitTopLevel(info.Value, ':');
				return new SkillParameterSelectFixedGenericValueInitialFilter(args[0], args.Count > 1 ? args[1] : "0", skill);
			}
		case ContentKeyword.random_generic_value:
			return new SkillParameterSelectRandomGenericValueFilter(info.Value, skill);
		case ContentKeyword.turn_damage_value:
			return new SkillParameterTurnDamageValueFilter(info.Value);
		case ContentKeyword.turn_damage_count:
			return new SkillParameterTurnDamageCountFilter(info.Value);
		case ContentKeyword.turn_heal_value:
			return new SkillParameterTurnHealValueFilter(info.Value);
		case ContentKeyword.turn_heal_count:
			return new SkillParameterTurnHealCountFilter(info.Value);
		case ContentKeyword.turn_heal_count_text:
			return new SkillParameterTurnHealCountTextFilter(info.Value);
		case ContentKeyword.turn_amount_value:
			return new SkillParameterTurnAmountValueFilter(info.Value);
		case ContentKeyword.turn_caused_damage_from_unit:
			return new SkillParameterTurnCausedDamageFromUnitFilter(info.Value);
		case ContentKeyword.is_turn:
			return new SkillParameterIsTurnFilter(info.Value);
		default:
			return null;
		}
	}

	/// <summary>
	/// The comparing condition of a condition term ("awake=true", "turn=self", "play_count&gt;=3"),
	/// or null.
	/// </summary>
	public static ISkillConditionChecker CreateConditionChecker(ContentInfo info, BattleCardBase ownerCard)
	{
		switch (info.Keyword)
		{
		case ContentKeyword.awake:
			return new SkillConditionAwake(info.Value);
		case ContentKeyword.wrath:
			return new SkillConditionWrath(info.Value);
		case ContentKeyword.resonance:
			return new SkillConditionResonance(info.Value);
		case ContentKeyword.berserk:
			return new SkillConditionHalfLife(info.Value);
		case ContentKeyword.trigger:
			return new SkillConditionTrigger(ownerCard, info.Value);
		case ContentKeyword.turn:
			return new SkillConditionTurn(ownerCard, info.Value);
		case ContentKeyword.play_count:
			{
				int count;
				// A value that does not parse leaves count at 0, so the comparison is made against
				// 0.
				int.TryParse(info.Value, out count);
				return new SkillConditionPlayCount(count, info.Operator);
			}
		case ContentKeyword.attacker_is:
			// Only the value other gives the other-side check; any other value, an empty one
			// included, checks the owner itself.
			return Str2ContentKeyword(info.Value) == ContentKeyword.other ? (ISkillConditionChecker)new SkillConditionAttakerIsOther(ownerCard) : new SkillConditionAttakerIsSelf(ownerCard);
		case ContentKeyword.be_attacked_is:
			return new SkillConditionBeAttackedIsSelf(ownerCard);
		default:
			return null;
		}
	}

	#endregion

	#region collections

	/// <summary>
	/// Adds one condition term of a skill to the collection.
	/// </summary>
	public static void SetupCondition(ConditionSkillFilterCollection collection, string args, BattleCardBase ownerCard, SkillBase skill)
	{
		// Null, empty and whitespace-only text add nothing.
		if (string.IsNullOrEmpty(args) || args.Trim() == string.Empty)
		{
			return;
		}
		string term = args.Trim();
		if (term.StartsWith("{"))
		{
			// A term in braces is a variable comparison and goes whole to
			// SkillVariableComareFilter, without being split into name, sign and value.
			collection.VariableCompareFilter.Add(new SkillVariableComareFilter(term));
			return;
		}
		var info = ParseContentInfo(term);
		// The side, target and time words fill single slots, so a later term with the same word
		// replaces an earlier one.
		switch (info.Keyword)
		{
		case ContentKeyword.character:
			collection.BattlePlayerFilter = CreateBattlePlayerFilter(info.Value);
			return;
		case ContentKeyword.target:
			collection.TargetFilter = CreateTargetFilter(info.Value, ownerCard);
			return;
		case ContentKeyword.past:
			// Only the value "false" gives the present; any other value, an empty one included,
			// looks at the past.
			collection.TimeFilter = info.Value == "false" ? (ISkillTimeFilter)new NowTimeFilter() : new PastTimeFilter();
			return;
		case ContentKeyword.attaching_ability:
			collection.TargetFilter = new SkillAttachingAbilityFilter(Str2ContentKeyword(info.Value));
			return;
		}
		// Terms that fill no slot are tried first as conditions, then as card filters; a term that
		// neither takes is logged and dropped, not thrown.
		var checker = CreateConditionChecker(info, ownerCard);
		if (checker != null)
		{
			collection.ConditionCheckerList.Add(checker);
			return;
		}
		var cardFilter = CreateCardFilter(info);
		if (cardFilter != null)
		{
			collection.CardFilterList.Add(cardFilter);
			return;
		}
		UnityEngine.Debug.LogWarning("unknown skill condition: " + term);
	}

	/// <summary>
	/// Builds one group of a skill's targets from its terms.
	/// </summary>
	public static ApplySkillFilterCollection.ApplyFilter CreateApplyFilter(string text, BattleCardBase ownerCard)
	{
		var filter = new ApplySkillFilterCollection.ApplyFilter();
		// Terms are cut at top-level '&' only, so a '&' inside brackets stays in its term.
		foreach (var term in SplitTopLevel(text, '&'))
		{
			// Skips the empty parts left by "a&&b" or by a trailing '&'.
			if (term.Trim() == string.Empty)
			{
				continue;
			}
			var info = ParseContentInfo(term);
			switch (info.Keyword)
			{
			case ContentKeyword.character:
				filter.BattlePlayerFilter = CreateBattlePlayerFilter(info.Value);
				continue;
			case ContentKeyword.target:
				filter.TargetFilter = CreateTargetFilter(info.Value, ownerCard);
				continue;
			case ContentKeyword.select:
				// The value is not checked here; an unknown word becomes none, which
				// CreateSelectFilter reads as every target unless random_count is set.
				filter.SelectType = Str2ContentKeyword(info.Value);
				continue;
			case ContentKeyword.turn_destroyed:
				filter.TurnTargetFilter = new SkillTurnDestroyedFilter(info.Value, info.Operator);
				continue;
			}
			var cardFilter = CreateCardFilter(info);
			if (cardFilter != null)
			{
				filter.CardFilterList.Add(cardFilter);
			}
			else
			{
				UnityEngine.Debug.LogWarning("unknown skill target: " + term);
			}
		}
		// Defaults are applied after all terms: the self side, and the owner card as target unless
		// turn_destroyed supplied the targets. So "card_type=unit" alone targets the owner card on
		// the self side, with the unit filter added.
		if (filter.BattlePlayerFilter == null)
		{
			filter.BattlePlayerFilter = new SelfBattlePlayerFilter();
		}
		if (filter.TargetFilter == null && filter.TurnTargetFilter == null)
		{
			filter.TargetFilter = new SkillTargetSelfFilter(ownerCard);
		}
		return filter;
	}

	/// <summary>
	/// The filter that picks among the targets: every one, some at random, the ones the player
	/// picks, or none.
	/// </summary>
	public static ISkillSelectFilter CreateSelectFilter(ContentKeyword selectType, SkillOptionValue optionValue, BattleCardBase ownerCard)
	{
		// Counts stay as text from the options, "1" when the option is absent.
		switch (selectType)
		{
		case ContentKeyword.random:
			return new SkillRandomSelectFilter(optionValue.GetOption(ContentKeyword.random_count, "1"), ownerCard);
		case ContentKeyword.cost_no_duplication_random:
			return new SkillCostNoDuplicationRandomSelectFilter(optionValue.GetOption(ContentKeyword.random_count, "1"), ownerCard);
		case ContentKeyword.user:
			return new SkillUserSelectFilter(optionValue.GetOption(ContentKeyword.select_count, "1"));
		case ContentKeyword.none:
			// With no select word, a random_count option alone is enough to pick at random.
			if (optionValue.HasInfoByName(ContentKeyword.random_count))
			{
				return new SkillRandomSelectFilter(optionValue.GetOption(ContentKeyword.random_count, "1"), ownerCard);
			}
			return new SkillSelectAllFilter();
		default:
			// all takes every target; any other word picks none.
			return selectType == ContentKeyword.all ? (ISkillSelectFilter)new SkillSelectAllFilter() : new SkillSelectNullFilter();
		}
	}

	/// <summary>
	/// Builds the filters of one variable ("me.inplay.unit.count" without its braces).
	/// The first word is the side (me when it names none), the second the place; the words after
	/// name the kinds of card and what is counted or read. A variable of a side's own values
	/// ("me.inplay.class.turn", "turn_play_cards") reads them from the side.
	/// </summary>
	public static void SetupVariable(VariableSkillFilterCollection collection, string text, BattleCardBase ownerCard, SkillBase skill)
	{
		// Braces are trimmed from both ends, and dots inside brackets do not cut a word.
		foreach (var word in SplitTopLevel(text.Trim().Trim('{', '}'), '.'))
		{
			var info = ParseContentInfo(word);
			// Only the first side word fills the side; a second one falls through to the steps
			// below.
			if (string.IsNullOrEmpty(info.Operator) && PLAYER_FILTER_NAMES.Contains(info.Name) && collection.BattlePlayerFilter == null)
			{
				collection.BattlePlayerFilter = CreateBattlePlayerFilter(info.Name);
				continue;
			}
			// The first bare word that names a place becomes the target, so "{op.hand.cost.max}"
			// gives the opponent, the hand, the cost reader and the max aggregate.
			if (string.IsNullOrEmpty(info.Operator) && collection.TargetFilter == null && collection.TurnTargetFilter == null)
			{
				var targetFilter = CreateTargetFilter(info.Name, ownerCard);
				if (targetFilter != null)
				{
					collection.TargetFilter = targetFilter;
					continue;
				}
			}
			switch (info.Keyword)
			{
			case ContentKeyword.count:
				collection.CardCountFilter = new SkillCardCountFilter(false);
				continue;
			case ContentKeyword.unique_base_card_id_card:
				collection.CardCountFilter = new SkillCardCountFilter(true);
				continue;
			case ContentKeyword.max:
			case ContentKeyword.min:
			case ContentKeyword.sum:
				collection.Aggregate = info.Keyword;
				continue;
			case ContentKeyword.turn:
			case ContentKeyword.pp:
			case ContentKeyword.pp_total:
			case ContentKeyword.ep:
			case ContentKeyword.turn_play_cards:
				// With a sign, these words leave the switch and are tried as readers and card
				// filters.
				if (string.IsNullOrEmpty(info.Operator))
				{
					collection.PlayerParameter = info.Keyword;
					continue;
				}
				break;
			case ContentKeyword.turn_destroyed:
				collection.TurnTargetFilter = new SkillTurnDestroyedFilter(info.Value, info.Operator);
				continue;
			case ContentKeyword.attaching_ability:
				collection.TargetFilter = new SkillAttachingAbilityFilter(Str2ContentKeyword(info.Value));
				continue;
			case ContentKeyword.past:
				// In a variable, past takes no value; any mention of it selects the past.
				collection.TimeFilter = new PastTimeFilter();
				continue;
			}
			// "cost" alone reads the cost, "cost<=3" keeps the cards of that cost; the values read
			// with words of their own ("fixed_generic_value=2") take them after '='
			var parameterFilter = string.IsNullOrEmpty(info.Operator) || (info.Operator == "=" && VALUED_PARAMETERS.Contains(info.Keyword)) ? CreateParameterSelectFilter(info, skill) : null;
			if (parameterFilter != null)
			{
				collection.ParameterSelectFilter = parameterFilter;
				continue;
			}
			var cardFilter = CreateCardFilter(info);
			if (cardFilter != null)
			{
				collection.CardFilterList.Add(cardFilter);
				continue;
			}
			// An unknown word is logged and skipped, and the rest of the variable is still built.
			UnityEngine.Debug.LogWarning("unknown skill variable word: " + word + " in " + text);
		}
		// Only the side gets a default here; unlike CreateApplyFilter, no target is filled in.
		if (collection.BattlePlayerFilter == null)
		{
			collection.BattlePlayerFilter = new SelfBattlePlayerFilter();
		}
	}

	#endregion
}

/// <summary>
/// The text a keyword stands for in skill texts.
/// </summary>
public static class ContentKeywordExt
{
	/// <summary>
	/// The text returned is the key used in _keywords, so it must equal the word used in skill
	/// texts.
	/// </summary>
	public static string ToStringCustom(this SkillFilterCreator.ContentKeyword keyword)
	{
		// "@class" is named "class" already; the names are the words themselves
		return keyword.ToString();
	}
}
