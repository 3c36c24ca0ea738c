/*
 * Holds a snapshot of the enemy side's battle state, exposed through IBattlePlayerReadOnlyInfo so
 * the enemy AI can read it. Callers fill most values through the public setters.
 * SetClassAndInPlayCards is the one method that builds card lists from live BattleCardBase
 * sequences. Any collection property that has not been assigned stays null, except the
 * super-skybound-art list, which starts empty. The turn-specific query methods ignore their
 * arguments and return empty or zero results.
 */
using System.Collections.Generic;
using System.Linq;

using CodeStage.AntiCheat.ObscuredTypes;

using Wizard.Battle;

/// <summary>
/// 敵AI に渡す情報をもつクラス。
/// </summary>
public class BattleEnemyInfoAIEstimator : IBattlePlayerReadOnlyInfo
{
	/// <summary>
	/// Fixed to false, so any code that checks the interface for the player side treats this object
	/// as the opponent.
	/// </summary>
	public bool IsPlayer { get { return false; } }
	public bool IsSelfTurn { get; set; }

	public int PpTotal { get; set; }
	public int Pp { get; set; }

	public int Turn { get; set; }
	/// <summary>
	/// ObscuredInt comes from the anti-cheat library and keeps the value encoded in memory. It
	/// converts implicitly to and from int, so callers can assign it like a plain int.
	/// </summary>
	public ObscuredInt CurrentEpCount { get; set; }
	public int EvolveWaitTurnCount { get; set; }
	public int UsedEpCount { get; set; }
	public bool IsShortageDeckLose { get; set; }

	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoDeckCards
	{
		get;
		set;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoHandCards
	{
		get;
		set;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoClassAndInPlayCards
	{
		get;
		set;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoCemeterys
	{
		get;
		set;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoBanishCards
	{
		get;
		set;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoNecromanceZoneCards
	{
		get;
		set;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoReturnCards
	{
		get;
		set;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoSkillDestroyedCards
	{
		get;
		set;
	}
	
	/// <summary>
	/// Nested sequences: each inner sequence is one group of cards.
	/// </summary>
	public IEnumerable<IEnumerable<IReadOnlyBattleCardInfo>> SkillInfoLastTargets
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoInHandCards  // スキルで手札に戻ったカード
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoDiscards  // スキルで手札から捨てたカード
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoDiscardedCards  // スキルで捨てられたカード
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoHealingCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoSkillSummonedCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoSummonedCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoEvolutionCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoEvolvedCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoDestroyedWhenDestroyCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoTurnPlayCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoTurnDrawCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoTurnSummonCards
	{
		get;
		set;
	}
	public IEnumerable<BattlePlayerBase.TurnAndCard> SkillInfoPastSummonCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGamePlayCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoOkCardInProcess
	{
		get;
		set;
	}
	public IEnumerable<BattlePlayerBase.TurnAndCard> SkillInfoTurnDestroyCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameSummonCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoInplayMetamorphosedCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameBurialRiteCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameDrawCards
	{
		get;
		set;
	}
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameLeftCards
	{
		get;
		set;
	}

	/// <summary>
	/// This is a getter-only auto property with no constructor to assign it, so it always yields
	/// the shared empty sequence and is never null.
	/// </summary>
	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameSuperSkyboundArtCards
	{
		get;
	} = Enumerable.Empty<IReadOnlyBattleCardInfo>();


	/// <summary>
	/// Also an ObscuredInt, unlike the other per-turn counters, which are plain int.
	/// </summary>
	public ObscuredInt TurnPlayCardCount { get; set; }
	public int TurnNecromanceCount { get; set; }
	public int TurnEvolveCount { get; set; }

	public int RallyCount { get; set; }

	public int DeckBanishCount { get; set; }

	/// <summary>ゲーム中のレゾナンス発動回数</summary>
	public int GameResonanceStartCount { get; set; }
	/// <summary>ターン中のレゾナンス発動回数</summary>
	public int TurnResonanceStartCount { get; set; }

	public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoInPlayCards { get; set; }

	public IReadOnlyBattleCardInfo SkillInfoClass { get; set; }

	/// <summary>
	/// Only the list reference is fixed. Callers add to and clear its contents directly, and it
	/// starts out empty.
	/// </summary>
	public List<int> TurnStartLifeList { get; } = new List<int>();

	/// <summary>
	/// Both lists are rebuilt from their sources on every call. The snapshot therefore does not
	/// follow later additions to or removals from the source collections, although the card objects
	/// themselves are shared.
	/// </summary>
	public void SetClassAndInPlayCards(IEnumerable<BattleCardBase> InPlayCards, IEnumerable<BattleCardBase> ClassAndInPlayCards)
	{
		SkillInfoClassAndInPlayCards = ConvertToSkillInfoCollection(ClassAndInPlayCards);
		SkillInfoInPlayCards = ConvertToSkillInfoCollection(InPlayCards);
	}

	/// <summary>
	/// The source is enumerated eagerly into a new List. Each card is stored through an implicit
	/// reference conversion, which requires BattleCardBase to implement IReadOnlyBattleCardInfo. A
	/// null source gives an empty array, so readers never see null from this path.
	/// </summary>
	private IEnumerable<IReadOnlyBattleCardInfo> ConvertToSkillInfoCollection(IEnumerable<BattleCardBase> cards)
	{
		if (cards == null)
		{
			return new IReadOnlyBattleCardInfo[0];
		}

		var skillInfos = new List<IReadOnlyBattleCardInfo>();
		foreach (var card in cards)
		{
			skillInfos.Add(card);
		}
		return skillInfos;
	}

	/// <summary>
	/// Returns a new empty list for every target and turnOffset.
	/// </summary>
	public IEnumerable<IReadOnlyBattleCardInfo> GetSpecificTurnDestroyCards(string target, int turnOffset)
	{
		return new List<IReadOnlyBattleCardInfo>();
	}

	/// <summary>
	/// Returns 0 for every argument combination.
	/// </summary>
	public int GetSpecificTurnWhenHealingCount(string target, int turnOffset, bool isTextKeyword)
	{
		return 0;
	}
}
