/*
 * Drives the colosseum entry panel on top of ArenaEntryBase. EntryBaseInit binds Resume, IsJoin
 * and Init into the base class's callback fields. Init refreshes the info labels, entry labels and
 * entry button from Data.ArenaData.ColosseumData. After entry, EntryTaskSuccess sends two-pick
 * rules straight to the Colosseum scene; other rules fetch decks, and FinalConfirmDialog lets the
 * player confirm a choice. DeckSetAndMoveColosseum then registers that deck with the rule's entry
 * task before switching scenes. HOF and WindFall take their deck lists from
 * RunSpecialDeckSelectEntry, and OpenDetail fetches detail data before building the dialog from
 * _detailPrefab.
 */
using System;
using UnityEngine;
using Cute;
using static Cute.Toolbox;
using Wizard;

public class ColosseumEntry : ArenaEntryBase
{
	[SerializeField]
	private GameObject _detailPrefab;

	[SerializeField]
	private MyPageItemArena _myPageItemArena;

	[SerializeField]
	private GameObject _costRoot;

	[SerializeField]
	private GameObject _entryStatusRoot;

	[SerializeField]
	private UILabel _entryStatusLabel;

	[SerializeField]
	private UIButton _entryButton;

	[SerializeField]
	private UILabel _formatLabel;

	[SerializeField]
	private UILabel _periodLabel;

	[SerializeField]
	private UILabel _ownStatusLabel;

	[SerializeField]
	private UILabel _retryNumberLabel;

	[SerializeField]
	public GameObject _freeEntryIcon;

	/// <summary>
	/// InfoTextUpdate and EntryTextUpdate repeat these values as literals. Y 14 is used when the
	/// status line is empty and Y 49 when it has text.
	/// </summary>
	private const string ORANGE_COLOR_CODE = "[fcd24a]";

	private const int FORMAT_LABEL_UP_Y = 49;

	private const int FORMAT_LABEL_CENTER_Y = 14;

	/// <summary>
	/// Binds the colosseum callbacks as soon as the component wakes, passing _costRoot to the base
	/// initialisation.
	/// </summary>
	private void Awake()
	{
		EntryBaseInit(this._costRoot);
	}

	/// <summary>
	/// The base initialisation runs first. Then the dialog title and this class's Resume, IsJoin
	/// and Init are stored in the base fields, so the base class can reach colosseum behaviour
	/// through them.
	/// </summary>
	protected override void EntryBaseInit(GameObject costRootObject)
	{
		base.EntryBaseInit(costRootObject);
		SystemText systemText = Data.SystemText;
		_entryDialogTitleText = systemText.Get("Colosseum_0003");
		_resumeFunc = new Action(Resume);
		_isJoinFunc = new Func<bool>(IsJoin);
		_initFunc = new Action(Init);
	}

	/// <summary>
	/// The free-entry flag is copied into the base field on every call, but the free-entry callback
	/// is only assigned when ColosseumData.IsFreeEntry is true. The entry button is greyed when
	/// isEntryPossible is false, and shows the free-entry caption only when entry is both possible
	/// and free.
	/// </summary>
	private void Init()
	{
		if (Data.ArenaData.ColosseumData.IsFreeEntry)
		{
			this._isFreeEntry = true;
			_freeeEntryFunc = new Action(FreeEntry);
		}
		else
		{
			this._isFreeEntry = false;
		}
		EntryStatusLabelInit();
		UIManager.SetObjectToGrey(_entryButton.gameObject, !isEntryPossible(), true);
		UILabel componentInChildren = _entryButton.GetComponentInChildren<UILabel>();
		if (isEntryPossible() && this._isFreeEntry)
		{
			componentInChildren.text = Data.SystemText.Get("Colosseum_0103");
		}
		else
		{
			componentInChildren.text = Data.SystemText.Get("Arena_0034");
		}
	}

	protected override void EntryDialogCreate(GameObject inDialogObject)
	{
		inDialogObject.AddComponent<ColosseumEntryDialog>().ColosseumEntryClass = this;
	}

	/// <summary>
	/// A player whose deck is already entered goes straight to the Colosseum scene. Otherwise
	/// resuming repeats the post-entry flow of EntryTaskSuccess, which leads to deck selection for
	/// deck-based rules.
	/// </summary>
	private void Resume()
	{
		if (Data.ArenaData.ColosseumData.IsDeckEntry)
		{
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Colosseum, null, null);
		}
		else
		{
			EntryTaskSuccess(NetworkTask.ResultCode.Success);
		}
	}

	private bool IsJoin()
	{
		return Data.ArenaData.ColosseumData.isJoin;
	}

	public void OnClickDetailButton()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		OpenDetail();
	}

	/// <summary>
	/// Sends an entry task with the Free payment kind; FreeEntryTaskSuccess receives the result.
	/// </summary>
	private void FreeEntry()
	{
		ColosseumEntryTask colosseumEntryTask = new ColosseumEntryTask();
		colosseumEntryTask.SetParameter(ArenaData.eARENA_PAY.Free);
		base.StartCoroutine(Toolbox.NetworkManager.Connect(colosseumEntryTask, new Action<NetworkTask.ResultCode>(FreeEntryTaskSuccess), null, null, true, false, true, true));
	}

	/// <summary>
	/// After the usual post-entry flow, IsFreeEntry is cleared so the next Init no longer offers
	/// free entry, and the colosseum card panel refreshes. CardPanelList[1] must carry a
	/// ColosseumCardPanel for this to work.
	/// </summary>
	private void FreeEntryTaskSuccess(NetworkTask.ResultCode inResult)
	{
		EntryTaskSuccess(inResult);
		Data.ArenaData.ColosseumData.IsFreeEntry = false;
		this._myPageItemArena.CardPanelList[1].GetComponent<ColosseumCardPanel>().NowUpdate();
	}

	/// <summary>
	/// Marks the player as joined, then splits by rule. Two-pick rules use Format.Max as the
	/// current format and go straight to the Colosseum scene. Other rules set ColosseumNormal and
	/// the colosseum deck format, then fetch deck info. Unless RunSpecialDeckSelectEntry takes
	/// over, they open a single-format deck list whose choice goes to FinalConfirmDialog.
	/// </summary>
	public void EntryTaskSuccess(NetworkTask.ResultCode inResult)
	{
		Data.ArenaData.ColosseumData.isJoin = true;
		if (Data.ArenaData.ColosseumData.IsTwoPickRule)
		{
			GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.ColosseumTwoPick;
			Data.CurrentFormat = Wizard.Format.Max;
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Colosseum, null, null);
		}
		else
		{
			UpdateEntryResumeButton();
			GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.ColosseumNormal;
			Data.CurrentFormat = Data.ArenaData.ColosseumData.DeckFormat;
			DeckInfoTask deckInfoTask = new DeckInfoTask();
			deckInfoTask.SetParameter(Data.ArenaData.ColosseumData.DeckFormat);
			// This callback ignores the result code it receives.
			UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(deckInfoTask, delegate(NetworkTask.ResultCode result)
			{
				DeckListMenuUI.ntIsColosseum = true;
				// For HOF and WindFall, RunSpecialDeckSelectEntry overwrites the battle type set
				// above and shows its own deck list, so the regular list is skipped.
				if (!this.RunSpecialDeckSelectEntry())
				{
					Action<DialogBase, DeckData> callbackFunc = new Action<DialogBase, DeckData>(this.FinalConfirmDialog);
					Format inCurrentFormat = Data.ArenaData.ColosseumData.DeckFormat;
					DeckListDialog.CreateDeckDialogSingleFormat(deckInfoTask.DisplayDeckListParamData, null, true, null, callbackFunc, null, null, inCurrentFormat, null, false, false, false, true);
				}
			}, null, null, true, false, true, true));
		}
		// The headline is refreshed on both paths once isJoin has been set.
		this.HeadLineObject.GetComponent<ColosseumHeadLine>().UpdateHeadLine();
	}

	/// <summary>
	/// Returns true for HOF and WindFall right after starting the rule's own deck fetch; the deck
	/// list dialog appears later from the callback, with the rule's title and Format.Max. Returns
	/// false for every other rule, so the caller shows the regular list.
	/// </summary>
	private bool RunSpecialDeckSelectEntry()
	{
		if (Data.ArenaData.ColosseumData.Rule == ArenaColosseum.eRule.HOF)
		{
			GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.ColosseumHof;
			ColosseumHOFDeckInfoTask colosseumHOFDeckInfoTask = new ColosseumHOFDeckInfoTask();
			UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(colosseumHOFDeckInfoTask, delegate(NetworkTask.ResultCode result)
			{
				DisplayDeckListParamData displayDeckListParamData = new DisplayDeckListParamData();
				displayDeckListParamData.AddDeckList(colosseumHOFDeckInfoTask.DeckList);
				DeckListDialog.CreateDeckDialogDeckList(Data.SystemText.Get("Colosseum_0109"), displayDeckListParamData, Format.Max, false, new Action<DialogBase, DeckData>(this.FinalConfirmDialog), true, null, null, true, true, null, false, null, null, false, false);
			}, null, null, true, false, true, true));
			return true;
		}
		if (Data.ArenaData.ColosseumData.Rule == ArenaColosseum.eRule.WindFall)
		{
			GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.ColosseumWindFall;
			ColosseumWindFallDeckInfoTask colosseumWindFallDeckInfoTask = new ColosseumWindFallDeckInfoTask();
			UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(colosseumWindFallDeckInfoTask, delegate(NetworkTask.ResultCode result)
			{
				DisplayDeckListParamData displayDeckListParamData = new DisplayDeckListParamData();
				displayDeckListParamData.AddDeckList(colosseumWindFallDeckInfoTask.DeckList);
				DeckListDialog.CreateDeckDialogDeckList(Data.SystemText.Get("Colosseum_0117"), displayDeckListParamData, Format.Max, false, new Action<DialogBase, DeckData>(this.FinalConfirmDialog), true, null, null, true, true, null, false, null, null, false, false);
			}, null, null, true, false, true, true));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Prepares the confirm step. Card details hide the flavor text, voice and evolution buttons.
	/// The card list turns off sharing under special deck rules and takes DeckMaxNumber as its card
	/// cap when IsDeckMaxNumberChange is set. Confirming hands the deck to DeckSetAndMoveColosseum.
	/// </summary>
	private void FinalConfirmDialog(DialogBase dialogBase, DeckData inDeckData)
	{
		Action<CardDetailUI> setScrollSelectableAction = delegate(CardDetailUI detailUI)
		{
			detailUI.IsShowFlavorTextButton = false;
			detailUI.IsShowVoiceButton = false;
			detailUI.IsShowEvolutionButton = false;
		};
		Action<UICardList> setCardListAction = delegate(UICardList cardList)
		{
			if (Data.ArenaData.ColosseumData.IsSpecialDeckSelectRule)
			{
				cardList.SetShareButtonUse(false);
			}
			if (Data.ArenaData.ColosseumData.IsDeckMaxNumberChange)
			{
				cardList.SetMaxCardNum(Data.ArenaData.ColosseumData.DeckMaxNumber);
			}
		};
		deckSelectEnd.OnSelectDeckWithConfirmAction(dialogBase, inDeckData, new Action<DeckData, bool>(this.DeckSetAndMoveColosseum), null, setScrollSelectableAction, setCardListAction, null, null, false);
	}

	private void DeckSetAndMoveColosseum(DeckData inDeckData, bool isBattleEnd)
	{
		// The list is cleared before the chosen deck is added, so it holds one deck and repeated
		// confirmations do not stack entries.
		Data.ArenaData.ColosseumData.DeckList.Clear();
		Data.ArenaData.ColosseumData.DeckList.Add(inDeckData);
		// Only regular decks are saved as the last selection for the colosseum format;
		// special-rule decks come from the fetched HOF or WindFall lists.
		if (!Data.ArenaData.ColosseumData.IsSpecialDeckSelectRule)
		{
			deckSelectEnd.SaveLastSelectDeck(inDeckData.GetDeckID(), false, false, Data.ArenaData.ColosseumData.DeckFormat, false);
		}
		// The publish setting is read from player prefs only when the current round belongs to the
		// final stage, and stays false otherwise. Only the regular entry task receives it.
		bool inPublished = false;
		if (Data.ArenaData.ColosseumData.GetStageNoFromRoundId(Data.ArenaData.ColosseumData.Round) == ArenaColosseum.eStageNo.FinalStage)
		{
			inPublished = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.COLOSSEUM_PUBLISHED_SETTING);
		}
		BaseTask baseTask = null;
		if (Data.ArenaData.ColosseumData.Rule == ArenaColosseum.eRule.HOF)
		{
			ColosseumDeckEntryHOFTask colosseumDeckEntryHOFTask = new ColosseumDeckEntryHOFTask();
			baseTask = colosseumDeckEntryHOFTask;
			colosseumDeckEntryHOFTask.SetParameter(Data.ArenaData.ColosseumData.DeckList);
		}
		else if (Data.ArenaData.ColosseumData.Rule == ArenaColosseum.eRule.WindFall)
		{
			ColosseumWindFallDeckEntry colosseumWindFallDeckEntry = new ColosseumWindFallDeckEntry();
			baseTask = colosseumWindFallDeckEntry;
			colosseumWindFallDeckEntry.SetParameter(Data.ArenaData.ColosseumData.DeckList);
		}
		else
		{
			ColosseumDeckEntryTask colosseumDeckEntryTask = new ColosseumDeckEntryTask();
			baseTask = colosseumDeckEntryTask;
			colosseumDeckEntryTask.SetParameter(Data.ArenaData.ColosseumData.DeckList, inPublished);
		}
		// The scene switches once the connection calls back; the callback does not inspect the
		// result code.
		UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(baseTask, delegate(NetworkTask.ResultCode resultCode)
		{
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Colosseum, null, null);
		}, null, null, true, false, true, true));
	}

	/// <summary>
	/// Fetches detail data first; the dialog is created from _detailPrefab only in the callback,
	/// after the task has run.
	/// </summary>
	public void OpenDetail()
	{
		ColosseumDetailTask task = new ColosseumDetailTask();
		UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, new Action<NetworkTask.ResultCode>(this.DetailTaskSuccess), null, null, true, false, true, true));
	}

	private void DetailTaskSuccess(NetworkTask.ResultCode inResultCode)
	{
		Data.ArenaData.ColosseumData.CreateDetailDialog(this._detailPrefab);
	}

	/// <summary>
	/// True when the player has already joined, or when a retry is available and the colosseum is
	/// neither cleared nor on its final-round try. For example, IsRetry true with IsClear and
	/// IsFinalRoundTry false gives true. IsClear true gives false unless isJoin is set.
	/// </summary>
	private bool isEntryPossible()
	{
		ArenaColosseum colosseumData = Data.ArenaData.ColosseumData;
		return !(!colosseumData.IsRetry || colosseumData.IsClear || colosseumData.IsFinalRoundTry) || colosseumData.isJoin;
	}

	protected void EntryStatusLabelInit()
	{
		InfoTextUpdate();
		EntryTextUpdate();
	}

	/// <summary>
	/// Shows a small close dialog with the two-pick or the regular message, then resets
	/// IsDeckDeleted so the same flag does not raise it again.
	/// </summary>
	private void ColosseumDeckDeletedDialogMessageReceiver()
	{
		DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
		dialogBase.SetSize(DialogBase.Size.S);
		if (Data.ArenaData.ColosseumData.IsTwoPickRule)
		{
			dialogBase.SetText(Data.SystemText.Get("Colosseum_0102"), false);
		}
		else
		{
			dialogBase.SetText(Data.SystemText.Get("Error_4403"), false);
		}
		dialogBase.SetTitleLabel(Data.SystemText.Get("Common_0021"));
		dialogBase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
		Data.ArenaData.ColosseumData.IsDeckDeleted = false;
	}

	private void InfoTextUpdate()
	{
		ArenaColosseum colosseumData = Data.ArenaData.ColosseumData;
		SystemText systemText = Data.SystemText;
		string formatName;
		// Same format naming as ColosseumDetail.Init, except that WindFall uses Colosseum_0116
		// here.
		switch (colosseumData.Rule)
		{
		case ArenaColosseum.eRule.TwoPick:
			formatName = systemText.Get("Colosseum_0105") + " " + systemText.Get("Colosseum_0093");
			break;
		case ArenaColosseum.eRule.TwoPickChaos:
			formatName = systemText.Get("Chaos_FormatName");
			break;
		case ArenaColosseum.eRule.HOF:
			formatName = systemText.Get("Colosseum_0108");
			break;
		case ArenaColosseum.eRule.WindFall:
			formatName = systemText.Get("Colosseum_0116");
			break;
		default:
			if (colosseumData.DeckFormat == Format.Reset)
			{
				formatName = systemText.Get("Common_0154") + systemText.Get("Colosseum_0093");
			}
			else
			{
				formatName = systemText.Get("Common_0155") + systemText.Get("Colosseum_0093");
			}
			break;
		}
		_formatLabel.text = systemText.Get("Colosseum_0054", new string[]
		{
			formatName
		});
		// During a round period only the round's time text is shown. Between periods the stage
		// name and Colosseum_0101 come first: Stage2 formats "2" into Colosseum_0007, and
		// FinalStage uses Colosseum_0008.
		if (colosseumData.IsRoundPeriod)
		{
			_periodLabel.text = colosseumData.NowRoundTimeText;
		}
		else
		{
			string stageName;
			if (colosseumData.StageNo == ArenaColosseum.eStageNo.FinalStage)
			{
				stageName = systemText.Get("Colosseum_0008");
			}
			else
			{
				stageName = systemText.Get("Colosseum_0007", new string[]
				{
					((int)colosseumData.StageNo).ToString()
				});
			}
			_periodLabel.text = stageName + systemText.Get("Colosseum_0101") + colosseumData.NowRoundTimeText;
		}
		_ownStatusLabel.text = string.Empty;
		if (colosseumData.StageNo == ArenaColosseum.eStageNo.Stage1)
		{
			if (colosseumData.NextRound == ArenaColosseum.eRound.Round2A || colosseumData.NextRound == ArenaColosseum.eRound.Round2B)
			{
				_ownStatusLabel.text = systemText.Get("Colosseum_0048", new string[]
				{
					colosseumData.GetGroupText(colosseumData.NextRound)
				});
			}
		}
		else if (colosseumData.StageNo == ArenaColosseum.eStageNo.Stage2)
		{
			string roundText = string.Empty;
			string nextRoundText = string.Empty;
			// In a Stage2 round period the label has two lines, current group then next-round
			// text. If neither applies it is just a newline, which still counts as non-empty below
			// and moves the format label up.
			if (colosseumData.IsRoundPeriod)
			{
				if (colosseumData.Round == ArenaColosseum.eRound.Round2A || colosseumData.Round == ArenaColosseum.eRound.Round2B)
				{
					roundText = systemText.Get("Colosseum_0100", new string[]
					{
						colosseumData.GetGroupText(colosseumData.Round)
					});
				}
				if (colosseumData.NextRound == ArenaColosseum.eRound.Undecided)
				{
					nextRoundText = systemText.Get("Colosseum_0052");
				}
				else if (colosseumData.NextRound == ArenaColosseum.eRound.FinalA || colosseumData.NextRound == ArenaColosseum.eRound.FinalB)
				{
					nextRoundText = systemText.Get("Colosseum_0037_Group", new string[]
					{
						colosseumData.GetGroupText(colosseumData.NextRound)
					});
				}
				_ownStatusLabel.text = roundText + "\n" + nextRoundText;
			}
			else if (colosseumData.NextRound == ArenaColosseum.eRound.Round2A || colosseumData.NextRound == ArenaColosseum.eRound.Round2B)
			{
				_ownStatusLabel.text = systemText.Get("Colosseum_0048", new string[]
				{
					colosseumData.GetGroupText(colosseumData.NextRound)
				});
			}
		}
		else if (colosseumData.StageNo == ArenaColosseum.eStageNo.FinalStage && colosseumData.Round != ArenaColosseum.eRound.Lose)
		{
			if (colosseumData.IsClear)
			{
				_ownStatusLabel.text = systemText.Get("Colosseum_0038", new string[]
				{
					colosseumData.Name
				});
			}
			else if (!colosseumData.IsFinalRoundTry)
			{
				string empty = string.Empty;
				if (colosseumData.IsRoundPeriod)
				{
					if (colosseumData.Round == ArenaColosseum.eRound.FinalA || colosseumData.Round == ArenaColosseum.eRound.FinalB)
					{
						empty = systemText.Get("Colosseum_0100", new string[]
						{
							colosseumData.GetGroupText(colosseumData.Round)
						});
					}
					_ownStatusLabel.text = empty;
				}
				else if (colosseumData.NextRound == ArenaColosseum.eRound.Lose)
				{
					_ownStatusLabel.text = string.Empty;
				}
				else
				{
					if (colosseumData.NextRound == ArenaColosseum.eRound.FinalA || colosseumData.NextRound == ArenaColosseum.eRound.FinalB)
					{
						empty = systemText.Get("Colosseum_0100", new string[]
						{
							colosseumData.GetGroupText(colosseumData.NextRound)
						});
					}
					_ownStatusLabel.text = empty + "\n" + systemText.Get("Colosseum_0037");
				}
			}
		}
		// Vector3 with two arguments sets Z to 0, so only X is kept from the old position.
		if (_ownStatusLabel.text == string.Empty)
		{
			this._formatLabel.transform.localPosition = new Vector3(this._formatLabel.transform.localPosition.x, 14f);
		}
		else
		{
			this._formatLabel.transform.localPosition = new Vector3(this._formatLabel.transform.localPosition.x, 49f);
			_ownStatusLabel.text = "[fcd24a]" + _ownStatusLabel.text + "[-]";
		}
	}

	/// <summary>
	/// Chooses between the cost display and a status message. When entry is not possible the
	/// message gives the reason. When entry is possible but free or in the final round, the message
	/// replaces the cost; otherwise the cost shows.
	/// </summary>
	private void EntryTextUpdate()
	{
		ArenaColosseum colosseumData = Data.ArenaData.ColosseumData;
		SystemText systemText = Data.SystemText;
		if (!isEntryPossible())
		{
			this._costRoot.SetActive(false);
			this._entryStatusRoot.SetActive(true);
			_entryStatusLabel.text = string.Empty;
			if (colosseumData.IsClear || colosseumData.IsFinalRoundTry)
			{
				_entryStatusLabel.text = systemText.Get("Colosseum_0086");
			}
			else if (colosseumData.Round == ArenaColosseum.eRound.Lose)
			{
				_entryStatusLabel.text = systemText.Get("Colosseum_0022");
			}
			else if (!colosseumData.IsRoundPeriod)
			{
				if (colosseumData.StageNo == ArenaColosseum.eStageNo.Stage1)
				{
					_entryStatusLabel.text = systemText.Get("Colosseum_0064");
				}
				else if (colosseumData.NextRound == ArenaColosseum.eRound.Lose)
				{
					_entryStatusLabel.text = systemText.Get("Colosseum_0022");
				}
				else
				{
					_entryStatusLabel.text = systemText.Get("Colosseum_0056");
				}
			}
			else if (!colosseumData.IsRetry)
			{
				if (colosseumData.IsLastDay)
				{
					_entryStatusLabel.text = systemText.Get("Colosseum_0068");
				}
				else
				{
					_entryStatusLabel.text = systemText.Get("Colosseum_0067");
				}
			}
		}
		else if (colosseumData.IsFreeEntry || colosseumData.IsFinalRound())
		{
			this._costRoot.SetActive(false);
			this._entryStatusRoot.SetActive(true);
			if (!colosseumData.IsFinalRound())
			{
				string inID = "Colosseum_0047";
				if (colosseumData.IsLastDay)
				{
					inID = "Colosseum_0050";
				}
				// The remaining-retry count is shown in orange, followed by a blank line and
				// Colosseum_0026.
				_entryStatusLabel.text = "[fcd24a]" + systemText.Get(inID, new string[]
				{
					colosseumData.RetryRemainingNum.ToString()
				}) + "[-]\n\n" + systemText.Get("Colosseum_0026");
			}
			else
			{
				_entryStatusLabel.text = systemText.Get("Colosseum_0092");
			}
		}
		else
		{
			this._costRoot.SetActive(true);
			this._entryStatusRoot.SetActive(false);
		}
		// The retry counter label is filled whatever the entry state, using the last-day text on
		// the last day.
		if (colosseumData.IsLastDay)
		{
			_retryNumberLabel.text = systemText.Get("Colosseum_0050", new string[]
			{
				colosseumData.RetryRemainingNum.ToString()
			});
		}
		else
		{
			_retryNumberLabel.text = systemText.Get("Colosseum_0047", new string[]
			{
				colosseumData.RetryRemainingNum.ToString()
			});
		}
	}
}
