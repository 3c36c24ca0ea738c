/*
 * Handles the moment a player confirms a deck from a deck list. It shows a confirmation dialog
 * suited to the current DataMgr battle type, and on confirm copies the deck's id, cards, sleeve,
 * format and attribute flags into the shared DataMgr before moving on to battle, matching or
 * another scene. OnSelectDeckWithConfirmAction is the entry point: it filters out empty,
 * locked-recommended and unusable decks, then routes to the story confirmation coroutine or to
 * CompleteDeckDialog, whose first button dispatches to the per-mode DeckSelectEnd methods. When
 * the call comes from the Battle scene (isBattleEnd), the running battle is torn down first and
 * the retry starts from the teardown callbacks. Unusable decks get an error dialog that can lead
 * to deck editing.
 */
using Cute;
using UnityEngine;

public class deckSelectEnd
{
	private const string DECK_DECISION_PATH = "UI/DeckList/DeckDecision";

	private const string DECK_DECISION_COLOSSEUM_FINAL_PATH = "UI/DeckList/DeckDecisionColosseumFinal";

	/// <summary>
	/// Panel depth for the deck confirmation dialogs built here; the unusable-deck dialogs use
	/// BUILD_DECK_MAINTENANCE_DIALOG_PANEL_DEPTH (100) instead.
	/// </summary>
	private const int DECK_SELECT_DIALOG_PANEL_DEPTH = 15;

	private const int BUILD_DECK_MAINTENANCE_DIALOG_PANEL_DEPTH = 100;

	/// <summary>
	/// Raised at the end of CompleteDeckDialog's first-button handler with, in order: deck id,
	/// default-deck flag, trial-deck flag, isBattleEnd.
	/// </summary>
	public static event System.Action<int, bool, bool, bool> OnConfirmed;

	/// <summary>
	/// Points the battle card master at the one used by the default behaviour of the deck's format;
	/// the practice, story and quest paths call this before starting a solo battle.
	/// </summary>
	private static void SetCardMasterIdForSoloPlayBattle(DeckData deck)
	{
		Wizard.CardMaster.SetBattleCardMasterId(Wizard.FormatBehaviorManager.GetDefaultBehaviour(deck.Format).CardMasterId);
	}

	/// <summary>
	/// Writes the chosen deck into DataMgr and starts practice. With isBattleEnd it restarts from
	/// inside a finished battle against the same opponent; without it, it opens the practice class
	/// selection page instead.
	/// </summary>
	public static void PracticeDeckSelectEnd(DeckData deck, bool isBattleEnd)
	{
		// Captured by the nested delegates below; it stays 0 unless the battle-end branch fills
		// it.
		int EnemyCharaOld = 0;
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		dataMgr.Load();
		dataMgr.SetSelectDeckId(deck.GetDeckID());
		dataMgr.SetPlayerCharaIdBySkinId(deck.GetSkinId());
		dataMgr.SetCurrentDeckData(deck.GetCardIdList());
		dataMgr.SetPlayerSleeveId(deck.GetDeckSleeveID());
		dataMgr.SetEnemySleeveId(3000011L);
		dataMgr.SetSelectDefDeck(deck.IsDefaultDeck());
		dataMgr.SetSelectDeckFormat(deck.Format);
		dataMgr.SetIsPreBuildDeck(deck.IsDeckAttributeMatch(Wizard.DeckAttributeType.BuildDeck));
		dataMgr.SelectRecommendDeck = deck.IsRecommendDeck();
		// Only user decks change the global CurrentFormat; default and recommended decks leave it
		// as it was.
		if (!deck.IsDefaultDeck() && !deck.IsRecommendDeck())
		{
			Wizard.Data.CurrentFormat = deck.Format;
		}
		NtLogManager.GetInstance().OnPracticeStart(deck.GetDeckID());
		SetCardMasterIdForSoloPlayBattle(deck);
		DataMgr currentDataMgr = GameMgr.GetIns().GetDataMgr();
		if (isBattleEnd)
		{
			currentDataMgr.Load();
			// The enemy character id is read before teardown so it can be put back in the
			// BattleEnd callback, keeping the same opponent on retry.
			EnemyCharaOld = currentDataMgr.GetEnemyCharaId();
			currentDataMgr.SetSoroPlay3DFieldID(currentDataMgr.Practice3DfieldId);
			NtBattleLog battleLog = NtLogManager.GetInstance().getBattleLog();
			// The battle log can be absent; the CPU class and difficulty are recorded only when it
			// exists.
			if (battleLog != null)
			{
				battleLog.cpu_enemy_class_id = GameMgr.GetIns().GetDataMgr().GetEnemyClassId();
				battleLog.cpu_difficulty = GameMgr.GetIns().GetDataMgr().m_EnemyAIDifficulty;
			}
			GameMgr.GetIns().GetSoundMgr().StopAllBGM();
			// Chain order: fade out, run the BattleEnd coroutine, then in its callback fade in,
			// restore the enemy, connect PracticeStartTask, and only in that task's callback enter
			// the Battle scene.
			UIManager.GetInstance().CreatFadeClose(delegate
			{
				UIManager.GetInstance().StartCoroutine(BattleManagerBase.GetIns().GetBattleControl().BattleEnd(delegate
				{
					UIManager.GetInstance().CreatFadeOpen();
					DataMgr enemyDataMgr = GameMgr.GetIns().GetDataMgr();
					enemyDataMgr.SetEnemyCharaId(EnemyCharaOld);
					// Rebuilds the enemy deck from the m_EnemyAI fields the previous battle left
					// in DataMgr, so the retry reuses the same AI deck, difficulty, logic level,
					// life, style and emote settings.
					enemyDataMgr.SetCurrentEnemyDeckDataFromAIDeck(enemyDataMgr.GetEnemyClassId(), enemyDataMgr.m_EnemyAIDifficulty, enemyDataMgr.m_EnemyAILogicLevel, enemyDataMgr.m_EnemyAIMaxLife, enemyDataMgr.m_EnemyAIDeckId, enemyDataMgr.m_EnemyAIStyleId, enemyDataMgr.m_EnemyAIEmoteId, enemyDataMgr.m_EnemyAIUseInnerEmote);
					enemyDataMgr.LoadEnemyClassData();
					Wizard.PracticeStartTask practiceTask = new Wizard.PracticeStartTask();
					UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(practiceTask, delegate
					{
						// IsShow_CardIntroduction makes the Battle scene open with the card
						// introduction, as the quest path also does.
						UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
						param.IsShow_CardIntroduction = true;
						UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle, param);
					}));
				}));
			});
		}
		else
		{
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.ClassSelectionPage, null, Wizard.ClassSelectionPageParam.CreatePracticeSelect());
		}
	}

	/// <summary>
	/// Persists the last chosen deck for a format. Nothing is written when the format behaviour
	/// forbids it, or when the deck is a default deck picked from an all-format list (isAllFormat
	/// and isDefaultDeck both true); with only one of the two true, saving goes ahead.
	/// </summary>
	public static void SaveLastSelectDeck(int deckId, bool isDefaultDeck, bool isTrialDeck, Wizard.Format format, bool isAllFormat)
	{
		if (Wizard.FormatBehaviorManager.GetDefaultBehaviour(format).IsSavableLastSelectDeck && !(isAllFormat && isDefaultDeck))
		{
			// Rotation and Unlimited each keep their own id and default-deck flag but share one
			// trial-deck flag; PreRotation keeps only an id, and other savable formats store only
			// the format below.
			if (format == Wizard.Format.Rotation)
			{
				Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.LAST_SELECT_IS_DEFDECK_ROTATION, isDefaultDeck);
				Wizard.PlayerPrefsWrapper.SetValue(Wizard.PlayerPrefsWrapper.LAST_SELECT_DECK_ID_ROTATION, deckId);
				Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.LAST_BATTLE_IS_TRIALDECK, isTrialDeck);
			}
			else if (format == Wizard.Format.Unlimited)
			{
				Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.LAST_SELECT_IS_DEFDECK_UNLIMITED, isDefaultDeck);
				Wizard.PlayerPrefsWrapper.SetValue(Wizard.PlayerPrefsWrapper.LAST_SELECT_DECK_ID_UNLIMITED, deckId);
				Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.LAST_BATTLE_IS_TRIALDECK, isTrialDeck);
			}
			else if (format == Wizard.Format.PreRotation)
			{
				Wizard.PlayerPrefsWrapper.SetValue(Wizard.PlayerPrefsWrapper.LAST_SELECT_DECK_ID_PRE_ROTATION, deckId);
			}
			// The format is stored as its int value for every savable format, including those with
			// no id key of their own.
			Wizard.PlayerPrefsWrapper.SetValue(Wizard.PlayerPrefsWrapper.LAST_SELECT_DECK_FORMAT, (int)format);
		}
	}

	/// <summary>
	/// Resets the stored id to -1 and the default-deck flag to false for Rotation or Unlimited; any
	/// other format is left untouched, as are the saved format and trial-deck flag.
	/// </summary>
	public static void ClearLastSelectDeck(Wizard.Format format)
	{
		if (format == Wizard.Format.Rotation)
		{
			Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.LAST_SELECT_IS_DEFDECK_ROTATION, false);
			Wizard.PlayerPrefsWrapper.SetValue(Wizard.PlayerPrefsWrapper.LAST_SELECT_DECK_ID_ROTATION, -1);
		}
		else if (format == Wizard.Format.Unlimited)
		{
			Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.LAST_SELECT_IS_DEFDECK_UNLIMITED, false);
			Wizard.PlayerPrefsWrapper.SetValue(Wizard.PlayerPrefsWrapper.LAST_SELECT_DECK_ID_UNLIMITED, -1);
		}
	}

	/// <summary>
	/// Story version of the deck hand-off: no sound and no enemy sleeve are set here, and a deck
	/// whose format is Format.Max does not change CurrentFormat.
	/// </summary>
	public static void StoryDeckSelectEnd(DeckData deck, bool isBattleEnd)
	{
		DataMgr dataManager = GameMgr.GetIns().GetDataMgr();
		dataManager.SetSelectDeckId(deck.GetDeckID());
		dataManager.SetPlayerCharaIdBySkinId(deck.GetSkinId());
		dataManager.SetCurrentDeckData(deck.GetCardIdList());
		dataManager.SetPlayerSleeveId(deck.GetDeckSleeveID());
		dataManager.SetSelectDefDeck(deck.IsDefaultDeck());
		dataManager.SetSelectDeckFormat(deck.Format);
		dataManager.SetIsPreBuildDeck(deck.IsDeckAttributeMatch(Wizard.DeckAttributeType.BuildDeck));
		if (!deck.IsDefaultDeck() && deck.Format != Wizard.Format.Max)
		{
			Wizard.Data.CurrentFormat = deck.Format;
		}
		SetCardMasterIdForSoloPlayBattle(deck);
		// May replace the player character according to the deck's class id.
		AreaSelectUI.CheckAndOverrideCharaID(false, deck.GetDeckClassID());
		// Stored on AreaSelectUI and then read back as the deck id passed to the story task below.
		AreaSelectUI._selectStoryDeckId = deck.GetDeckID();
		GameMgr.GetIns().GetDataMgr().Load();
		Wizard.StoryStartTask task = new Wizard.StoryStartTask(Wizard.Data.StorySection.IsLimitedStory);
		// The task gets the start story ids of the selected class, chapter and sub-chapter from
		// AreaSelectUI.
		task.SetParameter(AreaSelectUtility.GetChapterStartStoryIds(AreaSelectUI.SelectStoryClassId, AreaSelectUI._selectChapter, AreaSelectUI.SelectSubChapter), AreaSelectUI._selectStoryDeckId);
		// isBattleEnd goes to TaskManager, which starts the story battle from the list or from
		// inside a battle.
		TaskManager.GetInstance().StartStoryBattle(task, isBattleEnd);
	}

	/// <summary>
	/// Quest version: after filling DataMgr, it either restarts the battle against the same enemy
	/// (isBattleEnd) or builds the enemy from QuestBattleData, loads its AI data and then calls
	/// ChangeQuestBattleScene.
	/// </summary>
	public static void QuestDeckSelectEnd(DeckData deck, bool isBattleEnd)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		dataMgr.Load();
		dataMgr.SetSelectDeckId(deck.GetDeckID());
		dataMgr.SetPlayerCharaIdBySkinId(deck.GetSkinId());
		dataMgr.SetCurrentDeckData(deck.GetCardIdList());
		dataMgr.SetPlayerSleeveId(deck.GetDeckSleeveID());
		dataMgr.SetEnemySleeveId(3000011L);
		dataMgr.SetSelectDefDeck(deck.IsDefaultDeck());
		dataMgr.SetSelectDeckFormat(deck.Format);
		dataMgr.SetIsPreBuildDeck(deck.IsDeckAttributeMatch(Wizard.DeckAttributeType.BuildDeck));
		// Unlike the practice path, quests record whether the deck is a trial deck.
		dataMgr.SetSelectTrialDeck(deck.DeckAttributeType == Wizard.DeckAttributeType.TrialDeck);
		if (!deck.IsDefaultDeck())
		{
			Wizard.Data.CurrentFormat = deck.Format;
		}
		dataMgr.Load();
		SetCardMasterIdForSoloPlayBattle(deck);
		if (isBattleEnd)
		{
			// Read before teardown and captured for the restore inside the BattleEnd callback.
			int enemyCharaOld = dataMgr.GetEnemyCharaId();
			GameMgr.GetIns().GetSoundMgr().StopAllBGM();
			UIManager.GetInstance().CreatFadeClose(delegate
			{
				UIManager.GetInstance().StartCoroutine(BattleManagerBase.GetIns().GetBattleControl().BattleEnd(delegate
				{
					UIManager.GetInstance().CreatFadeOpen();
					// Restores the enemy character captured before teardown, so a retry keeps the
					// same opponent.
					dataMgr.SetEnemyCharaId(enemyCharaOld);
					dataMgr.SetCurrentEnemyDeckDataFromAIDeck(dataMgr.GetEnemyClassId(), dataMgr.m_EnemyAIDifficulty, dataMgr.m_EnemyAILogicLevel, dataMgr.m_EnemyAIMaxLife, dataMgr.m_EnemyAIDeckId, dataMgr.m_EnemyAIStyleId, dataMgr.m_EnemyAIEmoteId, dataMgr.m_EnemyAIUseInnerEmote);
					dataMgr.LoadEnemyClassData();
					ChangeQuestBattleScene();
				}));
			});
			// The retry path ends here, so the fresh-quest setup below runs only when not coming
			// from a battle.
			return;
		}
		// A fresh quest takes enemy character, BGM and 3D field from QuestBattleData, and finds
		// the AI setting by its EnemyAiId.
		Wizard.QuestBattleData battleData = dataMgr.QuestBattleData;
		dataMgr.SetEnemyCharaId(battleData.CharaId);
		dataMgr.SetStoryBgmID(battleData.BgmId);
		dataMgr.SetSoroPlay3DFieldID(battleData.Battle3dFieldID);
		Wizard.StoryAISettingData settingData = Wizard.Data.Master.QuestAISettingList.GetSettingData(battleData.EnemyAiId);
		// The loading indicator stays up until the AI CSV callback, which closes it before filling
		// the enemy data.
		UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
		// The enemy logic and deck are set only after the CSV for the setting's deck, style and
		// emote ids has loaded.
		Wizard.Data.Master.LoadAICsv(new Wizard.Master.AICsvLoadingInfo(settingData.DeckId, settingData.StyleId, settingData.EmoteId), delegate
		{
			UIManager.GetInstance().closeInSceneCenterLoading();
			dataMgr.SetQuestAILogicAndDeckData(battleData.EnemyClass, settingData.EnemyAiId);
			dataMgr.LoadEnemyClassData();
			ChangeQuestBattleScene();
		});
	}

	/// <summary>
	/// Connects QuestStartTask with the stage and extra-deck schedule ids, then
	/// QuestMissionInfoTask, and enters the Battle scene only in the second callback, so both run
	/// in order.
	/// </summary>
	private static void ChangeQuestBattleScene()
	{
		DataMgr dataManager = GameMgr.GetIns().GetDataMgr();
		Wizard.QuestStartTask task = new Wizard.QuestStartTask();
		task.SetParameter(dataManager.QuestBattleData.QuestStageId, dataManager.QuestBattleData.ExtraDeckScheduleId);
		UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, delegate
		{
			UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(new Wizard.QuestMissionInfoTask(), delegate
			{
				UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
				param.IsShow_CardIntroduction = true;
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle, param);
			}));
		}));
	}

	/// <summary>
	/// Free and rank matches share this path. Default decks skip the usability check; a user deck
	/// that fails IsUsable gets the unusable-deck dialog and returns before DataMgr is touched.
	/// </summary>
	public static void FreeAndRankMatchDeckSelectEnd(DeckData deck, bool isBattleEnd, bool notBlack = false, bool notCollider = false, DialogBase dialogDeckList = null)
	{
		DataMgr dataManager = GameMgr.GetIns().GetDataMgr();
		if (deck.IsDefaultDeck())
		{
			dataManager.SetSelectDeckId(deck.GetDeckID());
			dataManager.SetPlayerCharaIdBySkinId(deck.GetSkinId());
			dataManager.SetCurrentDeckData(deck.GetCardIdList());
			dataManager.SetPlayerSleeveId(deck.GetDeckSleeveID());
			dataManager.SetSelectDefDeck(true);
		}
		else
		{
			DeckData.UnusableReason reason;
			if (!deck.IsUsable(out reason))
			{
				NotUsableDeckDialog(deck, reason, null, dialogDeckList);
				return;
			}
			dataManager.SetSelectDeckId(deck.GetDeckID());
			dataManager.SetPlayerCharaIdBySkinId(deck.GetSkinId());
			dataManager.SetCurrentDeckData(deck.GetCardIdList());
			dataManager.SetPlayerSleeveId(deck.GetDeckSleeveID());
			dataManager.SetSelectDefDeck(false);
		}
		dataManager.SetSelectDeckFormat(deck.Format);
		dataManager.SetIsPreBuildDeck(deck.IsDeckAttributeMatch(Wizard.DeckAttributeType.BuildDeck));
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
		// The scene change runs as a coroutine because it first waits for the master reset.
		UIManager.GetInstance().StartCoroutine(ChangeMatchingScene(isBattleEnd));
	}

	/// <summary>
	/// Waits for MasterResetMonthTask.MasterReset, then heads to the RankMatch scene for both free
	/// and rank battles.
	/// </summary>
	private static System.Collections.IEnumerator ChangeMatchingScene(bool isBattleEnd)
	{
		yield return UIManager.GetInstance().StartCoroutine(Wizard.MasterResetMonthTask.MasterReset());
		Wizard.LocalLog.AccumulateTraceLog("deckSelectEndRankMatch");
		if (isBattleEnd)
		{
			// From inside a battle in MainPhase only a trace log is written and no scene change is
			// made here; in any other phase the battle is ended with RankMatch as the next scene.
			if (BattleManagerBase.GetIns().GetCurrentPhase() is Wizard.Battle.Phase.MainPhase)
			{
				Wizard.LocalLog.AccumulateTraceLog("Move Matching From deckSelectEnd");
			}
			else
			{
				GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.RankMatch);
			}
		}
		else
		{
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.RankMatch);
		}
	}

	/// <summary>
	/// For FreeBattle, RankBattle and Quest it adds a card-list edit button and scene-change
	/// handlers to the confirmation; every other battle type goes through with no extras.
	/// </summary>
	private static void OnSelectDeckCore(DialogBase dialogDeckList, DeckData deck, bool canUseNonPossessionCard)
	{
		DataMgr dataManager = GameMgr.GetIns().GetDataMgr();
		if (dataManager.m_BattleType == DataMgr.BattleType.FreeBattle || dataManager.m_BattleType == DataMgr.BattleType.RankBattle || dataManager.m_BattleType == DataMgr.BattleType.Quest)
		{
			System.Action<UICardList> cardListCustomize = null;
			// Rental and recommended decks get no edit button in the card list.
			if (!deck.IsRentalDeck && !deck.IsRecommendDeck())
			{
				cardListCustomize = delegate(UICardList uiCardList)
				{
					// The blue button opens DeckCardEdit and marks it as a battle retry.
					uiCardList.SetEnableBlueButton(true, Wizard.Data.SystemText.Get("Card_0007"), delegate
					{
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
						ChangeViewSceneAndSetBattleRetry(UIManager.ViewScene.DeckCardEdit);
					});
				};
			}
			// Handler for a target scene: it ends the battle first when called from the Battle
			// scene, otherwise it changes scene directly, passing a deck-edit parameter when the
			// target is ClassSelectionPage.
			OnSelectDeckWithConfirmAction(dialogDeckList, deck, null, null, null, cardListCustomize, delegate(UIManager.ViewScene viewScene)
			{
				System.Action changeViewSceneSubAction = null;
				// Only quests flag the destination (ClassSelectionPage or DeckCardEditUI) as a
				// battle retry once the scene change completes.
				if (dataManager.m_BattleType == DataMgr.BattleType.Quest)
				{
					changeViewSceneSubAction = delegate
					{
						UIBase currentSceneUi2 = UIManager.GetInstance().GetUiBaseOfCurrentScene();
						if (currentSceneUi2 is Wizard.ClassSelectionPage)
						{
							(currentSceneUi2 as Wizard.ClassSelectionPage).IsBattleRetry = true;
						}
						else if (currentSceneUi2 is Wizard.DeckCardEdit.DeckCardEditUI)
						{
							(currentSceneUi2 as Wizard.DeckCardEdit.DeckCardEditUI).IsBattleRetry = true;
						}
					};
				}
				if (UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.Battle))
				{
					object param = null;
					if (viewScene == UIManager.ViewScene.ClassSelectionPage)
					{
						// Opens the class selection page in deck-edit mode for the current format,
						// with an empty list.
						param = Wizard.ClassSelectionPageParam.CreateDeckEdit(Wizard.Data.CurrentFormat, null, new System.Collections.Generic.List<int>());
					}
					GameMgr.GetIns().GetBattleCtrl().BattleEnd(viewScene, changeViewSceneSubAction, null, param);
				}
				else
				{
					object param2 = null;
					if (viewScene == UIManager.ViewScene.ClassSelectionPage)
					{
						param2 = Wizard.ClassSelectionPageParam.CreateDeckEdit(Wizard.Data.CurrentFormat, null, new System.Collections.Generic.List<int>());
					}
					UIManager.ChangeViewSceneParam param3 = new UIManager.ChangeViewSceneParam();
					param3.OnChange = changeViewSceneSubAction;
					UIManager.GetInstance().ChangeViewScene(viewScene, param3, param2);
				}
			}, ChangeViewSceneAndSetBattleRetry, canUseNonPossessionCard);
		}
		else
		{
			// Other battle types get no card-list button and no scene-change handlers.
			OnSelectDeckWithConfirmAction(dialogDeckList, deck, null, null, null, null, null, null, canUseNonPossessionCard);
		}
	}

	/// <summary>
	/// Uses the strict usability check; non-possessed cards make the deck unusable.
	/// </summary>
	public static void OnSelectDeck(DialogBase dialogDeckList, DeckData deck)
	{
		OnSelectDeckCore(dialogDeckList, deck, false);
	}

	/// <summary>
	/// Same as OnSelectDeck, but IsUsable is asked to accept cards the player does not own.
	/// </summary>
	public static void OnSelectDeck_CanUseNonPossessionCard(DialogBase dialogDeckList, DeckData deck)
	{
		OnSelectDeckCore(dialogDeckList, deck, true);
	}

	/// <summary>
	/// Goes to viewScene, ending the battle first when in the Battle scene; in both branches
	/// SetBattleRetryForDeckCardEdit runs once the change is done.
	/// </summary>
	private static void ChangeViewSceneAndSetBattleRetry(UIManager.ViewScene viewScene)
	{
		if (UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.Battle))
		{
			GameMgr.GetIns().GetBattleCtrl().BattleEnd(viewScene, SetBattleRetryForDeckCardEdit);
		}
		else
		{
			UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam();
			changeViewSceneParam.OnChange = SetBattleRetryForDeckCardEdit;
			UIManager.GetInstance().ChangeViewScene(viewScene, changeViewSceneParam);
		}
	}

	/// <summary>
	/// Acts only when the current scene is DeckCardEdit, so after a change to any other scene it
	/// does nothing.
	/// </summary>
	public static void SetBattleRetryForDeckCardEdit()
	{
		UIManager instance = UIManager.GetInstance();
		if (instance.IsCurrentScene(UIManager.ViewScene.DeckCardEdit))
		{
			(instance.GetUiBaseOfCurrentScene() as Wizard.DeckCardEdit.DeckCardEditUI).IsBattleRetry = true;
		}
	}

	/// <summary>
	/// Checks run in a fixed order: null deck returns at once; the deck edit parameter is then
	/// always recorded, even for BattleType.None, which returns next; an empty deck opens the deck
	/// creation page; a recommended deck that cannot be used yet opens the copy dialog; an unusable
	/// deck gets the error dialog; Story opens its own confirmation coroutine and every other type
	/// uses CompleteDeckDialog.
	/// </summary>
	public static void OnSelectDeckWithConfirmAction(DialogBase dialogDeckList, DeckData deck, System.Action<DeckData, bool> onConfirmEvent, Wizard.ConventionDeckList conventionDeckList = null, System.Action<CardDetailUI> cardDetailCustomize = null, System.Action<UICardList> cardListCustomize = null, System.Action<UIManager.ViewScene> deckCreateChangeViewSceneAction = null, System.Action<UIManager.ViewScene> unusableDeckChangeViewSceneAction = null, bool canUseNonPossessionCard = false)
	{
		if (deck == null)
		{
			return;
		}
		Wizard.DeckCardEdit.DeckCardEditUI.SetDeckEditParameter(deck, conventionDeckList, true);
		if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.None)
		{
			return;
		}
		// isBattleEnd is true only when the call comes from the Battle scene, and it is passed
		// down to every later step.
		bool isBattleEnd = UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle;
		if (deck.IsNoCard())
		{
			// An empty deck switches format to the deck's format and opens deck creation for it
			// instead of confirming.
			Wizard.Data.CurrentFormat = deck.Format;
			Wizard.DeckListUI.ntSetFormat(deck.Format);
			Wizard.DeckCardEdit.DeckCardEditUI.CurrentDeckId = deck.GetDeckID();
			Wizard.NtDeckCreatePage.ShowDeckCreatePage(conventionDeckList, isBattleEnd);
			return;
		}
		if (deck.IsRecommendDeck() && !zenvalor.NtRecommendDeckOpenType.CanUseRecommend())
		{
			UIManager.GetInstance().CreateRecommendCopyDialog(deck);
			return;
		}
		DeckData.UnusableReason reason;
		if (!deck.IsUsable(out reason, canUseNonPossessionCard))
		{
			NotUsableDeckDialog(deck, reason, unusableDeckChangeViewSceneAction, dialogDeckList);
		}
		else if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.Story)
		{
			UIManager.GetInstance().StartCoroutine(OpenStoryDeckSelectConfirmDialogCoroutine(dialogDeckList, deck, isBattleEnd, onConfirmEvent, cardListCustomize));
		}
		else
		{
			CompleteDeckDialog(dialogDeckList, deck, isBattleEnd, onConfirmEvent, conventionDeckList, cardDetailCustomize, cardListCustomize);
		}
	}

	/// <summary>
	/// Builds the standard confirm dialog: button 1 confirms, button 2 opens the card list and
	/// leaves the dialog open. What button 1 does depends on the battle type read when it is
	/// pressed.
	/// </summary>
	private static void CompleteDeckDialog(DialogBase dialogDeckList, DeckData deck, bool isBattleEnd, System.Action<DeckData, bool> onConfirmEvent, Wizard.ConventionDeckList conventionDeckList, System.Action<CardDetailUI> cardDetailCustomize = null, System.Action<UICardList> cardListCustomize = null)
	{
		Wizard.SystemText systemText = Wizard.Data.SystemText;
		DialogBase dia = UIManager.GetInstance().CreateDialogClose(false);
		dia.SetTitleLabel(systemText.Get("Dia_DeckSelect_001_Title"));
		dia.SetButtonText(systemText.Get("Common_0004"), systemText.Get("Card_0083"));
		dia.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
		// No automatic sound for button 1 because each confirm branch plays its own decide sound.
		dia.ClickSe_Btn1 = Se.TYPE.NONE;
		dia.SetPanelDepth(DECK_SELECT_DIALOG_PANEL_DEPTH);
		string deckName = deck.GetDeckName();
		DeckDecisionUI deckDecisionUI = Object.Instantiate(Cute.Toolbox.ResourcesManager.LoadObject<DeckDecisionUI>("UI/DeckList/DeckDecision"));
		deckDecisionUI.Initialize(deck, conventionDeckList);
		deckDecisionUI.CardDetailCustomize = cardDetailCustomize;
		deckDecisionUI.CardListCustomize = cardListCustomize;
		dia.SetObj(deckDecisionUI.gameObject);
		dia.onPushButton2 = deckDecisionUI.OnClickCreateCardList;
		dia.ClickSe_Btn2 = Se.TYPE.SYS_BTN_DECIDE;
		dia.isNotCloseWindowButton2 = true;
		deckDecisionUI.DeckName = deckName;
		// The simple stage option is shown only for the listed types; Quest and other types do not
		// show it.
		switch (GameMgr.GetIns().GetDataMgr().m_BattleType)
		{
		case DataMgr.BattleType.FreeBattle:
		case DataMgr.BattleType.RankBattle:
		case DataMgr.BattleType.RoomBattle:
		case DataMgr.BattleType.Practice:
		case DataMgr.BattleType.RoomTwoPick:
		case DataMgr.BattleType.ColosseumNormal:
		case DataMgr.BattleType.ColosseumHof:
		case DataMgr.BattleType.ColosseumWindFall:
			deckDecisionUI.IsShowSimpleStageOption = true;
			break;
		}
		if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.ColosseumNormal)
		{
			// For ColosseumNormal the deck panel is made invisible; it still exists, and button 2
			// still calls its OnClickCreateCardList.
			deckDecisionUI.gameObject.GetComponent<UIWidget>().alpha = 0f;
			if (Wizard.Data.ArenaData.ColosseumData.GetStageNoFromRoundId(Wizard.Data.ArenaData.ColosseumData.Round) == ArenaColosseum.eStageNo.FinalStage)
			{
				// At the final stage the dialog body becomes the colosseum final object, and the
				// hidden deck panel is moved under that object's parent.
				DeckDecisionColosseum deckDecisionColosseum = Object.Instantiate(Cute.Toolbox.ResourcesManager.LoadObject<DeckDecisionColosseum>("UI/DeckList/DeckDecisionColosseumFinal"));
				dia.SetObj(deckDecisionColosseum.gameObject);
				deckDecisionColosseum.Init(deck);
				deckDecisionUI.transform.SetParent(deckDecisionColosseum.transform.parent.transform);
			}
			else
			{
				// Before the final stage the dialog shows a text made of the deck name line, a
				// blank line and the colosseum note.
				string text = systemText.Get("Card_0006", deck.GetDeckName());
				text = text + "\n\n" + systemText.Get("Colosseum_0081");
				dia.SetText(text, false);
			}
		}
		if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.RoomBattle || GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.RoomTwoPick)
		{
			// Room battles register this dialog on RoomBase so the room code can reach it.
			Wizard.RoomMatch.RoomBase.DeckConfirmDialog = dia;
		}
		if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.Quest && GameMgr.GetIns().GetDataMgr().QuestBattleData.IsMockBattle)
		{
			// Mock quest battles clear the panel text and show the quest-specific message with the
			// deck name in the dialog.
			deckDecisionUI.SetText(string.Empty);
			dia.SetText(systemText.Get("Quest_0026", deck.GetDeckName()), false);
		}
		dia.onPushButton1 = delegate
		{
			// The onConfirmEvent callback runs before anything else, then button 1 is disabled so
			// a second press cannot confirm twice.
			onConfirmEvent.Call(deck, isBattleEnd);
			dia.button1.isEnabled = false;
			if (dialogDeckList != null)
			{
				dialogDeckList.CloseWithoutSelect();
			}
			switch (GameMgr.GetIns().GetDataMgr().m_BattleType)
			{
			case DataMgr.BattleType.FreeBattle:
			case DataMgr.BattleType.RankBattle:
				FreeAndRankMatchDeckSelectEnd(deck, isBattleEnd, false, false, dialogDeckList);
				break;
			case DataMgr.BattleType.Practice:
				PracticeDeckSelectEnd(deck, isBattleEnd);
				break;
			case DataMgr.BattleType.Quest:
				QuestDeckSelectEnd(deck, isBattleEnd);
				break;
			case DataMgr.BattleType.RoomBattle:
			case DataMgr.BattleType.RoomTwoPick:
			case DataMgr.BattleType.ColosseumNormal:
			case DataMgr.BattleType.ColosseumHof:
			case DataMgr.BattleType.ColosseumWindFall:
				// Room and colosseum types only play the decide sound here; any further step is
				// left to onConfirmEvent and OnConfirmed subscribers.
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				break;
			}
			// Raised for every battle type after the switch.
			OnConfirmed.Call(deck.GetDeckID(), deck.IsDefaultDeck(), deck.IsDeckAttributeMatch(Wizard.DeckAttributeType.TrialDeck), isBattleEnd);
		};
	}

	/// <summary>
	/// Confirm dialog for multi-deck rooms, with no single deck attached. Confirm and cancel are
	/// given as callbacks, and the dialog is returned to the caller.
	/// </summary>
	public static DialogBase OnSelectDeckInMultiDeckRoom(DialogBase dialogDeckList, System.Action onComplete, System.Action onCancel, bool needSimpleStageOption = true, string textOverride = null, System.Action<DialogBase, DeckDecisionUI> customize = null)
	{
		Wizard.SystemText systemText = Wizard.Data.SystemText;
		DialogBase dia = UIManager.GetInstance().CreateDialogClose(false);
		dia.SetTitleLabel(systemText.Get("Dia_DeckSelect_001_Title"));
		dia.SetButtonText(systemText.Get("Common_0004"), null);
		dia.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		dia.ClickSe_Btn1 = Se.TYPE.NONE;
		dia.SetPanelDepth(DECK_SELECT_DIALOG_PANEL_DEPTH);
		DeckDecisionUI deckDecisionUI = Object.Instantiate(Cute.Toolbox.ResourcesManager.LoadObject<DeckDecisionUI>("UI/DeckList/DeckDecision"));
		dia.SetObj(deckDecisionUI.gameObject);
		if (string.IsNullOrEmpty(textOverride))
		{
			deckDecisionUI.SetText(systemText.Get("RoomBattle_0091"));
		}
		else
		{
			deckDecisionUI.SetText(textOverride);
		}
		deckDecisionUI.IsShowSimpleStageOption = needSimpleStageOption;
		Wizard.RoomMatch.RoomBase.DeckConfirmDialog = dia;
		dia.onPushButton1 = delegate
		{
			dia.button1.isEnabled = false;
			// dialogDeckList is used without a null check here, so callers must pass a live deck
			// list.
			dialogDeckList.CloseWithoutSelect();
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			onComplete();
		};
		// Both the cancel button and closing the dialog without a choice call onCancel.
		dia.onPushButton2 = delegate
		{
			onCancel();
		};
		dia.onCloseWithoutSelect = delegate
		{
			onCancel();
		};
		// customize runs last, after every default above is set, so it can override any of them.
		customize.Call(dia, deckDecisionUI);
		return dia;
	}

	/// <summary>
	/// Story confirmation. It first waits for the temporary voice download list; if voice is on and
	/// a download is needed, the dialog shows the download size, otherwise it is the plain small
	/// confirm dialog.
	/// </summary>
	private static System.Collections.IEnumerator OpenStoryDeckSelectConfirmDialogCoroutine(DialogBase dialogDeckList, DeckData deck, bool isBattleEnd, System.Action<DeckData, bool> onConfirmEvent, System.Action<UICardList> cardListCustomize = null)
	{
		// Set before the voice list is built and set again on decide.
		AreaSelectUI._selectClassDeckId = deck.GetDeckClassID();
		yield return UIManager.GetInstance().StartCoroutine(Wizard.ScenarioUI.CreateTemporaryVoiceDownloadList());
		DialogBase dlg = UIManager.GetInstance().CreateDialogClose(false);
		dlg.SetPanelDepth(DECK_SELECT_DIALOG_PANEL_DEPTH);
		string deckName = deck.GetDeckName();
		DeckDecisionUI deckDecisionUI = Object.Instantiate(Cute.Toolbox.ResourcesManager.LoadObject<DeckDecisionUI>("UI/DeckList/DeckDecision"));
		deckDecisionUI.Initialize(deck, null);
		deckDecisionUI.DeckName = deckName;
		deckDecisionUI.CardListCustomize = cardListCustomize;
		dlg.SetObj(deckDecisionUI.gameObject);
		// With isBattleEnd the story battle restarts and emotion overrides are applied; otherwise
		// only the selection is written to DataMgr and no scene change is made here.
		System.Action onDecideDeck = delegate
		{
			onConfirmEvent.Call(deck, isBattleEnd);
			dialogDeckList.CloseWithoutSelect();
			AreaSelectUI._selectClassDeckId = deck.GetDeckClassID();
			if (isBattleEnd)
			{
				StoryDeckSelectEnd(deck, isBattleEnd);
				StoryInfoData storyDetailData = AreaSelectUtility.GetStoryDetailData(AreaSelectUI._selectCharaId, AreaSelectUI._selectChapter);
				// Overrides are read only when both the player and enemy maps have entries; they
				// are keyed by the deck's class id.
				if (storyDetailData.player_emotion_override.Count > 0 && storyDetailData.enemy_emotion_override.Count > 0)
				{
					storyDetailData.player_emotion_override.TryGetValue(AreaSelectUI._selectClassDeckId, out AreaSelectUI._selectStoryEmotionType);
					storyDetailData.enemy_emotion_override.TryGetValue(AreaSelectUI._selectClassDeckId, out AreaSelectUI._selectStoryEnemyEmotionType);
				}
			}
			else
			{
				DataMgr dataManager = GameMgr.GetIns().GetDataMgr();
				dataManager.SetSelectDeckId(deck.GetDeckID());
				dataManager.SetSelectDefDeck(deck.IsDefaultDeck());
				dataManager.SetSelectDeckFormat(deck.Format);
				dataManager.SetIsPreBuildDeck(deck.IsDeckAttributeMatch(Wizard.DeckAttributeType.BuildDeck));
				SetCardMasterIdForSoloPlayBattle(deck);
			}
		};
		// Plays the decide sound when coming from a battle and the transition sound otherwise,
		// then decides the deck.
		System.Action closeSe = delegate
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(isBattleEnd ? Se.TYPE.SYS_BTN_DECIDE : Se.TYPE.SYS_BTN_DECIDE_TRANS);
			onDecideDeck();
		};
		Wizard.SystemText systemText = Wizard.Data.SystemText;
		if (Wizard.ScenarioUI.IsPlayVoice && Wizard.ScenarioUI.IsNeedTemporaryVoiceDownload())
		{
			dlg.SetSize(DialogBase.Size.M);
			dlg.SetTitleLabel(systemText.Get("Story_0069"));
			string formatNumStrParamKey = "Story_0065";
			if (!isBattleEnd)
			{
				dlg.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
				dlg.SetButtonText(systemText.Get("Story_0068"), systemText.Get("Card_0083"));
				dlg.onPushButton1 = closeSe;
			}
			else
			{
				// From inside a battle the body text key changes, and button 1 downloads the voice
				// before deciding.
				formatNumStrParamKey = "Story_0070";
				dlg.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
				dlg.SetButtonText(systemText.Get("Story_0068"), systemText.Get("Card_0083"));
				dlg.onPushButton1 = delegate
				{
					// IsPlayVoice is read again when the button is pressed; if it is now false the
					// download is skipped and the deck is decided at once.
					if (Wizard.ScenarioUI.IsPlayVoice)
					{
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
						UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
						UIManager.GetInstance().StartCoroutine(Wizard.ScenarioUI.DownloadTemporaryVoice(delegate
						{
							UIManager.GetInstance().closeInSceneCenterLoading();
							onDecideDeck();
						}));
					}
					else
					{
						onDecideDeck();
					}
				};
			}
			// The body is the deck name line, a blank line and the download-size text, using the
			// key chosen above.
			Wizard.ScenarioUI.NtAddPartWithToggle(dlg, systemText.Get("Card_0006", deckName) + "\n\n" + systemText.Get(formatNumStrParamKey, Wizard.ScenarioUI.GetTemporaryVoiceDownloadSizeText()), DialogBase.Size.M);
			dlg.SetScrollViewActive(false);
			deckDecisionUI.SetText(string.Empty);
		}
		else
		{
			dlg.SetSize(DialogBase.Size.S);
			dlg.SetTitleLabel(systemText.Get("Dia_DeckSelect_001_Title"));
			dlg.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
			dlg.SetButtonText(systemText.Get("Common_0004"), systemText.Get("Card_0083"));
			dlg.onPushButton1 = closeSe;
		}
		// Button 2 opens the card list and keeps the dialog open; button 1 has no automatic sound
		// because its handlers play their own.
		dlg.onPushButton2 = deckDecisionUI.OnClickCreateCardList;
		dlg.isNotCloseWindowButton2 = true;
		dlg.ClickSe_Btn1 = Se.TYPE.NONE;
		dlg.ClickSe_Btn2 = Se.TYPE.SYS_BTN_DECIDE;
		dlg.ClickSe_Btn3 = Se.TYPE.NONE;
	}

	/// <summary>
	/// Error dialog for a deck that cannot be used. Its button opens the deck maintenance pop-up
	/// while deck maintenance is active; otherwise it switches to the deck's format, closes the
	/// deck list and goes to DeckCardEdit through changeViewSceneAction, or through a default scene
	/// change that refreshes the footer texture.
	/// </summary>
	private static void UnusableDeckDialog(string title_id, string body_id, Wizard.Format inDeckFormat, System.Action<UIManager.ViewScene> changeViewSceneAction, DialogBase dialogDeckList = null)
	{
		DialogBase dlg = UIManager.GetInstance().CreateDialogClose(false);
		dlg.SetTitleLabel(Wizard.Data.SystemText.Get(title_id));
		dlg.SetText(Wizard.Data.SystemText.Get(body_id), false);
		dlg.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		dlg.SetButtonText(Wizard.Data.SystemText.Get("Dia_DeckSelect_002_Button"));
		dlg.onPushButton1 = delegate
		{
			if (Wizard.Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.DECK_MAINTENANCE))
			{
				Cute.Toolbox.NetworkManager.NetworkUI.OpenEachFunctionMaintenancePopUp(2019);
			}
			else
			{
				Wizard.Data.CurrentFormat = inDeckFormat;
				Wizard.DeckListUI.ntSetFormat(inDeckFormat);
				if (dialogDeckList != null)
				{
					dialogDeckList.CloseWithoutSelect();
				}
				if (changeViewSceneAction != null)
				{
					changeViewSceneAction(UIManager.ViewScene.DeckCardEdit);
				}
				else
				{
					UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
					param.IsUpdateFooterMenuTexture = true;
					UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.DeckCardEdit, param);
				}
			}
		};
		dlg.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;
		// Uses the higher dialog depth (100), above the 15 used by the confirm dialogs.
		dlg.SetPanelDepth(BUILD_DECK_MAINTENANCE_DIALOG_PANEL_DEPTH);
	}

	/// <summary>
	/// Maps each unusable reason to a title and body key. A rental deck with a maintenance card
	/// gets a close-only dialog with no way to the editor; Unknown only logs an error, and any
	/// reason not listed shows nothing.
	/// </summary>
	private static void NotUsableDeckDialog(DeckData deck, DeckData.UnusableReason unusableReason, System.Action<UIManager.ViewScene> changeViewSceneAction = null, DialogBase dialogDeckList = null)
	{
		switch (unusableReason)
		{
		case DeckData.UnusableReason.MaintenanceCard:
			if (deck.IsRentalDeck)
			{
				DialogBase dialogBase = UIManager.GetInstance().CreateConfirmationDialog(Wizard.Data.SystemText.Get("Story_0060"), "", null, "");
				dialogBase.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
				dialogBase.SetTitleLabel(Wizard.Data.SystemText.Get("System_0022"));
				dialogBase.SetPanelDepth(BUILD_DECK_MAINTENANCE_DIALOG_PANEL_DEPTH);
			}
			else
			{
				UnusableDeckDialog("System_0022", "System_0039", deck.Format, changeViewSceneAction, dialogDeckList);
			}
			break;
		case DeckData.UnusableReason.FormatRestrictCard:
			UnusableDeckDialog("Dia_DeckSelect_004_Title", "Card_0192", deck.Format, changeViewSceneAction, dialogDeckList);
			break;
		case DeckData.UnusableReason.TooLittleCards:
			UnusableDeckDialog("Dia_DeckSelect_002_Title", "Card_0069", deck.Format, changeViewSceneAction, dialogDeckList);
			break;
		case DeckData.UnusableReason.TooMuchCards:
			UnusableDeckDialog("Dia_DeckSelect_003_Title", "Card_0140", deck.Format, changeViewSceneAction, dialogDeckList);
			break;
		case DeckData.UnusableReason.NonPossessionCard:
			UnusableDeckDialog("Dia_DeckSelect_004_Title", "Card_0254", deck.Format, changeViewSceneAction, dialogDeckList);
			break;
		case DeckData.UnusableReason.Unknown:
			Debug.LogError("unknown deck unusable reason.");
			break;
		}
	}

	/// <summary>
	/// Shows the unusable-deck dialog with its own text keys and no deck list to close.
	/// </summary>
	private static void NotNormalDeckDialog(DeckData deck, System.Action<UIManager.ViewScene> changeViewSceneAction = null)
	{
		UnusableDeckDialog("Nt_DeckEdit_024", "Nt_DeckEdit_025", deck.Format, changeViewSceneAction);
	}
}
