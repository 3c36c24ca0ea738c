/*
 * Runs scripted tutorial battles on top of the normal battle manager. The constructor builds the
 * skip button and the shared drag/drop label, downloads each tutorial image and popup effect,
 * loads an AI CSV, and only then wires the battle events and loads the decks. Subclasses supply
 * one list of steps per player turn. At each player turn start a list is dequeued and its first
 * step becomes currentAction. Card checks allow only what that step names, and battle events call
 * ExecuteTutorialAction, which on a type match fires success, reports it and moves on.
 * TutorialPopupCount and TutorialImageCount index the master tutorial rows and image names and
 * must advance whether or not a popup is shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cute;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.Tutorial;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Tutorial
{
	public abstract class TutorialBattleMgrBase : BattleManagerBase
	{
		/// <summary>
		/// One entry per scripted player turn, dequeued in SetupNextTurnActions. Whether it still
		/// has entries also decides if GetNextTutorialAction re-enables the turn end button.
		/// </summary>
		protected Queue<TutorialSingleTurnActions> playerActions;
		/// <summary>
		/// Steps of the turn in progress; null once the turn queue has run out.
		/// GetNextTutorialAction reads it without a null check, so it must only run after
		/// SetupNextTurnActions has set it.
		/// </summary>
		protected TutorialSingleTurnActions currentTurnActions;
		/// <summary>
		/// The one step the player may perform now. While it is null every card check returns false
		/// and the default instant turn end condition holds.
		/// </summary>
		protected TutorialAction currentAction;

		/// <summary>
		/// Index of the next master tutorial row for this tutorial, advanced by
		/// CreateTutorialDialog or OnProcessIndexWhileHideDialog.
		/// </summary>
		protected int TutorialPopupCount = 0;
		/// <summary>
		/// Count of rows so far that carry an image (any type but D), used as the 1-based image
		/// name suffix. For rows A, D, B the images are _1 and _2, and the D row takes none.
		/// </summary>
		protected int TutorialImageCount = 0;
		/// <summary>
		/// Every asset path downloaded as one group, released as a group in DisposeBattleGameObj.
		/// </summary>
		protected List<string> TutorialDownloadPath;

		/// <summary>
		/// Layer indices resolved once in the constructor. The UI layer is used for fingers drawn
		/// over UI and the battle layer for the rest.
		/// </summary>
		private readonly int tapEffectUILayer;
		private readonly int tapEffectBattleLayer;
		/// <summary>
		/// Added to the button position before the finger is placed. The finger is drawn rotated
		/// 225 degrees about Z.
		/// </summary>
		private readonly Vector3 tapEffectOffsetFromTurnEndButton = new Vector3(-0.1f, 0.1f);
		private readonly Vector3 tapEffectOffsetFromMulliganSubmitButton = new Vector3(-0.075f, 0.075f);

		/// <summary>
		/// One shared drag/drop hint instance, created in LoadTutorialResources and retargeted by
		/// ShowDragAndDropText, so only one hint shows at a time.
		/// </summary>
		private GameObject _dragAndDropObject;
		private UIAnchor _dragAndDropAnchor;
		private UILabel _dragAndDropLabel;
		/// <summary>
		/// The popup made last by CreateTutorialDialog, cleared when it closes and hidden on
		/// dispose if still set.
		/// </summary>
		private DialogBase _dialog;

		protected UIButton TutoSkipBtn = null;

		/// <summary>
		/// Sequence number sent with each reported step, starting at 1. WAIT steps and tutorial
		/// replay mode do not use a number.
		/// </summary>
		private int currentActionNumber = 1;

		/// <summary>
		/// Tutorial numbers above this are story tutorials. Their asset names use TutorialNumber
		/// minus this, so tutorial 5 loads tutorial_how_to_class_2_n.
		/// </summary>
		private const int REGULAR_TUTORIALS_COUNT = 3;

		protected Cute.ResourcesManager ResourceMgr;

		public abstract int TutorialNumber { get; }
		protected override bool IsStoryTutorial { get { return TutorialNumber > REGULAR_TUTORIALS_COUNT; } }

		protected abstract int PlayerCharaID { get; }
		protected abstract int EnemyCharaID { get; }
		protected abstract int EnemyClassID { get; }

		protected abstract List<int> CreatePlayerDeck();
		protected abstract List<int> CreateEnemyDeck();

		/// <summary>
		/// Both sides get 30 regardless of isSelf.
		/// </summary>
		public override int GetMaxDeckCount(bool isSelf)
		{
			return 30;
		}

		protected override bool DisableCustomMouse { get { return true; } }

		protected override bool IsScriptedDeck { get { return true; } }

		/// <summary>
		/// Also true after a retire or a confirmed skip, because both set wasTutorialMissionFailed.
		/// </summary>
		public override bool IsBattleEnd { get { return base.IsBattleEnd || wasTutorialMissionFailed; } }

		/// <summary>
		/// Once set, it is never reset here. The show-arrow, finger and text helpers and the normal
		/// popup then return early, and turn end is no longer re-enabled.
		/// </summary>
		public bool wasTutorialMissionFailed = false;
		/// <summary>
		/// Set only by the skip dialog's confirm button.
		/// </summary>
		public bool IsUseTutorialSkip { get; private set; } = false;

		/// <summary>
		/// Protected setters: only derived classes assign these mulligan callbacks.
		/// </summary>
		public System.Action OnEnterMulliganAbandonZone { get; protected set; }
		public System.Action OnExitMulliganAbandonZone { get; protected set; }

		public System.Func<Wizard.Battle.View.Vfx.VfxBase> OnMulliganDragSuccess { get; protected set; }

		/// <summary>
		/// チュートリアルで設置したエフェクト
		/// </summary>
		protected List<Effect> TutoEffectList = new List<Effect>();
		/// <summary>
		/// 使い回しのドラッグやドロップの説明についているアンカーの位置
		/// </summary>
		private readonly Vector2 _dragAndDropAnchorRelativeOffsetInPlay = new Vector2(0.2f, 0.16f);
		/// <summary>
		/// Used for the hint during mulligan, where the drag goes to the abandon zone rather than
		/// the field.
		/// </summary>
		private readonly Vector2 _dragAndDropAnchorRelativeOffsetMulligan = new Vector2(-0.25f, 0.25f);

		#region カラー

		/// <summary>
		/// Channels given as 0–255 values divided by 255. The drag pair is used before the card is
		/// picked up and the drop pair while it is held over the target.
		/// </summary>
		private readonly Color _dragTextTopGradientColor = new Color(255f / 255f, 248f / 255f, 224f / 255f);
		private readonly Color _dragTextBottomGradientColor = new Color(224f / 255f, 208f / 255f, 128f / 255f);
		private readonly Color _dropTextTopGradientColor = new Color(255f / 255f, 226f / 255f, 67f / 255f);
		private readonly Color _dropTextBottomGradientColor = new Color(255f / 255f, 164f / 255f, 67f / 255f);

		#endregion

		/// <summary>
		/// Order matters here. TouchControl must exist before SetupTutorialActionEvents subscribes
		/// to its events, and the player action queue is built at once. Event wiring and deck
		/// creation wait until the asset download and AI CSV load have both finished.
		/// </summary>
		public TutorialBattleMgrBase(Wizard.BattleMgr.IBattleMgrContentsCreator contentsCreator)
			: base(contentsCreator)
		{
			TouchControl = CreateTouchControl();
			GameMgr.GetIns().SetBattleCtrl(new BattleControl());
			currentTurnActions = null;
			currentAction = null;
			tapEffectUILayer = LayerMask.NameToLayer("SystemUI");
			tapEffectBattleLayer = LayerMask.NameToLayer("Loading");
			playerActions = CreatePlayerActions();
			LoadTutorialResources(() =>
			{
				SetupTutorialActionEvents();
				InitializeDeck();
			});
		}

		/// <summary>
		/// Virtual so a tutorial can supply another touch control. The default gets this manager,
		/// the battle camera and the background.
		/// </summary>
		protected virtual TouchControl CreateTouchControl()
		{
			return new TutorialTouchControl(this, _battleCamera, _backGround);
		}

		public override IInnerOptionsBuilder CreateEnemyInnerOptionsBuilder()
		{
			return new EnemyAIInnerOptionsBuilder();
		}

		/// <summary>
		/// Story tutorials lock the in-battle options button. The opening phase vfx and then the
		/// hand vfx are queued in sequence, so the hands appear after the opening finishes.
		/// </summary>
		public override void StartOpening(int FirstAttack)
		{
			if (IsStoryTutorial)
			{
				BattleUIContainer.ButtonControl._isBattleMenuOptionsButtonPressable = false;
			}

			Wizard.Battle.View.Vfx.VfxBase vfx = ChangePhase(PhaseCreator.CreateOpeningPhase());
			VfxMgr.RegisterSequentialVfx(vfx);
			// the script's opening hands are dealt with the opening, before the first turn
			VfxMgr.RegisterSequentialVfx(SetupInitialHandVfx());
		}

		/// <summary>
		/// The scripted start of a tutorial battle: who goes first, each leader's life, each side's
		/// play points (full), and each side's evolution points and the turn from which it may
		/// evolve. A negative number leaves that value as the battle set it. The turn limits and the
		/// cards added to the decks are the script's own (its decks and turn actions), and the phase
		/// flag is taken as given; they change nothing here.
		/// </summary>
		protected void SetupInitialGameState(bool isPlayerFirstAttack, bool IsPhaseSuccess,
			int playerHealthDanger, int playerHealthNormal,
			int enemyHealthDanger = -1, int enemyHealthNormal = -1,
			int playerNumberOfRings = -1, int enemyNumberOfRings = -1,
			int playerNumberOfCardEvolvePossible = -1, int enemyNumberOfCardEvolvePossible = -1,
			int turnCountMax = -1, int turnCountEnemyMax = -1,
			int numberOfAddPlayerDeckForApb = 0, int numberOfAddEnemyDeckForApb = 0, int numberOfAddEnemyDeckForAi = 0,
			bool isThreeEvoAble = false)
		{
			// The first player is set before any life or points so the side setup works on a
			// decided turn order.
			DecideFirst(isPlayerFirstAttack);
			// the first tutorials give the two leaders' lives alone, the player's and the enemy's
			// (the script's last attack ends the battle); their play points grow as in any battle
			if (enemyHealthDanger < 0)
			{
				SetupSideInitialState(BattlePlayer, playerHealthDanger, -1, playerNumberOfRings, playerNumberOfCardEvolvePossible);
				SetupSideInitialState(BattleEnemy, playerHealthNormal, -1, enemyNumberOfRings, enemyNumberOfCardEvolvePossible);
				return;
			}
			// Full form, one side at a time: the player's first two numbers are life and PP total,
			// then EP and evolve wait turns. Passing 8 and 3 gives the player 8 life and a PP
			// total of 3.
			SetupSideInitialState(BattlePlayer, playerHealthDanger, playerHealthNormal, playerNumberOfRings, playerNumberOfCardEvolvePossible);
			SetupSideInitialState(BattleEnemy, enemyHealthDanger, enemyHealthNormal, enemyNumberOfRings, enemyNumberOfCardEvolvePossible);
		}

		/// <summary>
		/// Each value applies only when it is zero or more, so -1 keeps what the battle already
		/// set. EP is reached by adding the difference: with 2 current and a target of 0,
		/// AddEp(-2). The PP change is queued as vfx so its display update plays in order.
		/// </summary>
		private void SetupSideInitialState(BattlePlayerBase side, int life, int pp, int ep, int evolveWaitTurn)
		{
			if (life >= 0)
			{
				side.SetClassStartLife(life);
			}
			if (pp >= 0)
			{
				VfxMgr.RegisterSequentialVfx(side.SetPpTotal(pp, true));
			}
			if (ep >= 0)
			{
				side.AddEp(ep - side.CurrentEpCount);
			}
			if (evolveWaitTurn >= 0)
			{
				side.SetEvolveWaitTurnCount(evolveWaitTurn);
			}
		}

		public override void SetBattleMenuBtnVisibility()
		{
			// Hidden in two ways, zero alpha and inactive. ShowMenuButton undoes both.
			MenuButtonObject.GetComponentInChildren<UISprite>().alpha = 0;
			MenuButtonObject.SetActive(false);
		}

		protected void ShowMenuButton()
		{
			MenuButtonObject.SetActive(true);
			MenuButtonObject.GetComponentInChildren<UISprite>().alpha = 1;
		}

		protected override void SetupEvent()
		{
			base.SetupEvent();
			// Each player's turn end finishing starts the other side's turn, so turns alternate
			// through these two handlers.
			BattlePlayer.OnShortageDeck += () => OnShortageDeck(BattlePlayer);
			BattleEnemy.OnShortageDeck += () => OnShortageDeck(BattleEnemy);

			BattlePlayer.OnTurnEndFinish += ControlTurnStartOpponent;
			BattleEnemy.OnTurnEndFinish += ControlTurnStartPlayer;
		}

		public override void SetupBattlePlayersEvent()
		{
			base.SetupBattlePlayersEvent();
			// A retire marks the mission failed and clears every tutorial prompt: it hides the
			// effects, closes the open dialog and hides the card detail panel.
			BattlePlayer.PlayerBattleView.OnRetire += () =>
			{
				wasTutorialMissionFailed = true;
				DisableAllTutorialEffects();
				CloseCurrentDialog();
				DetailMgr.DetailPanelControl.Hide();
			};
		}

		/// <summary>
		/// 演出ごとに AddTutorialEffectToList を実行して、使ったエフェクトをListに保存しどこでも削除できるように
		/// </summary>
		protected void AddTutorialEffectToList(Effect effect)
		{
			// Null and repeated effects are skipped, so each effect sits in the list once and the
			// dispose loop stops and destroys it once.
			if (effect == null || TutoEffectList.Contains(effect))
			{
				return;
			}
			TutoEffectList.Add(effect);
		}

		/// <summary>
		/// 全部のエフェクトを隠す
		/// </summary>
		protected void DisableAllTutorialEffects()
		{
			// Only deactivates. The effects stay listed so DisposeBattleGameObj can still stop and
			// destroy them.
			for (int i = 0; i < TutoEffectList.Count; i++)
			{
				TutoEffectList[i].gameObject.SetActive(false);
			}
		}

		public override void FinishBattle()
		{
			// Overrides without calling the base and only stops the enemy AI.
			EnemyAI.StopEnemyAI();
		}

		public override void DisposeBattleGameObj()
		{
			// Teardown runs in order: base objects, then the skip button and hint, then each
			// tracked effect is stopped, removed from the effect manager and destroyed. Then the
			// downloaded asset group is released and both lists are emptied.
			base.DisposeBattleGameObj();
			GameObject.Destroy(TutoSkipBtn.gameObject);
			GameObject.Destroy(_dragAndDropObject);

			// TutoEffectListに入ってるエフェクトを削除して、最後にリストをクリア
			for (int i = 0; i < TutoEffectList.Count; i++)
			{
				TutoEffectList[i].Stop();
				GameMgr.GetIns().GetEffectMgr().RemoveEffectList(TutoEffectList[i]);
				GameObject.Destroy(TutoEffectList[i].gameObject);
			}
			ResourceMgr.RemoveAssetGroup(TutorialDownloadPath);
			TutorialDownloadPath.Clear();
			TutoEffectList.Clear();

			TutoSkipBtn = null;

			if (_dialog != null)
			{
				_dialog.SetDisp(false);
			}
		}

		private void LoadTutorialResources(System.Action callback)
		{
			// Counters and the path list are reset here, and CreateTutorialDialog and
			// OnProcessIndexWhileHideDialog rely on them starting at zero.
			ResourceMgr = Cute.Toolbox.ResourcesManager;
			TutorialDownloadPath = new List<string>();
			TutorialPopupCount = 0;
			TutorialImageCount = 0;

			//スキップボタン
			GameMgr.GetIns().GetPrefabMgr().Load("Prefab/UI/Tutorial/BtnSkipTutorial");
			TutoSkipBtn = NGUITools.AddChild(UIManager.GetInstance().getCamera().gameObject, GameMgr.GetIns().GetPrefabMgr().Get("Prefab/UI/Tutorial/BtnSkipTutorial")).GetComponent<UIButton>();
			TutoSkipBtn.gameObject.GetComponent<UIAnchor>().uiCamera = GameMgr.GetIns().GetGameObjMgr().GetUIContainerCam();
			TutoSkipBtn.gameObject.SetActive(false);
			// Cleared first so the prefab's own handlers don't run. A tap locks card touch with
			// CanNotTouchCardVfx, and every button of the confirm dialog releases it.
			TutoSkipBtn.onClick.Clear();
			TutoSkipBtn.onClick.Add(new EventDelegate(() =>
			{
				var canNotTouchVfx = new CanNotTouchCardVfx(true);
				BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(canNotTouchVfx);
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
				SystemText sysText = Data.SystemText;

				DialogBase dia = UIManager.GetInstance().CreateDialogClose();
				dia.SetTitleLabel(sysText.Get("Tutorial_0008"));
				dia.SetText(sysText.Get("Tutorial_0009"), false);
				dia.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
				dia.SetButtonText(sysText.Get("Dia_Tutorial_001_Button"), null);

				EventDelegate yesEvent = new EventDelegate(() =>
				{
					// Confirm marks the skip, stops the tutorial (which sets
					// wasTutorialMissionFailed, so IsBattleEnd turns true), starts the game end
					// sequence and then releases the touch lock.
					IsUseTutorialSkip = true;
					StopTutorial();
					BattleManagerBase.GetIns().InitiateGameEndSequence(true);
					canNotTouchVfx.End(false);
				});
				EventDelegate closeDialogEvent = new EventDelegate(() =>
				{
					canNotTouchVfx.End(false);
				});
				// The first delegate is confirm. The other three, cancel and the close paths, all
				// only release the touch lock.
				dia.SetButtonDelegate(yesEvent, closeDialogEvent, closeDialogEvent, closeDialogEvent);

				dia.SetPanelDepth(2000);
			}));

			// ドラッグとドロップの説明
			GameMgr.GetIns().GetPrefabMgr().Load("Prefab/UI/Tutorial/DragAndDropText");
			_dragAndDropObject = NGUITools.AddChild(UIManager.GetInstance().getCamera().gameObject, GameMgr.GetIns().GetPrefabMgr().Get("Prefab/UI/Tutorial/DragAndDropText"));
			_dragAndDropObject.GetComponent<UIAnchor>().uiCamera = GameMgr.GetIns().GetGameObjMgr().GetUIContainerCam();
			_dragAndDropLabel = _dragAndDropObject.GetComponentInChildren<UILabel>();
			_dragAndDropAnchor = _dragAndDropObject.GetComponent<UIAnchor>();
			_dragAndDropObject.SetActive(false);

			// A 1-based counter of image rows, matching how CreateTutorialDialog numbers
			// TutorialImageCount. Type D rows have no image and do not advance it, so the download
			// names line up with the names loaded at display time.
			int CountNum = 1;

			//チュートリアルに使う素材をダウンロードリストに入れる
			for (int i = 0; i < Data.Master.TutorialDictionary[TutorialNumber].Count; i++)
			{
				TutorialData data = Data.Master.TutorialDictionary[TutorialNumber][i];
				if (data.popup_type != TutorialData.POPUP_TYPE.TutorialPopupTypeD)
				{
					if (IsStoryTutorial)
					{
						TutorialDownloadPath.Add(ResourceMgr.GetAssetTypePath(string.Format("tutorial_how_to_class_{0}_{1}",TutorialNumber - REGULAR_TUTORIALS_COUNT,CountNum),Cute.ResourcesManager.AssetLoadPathType.StoryTutorial));
						for (int j = 0; j < data.effect_path.Count; j++)
						{
							TutorialDownloadPath.Add(ResourceMgr.GetAssetTypePath(data.effect_path[j], Cute.ResourcesManager.AssetLoadPathType.StoryTutorial));
						}
					}
					else
					{
						TutorialDownloadPath.Add(ResourceMgr.GetAssetTypePath(string.Format("tutorial_how_to_battle_{0}_{1}",TutorialNumber,CountNum),Cute.ResourcesManager.AssetLoadPathType.Tutorial));
						for (int j = 0; j < data.effect_path.Count; j++)
						{
							TutorialDownloadPath.Add(ResourceMgr.GetAssetTypePath(data.effect_path[j], Cute.ResourcesManager.AssetLoadPathType.Tutorial));
						}
					}

					CountNum++;
				}
			}

			//チュートリアルで専用のエフェクトjsonを見るように
			GameMgr.GetIns().GetEffectMgr().InitCommonEffect("Json/EffectTutorialData");

			//ダウンロード
			ResourceMgr.StartCoroutine_LoadAssetGroupAsync(TutorialDownloadPath, () =>
			{
				//AIをロード
				PracticeAISettingData aiSetting = Data.Master.PracticeAISettingList.GetSettingData(0, 0);
				Data.Master.LoadAICsv(new Master.AICsvLoadingInfo(aiSetting.DeckId, aiSetting.StyleId, aiSetting.EmoteId), () =>
				{
					callback.Invoke();
				});
			}, true);
		}

		private void StopTutorial()
		{
			// Marks the mission failed, so later show helpers and popups do nothing. Effects are
			// only stopped here; destroying them is left to DisposeBattleGameObj.
			wasTutorialMissionFailed = true;
			DisableSkipAndCloseCurrentDialog();
			HideDragAndDropText();

			for (int i = 0; i < TutoEffectList.Count; i++)
			{
				TutoEffectList[i].Stop();
			}
		}

		protected void DisableSkipAndCloseCurrentDialog()
		{
			TutoSkipBtn.gameObject.SetActive(false);
			CloseCurrentDialog();
		}

		private void CloseCurrentDialog()
		{
			// Closes whatever dialog the UI manager has open, not only tutorial popups.
			DialogBase NowDig = UIManager.GetInstance().NowOpenDialog;
			if (NowDig != null) { NowDig.CloseWithoutSelect(); }
		}

		public override void SetupCardEvent(BattleCardBase card)
		{
			// Each check asks about the current step. Play, attack and evolve pass only when the
			// step's type matches and targetCardID1 equals the card's base ID. Example: with a
			// PLAY step on ID X, only cards of base ID X can be played and every attack is
			// refused. Copies sharing a base ID all pass.
			base.SetupCardEvent(card);
			card.OnCheckCanPlay += () => IsCardSelectableDuringCurrentAction(card, TutorialAction.ActionType.PLAY);
			card.OnCheckCanAttack += () => IsCardSelectableDuringCurrentAction(card, TutorialAction.ActionType.ATTACK);
			// The attacked card is matched against targetCardID2, the attacker against
			// targetCardID1.
			card.OnCheckCanBeAttacked += () => IsCardTargetableDuringCurrentAction(card, TutorialAction.ActionType.ATTACK);
			card.OnCheckCanBeSelected += () =>
			{
				if (currentAction != null)
				{
					if (currentAction.actionType == TutorialAction.ActionType.SELECT_SELF || currentAction.actionType == TutorialAction.ActionType.SELECT_ENEMY)
					{
						return (currentAction.targetCardID1 == card.BaseParameter.BaseCardId);
					}
				}
				return false;
			};
			card.OnCheckCanShowDetail += () =>
			{
				// Detail is allowed unless the current step is OPEN_DETAIL for some other card.
				// With no step at all it is allowed.
				return currentAction == null || currentAction.actionType != TutorialAction.ActionType.OPEN_DETAIL || currentAction.targetCardID1 == card.BaseParameter.BaseCardId;
			};
			card.OnCheckCanEvolve += () => IsCardSelectableDuringCurrentAction(card, TutorialAction.ActionType.EVOLVE_OPEN_DIALOGUE);
		}

		protected override void SetupInstantEndTurnConditions()
		{
			// Hands the base setup over as a delegate. The default override below never calls it,
			// and a subclass decides whether to.
			SetupTutorialInstantEndTurnConditions(() => base.SetupInstantEndTurnConditions());
		}

		public override void SetupEnemyAI()
		{
			// The enemy follows its own scripted queue rather than a search AI.
			EnemyAI = new EnemyAITutorial(CreateEnemyActions());
			BattleEnemy.EnableEnemyAI = true;
		}

		/// <summary>
		/// 現在のアクション(currentAction)の状態をactionTypeToCompareと比べます
		/// </summary>
		public virtual bool IsActionTypeExecutable(TutorialAction.ActionType actionTypeToCompare)
		{
			if (currentAction == null) return false;
			return (currentAction.actionType == actionTypeToCompare);
		}

		/// <summary>
		/// アクションがセレクト可能か見る
		/// </summary>
		public virtual bool IsCardSelectableDuringCurrentAction(BattleCardBase card, TutorialAction.ActionType actionType)
		{
			if (currentAction == null)
			{
				return false; // 引き渡してないアクションの場合はカードを選ばせないようにする
			}

			// False with no current step, so cards can't be picked between steps or outside
			// scripted turns.
			return (currentAction.actionType == actionType && currentAction.targetCardID1 == card.BaseParameter.BaseCardId);
		}

		/// <summary>
		/// targetCardIDを使う説明で
		/// TutorialActionのtargetCardIDが指してるDisplayされているカードにアクションを起こすOnlyカードと思う
		/// </summary>
		protected virtual bool IsCardTargetableDuringCurrentAction(BattleCardBase card, TutorialAction.ActionType actionType)
		{
			if (currentAction == null)
			{
				return false; // 引き渡してないアクションの場合はカードを選ばせないようにする
			}

			return (currentAction.actionType == actionType && currentAction.targetCardID2 == card.BaseParameter.BaseCardId);
		}

		/// <summary>
		/// 説明ポップアップを作ります
		/// </summary>
		/// <param name="timeBeforePopupIsDisplayed">ポップアップが出るまでの演出時間（秒）</param>
		/// <param name="onCloseAction">閉じるときに実行する動作</param>
		protected void DisplayTutorialPopup(float timeBeforePopupIsDisplayed = 0f, System.Action onCloseAction = null)
		{
			// Queued sequentially, so the popup waits for every vfx registered before it.
			var vfx = CreateTutorialPopupVfx(timeBeforePopupIsDisplayed, onCloseAction);
			VfxMgr.RegisterSequentialVfx(vfx);
		}

		/// <summary>
		/// 普通のチュートリアルのポップアップの演出を作る
		/// </summary>
		protected VfxBase CreateTutorialPopupVfx()
		{
			return CreateTutorialPopupVfx(0.5f);
		}

		protected VfxBase CreateTutorialPopupVfx(float timeBeforePopupIsDisplayed, System.Action onCloseAction = null)
		{
			var waitVfx = WaitVfx.Create(timeBeforePopupIsDisplayed);
			var popupVfx = InstantVfx.Create(() =>
			{
				// The check runs after the wait, so a retire during the wait still stops the
				// popup.
				if (wasTutorialMissionFailed) return;// モブを倒してユーザーが高速でリタイヤボタンを押したら報酬演出が演出されるバグの修正

				CreateTutorialDialog(onCloseAction);
			});
			return SequentialVfxPlayer.Create(waitVfx, popupVfx);
		}

		/// <summary>
		/// 勝利時などの報酬ごに使う説明ポップアップを作ります
		/// </summary>
		/// <param name="timeBeforePopupIsDisplayed">ポップアップが出るまでの演出時間（秒）</param>
		protected void DisplayTutorialRewardsPopup(float timeBeforePopupIsDisplayed)
		{
			var vfx = CreateTutorialRewardsPopupVfx(timeBeforePopupIsDisplayed);
			VfxMgr.RegisterSequentialVfx(vfx);
		}

		/// <summary>
		/// 勝利時など報酬ごに使う演出を作る
		/// </summary>
		/// <param name="timeBeforePopupIsDisplayed">ポップアップが出るまでの演出時間（秒）</param>
		/// <returns></returns>
		protected VfxBase CreateTutorialRewardsPopupVfx(float timeBeforePopupIsDisplayed)
		{
			var waitVfx = WaitVfx.Create(timeBeforePopupIsDisplayed);
			// Unlike the normal popup, this has no failure check. Closing it sends a load request,
			// and on success it rebuilds the card master, then OnRequestTutorialFinish moves on to
			// the scenario view.
			var popupVfx = InstantVfx.Create(() =>
			{
				CreateTutorialDialog(() =>
				{
					LoadTask task = new LoadTask();
					task.SetParameter();

					BattleCoroutine.GetInstance().StartCoroutine(
									Cute.Toolbox.NetworkManager.Connect(task,
									(result) =>
									{
										CardMaster.InitializeCardMaster(task.LoadDetailInstance.CardMasterUpdateInfo, OnRequestTutorialFinish);
									},
									BaseTask.OnRequestFailed,
									BaseTask.OnFailedErrorCode, true, false, true, true));
				});
			});
			return SequentialVfxPlayer.Create(waitVfx, popupVfx);
		}

		protected void SetupStoryAfterWinPopupAction(TutorialAction tutorialAction)
		{
			// Forces GetNextTutorialAction to show this step's popup even when popups are off.
			// When the step becomes current it hooks the end of the result screen: there it shows
			// a dialog and ends to Scenario on close, or advances the popup counters and ends at
			// once.
			tutorialAction.isNeedForceShowPopup = true;
			tutorialAction.OnBecomeCurrentAction += () =>
			{
				BattleResultControl.OnResultFinish += () =>
				{
					if (global::Tutorial.NtTutorialMgr.Instance.isNeedShowTutorialPopupDilag())
					{
						CreateTutorialDialog(() =>
							GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.Scenario)
						);
					}
					else
					{
						OnProcessIndexWhileHideDialog();
						GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.Scenario);
					}
				};
			};
		}

		private void OnRequestTutorialFinish()
		{
			// Builds the first scene, shows loading, and after the fade ends the battle, destroys
			// the area select view and switches to Scenario.
			ToolboxGame.SetUp.BuildFirstScene();
			UIManager.GetInstance().createInSceneLoading(false);
			UIManager.GetInstance().CreatFadeClose(() =>
			{
				UIManager.GetInstance().StartCoroutine(GameMgr.GetIns().GetBattleCtrl().BattleEnd(() =>
				{
					UIManager.GetInstance().DestroyView(UIManager.ViewScene.AreaSelect);
					UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Scenario, null, null);
				}));
			});
		}

		/// <summary>
		/// 説明ポップアップを生成するメソッド
		/// </summary>
		/// <param name="onCloseAction">閉じるときの動作</param>
		protected DialogBase CreateTutorialDialog(System.Action onCloseAction)
		{
			// Card touch stays locked until the popup closes. Closing releases it, completes a
			// current POPUP step, which may queue the next step's prompts, and then runs
			// onCloseAction.
			var canNotTouchVfx = new CanNotTouchCardVfx(true);
			BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(canNotTouchVfx);

			//ポップアップが表示されたときに、カードの詳細パネルを隠す
			BattlePlayer.PlayerBattleView.HideDetailPanel();

			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetDepthAndSortingOrder(6, 1);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			dialog.SetBackViewLayer(24);
			dialog.SetBackViewToNotCloseDialog();

			System.Action onCloseWindowAction = () =>
			{
				canNotTouchVfx.End(false);
				ExecuteTutorialAction(TutorialAction.ActionType.POPUP);
				onCloseAction.Call();
			};

			EventDelegate closeDial = new EventDelegate(() =>
			{
				// ボタンを押して発火させる処理
				onCloseWindowAction.Invoke();
			});
			//ボタンを押して発火させる処理を加えて設定する
			dialog.SetButtonDelegate(closeDial, closeDial, closeDial);

			// ポップアップが×で閉じられた場合も、元々書いていた閉じるイベントを発火させる為そちらも設定する
			dialog.onCloseWithoutSelect += onCloseWindowAction;
			dialog.WindowSprite.gameObject.tag = "BattleUI";

			//ダイアログの情報をデータベースから取り出して入れていく
			TutorialData sceneData = Data.Master.TutorialDictionary[TutorialNumber][TutorialPopupCount];
			TutorialPopupCount++;

			dialog.SetTitleLabel(sceneData.popup_title);

			// The prefab is chosen by the enum name of popup_type, so each type has its own
			// layout.
			string tutorialWindow = string.Format("Prefab/UI/Tutorial/{0}", sceneData.popup_type.ToString());
			GameMgr.GetIns().GetPrefabMgr().Load(tutorialWindow);
			NguiObjs nguis = NGUITools.AddChild(dialog.gameObject, GameMgr.GetIns().GetPrefabMgr().Get(tutorialWindow)).GetComponent<NguiObjs>();

			// Layer 24 matches the back view layer set above and is applied again to each effect
			// below.
			MotionUtils.SetLayerAll(dialog.gameObject, 24);

			Texture tex = null;
			if (sceneData.popup_type != TutorialData.POPUP_TYPE.TutorialPopupTypeD)
			{
				dialog.SetSize(DialogBase.Size.M);
				// Incremented before use, so the first image row loads suffix _1, as in the
				// download list.
				TutorialImageCount++;

				string texAssetTypePath = null;
				if (IsStoryTutorial)
				{
					texAssetTypePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(string.Format("tutorial_how_to_class_{0}_{1}", TutorialNumber - REGULAR_TUTORIALS_COUNT, TutorialImageCount), Cute.ResourcesManager.AssetLoadPathType.StoryTutorial, crossScene: true);
				}
				else
				{
					texAssetTypePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(string.Format("tutorial_how_to_battle_{0}_{1}", TutorialNumber, TutorialImageCount), Cute.ResourcesManager.AssetLoadPathType.Tutorial, crossScene: true);
				}

				tex = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(texAssetTypePath, crossScene: true);
				List<GameObject> EffectObjList = new List<GameObject>();
				int EffectPositionListCount = 0;
				var windowTexture = nguis.textures[0];
				// Effects are attached under the first texture and loading stops at the first
				// empty path. Positions are read as x,y pairs: with effect_position
				// ["10","-20","30","40"], the first effect sits at (10,-20,-1) and the second at
				// (30,40,-1).
				for (int i = 0; i < sceneData.effect_path.Count; i++)
				{
					if (string.IsNullOrEmpty(sceneData.effect_path[i])) { break; }

					var assetLoadPathType = IsStoryTutorial ?
                        Cute.ResourcesManager.AssetLoadPathType.StoryTutorial :
                        Cute.ResourcesManager.AssetLoadPathType.Tutorial;

					string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(sceneData.effect_path[i], assetLoadPathType, crossScene: true);
					GameObject EffectObj = NGUITools.AddChild(windowTexture.gameObject, Cute.Toolbox.ResourcesManager.LoadObject<GameObject>(path, crossScene: true));

					EffectObj.transform.localPosition = new Vector3(float.Parse(sceneData.effect_position[EffectPositionListCount++]), float.Parse(sceneData.effect_position[EffectPositionListCount++]), -1f);

					EffectObj.SetActive(true);
					MotionUtils.SetLayerAll(EffectObj, 24);
					Renderer[] EffectRenderers = EffectObj.GetComponentsInChildren<Renderer>();
					// Every child renderer goes to the UI sorting layer so the particles draw with
					// the dialog.
					for (int j = 0; j < EffectRenderers.Count(); j++)
					{
						EffectRenderers[j].sortingLayerName = "UI";
					}

					EffectObjList.Add(EffectObj);
				}
				if (EffectObjList.Count > 0)
				{
					// The UI particle shader is applied first, and the effects are activated again
					// in its callback.
					GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(EffectObjList, () =>
					{
						for (int i = 0; i < EffectObjList.Count; i++)
						{
							EffectObjList[i].SetActive(true);
						}
					});
				}
			}
			else
			{
				dialog.SetSize(DialogBase.Size.S);
			}

			// Types A and C fill one image and text1, B fills one image and three labels, D fills
			// only text1 and is given no image.
			switch (sceneData.popup_type)
			{
				case TutorialData.POPUP_TYPE.TutorialPopupTypeA:
					var windowTexture1A = nguis.textures[0];
					windowTexture1A.mainTexture = tex;

					var windowText1A = nguis.labels[0];
					windowText1A.text = sceneData.text1;
					break;

				case TutorialData.POPUP_TYPE.TutorialPopupTypeB:
					var windowTexture1B = nguis.textures[0];
					windowTexture1B.mainTexture = tex;

					var windowText1B = nguis.labels[0];
					windowText1B.text = sceneData.text1;

					var windowText2B = nguis.labels[1];
					windowText2B.text = sceneData.text2;

					var windowText3B = nguis.labels[2];
					windowText3B.text = sceneData.text3;
					break;

				case TutorialData.POPUP_TYPE.TutorialPopupTypeC:
					var windowTextureC = nguis.textures[0];
					windowTextureC.mainTexture = tex;

					var windowTextC = nguis.labels[0];
					windowTextC.text = sceneData.text1;
					break;

				case TutorialData.POPUP_TYPE.TutorialPopupTypeD:
					var windowTextD = nguis.labels[0];
					windowTextD.text = sceneData.text1;
					break;
			}

			_dialog = dialog;
			// Assigned with =, so it replaces any earlier OnClose of this dialog.
			dialog.OnClose = () =>
			{
				_dialog = null;
			};

			return dialog;
		}

		protected void DisplayNiceAnimation(Vector3 spawnPosition)
		{
			// Tweens restart from their start values, so reusing the effect replays the fade and
			// scale.
			Vector3 UIPosition = ConvertBattleCameraToUICameraCoordinates(spawnPosition);

			Effect effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_NICE_1, UIPosition, Quaternion.identity);
			UILabel label = effect.GetGameObjIns().GetComponentInChildren<UILabel>();
			TweenAlpha tweenAlpha = label.GetComponent<TweenAlpha>();
			TweenScale tweenScale = label.GetComponent<TweenScale>();

			label.text = Data.SystemText.Get("Common_0148");
			tweenAlpha.ResetToBeginning();
			tweenAlpha.PlayForward();
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
		}

		private Vector3 ConvertBattleCameraToUICameraCoordinates(Vector3 worldPosition)
		{
			// Goes through viewport space: the battle camera gives normalised screen x,y and
			// distance z, and the UI camera turns the same values back into its own world space.
			Vector3 position = worldPosition;
			// ワールド座標をビューポート座標に変換
			position = _battleCamera.Camera.WorldToViewportPoint(position);

			// ビューポート座標をワールド座標に変換
			position = UIManager.GetInstance().getCamera().ViewportToWorldPoint(position);

			return position;
		}

		protected void SetUpWaitAction(TutorialAction TutorialAction)
		{
			// A WAIT step completes itself: its vfx runs ExecuteTutorialAction(WAIT) when played,
			// and WAIT is never reported to the server.
			TutorialAction.OnBecomeCurrentActionFunc += () =>
			{
				var vfxBase = WaitActionVfx();
				return vfxBase;
			};
		}

		protected VfxBase WaitActionVfx()
		{
			return InstantVfx.Create(() => ExecuteTutorialAction(TutorialAction.ActionType.WAIT));
		}

		protected void SetUpArrowAnimationEvents(TutorialAction action, bool isShowDrag = false, EffectMgr.EffectType showEffect = EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1)
		{
			// Drag steps follow four events. Becoming current shows an arrow from target 1 to
			// target 2, delayed if requested, plus the drag text. Start hides the arrow and shows
			// drop text. Cancel restores the arrow and drag text. Success clears both and plays
			// Nice.
			action.OnBecomeCurrentAction += () =>
			{
				if (action.isNeedDelayShowArrow)
				{
					global::Tutorial.NtTutorialMgr.Instance.DelayFuncCall(()
						=> ShowArrowAnimation(action.targetCardObject1, action.targetCardObject2, showEffect)
						, action.defaultDelayTime);
				}
				else
				{
					ShowArrowAnimation(action.targetCardObject1, action.targetCardObject2, showEffect);
				}
				ShowDragText(_dragAndDropAnchorRelativeOffsetInPlay);
			};

			// 使い方表示の2段目のタップが成功したらエフェクトと、ドロップの文が消えて下の文が出てくる
			action.OnActionSuccess += () =>
			{
				HideArrowAnimation(action.targetCardObject1, showEffect);
				HideDragAndDropText();
				GameObject FirstObject = action.targetCardObject1;
				GameObject SecondObject = action.targetCardObject2;
				// Nice appears at the drop target when one exists, otherwise on the dragged card.
				Vector3 spawnPosition = SecondObject != null ? SecondObject.transform.position : FirstObject.transform.position;
				DisplayNiceAnimation(spawnPosition);
			};

			// ドラッグ中にフィールドフィードに上にカードが置かれているときは
			action.OnActionStart += () =>
			{
				HideArrowAnimation(action.targetCardObject1, showEffect);
				ShowDropText(_dragAndDropAnchorRelativeOffsetInPlay);
			};

			// フィールド上にカードを置き損ねたり、別の場所でRelease行うとき
			// ドラッグ中の文が表示され矢印が再び表示されるようになる
			action.OnActionCancel += () =>
			{
				ShowArrowAnimation(action.targetCardObject1, action.targetCardObject2, showEffect);
				ShowDragText(_dragAndDropAnchorRelativeOffsetInPlay);
			};

			// The release finger follows target 1 when isShowDrag is true, otherwise target 2.
			SetupFingerReleaseAnimationEvents(action, isShowDrag);
		}

		protected void SetupFingerAnimationEvents(TutorialAction tutorialAction, float rotationAroundZ = 0f, bool playAfterCurrentAnimationEnds = false)
		{
			System.Action VfxAction;
			if (playAfterCurrentAnimationEnds)
			{
				// The deferred form is queued behind the current vfx, and when it runs the finger
				// is shown only if this step is still current.
				VfxAction = () => {
					var waitVfx = InstantVfx.Create(() =>
					{
						if (tutorialAction == currentAction)
						{
							Vector3 position = ConvertBattleCameraToUICameraCoordinates(tutorialAction.targetCardObject1.transform.position);
							ShowFingerAnimation(position, rotationAroundZ);
						}
					});

					VfxMgr.RegisterSequentialVfx(waitVfx);
				};
			}
			else
			{
				VfxAction = () =>
				{
					Vector3 position = ConvertBattleCameraToUICameraCoordinates(tutorialAction.targetCardObject1.transform.position);
					ShowFingerAnimation(position, rotationAroundZ);
				};
			}

			tutorialAction.OnBecomeCurrentAction += VfxAction;
			// Stops every TAP_1 finger, not just this step's.
			tutorialAction.OnActionSuccess += HideFingerAnimation;
		}

		protected void SetupFingerAnimationEvents(TutorialAction tutorialAction, System.Func<GameObject> getObjectToFollow, bool isFingerOverUI = false)
		{
			// Fingers over UI use the SystemUI layer, all others the battle layer.
			int displayLayer = isFingerOverUI ? tapEffectUILayer : tapEffectBattleLayer;
			SetupFingerAnimationEventsSetLayer(tutorialAction, getObjectToFollow, displayLayer);
		}

		protected void SetupFingerAnimationEventsSetLayer(TutorialAction tutorialAction, System.Func<GameObject> getObjectToFollow, int layer)
		{
			tutorialAction.OnBecomeCurrentAction += () =>
			{
				var effect = ShowFingerAnimation(getObjectToFollow.Invoke());
				// ShowFingerAnimation returns null after a failure, so the layer change is
				// skipped.
				if (effect == null) { return; }

				UIManager.GetInstance().SetLayerRecursive(effect.gameObject.transform, layer);
			};

			tutorialAction.OnActionSuccess += () =>
			{
				Effect effecton = HideFingerAnimation(getObjectToFollow.Invoke());
				// The finger is put back on the battle layer when it stops.
				UIManager.GetInstance().SetLayerRecursive(effecton.gameObject.transform, tapEffectBattleLayer);
			};
		}

		protected void SetupFingerReleaseAnimationEvents(TutorialAction tutorialAction, bool useTargetCard1)
		{
			System.Func<GameObject> getObjectToFollow;
			if (useTargetCard1)
			{
				getObjectToFollow = () => tutorialAction.targetCardObject1;
			}
			else
			{
				getObjectToFollow = () => tutorialAction.targetCardObject2;
			}

			// Shown when the drag starts, hidden on both success and cancel.
			tutorialAction.OnActionStart += () => ShowFingerReleaseAnimation(getObjectToFollow.Invoke());
			tutorialAction.OnActionSuccess += () => HideFingerReleaseAnimation(getObjectToFollow.Invoke());
			tutorialAction.OnActionCancel += () => HideFingerReleaseAnimation(getObjectToFollow.Invoke());
		}

		protected void ShowArrowAnimation(GameObject fromObject, GameObject toObject = null, EffectMgr.EffectType arrowtype = EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1)
		{
			if (wasTutorialMissionFailed) return;

			// Any arrow of this type on the same object is stopped first, so the object holds at
			// most one.
			GameMgr.GetIns().GetEffectMgr().StopBuff(arrowtype, fromObject);
			Effect arrow = GameMgr.GetIns().GetEffectMgr().StartBuffLookAt(arrowtype, fromObject, toObject);
			AddTutorialEffectToList(arrow);
		}

		protected void HideArrowAnimation(GameObject targetObject, EffectMgr.EffectType arrowtype = EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1)
		{
			GameMgr.GetIns().GetEffectMgr().StopBuff(arrowtype, targetObject);
		}

		protected void ShowFingerAnimation(Vector3 spawnPosition, float rotationAroundZ)
		{
			if (wasTutorialMissionFailed) return;

			Effect fingerObject = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1, spawnPosition, Quaternion.Euler(0f, 0f, rotationAroundZ));
			AddTutorialEffectToList(fingerObject);
			// Fingers placed by position always go on the battle layer.
			UIManager.GetInstance().SetLayerRecursive(fingerObject.gameObject.transform, tapEffectBattleLayer);
		}

		protected Effect ShowFingerAnimation(GameObject objectToFollow)
		{
			if (wasTutorialMissionFailed) return null;

			Effect fingerObject = GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1, objectToFollow);
			AddTutorialEffectToList(fingerObject);
			return fingerObject;
		}

		protected void ShowFingerAnimationOnTurnEndButton()
		{
			// Finger placed by the turn end button, rotated 225 degrees.
			ShowFingerAnimation(BattlePlayer.PlayerBattleView.TurnEndButtonUI.GetBtnPosition() + tapEffectOffsetFromTurnEndButton, 225f);
		}

		/// <summary>
		/// Stops all TAP_1 fingers. The overload below stops only the one attached to an object.
		/// </summary>
		protected void HideFingerAnimation()
		{
			GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1);
		}

		protected Effect HideFingerAnimation(GameObject objectBeingFollowed)
		{
			return GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1, objectBeingFollowed);
		}

		protected void ShowFingerReleaseAnimation(Vector3 spawnPosition)
		{
			if (wasTutorialMissionFailed) return;

			Effect fingerObject = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_2, spawnPosition, (GameObject)null);
			AddTutorialEffectToList(fingerObject);
		}

		protected void ShowFingerReleaseAnimation(GameObject objectToFollow)
		{
			if (wasTutorialMissionFailed) return;

			Effect fingerObject = GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_TUTORIAL_TAP_2, objectToFollow);
			AddTutorialEffectToList(fingerObject);
		}

		protected void HideFingerReleaseAnimation()
		{
			GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_TUTORIAL_TAP_2);
		}

		protected void HideFingerReleaseAnimation(GameObject objectBeingFollowed)
		{
			GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.CMN_TUTORIAL_TAP_2, objectBeingFollowed);
		}

		private void ShowDragText(Vector2 relativeOffsetFromAnchor)
		{
			if (wasTutorialMissionFailed) return;
			ShowDragAndDropText(relativeOffsetFromAnchor, "Common_0152", _dragTextTopGradientColor, _dragTextBottomGradientColor);
		}

		private void ShowDropText(Vector2 relativeOffsetFromAnchor)
		{
			if (wasTutorialMissionFailed) return;
			ShowDragAndDropText(relativeOffsetFromAnchor, "Common_0153", _dropTextTopGradientColor, _dropTextBottomGradientColor);
		}

		private void HideDragAndDropText()
		{
			_dragAndDropObject.SetActive(false);
		}

		private void ShowDragAndDropText(Vector2 relativeOffsetFromAnchor, string textID, Color topGradient, Color bottomGradient)
		{
			var text = Data.SystemText.Get(textID);

			// TextID が何かわからない場合は表示しない
			if (string.Equals(text, textID))
				text = "";

			// The single shared hint is moved, retexted and recoloured, then shown.
			_dragAndDropAnchor.relativeOffset = relativeOffsetFromAnchor;
			_dragAndDropLabel.text = text;
			_dragAndDropLabel.gradientTop = topGradient;
			_dragAndDropLabel.gradientBottom = bottomGradient;
			_dragAndDropObject.SetActive(true);
		}

		protected void SetupSpellSelectEvents(TutorialAction tutorialAction)
		{
			tutorialAction.OnBecomeCurrentAction += () =>
			{
				// The skip button is disabled while a spell target is being chosen and enabled
				// again on success.
				TutoSkipBtn.isEnabled = false;
			};

			tutorialAction.OnActionSuccess += () =>
			{
				TutoSkipBtn.isEnabled = true;
			};

			SetupFingerAnimationEvents(tutorialAction, playAfterCurrentAnimationEnds: false);
		}

		protected void SetupEvolveFromDetailPanelEventChain(TutorialBattleMgrBase.CustomQueue<TutorialAction> turnActions, int cardID)
		{
			// Enqueues three steps on one card: open detail, press evolve, confirm. Skip stays
			// disabled from the first step until the last succeeds. Card touch is locked from the
			// detail opening until evolution is confirmed.
			var canNotTouchCardVfx = new CanNotTouchCardVfx(true, true);
			var openDetailPanelEvent = turnActions.Enqueue(new TutorialAction(TutorialAction.ActionType.OPEN_DETAIL, cardID, -1));

			SetupFingerAnimationEvents(openDetailPanelEvent, playAfterCurrentAnimationEnds: true);

			openDetailPanelEvent.OnBecomeCurrentAction += () => {
				DetailMgr.DetailPanelControl.Hide();
				TutoSkipBtn.isEnabled = false;
			};

			openDetailPanelEvent.OnActionSuccess += () => {
				BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(canNotTouchCardVfx);
				// Held true only between opening the panel and pressing evolve.
				DetailMgr.DetailPanelControl.forceEvolutionConfirm = true;
			};

			var clickEvolveButtonEvent = turnActions.Enqueue(new TutorialAction(TutorialAction.ActionType.EVOLVE_OPEN_DIALOGUE, cardID, -1));

			SetupFingerAnimationEvents(clickEvolveButtonEvent, () =>
			{
				return DetailMgr.DetailPanelControl.EvolveButton.gameObject;
			});

			clickEvolveButtonEvent.OnActionSuccess += () => {
				// The confirmation can't be closed from here until the EVOLVE step succeeds.
				DetailMgr.DetailPanelControl._evolutionConfirmation.IsPossibleToClose = false;
				DetailMgr.DetailPanelControl.forceEvolutionConfirm = false;
			};

			var evolveInDetailPanelEvent = turnActions.Enqueue(new TutorialAction(TutorialAction.ActionType.EVOLVE, cardID, -1));

			SetupFingerAnimationEventsSetLayer(evolveInDetailPanelEvent, () =>
			{
				return DetailMgr.DetailPanelControl._evolutionConfirmation.ConfirmationButton;
			}, layer: LayerMask.NameToLayer("Loading"));

			evolveInDetailPanelEvent.OnActionSuccess += () => {
				TutoSkipBtn.isEnabled = true;
				canNotTouchCardVfx.End(true);

				DetailMgr.DetailPanelControl._evolutionConfirmation.IsPossibleToClose = true;
			};
		}


		protected void SetupEvolveDragArrowEvents(TutorialAction tutorialAction)
		{
			tutorialAction.OnBecomeCurrentAction += () =>
			{
				// The arrow runs from the EP icon to the card to evolve.
				ShowArrowAnimation(BattlePlayer.BattleView.EpIcon, tutorialAction.targetCardObject1, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);
				ShowDragText(_dragAndDropAnchorRelativeOffsetInPlay);
			};

			tutorialAction.OnActionSuccess += () =>
			{
				HideArrowAnimation(BattlePlayer.BattleView.EpIcon, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);
				HideDragAndDropText();
				DisplayNiceAnimation(tutorialAction.targetCardObject1.transform.position);
			};

			tutorialAction.OnActionStart += () =>
			{
				HideArrowAnimation(BattlePlayer.BattleView.EpIcon, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);
				ShowDropText(_dragAndDropAnchorRelativeOffsetInPlay);

			};

			tutorialAction.OnActionCancel += () =>
			{
				ShowArrowAnimation(BattlePlayer.BattleView.EpIcon, tutorialAction.targetCardObject1, EffectMgr.EffectType.CMN_TUTORIAL_DRAG_1);
				ShowDragText(_dragAndDropAnchorRelativeOffsetInPlay);
			};

			SetupFingerReleaseAnimationEvents(tutorialAction, useTargetCard1: true);
		}

		protected void SetupMulliganDragArrowEvents(TutorialAction tutorialAction)
		{
			tutorialAction.OnBecomeCurrentAction += () =>
			{
				// Mulligan uses the second drag arrow type and no end object.
				ShowArrowAnimation(tutorialAction.targetCardObject1, arrowtype: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2);
				ShowDragText(_dragAndDropAnchorRelativeOffsetMulligan);
			};

			tutorialAction.OnActionSuccess += () =>
			{
				HideArrowAnimation(tutorialAction.targetCardObject1, arrowtype: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2);
				HideDragAndDropText();
				HideFingerReleaseAnimation();
				DisplayNiceAnimation(tutorialAction.targetCardObject1.transform.position);
			};

			tutorialAction.OnActionStart += () =>
			{
				HideArrowAnimation(tutorialAction.targetCardObject1, arrowtype: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2);
				ShowDropText(_dragAndDropAnchorRelativeOffsetMulligan);

				UIWidget abandonZoneWidget = MulliganMgr.GetMulliganInfo().GetAbandonZonePlayer();
				// worldCorners runs bottom-left, top-left, top-right, bottom-right, so this is one
				// eighth along the bottom edge. With corners 0 at (0,0) and 3 at (8,0), the finger
				// lands at (1,0).
				Vector3 offset = (abandonZoneWidget.worldCorners[3] - abandonZoneWidget.worldCorners[0]) * 0.125f;
				ShowFingerReleaseAnimation(abandonZoneWidget.worldCorners[0] + offset);
			};

			tutorialAction.OnActionCancel += () =>
			{
				HideFingerReleaseAnimation();
				// On cancel the arrow is given targetCardObject2 as its end, while becoming
				// current gives it none.
				ShowArrowAnimation(tutorialAction.targetCardObject1, tutorialAction.targetCardObject2, arrowtype: EffectMgr.EffectType.CMN_TUTORIAL_DRAG_2);
				ShowDragText(_dragAndDropAnchorRelativeOffsetMulligan);
			};
		}

		protected void SetupMulliganSubmitEvents(TutorialAction tutorialAction)
		{
			tutorialAction.OnBecomeCurrentAction += () =>
			{
				UIButton mulliganButton = MulliganMgr.GetMulliganInfo().SubmitBtn;
				// Offset added before the conversion to UI coordinates.
				Vector3 buttonPosition = ConvertBattleCameraToUICameraCoordinates(mulliganButton.transform.position + tapEffectOffsetFromMulliganSubmitButton);
				ShowFingerAnimation(buttonPosition, 225f);
			};

			tutorialAction.OnActionSuccess += HideFingerAnimation;
		}

		/// <summary>
		/// 条件があえばチュートリアルのアクション指示条件を次の条件に移し
		/// 次の指示を含めたvfx結果を返す
		/// 無条件でvfxを返すこともある
		/// </summary>
		protected VfxBase ExecuteTutorialAction(TutorialAction.ActionType actionType)
		{
			// Acts only on a type match. Example: with an ATTACK step current, playing a card
			// fires PLAY, nothing changes and NullVfx comes back. On a match the step's success
			// handlers run before the report and the advance.
			if (currentAction != null && currentAction.actionType == actionType)
			{
				currentAction.OnActionSuccess.Call();
                if (currentAction.actionType != TutorialAction.ActionType.WAIT)
                {
                    ReportSuccessfulActionToServer();
                }
				return GetNextTutorialAction();
			}
			return NullVfx.GetInstance();
		}

        protected virtual void ReportSuccessfulActionToServer()
        {
			// Replay mode neither reports nor uses up a number.
			if (AreaSelectUI.AREASELECT_MODE == AreaSelectUI.AreaSelectMode.TutorialReplay)
			{
				return;
			}
            ReportSuccessfulActionToServer(TutorialNumber, currentActionNumber);
            currentActionNumber += 1;
        }

		public static void ReportSuccessfulActionToServer(int tutorialStep, int actionNumber)
		{
			TutorialUpdateActionTask task = new TutorialUpdateActionTask();
			task.SetParameter(tutorialStep, actionNumber);

			// Fire and forget: no success or failure callbacks are given.
			BattleCoroutine.GetInstance().StartCoroutine(
							Cute.Toolbox.NetworkManager.Connect(task, null, null, null, true, false, false, true));
		}

		/// <summary>
		/// 次のチュートリアルのアクションを前のアクションが成功したら実行するために
		/// アクションのチェインを構築する
		/// </summary>
		public virtual void SetupNextTurnActions()
		{
			// Runs at each player turn start before the draw. It makes the turn's first step
			// current and forces turn end off until the turn's steps are used up.
			if (playerActions.Any())
			{
				currentTurnActions = playerActions.Dequeue();
				GetNextTutorialAction();

				ITurnEndButtonUI TurnEndButton = BattlePlayer.PlayerBattleView.TurnEndButtonUI;
				TurnEndButton._isButtonForcedOff = true;
				TurnEndButton.DisableButton();
			}
			else
			{
				currentTurnActions = null;
			}
		}

		/// <summary>
		/// 次のチュートリアル動作があったらVFXを返す
		/// ない場合は null のVFXを返す
		/// </summary>
		protected virtual VfxBase GetNextTutorialAction()
		{
			// A POPUP step is shown when popups are on or it is forced. Otherwise the counters are
			// advanced as if it had been shown, and the step completes itself after its delay.
			currentAction = currentTurnActions.GetNextAction();

			if (currentAction != null)
			{
				if (currentAction.actionType == TutorialAction.ActionType.POPUP)
				{
					if (global::Tutorial.NtTutorialMgr.Instance.isNeedShowTutorialPopupDilag() || currentAction.isNeedForceShowPopup)
					{
						currentAction.OnBecomeCurrentAction.Call();
						// Returns the combined vfx of every function registered on
						// OnBecomeCurrentActionFunc.
						return currentAction.OnBecomeCurrentActionFunc.GetAllFuncVfxResults();
					}
					else
					{
						OnProcessIndexWhileHideDialog();
						global::Tutorial.NtTutorialMgr.Instance.DelayFuncCall(()
							=> ExecuteTutorialAction(TutorialAction.ActionType.POPUP)
							, currentAction.callNextActionDelayTime);
					}
				}
				else
				{
					currentAction.OnBecomeCurrentAction.Call();
					return currentAction.OnBecomeCurrentActionFunc.GetAllFuncVfxResults();
				}
			}
			else
			{
				// With no step left, turn end comes back only if more scripted turns remain and
				// the mission hasn't failed.
				if (playerActions.Any() && !wasTutorialMissionFailed)
				{
					ITurnEndButtonUI TurnEndButton = BattlePlayer.PlayerBattleView.TurnEndButtonUI;
					TurnEndButton._isButtonForcedOff = false;
					TurnEndButton.EnableButton();
					BattlePlayer.PlayerBattleView.UpdateTurnEndPulseEffect();
				}
			}

			return NullVfx.GetInstance();
		}

		protected virtual void SetupTutorialActionEvents()
		{
			BattlePlayer.OnTurnStartBeforeDraw += (_) =>
			{
				SetupNextTurnActions();
				return NullVfx.GetInstance();
			};

			BattlePlayer.PlayerBattleView.OnMoveOverPlayLine += () =>
			{
				if (currentAction != null && currentAction.actionType == TutorialAction.ActionType.PLAY)
				{
					currentAction.OnActionStart.Call();
				}
			};

			BattlePlayer.PlayerBattleView.OnCancelMoveOverPlayLine += () =>
			{
				if (currentAction != null && currentAction.actionType == TutorialAction.ActionType.PLAY)
				{
					currentAction.OnActionCancel.Call();
				}
			};

			BattlePlayer.PlayerBattleView.OnLockOn += () =>
			{
				if (currentAction != null && currentAction.actionType == TutorialAction.ActionType.ATTACK)
				{
					currentAction.OnActionStart.Call();
				}
			};

			BattlePlayer.PlayerBattleView.OnReleaseLockOn += () =>
			{
				// Ending a lock-on counts as cancel only when it was on the scripted target and
				// the enemy leader still lives.
				if (currentAction != null
					&& currentAction.actionType == TutorialAction.ActionType.ATTACK
					&& BattlePlayer.PlayerBattleView.m_CurrentTarget != null
					&& BattlePlayer.PlayerBattleView.m_CurrentTarget.BattleCardView.GameObject == currentAction.targetCardObject2
					&& !BattleEnemy.Class.IsDead)
				{
					currentAction.OnActionCancel.Call();
				}
			};

			TouchControl.OnEvolveFocus += () =>
			{
				if (currentAction != null && currentAction.actionType == TutorialAction.ActionType.EVOLVE_DRAG)
				{
					currentAction.OnActionStart.Call();
				}
			};

			TouchControl.OnEvolveUnfocus += () =>
			{
				if (currentAction != null && currentAction.actionType == TutorialAction.ActionType.EVOLVE_DRAG)
				{
					currentAction.OnActionCancel.Call();
				}
			};

			TouchControl.OnAfterEvolveDragSelect += () => ExecuteTutorialAction(TutorialAction.ActionType.EVOLVE_DRAG);
			OperateMgr.OnPlayerAttack += (attackCard, targetCard) => ExecuteTutorialAction(TutorialAction.ActionType.ATTACK);
			OperateMgr.OnPlayerSetCard += () => ExecuteTutorialAction(TutorialAction.ActionType.PLAY);

			BattlePlayer.PlayerBattleView.OnOpenEvolveDialoguePanel += () => ExecuteTutorialAction(TutorialAction.ActionType.EVOLVE_OPEN_DIALOGUE);

			OperateMgr.OnPlayerEvolve += () => ExecuteTutorialAction(TutorialAction.ActionType.EVOLVE);
			// EVOLVE can complete from the evolve itself or from the start of its skill target
			// choice.
			TouchControl.OnStartEvolveSkillTargetSelect += () => ExecuteTutorialAction(TutorialAction.ActionType.EVOLVE);

			OperateMgr.OnPlayerBattleCardSelect += () =>
			{
				// Arguments run left to right. If SELECT_SELF matches and advances to a
				// SELECT_ENEMY step, the second call completes that step too with the same
				// selection.
				return ParallelVfxPlayer.Create(ExecuteTutorialAction(TutorialAction.ActionType.SELECT_SELF), ExecuteTutorialAction(TutorialAction.ActionType.SELECT_ENEMY));
			};

			BattlePlayer.PlayerBattleView.OnOpenDetailPanel += () => ExecuteTutorialAction(TutorialAction.ActionType.OPEN_DETAIL);
		}

		/// <summary>
		/// チュートリアルごとにターンエンドを押せる条件が違うので
		/// 派生クラスで条件を設定する
		/// </summary>
		protected virtual void SetupTutorialInstantEndTurnConditions(System.Action baseFunctionCall)
		{
			// Ignores the base call. The player may end the turn early only when no step is
			// pending.
			BattlePlayer.PlayerBattleView.OnCheckImmediateTurnEnd += () => currentAction == null;
		}

		/// <summary>
		/// 開始時の手札のイベントをvfxチェインとして作る
		/// </summary>
		public VfxBase SetupInitialHandVfx()
		{
			List<int> PlayerHandCard = CreateInitialPlayerHand();
			List<int> EnemyHandCard = CreateInitialEnemyHand();

			var parallelVfx = ParallelVfxPlayer.Create();

			// Player cards show their hand info and enemy cards a number label. Every card's vfx
			// plays in parallel.
			foreach (int cardID in PlayerHandCard)
			{
				var vfxBattleCard = CreateInitialHandCard(cardID, BattlePlayer);
				parallelVfx.Register(vfxBattleCard.Value.BattleCardView.ShowHandCardInfo(false));
				parallelVfx.Register(vfxBattleCard.Vfx);
			}
			foreach (int cardID in EnemyHandCard)
			{
				var vfxBattleCard = CreateInitialHandCard(cardID, BattleEnemy);
				parallelVfx.Register(new ShowCardNumberLabelVfx(vfxBattleCard.Value.BattleCardView, false, true, true));
				parallelVfx.Register(vfxBattleCard.Vfx);
			}

			return parallelVfx;
		}

		private VfxWith<BattleCardBase> CreateInitialHandCard(int cardID, BattlePlayerBase battlePlayerBase)
		{
			// Cards are made outside any deck index, then added to the hand list and attached to
			// the hand view.
			var vfxBattleCard = CreateBattleCardWithGameObject(new CardCreateInfo(cardID, battlePlayerBase.IsPlayer), new IndexInfo(-1, -1, false, -1));
			BattleCardBase card = vfxBattleCard.Value;
			IBattleCardView cardView = vfxBattleCard.Value.BattleCardView;

			cardView.GameObject.SetActive(true);

			battlePlayerBase.HandCardList.Add(card);

			battlePlayerBase.BattleView.HandControl.AttachCardView(cardView);
			battlePlayerBase.BattleView.HandView.AddCardToView(cardView, 0.01f);

			return vfxBattleCard;

		}

		/// <summary>
		/// 開始時のプレイヤー手札のIDを返す(Unity既存事項のため派生クラスで実装される)
		/// </summary>
		protected virtual List<int> CreateInitialPlayerHand()
		{
			return new List<int>();
		}

		/// <summary>
		/// 開始時の敵の手札のIDを返す(Unity既存事項のため派生クラスで実装される)
		/// </summary>
		protected virtual List<int> CreateInitialEnemyHand()
		{
			return new List<int>();
		}

		/// <summary>
		/// プレイヤーのアクションを設定する
		/// </summary>
		protected virtual Queue<TutorialSingleTurnActions> CreatePlayerActions()
		{
			return new Queue<TutorialSingleTurnActions>();
		}

		/// <summary>
		/// 敵のアクションを設定する
		/// </summary>
		protected virtual Queue<TutorialSingleTurnActions> CreateEnemyActions()
		{
			return new Queue<TutorialSingleTurnActions>();
		}

		/// <summary>
		/// 自身と相手のデッキを作る
		/// </summary>
		protected virtual void InitializeDeck()
		{
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();

			// Each side's data is set before its load call, and the enemy class goes through a
			// static field of AreaSelectUI.
			List<int> deck = CreatePlayerDeck();
			dataMgr.SetCurrentDeckData(deck);
			dataMgr.SetPlayerCharaId(PlayerCharaID);
			dataMgr.Load();

			List<int> enemyDeck = CreateEnemyDeck();
			dataMgr.SetCurrentEnemyDeckData(enemyDeck);
			dataMgr.SetEnemyCharaId(EnemyCharaID);
			AreaSelectUI._selectStoryEnemyClassId = EnemyClassID;
			dataMgr.LoadEnemy();
		}

		protected class CustomQueue<T>
		{
			public Queue<T> Queue { get; private set; }

			public CustomQueue()
			{
				Queue = new Queue<T>();
			}

			/// <summary>
			/// Returns the item so a step can be enqueued and have its events attached in one
			/// expression.
			/// </summary>
			public T Enqueue(T item)
			{
				Queue.Enqueue(item);
				return item;
			}

			/// <summary>The step added last.</summary>
			public T Last()
			{
				// Enumerable.Last throws InvalidOperationException when the queue is empty.
				return Queue.Last();
			}
		}

		public void OnProcessIndexWhileHideDialog()
		{
			// Does the counter work of CreateTutorialDialog for a popup that isn't shown. If the
			// row is missing, the popup count still advances but the image count does not.
			TutorialData sceneData = null;
			if (Data.Master.TutorialDictionary.ContainsKey(TutorialNumber)
				&& Data.Master.TutorialDictionary[TutorialNumber].Count > TutorialPopupCount)
			{
				sceneData = Data.Master.TutorialDictionary[TutorialNumber][TutorialPopupCount];
			}
			TutorialPopupCount++;

			if (sceneData != null && sceneData.popup_type != TutorialData.POPUP_TYPE.TutorialPopupTypeD)
			{
				TutorialImageCount++;
			}
		}

		/// <summary>
		/// Base card IDs for the scripted decks, grouped by the battle that uses them. Some values
		/// appear under more than one name, such as MINOTAUR and Nt_NiuTouGuai.
		/// </summary>
		protected static class TutorialConstants
		{
			public const int ALLY_CLASS = 0;
			public const int ENEMY_CLASS = 0;

			#region Decks

			// Story Tutorial #3
			public const int GOBLIN = 100011010;
			public const int FIGHTER = 100011020;
			public const int MERCENARY_DRIFTER = 100011030;
			public const int ANGELIC_SWORD_MAIDEN = 100011050;
			public const int GOLIATH = 100011040;
			public const int FAIRY = 900111010;
			public const int LIZARD_MAN = 101021020;
			public const int GOBLIN_KING = 900031010;

			// Training Match
			public const int WELL_OF_DESTINY = 100012010;
			public const int ELF_TRACKER = 100111070;
			public const int DEMON_STORM = 100624010;
			public const int DARK_GENERAL = 100611050;
			public const int BEASTLY_VOW = 100713010;
			public const int GREATER_PRIESTESS = 100721010;
			public const int BLACKENED_SCRIPTURE = 100714020;
			public const int HOLYFLAME_TIGER = 900711020;
			public const int DESERT_RIDER = 101011020;
			public const int BELLRINGER_ANGEL = 101021010;

			// Tutorial #1
			public const int MAGIC_MISSILE = 100314020;
			public const int WIND_BLAST = 100314040;
			public const int CONJURE_GOLEM = 100314030;
			public const int LIGHTNING_SHOOTER = 100321030;
			public const int CLAY_GOLEM = 900311020;

			// Tutorial #2
			public const int HELLS_UNLEASHER = 100521020;
			public const int SPECTRE = 100511020;
			public const int UNDYING_RESENTMENT = 100514010;
			public const int LICH = 900511040;
			public const int EXECUTION = 101024030;

			// Tutorial #3
			public const int DRAGON_ORACLE = 100414010;
			public const int DRAGON_RIDER = 100411010;
			public const int DRAGON_WARRIOR = 100421010;
			public const int MINOTAUR = 101011010;
			public const int NINJA_MASTER = 100211050;
			public const int ROYAL_BANNER = 100222010;

			// Story Battle #1
			public const int DARK_ELF_FAURE = 100111060;
			public const int ELF_METALLURGIST = 100121020;
			public const int SYLVAN_JUSTICE = 100114010;

			// Story Battle #2
			public const int SHIELD_ANGEL = 101011030;
			public const int BLACK_IRON_SOLDIER = 100811050;
			public const int IRON_FISTFIGHTER = 100811040;
			public const int BLACK_AND_WHITE_WING_NEKKS = 100821020;
			#endregion

			#region Nt_デッキ
			public const int Nt_ShuiZhiJinLin       = 100111010;
			public const int Nt_NiuTouGuai          = 101011010;
			public const int Nt_JinYuZhe            = 100111020;
			public const int Nt_YaoJin              = 900111010;
			public const int Nt_JinLinShouWei       = 100111040;
			public const int Nt_AnHeiJinLin         = 100111060;
			public const int Nt_XiYiRen             = 101021020;
			public const int Nt_JinLinFaShi         = 101111070;
			public const int Nt_WuDongYaoJin        = 101121020;
			public const int Nt_FuMoLiRen           = 101014010;
			public const int Nt_LangShen            = 100111030;
			public const int Nt_JinLinZhiHen        = 101114040;
			public const int Nt_ShiRenHua           = 101121040;
			public const int Nt_100111070			= 100111070;
			#endregion
		}
	}
}
