/*
 * Turns battle events into log lines by filling Data.SystemText templates with card names, numbers
 * and nested sub-texts, and keeps a per-turn tally of the local player's plays for room battles.
 * SetupStatic must run before the other members: it resets the room log on every call, but builds
 * the lookup tables used by BuildTextCantAttack only on its first call. BuildTextTurn opens a
 * fresh logInfo dictionary on the player's own turn in a room battle, and BuildTextPlay raises the
 * play counters. AddLogData then copies those counters into logInfo, zeroes them and totals the
 * card damage entries. All state is static, so every battle shares it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Zenvalor;

namespace Wizard.Battle.UI
{
	public class BattleLogUtility
	{
		/// <summary>
		/// Guards the one-time table setup in SetupStatic; without it a second call would Add
		/// duplicate keys and Dictionary.Add would throw ArgumentException.
		/// </summary>
		private static bool _isInitializedStatic = false;

		/// <summary>
		/// Holds one text factory per CantAttackType, so the text is fetched from SystemText when
		/// needed rather than when the table is built; it stays null until SetupStatic has run.
		/// </summary>
		private static Dictionary<CantAttackType, BattleLogUtility.FuncGetCantAttackText> _cantAttackTextFunc;

		/// <summary>
		/// Maps a skill's runtime Type to the builder that writes its attach text; the two Network
		/// skill types share builder classes with their plain counterparts.
		/// </summary>
		private static Dictionary<Type, BattleLogTextBuilderAttachSkill> _attachSkillTextFunc;

		private const string NETWORK_SKILL_PREFIX = "Network";

		/// <summary>
		/// Rebuilt by AddLogData as the sum of every logInfo entry whose key contains
		/// "card_damage".
		/// </summary>
		private static int total_damage;

		/// <summary>
		/// The counters spell_num, unit_num and field_num count only the local player's cards, are
		/// raised in BuildTextPlay and are zeroed by AddLogData after being copied.
		/// </summary>
		private static int spell_num;

		private static int unit_num;

		private static int field_num;

		/// <summary>
		/// Refreshed from PlayerPrefs on each BuildTextTurn call outside watch mode, and decides
		/// whether a new per-turn logInfo is opened.
		/// </summary>
		private static bool isInRoomBattle;

		/// <summary>
		/// Set by BuildTextTurn to the side whose turn header was last built.
		/// </summary>
		public static bool isMyturn;

		public static int damage_time;

		public static int quick_num;

		public static string begin_time;

		/// <summary>
		/// Keyed by the player's turn number; each value is the logInfo dictionary opened on that
		/// turn. SetupStatic replaces it with an empty dictionary.
		/// </summary>
		public static Dictionary<int, Dictionary<string, int>> roomBattleLog;

		/// <summary>
		/// The dictionary for the current own turn in a room battle; it is null after SetupStatic
		/// until BuildTextTurn creates one, and AddLogData needs it to be non-null.
		/// </summary>
		public static Dictionary<string, int> logInfo;

		/// <summary>
		/// The same character is written as a literal in GetCardWithCountText.
		/// </summary>
		public const char CARD_COUNT_CHAR = '×';

		private delegate string FuncGetCantAttackText();

		private delegate string FuncGetGainText(BattleCardBase gainFrom, int val1, SkillBase skill);

		/// <summary>
		/// Per-battle reset first, then the one-time table build; the early return keeps the reset
		/// part running on every call.
		/// </summary>
		public static void SetupStatic()
		{
			roomBattleLog = new Dictionary<int, Dictionary<string, int>>();
			logInfo = null;
			// Stamps the battle start with the user clock, formatted as year/month/day and 24-hour
			// time.
			begin_time = PlayerStaticData.UserTime.GetNowTime().ToString("yyyy/MM/dd HH:mm:ss");
			if (_isInitializedStatic)
			{
				return;
			}
			// Five entries, one per CantAttackType value used here; the Null entry yields an empty
			// string so callers still get text.
			_cantAttackTextFunc = new Dictionary<CantAttackType, BattleLogUtility.FuncGetCantAttackText>(5);
			_cantAttackTextFunc.Add(CantAttackType.Null, () => { return ""; });
			_cantAttackTextFunc.Add(CantAttackType.All, () => { return Data.SystemText.Get("BattleLog_0021"); });
			_cantAttackTextFunc.Add(CantAttackType.Class, () => { return Data.SystemText.Get("BattleLog_0022"); });
			// The Unit entry nests one template inside another: key 0219 fills the single argument
			// of key 0124.
			_cantAttackTextFunc.Add(CantAttackType.Unit, () => { return Data.SystemText.Get("BattleLog_0124", new string[]
			{
				Data.SystemText.Get("BattleLog_0219")
			}); });
			_cantAttackTextFunc.Add(CantAttackType.NotHasGuard, () => { return Data.SystemText.Get("BattleLog_0023"); });
			
			_attachSkillTextFunc = new Dictionary<Type, BattleLogTextBuilderAttachSkill>();
			_attachSkillTextFunc.Add(typeof(Skill_summon_token), new BattleLogTextBuilderAttachSummonToken());
			_attachSkillTextFunc.Add(typeof(Skill_summon_card), new BattleLogTextBuilderAttachSummonCard());
			_attachSkillTextFunc.Add(typeof(Skill_token_draw), new BattleLogTextBuilderAttachTokenDraw());
			_attachSkillTextFunc.Add(typeof(Skill_destroy), new BattleLogTextBuilderAttachDestroy());
			_attachSkillTextFunc.Add(typeof(Skill_return_card), new BattleLogTextBuilderAttachReturnCard());
			_attachSkillTextFunc.Add(typeof(Skill_draw), new BattleLogTextBuilderAttachDraw());
			_attachSkillTextFunc.Add(typeof(Skill_cost_change), new BattleLogTextBuilderAttachCostChange());
			_attachSkillTextFunc.Add(typeof(NetworkSkill_cost_change), new BattleLogTextBuilderAttachCostChange());
			_attachSkillTextFunc.Add(typeof(Skill_banish), new BattleLogTextBuilderAttachBanish());
			_attachSkillTextFunc.Add(typeof(Skill_damage), new BattleLogTextBuilderAttachDamage());
			_attachSkillTextFunc.Add(typeof(Skill_damage_modifier), new BattleLogTextBuilderAttachAddDamage());
			_attachSkillTextFunc.Add(typeof(Skill_damage_cut), new BattleLogTextBuilderAttachDamageCut());
			_attachSkillTextFunc.Add(typeof(Skill_powerup), new BattleLogTextBuilderAttachPowerUp());
			_attachSkillTextFunc.Add(typeof(Skill_discard), new BattleLogTextBuilderAttachDiscard());
			_attachSkillTextFunc.Add(typeof(Skill_attach_skill), new BattleLogTextBuilderAttachAttachSkill());
			_attachSkillTextFunc.Add(typeof(Skill_heal), new BattleLogTextBuilderAttachHeal());
			_attachSkillTextFunc.Add(typeof(Skill_rush), new BattleLogTextBuilderAttachRush());
			_attachSkillTextFunc.Add(typeof(NetworkSkill_rush), new BattleLogTextBuilderAttachRush());
			_attachSkillTextFunc.Add(typeof(Skill_pp_modifier), new BattleLogTextBuilderAttachPpModifier());
			_attachSkillTextFunc.Add(typeof(Skill_drain), new BattleLogTextBuilderAttachDrain());
			_attachSkillTextFunc.Add(typeof(Skill_ignore_guard), new BattleLogTextBuilderAttachIgnoreGuard());
			_attachSkillTextFunc.Add(typeof(Skill_not_be_attacked), new BattleLogTextBuilderAttachNotBeAttacked());
			_attachSkillTextFunc.Add(typeof(Skill_quick), new BattleLogTextBuilderAttachQuick());
			_attachSkillTextFunc.Add(typeof(Skill_sneak), new BattleLogTextBuilderAttachSneak());
			_attachSkillTextFunc.Add(typeof(Skill_guard), new BattleLogTextBuilderAttachGuard());
			_attachSkillTextFunc.Add(typeof(Skill_killer), new BattleLogTextBuilderAttachKiller());
			_attachSkillTextFunc.Add(typeof(Skill_update_deck), new BattleLogTextBuilderAttachUpdateDeck());
			_attachSkillTextFunc.Add(typeof(Skill_attack_by_life), new BattleLogTextBuilderAttachAttackByLife());
			_attachSkillTextFunc.Add(typeof(Skill_attack_count), new BattleLogTextBuilderAttachAttackCount());
			_attachSkillTextFunc.Add(typeof(Skill_possess_ep_modifier), new BattleLogTextBuilderAttachPossesEpModifier());
			_attachSkillTextFunc.Add(typeof(Skill_spell_charge), new BattleLogTextBuilderAttachSpellCharge());
			_attachSkillTextFunc.Add(typeof(Skill_cant_play), new BattleLogTextBuilderAttachCantPlay());
			_attachSkillTextFunc.Add(typeof(Skill_shield), new BattleLogTextBuilderAttachShield());
			_attachSkillTextFunc.Add(typeof(Skill_token_draw_modifier), new BattleLogTextBuilderAttachTokenDrawModifier());
			_attachSkillTextFunc.Add(typeof(Skill_evolve), new BattleLogTextBuilderAttachEvolve());
			_attachSkillTextFunc.Add(typeof(Skill_lose), new BattleLogTextBuilderAttachLose());
			_attachSkillTextFunc.Add(typeof(Skill_metamorphose), new BattleLogTextBuilderAttachMetamorphose());
			_isInitializedStatic = true;
		}

		/// <summary>
		/// Class (leader) cards have no card name to show, so they get a side-specific system text
		/// chosen by IsPlayer; every other card uses its base parameter name.
		/// </summary>
		public static string GetCardName(BattleCardBase card)
		{
			if (card.IsClass)
			{
				return Data.SystemText.Get(card.IsPlayer ? "BattleLog_0003" : "BattleLog_0004");
			}
			return card.BaseParameter.CardName;
		}

		/// <summary>
		/// Appends the count only above one: name and 3 give "Name×3", while 1, 0 or a negative
		/// count give the bare name.
		/// </summary>
		public static string GetCardWithCountText(BattleCardBase card, int num)
		{
			if (num > 1)
			{
				return BattleLogUtility.GetCardName(card) + "×" + num.ToString();
			}
			return BattleLogUtility.GetCardName(card);
		}

		/// <summary>
		/// True only for a dead card that is not a class card, so class deaths are never logged by
		/// this check.
		/// </summary>
		public static bool IsAddLogDeath(BattleCardBase card)
		{
			if (!card.IsDead)
			{
				return false;
			}
			if (card.IsClass)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only a SelfBattlePlayerFilter picks key 0218; any other filter, or none at all, falls to
		/// key 0219.
		/// </summary>
		public static string GetSkillTargetPlayerText(SkillBase skill)
		{
			if (!(skill.ApplyBattlePlayerFilter is SelfBattlePlayerFilter))
			{
				return Data.SystemText.Get("BattleLog_0219");
			}
			return Data.SystemText.Get("BattleLog_0218");
		}

		/// <summary>
		/// Reads the turn number of the side named by isSelfTurn, so each side's header shows its
		/// own turn count.
		/// </summary>
		public static string BuildTextTurn(bool isSelfTurn)
		{
			int turn = (!isSelfTurn) ? BattleManagerBase.GetIns().BattleEnemy.Turn : BattleManagerBase.GetIns().BattlePlayer.Turn;
			isMyturn = isSelfTurn;
			string result = string.Empty;
			// Watching a live battle uses its own pair of header keys and skips the room-battle
			// tally; a replay takes the normal path.
			if (GameMgr.GetIns().IsWatchBattle && !GameMgr.GetIns().IsReplayBattle)
			{
				result = Data.SystemText.Get((!isSelfTurn) ? "BattleLog_0222" : "BattleLog_0221", new string[]
				{
					turn.ToString()
				});
			}
			else
			{
				result = Data.SystemText.Get((!isSelfTurn) ? "BattleLog_0002" : "BattleLog_0001", new string[]
				{
					turn.ToString()
				});
				isInRoomBattle = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.IS_IN_ROOM_BATTLE);
				// Only the local player's own turns open a new logInfo. If roomBattleLog already
				// holds this turn, the new dictionary is not added and the stored one is kept.
				if (isInRoomBattle && isSelfTurn)
				{
					BattleLogUtility.logInfo = new Dictionary<string, int>();
					if (!BattleLogUtility.roomBattleLog.ContainsKey(turn))
					{
						BattleLogUtility.roomBattleLog.Add(turn, BattleLogUtility.logInfo);
					}
				}
			}
			return result;
		}

		public static string BuildTextCost(int cost)
		{
			return Data.SystemText.Get("BattleLog_0141", new string[]
			{
				cost.ToString()
			});
		}

		/// <summary>
		/// Zero changed cards gets a separate text with no number, so "0" is never shown.
		/// </summary>
		public static string BuildTextMulliganChanged(int changedNum)
		{
			if (changedNum == 0)
			{
				return Data.SystemText.Get("BattleLog_0079");
			}
			return Data.SystemText.Get("BattleLog_0080", new string[]
			{
				changedNum.ToString()
			});
		}

		/// <summary>
		/// The card type word is key 0211 for units and key 0212 for any other card, including
		/// spells and fields.
		/// </summary>
		public static string BuildTextSummon(BattleCardBase card, int summonCount)
		{
			string countText = summonCount.ToString();
			string cardTypeText = string.Empty;
			if (card.IsUnit)
			{
				cardTypeText = Data.SystemText.Get("BattleLog_0211");
			}
			else
			{
				cardTypeText = Data.SystemText.Get("BattleLog_0212");
			}
			return Data.SystemText.Get("BattleLog_0250", new string[]
			{
				BattleLogUtility.GetCardName(card),
				countText,
				cardTypeText
			});
		}

		/// <summary>
		/// Spells return early, so a spell never reaches the unit or field counters. The counters
		/// move only for the local player's cards, but the log line is built for both sides.
		/// </summary>
		public static string BuildTextPlay(BattleCardBase card)
		{
			if (card.IsSpell)
			{
				if (card.IsPlayer)
				{
					BattleLogUtility.spell_num++;
				}
				return Data.SystemText.Get("BattleLog_0024", new string[]
				{
					BattleLogUtility.GetCardName(card)
				});
			}
			if (card.IsPlayer)
			{
				if (card.IsUnit)
				{
					BattleLogUtility.unit_num++;
				}
				// Not an else branch: a card flagged both unit and field would raise both
				// counters.
				if (card.IsField || card.IsChantField)
				{
					BattleLogUtility.field_num++;
				}
			}
			return Data.SystemText.Get("BattleLog_0025", new string[]
			{
				BattleLogUtility.GetCardName(card)
			});
		}

		public static string BuildTextEvolve()
		{
			return Data.SystemText.Get("BattleLog_0039");
		}

		public static string BuildTextFusion()
		{
			return Data.SystemText.Get("BattleLog_0267");
		}

		public static string BuildTextGeton()
		{
			return Data.SystemText.Get("BattleLog_0270");
		}

		public static string BuildTextGetoff()
		{
			return Data.SystemText.Get("BattleLog_0271");
		}

		/// <summary>
		/// Uses .NET three-part formats (positive;negative;zero) so positive values always carry a
		/// sign: 3 gives "+3" and -2 gives "-2". Zero prints "+0" unless the value is negative
		/// (which cannot reach that section) or its isMinusZero flag is set, in which case it
		/// prints "-0", so a zero reduction can still read as a loss.
		/// </summary>
		public static void GetBuffValueStringFormatted(int addAttack, int addLife, ref string retAttack, ref string retLife, bool isMinusZeroAttack = false, bool isMinusZeroLife = false)
		{
			string attackFormat = (addAttack < 0 || isMinusZeroAttack) ? "+#;-#;-0" : "+#;-#;+0";
			string lifeFormat = (addLife < 0 || isMinusZeroLife) ? "+#;-#;-0" : "+#;-#;+0";
			retAttack = addAttack.ToString(attackFormat);
			retLife = addLife.ToString(lifeFormat);
		}

		/// <summary>
		/// For a card in the opponent's hand, the generic buff text becomes the inner part of the
		/// longer template 0223, together with target side, hand word, specific card and place.
		/// Otherwise only the short buff text 0086 is returned.
		/// </summary>
		public static string BuildTextBuffInHandAdd(int addAttack, int addLife, SkillBase skill, bool isTargetInOpponentHand = false)
		{
			string attackText = string.Empty;
			string lifeText = string.Empty;
			BattleLogUtility.GetBuffValueStringFormatted(addAttack, addLife, ref attackText, ref lifeText, false, false);
			if (isTargetInOpponentHand)
			{
				string specificCard = BattleLogTextBuilderAttachSkill._GetSpecificCard(skill, true, true);
				string playerAndPlace = BattleLogUtility.GetPlayerAndPlace(skill, SkillFilterCreator.ContentKeyword.hand);
				return Data.SystemText.Get("BattleLog_0223", new string[]
				{
					BattleLogUtility.GetSkillTargetPlayerText(skill),
					Data.SystemText.Get("BattleLog_0206"),
					specificCard,
					Data.SystemText.Get("BattleLog_0040", new string[]
					{
						attackText,
						lifeText
					}),
					playerAndPlace
				});
			}
			return Data.SystemText.Get("BattleLog_0086", new string[]
			{
				attackText,
				lifeText
			});
		}

		public static string BuildTextBuffInDeckAdd(SkillBase skill, bool isSelf, int addAttack, int addLife)
		{
			string attackText = string.Empty;
			string lifeText = string.Empty;
			BattleLogUtility.GetBuffValueStringFormatted(addAttack, addLife, ref attackText, ref lifeText, false, false);
			string specificCard = BattleLogTextBuilderAttachSkill._GetSpecificCard(skill, true, true);
			// Any filter other than OpponentBattlePlayerFilter, including none, is written as
			// "me".
			string targetPlayerText = BattleLogTextBuilderAttachSkill._ConvertSkillConditionCharacter((!(skill.ApplyBattlePlayerFilter is OpponentBattlePlayerFilter)) ? ContentKeywordExt.ToStringCustom(SkillFilterCreator.ContentKeyword.me) : ContentKeywordExt.ToStringCustom(SkillFilterCreator.ContentKeyword.op));
			string playerAndPlace = BattleLogUtility.GetPlayerAndPlace(skill, SkillFilterCreator.ContentKeyword.deck);
			string buffText = Data.SystemText.Get("BattleLog_0040", new string[]
			{
				attackText,
				lifeText
			});
			return Data.SystemText.Get("BattleLog_0223", new string[]
			{
				targetPlayerText,
				Data.SystemText.Get("BattleLog_0207"),
				specificCard,
				buffText,
				playerAndPlace
			});
		}

		/// <summary>
		/// Plain "attack/life" with no template, for example 2 and 0 give "+2/+0", or "+2/-0" when
		/// isMinusZeroLife is true.
		/// </summary>
		public static string BuildTextBuffAdd(int addAttack, int addLife, bool isMinusZeroAttack = false, bool isMinusZeroLife = false)
		{
			string attackText = string.Empty;
			string lifeText = string.Empty;
			BattleLogUtility.GetBuffValueStringFormatted(addAttack, addLife, ref attackText, ref lifeText, isMinusZeroAttack, isMinusZeroLife);
			return attackText + "/" + lifeText;
		}

		/// <summary>
		/// Each stat picks its value separately: the negated gain is used when the add value is -1
		/// or the gain is not -1, and otherwise the add value itself is used. For example, add 2
		/// with gain -1 gives "+2", and add 2 with gain 3 gives "-3".
		/// </summary>
		public static string BuildTextBuffAdd(int addAttack, int addLife, int gainAttack, int gainLife)
		{
			string attackText = string.Empty;
			string lifeText = string.Empty;
			BattleLogUtility.GetBuffValueStringFormatted(((addAttack == -1 || gainAttack != -1) ? (-gainAttack) : addAttack), ((addLife == -1 || gainLife != -1) ? (-gainLife) : addLife), ref attackText, ref lifeText, false, false);
			return Data.SystemText.Get("BattleLog_0040", new string[]
			{
				attackText,
				lifeText
			});
		}

		/// <summary>
		/// Raw text with no template: 2 and 1 give "x2/x1".
		/// </summary>
		public static string BuildTextBuffMultiply(int multiplyAttack, int multiplyLife)
		{
			return "x" + multiplyAttack + "/x" + multiplyLife;
		}

		public static string BuildTextDamageCut(int cutAmount)
		{
			return Data.SystemText.Get("BattleLog_0044", new string[]
			{
				cutAmount.ToString()
			});
		}

		public static string BuildTextHeal(BattleCardBase healBefore, int healAmount)
		{
			return Data.SystemText.Get("BattleLog_0046", new string[]
			{
				healAmount.ToString()
			});
		}

		/// <summary>
		/// The amount is the before-life minus the after-life, so 5 and 2 give 3; it is negative if
		/// the after card has more life.
		/// </summary>
		public static string BuildTextDamage(BattleCardBase damageBefore, BattleCardBase damageAfter)
		{
			return Data.SystemText.Get("BattleLog_0047", new string[]
			{
				BattleLogUtility.GetCardName(damageBefore),
				(damageBefore.Life - damageAfter.Life).ToString()
			});
		}


		public static string BuildTextDestroy(BattleCardBase destroyedCard)
		{
			return Data.SystemText.Get("BattleLog_0048");
		}

		public static string BuildTextBanish()
		{
			return Data.SystemText.Get("BattleLog_0049");
		}

		/// <summary>
		/// For a card in the opponent's hand, the new card's name comes from CardMaster by
		/// metamorphoseCardID, because newCard is not used on that path. Skill must then be
		/// non-null.
		/// </summary>
		public static string BuildTextMetamorphose(BattleCardBase newCard, BattleCardBase oldCard, SkillBase skill = null, bool isTargetInOpponentHand = false, int metamorphoseCardID = 0)
		{
			if (isTargetInOpponentHand)
			{
				string specificCard = BattleLogTextBuilderAttachSkill._GetSpecificCard(skill, true, true);
				string cardName = CardMaster.GetInstanceForBattle().GetCardParameterFromId(metamorphoseCardID).CardName;
				string playerAndPlace = BattleLogUtility.GetPlayerAndPlace(skill, SkillFilterCreator.ContentKeyword.hand);
				return Data.SystemText.Get("BattleLog_0228", new string[]
				{
					BattleLogUtility.GetSkillTargetPlayerText(skill),
					Data.SystemText.Get("BattleLog_0206"),
					specificCard,
					Data.SystemText.Get("BattleLog_0231", new string[]
					{
						cardName
					}),
					playerAndPlace
				});
			}
			// The normal path names the old card and then the new one, and ignores skill and the
			// ID.
			return Data.SystemText.Get("BattleLog_0050", new string[]
			{
				BattleLogUtility.GetCardName(oldCard),
				BattleLogUtility.GetCardName(newCard)
			});
		}

		public static string BuildTextUniteMaterial()
		{
			return Data.SystemText.Get("BattleLog_0051");
		}

		public static string BuildTextAwake()
		{
			return Data.SystemText.Get("BattleLog_0052");
		}

		public static string BuildTextBerserk()
		{
			return Data.SystemText.Get("BattleLog_0053");
		}

		public static string BuildTextNecromance()
		{
			return Data.SystemText.Get("BattleLog_0054");
		}

		public static string BuildTextLose()
		{
			return Data.SystemText.Get("BattleLog_0085");
		}

		public static string BuildTextLoseLastWords()
		{
			return Data.SystemText.Get("BattleLog_0203");
		}

		public static string BuildTextRobLastWords()
		{
			return Data.SystemText.Get("BattleLog_0202");
		}

		public static string BuildTextChangeClan(CardBasePrm.ClanType newClan, SkillBase skill, bool isTargetInOpponentHand = false)
		{
			// Like BuildTextChangeTribe, the plain path returns only the short change text, and
			// the opponent-hand path wraps it in template 0227 with side, hand word, specific card
			// and place.
			string clanNameByKey = GameMgr.GetIns().GetDataMgr().GetClanNameByKey((int)newClan);
			if (isTargetInOpponentHand)
			{
				string specificCard = BattleLogTextBuilderAttachSkill._GetSpecificCard(skill, true, true);
				string playerAndPlace = BattleLogUtility.GetPlayerAndPlace(skill, SkillFilterCreator.ContentKeyword.hand);
				return Data.SystemText.Get("BattleLog_0227", new string[]
				{
					BattleLogUtility.GetSkillTargetPlayerText(skill),
					Data.SystemText.Get("BattleLog_0206"),
					specificCard,
					Data.SystemText.Get("BattleLog_0087", new string[]
					{
						clanNameByKey
					}),
					playerAndPlace
				});
			}
			return Data.SystemText.Get("BattleLog_0087", new string[]
			{
				clanNameByKey
			});
		}

		public static string BuildTextChangeTribe(CardBasePrm.TribeType newTribe, SkillBase skill, bool isTargetInOpponentHand = false)
		{
			string tribeName = DataMgr.GetTribeNameByKey((int)newTribe);
			if (isTargetInOpponentHand)
			{
				string specificCard = BattleLogTextBuilderAttachSkill._GetSpecificCard(skill, true, true);
				string playerAndPlace = BattleLogUtility.GetPlayerAndPlace(skill, SkillFilterCreator.ContentKeyword.hand);
				return Data.SystemText.Get("BattleLog_0227", new string[]
				{
					BattleLogUtility.GetSkillTargetPlayerText(skill),
					Data.SystemText.Get("BattleLog_0206"),
					specificCard,
					Data.SystemText.Get("BattleLog_0088", new string[]
					{
						tribeName
					}),
					playerAndPlace
				});
			}
			return Data.SystemText.Get("BattleLog_0088", new string[]
			{
				tribeName
			});
		}

		/// <summary>
		/// Always signed: 2 gives "+2", 0 gives "+0" and -1 gives "-1".
		/// </summary>
		public static string BuildTextChangePlayCount(int cnt)
		{
			return Data.SystemText.Get("BattleLog_0096", new string[]
			{
				cnt.ToString("+#;-#;+0")
			});
		}

		/// <summary>
		/// Shares key 0024 with the spell line in BuildTextPlay, but counts nothing.
		/// </summary>
		public static string BuildTextTimingCallSkill(BattleCardBase card)
		{
			return Data.SystemText.Get("BattleLog_0024", new string[]
			{
				BattleLogUtility.GetCardName(card)
			});
		}

		public static string BuildTextTimingWhenPlay(BattleCardBase card)
		{
			return Data.SystemText.Get("BattleLog_0055", new string[]
			{
				BattleLogUtility.GetCardName(card)
			});
		}

		public static string BuildTextTimingWhenDestroy(BattleCardBase card)
		{
			return Data.SystemText.Get("BattleLog_0056", new string[]
			{
				BattleLogUtility.GetCardName(card)
			});
		}

		public static string BuildTextTimingOther(BattleCardBase card)
		{
			return Data.SystemText.Get("BattleLog_0057", new string[]
			{
				BattleLogUtility.GetCardName(card)
			});
		}

		/// <summary>
		/// The text is also handed to the simple-effect manager together with its type. The indexer
		/// throws KeyNotFoundException for a type outside the five table entries, and the table is
		/// null if SetupStatic has not run.
		/// </summary>
		public static string BuildTextCantAttack(CantAttackType type)
		{
			string text = _cantAttackTextFunc[type]();
			NtSimpleEffectMgr.GetInstance().AddAttackType(text, type);
			return text;
		}

		/// <summary>
		/// Chooses the self or opponent variant of a place word by the skill's player filter.
		/// Places other than in-play, hand and deck give an empty string, which then fills the
		/// template slot as nothing.
		/// </summary>
		public static string GetPlayerAndPlace(SkillBase skill, SkillFilterCreator.ContentKeyword place)
		{
			bool isSelf = skill.ApplyBattlePlayerFilter is SelfBattlePlayerFilter;
			switch (place)
			{
			case SkillFilterCreator.ContentKeyword.inplay:
				return Data.SystemText.Get(isSelf ? "BattleLog_0240" : "BattleLog_0243");
			case SkillFilterCreator.ContentKeyword.hand:
				return Data.SystemText.Get(isSelf ? "BattleLog_0241" : "BattleLog_0244");
			case SkillFilterCreator.ContentKeyword.deck:
				return Data.SystemText.Get(isSelf ? "BattleLog_0242" : "BattleLog_0245");
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Only arrays of two or three numbers have templates (0265 and 0239); any other length,
		/// including empty, gives an empty string. A null array throws at Length.
		/// </summary>
		public static string BuildTextRandomArray(int[] randomArray)
		{
			int length = randomArray.Length;
			if (length != 2)
			{
				if (length == 3)
				{
					return Data.SystemText.Get("BattleLog_0239", new string[]
					{
						randomArray[0].ToString(),
						randomArray[1].ToString(),
						randomArray[2].ToString()
					});
				}
			}
			else
			{
				return Data.SystemText.Get("BattleLog_0265", new string[]
				{
					randomArray[0].ToString(),
					randomArray[1].ToString()
				});
			}
			return string.Empty;
		}

		public static string BuildTextAttachSkill(SkillBase attachedSkill, SkillBase skill, bool isBuffText, bool isKeyWordCodeDelete = true, bool isNow = true, bool isTargetInOpponentHand = false)
		{
			if (isTargetInOpponentHand)
			{
				// The random-select word is added only when the skill picks its targets with
				// SkillRandomSelectFilter, and the slot is left empty otherwise.
				string arg = (!(skill.ApplySelectFilter is SkillRandomSelectFilter)) ? string.Empty : Data.SystemText.Get("BattleLog_0151");
				string specificCard = BattleLogTextBuilderAttachSkill._GetSpecificCard(skill, true, true);
				string playerAndPlace = BattleLogUtility.GetPlayerAndPlace(skill, SkillFilterCreator.ContentKeyword.hand);
				return Data.SystemText.Get("BattleLog_0229", new string[]
				{
					BattleLogUtility.GetSkillTargetPlayerText(skill),
					Data.SystemText.Get("BattleLog_0206"),
					arg,
					specificCard,
					Data.SystemText.Get("BattleLog_0005", new string[]
					{
						BattleLogUtility.BuildAttachSkillText(attachedSkill, isBuffText, isKeyWordCodeDelete, isNow)
					}),
					playerAndPlace
				});
			}
			return Data.SystemText.Get("BattleLog_0005", new string[]
			{
				BattleLogUtility.BuildAttachSkillText(attachedSkill, isBuffText, isKeyWordCodeDelete, isNow)
			});
		}

		public static string BuildAttachSkillText(SkillBase attachedSkill, bool isBuffText, bool isKeyWordCodeDelete = true, bool isNow = true)
		{
			return string.Empty;
		}

		private static string DeleteKeywordCode(string battleLogText)
		{
			return Regex.Replace(battleLogText, "(\\[[^ub\\]]*\\])?(\\[/?[ub]\\])?", string.Empty);
		}

		/// <summary>
		/// Should follow BuildTextTurn on a room-battle own turn, since logInfo must exist. Each
		/// counter is written only if its key is absent, so a second call on the same dictionary
		/// keeps the first values even though the counters were zeroed in between.
		/// </summary>
		public static void AddLogData()
		{
			if (!BattleLogUtility.logInfo.ContainsKey("spell_num"))
			{
				BattleLogUtility.logInfo.Add("spell_num", BattleLogUtility.spell_num);
			}
			if (!BattleLogUtility.logInfo.ContainsKey("unit_num"))
			{
				BattleLogUtility.logInfo.Add("unit_num", BattleLogUtility.unit_num);
			}
			if (!BattleLogUtility.logInfo.ContainsKey("field_num"))
			{
				BattleLogUtility.logInfo.Add("field_num", BattleLogUtility.field_num);
			}
			if (!BattleLogUtility.logInfo.ContainsKey("quick_num"))
			{
				BattleLogUtility.logInfo.Add("quick_num", BattleLogUtility.quick_num);
			}
			// Zeroing here starts the next turn's tally from nothing; damage_time and total_damage
			// are cleared along with the play counters.
			BattleLogUtility.damage_time = 0;
			BattleLogUtility.total_damage = 0;
			BattleLogUtility.spell_num = 0;
			BattleLogUtility.unit_num = 0;
			BattleLogUtility.field_num = 0;
			BattleLogUtility.quick_num = 0;
			// Sums every entry whose key contains "card_damage": entries of 3 and 4 give a
			// total_damage of 7. The counter entries added above do not match this key text, so
			// they are not counted.
			foreach (KeyValuePair<string, int> entry in BattleLogUtility.logInfo)
			{
				if (entry.Key.Contains("card_damage"))
				{
					BattleLogUtility.total_damage += entry.Value;
				}
			}
			if (!BattleLogUtility.logInfo.ContainsKey("total_damage"))
			{
				BattleLogUtility.logInfo.Add("total_damage", BattleLogUtility.total_damage);
			}
		}
	}
}
