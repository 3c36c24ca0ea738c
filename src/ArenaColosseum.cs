using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;

/// <summary>
/// The colosseum as the player sees it: the event and its rule, the stages and groups with their
/// times, the player's own round, battles and rewards, and the draft of a take-two colosseum.
/// </summary>
public class ArenaColosseum : ArenaEntryDataBase
{
	/// <summary>The deck rules a colosseum is held with.</summary>
	public enum eRule
	{
		None = 0,
		RotationBo1,
		UnlimitedBo1,
		TwoPick,
		TwoPickChaos,
		HOF,
		WindFall,
	}

	/// <summary>
	/// The player's round by its server id; the groups of a stage are numbered B before A, and
	/// the finals come after the earlier rounds.
	/// </summary>
	public enum eRound
	{
		Undecided = 0,
		Round1 = 1,
		Round2B = 2,
		Round2A = 3,
		FinalB = 4,
		FinalA = 5,
		Lose = 6,
		FinalNotAdvance = 7,
	}

	public enum eStageNo
	{
		Stage1 = 1,
		Stage2 = 2,
		FinalStage = 3,
		Max = 4,
	}

	/// <summary>The banner shown after a battle that decided the player's next round.</summary>
	public enum eResultEffect
	{
		None,
		GroupA,
		GroupB,
		Final,
	}

	/// <summary>Where the draft of a take-two colosseum stands (the server's two_pick_status).</summary>
	public enum eEntryStatus
	{
		TwoPickClassSelect = 0,
		TwoPickCardSelect = 1,
		SetUpComplete = 2,
	}

	/// <summary>The deck_format codes of the server: the client's Format plus one, and chaos.</summary>
	public const int API_FORMAT_ROTATION = (int)Format.Rotation + 1;
	public const int API_FORMAT_UNLIMITED = (int)Format.Unlimited + 1;
	public const int API_FORMAT_TWO_PICK = (int)Format.TwoPick + 1;
	public const int API_FORMAT_TWO_PICK_CHAOS = (int)Format.TwoPick + 2;
	public const int API_FORMAT_HOF = (int)Format.Hof + 1;
	public const int API_FORMAT_WINDFALL = (int)Format.Windfall + 1;

	public const int ROUND_DETAIL_NUM = 5;
	public const int DECK_CARD_NUM = 40;
	public const int TWO_PICK_DECK_CARD_NUM = 30;

	/// <summary>The times, name and sizes of one group of a stage.</summary>
	public class RoundDetail
	{
		public string RoundTimeText = "";
		public string RoundTimeStartText = "";
		public string RoundTimeEndText = "";
		public string GroupName = "";
		public int MaxBattleNum;
		public int BreakThroughNum;
		public int MaxEntryNum;
	}

	/// <summary>The draft of a take-two colosseum.</summary>
	public class TwoPickInfo
	{
		public CandidateClass CandidateClass = new CandidateClass();
		public CandidateChaos CandidateChaos = new CandidateChaos();
		public CandidateCardInfo CandidateCard = new CandidateCardInfo();
		public Deck DeckData = new Deck();

		public TwoPickInfo()
		{
			DeckData.cardIds = new int[0];
		}
	}

	// The event.
	public int ColosseumId;
	public string Name = "";
	public bool IsColosseumPeriod;
	public bool IsRoundPeriod;
	public bool IsSpecialMode;
	public bool NeedsFirstTips;
	public bool IsFreeEntry;
	public bool IsDeckEntry;
	public bool IsDeckDeleted;
	public bool IsRankMatching;
	public string ColosseumTimeText = "";
	public string NowRoundTimeText = "";
	public string AnnounceNoUrl_NT = "";
	public eStageNo StageNo = eStageNo.Stage1;
	public eStageNo FocusStageNo = eStageNo.Max;
	public int FinalRoundEliminateCount;
	public RoundDetail[] DetailData = new RoundDetail[ROUND_DETAIL_NUM];

	// The time left: the server's unix time of the next change, and the server's and the
	// device's clocks when it was read.
	public long RemainingUnixTime;
	public double RemainingServerUnixTime;
	public float RemainingSinceTime;

	// The rule.
	public eRule Rule { get; private set; }
	public Format DeckFormat { get; private set; }
	public bool IsTwoPickRule { get; private set; }
	public bool IsSpecialDeckSelectRule { get; private set; }
	public bool IsDeckMaxNumberChange { get; private set; }
	public int DeckMaxNumber { get; private set; }

	// The player.
	public eRound Round = eRound.Undecided;
	public eRound NextRound = eRound.Undecided;
	public int ServerRoundId;
	public bool IsRetry;
	public int RetryRemainingNum;
	public bool IsLastDay;
	public bool IsClear;
	public bool IsFinish;
	public bool IsFinalRoundTry;
	public eEntryStatus EntryStatus = eEntryStatus.SetUpComplete;
	public int DeckEntryId;
	public List<DeckData> DeckList = new List<DeckData>();
	public int BattleMax;
	public List<bool> BattleResultList = new List<bool>();
	public int WinBattleNum;
	public int ClearWinNum;
	public List<int> BoxGradeList = new List<int>();
	public List<ReceivedReward> RewardList = new List<ReceivedReward>();
	public TwoPickInfo TwoPickData = new TwoPickInfo();

	public ArenaColosseum()
	{
		for (int i = 0; i < DetailData.Length; i++)
		{
			DetailData[i] = new RoundDetail();
		}
		ApiRuleParseAndSet(API_FORMAT_ROTATION);
	}

	/// <summary>The player is out of this colosseum.</summary>
	public bool IsRetire
	{
		get { return Round == eRound.Lose; }
	}

	/// <summary>
	/// The banner of the player's next round once the battles of this round are over: group A
	/// or B of the second stage, or the final.
	/// </summary>
	public eResultEffect ResultEffect
	{
		get
		{
			if (!IsFinish || NextRound == Round)
			{
				return eResultEffect.None;
			}
			switch (NextRound)
			{
			case eRound.Round2A:
				return eResultEffect.GroupA;
			case eRound.Round2B:
				return eResultEffect.GroupB;
			case eRound.FinalA:
			case eRound.FinalB:
				return eResultEffect.Final;
			default:
				return eResultEffect.None;
			}
		}
	}

	/// <summary>Sets the rule and its deck settings from the server's deck_format.</summary>
	public void ApiRuleParseAndSet(int apiDeckFormat)
	{
		IsTwoPickRule = false;
		IsSpecialDeckSelectRule = false;
		IsDeckMaxNumberChange = false;
		DeckMaxNumber = DECK_CARD_NUM;
		switch (apiDeckFormat)
		{
		case API_FORMAT_UNLIMITED:
			Rule = eRule.UnlimitedBo1;
			DeckFormat = Format.Unlimited;
			break;
		case API_FORMAT_TWO_PICK:
		case API_FORMAT_TWO_PICK_CHAOS:
			Rule = apiDeckFormat == API_FORMAT_TWO_PICK ? eRule.TwoPick : eRule.TwoPickChaos;
			DeckFormat = Format.TwoPick;
			IsTwoPickRule = true;
			IsSpecialDeckSelectRule = true;
			IsDeckMaxNumberChange = true;
			DeckMaxNumber = TWO_PICK_DECK_CARD_NUM;
			break;
		case API_FORMAT_HOF:
			Rule = eRule.HOF;
			DeckFormat = Format.Hof;
			IsSpecialDeckSelectRule = true;
			break;
		case API_FORMAT_WINDFALL:
			Rule = eRule.WindFall;
			DeckFormat = Format.Windfall;
			IsSpecialDeckSelectRule = true;
			break;
		default:
			Rule = eRule.RotationBo1;
			DeckFormat = Format.Rotation;
			break;
		}
	}

	public eStageNo GetStageNoFromRoundId(eRound round)
	{
		switch (round)
		{
		case eRound.Round1:
			return eStageNo.Stage1;
		case eRound.Round2A:
		case eRound.Round2B:
			return eStageNo.Stage2;
		case eRound.FinalA:
		case eRound.FinalB:
			return eStageNo.FinalStage;
		default:
			return eStageNo.Max;
		}
	}

	/// <summary>The number of the round's stage as the player reads it (1 to 3; 0 for none).</summary>
	public int GetRoundNumber(eRound round)
	{
		eStageNo stage = GetStageNoFromRoundId(round);
		return stage == eStageNo.Max ? 0 : (int)stage;
	}

	/// <summary>The name of the round's group ("" for a round of no group).</summary>
	public string GetGroupText(eRound round)
	{
		int index = (int)round - 1;
		if (index < 0 || index >= DetailData.Length)
		{
			return string.Empty;
		}
		return DetailData[index].GroupName;
	}

	public bool IsFinalRound()
	{
		return GetStageNoFromRoundId(Round) == eStageNo.FinalStage;
	}

	/// <summary>Opens the schedule of the stages and groups in a dialog.</summary>
	public void CreateDetailDialog(GameObject detailPrefab)
	{
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
		GameObject content = Object.Instantiate(detailPrefab);
		dialog.SetObj(content);
		content.GetComponent<ColosseumDetail>().Init(dialog);
	}
}
