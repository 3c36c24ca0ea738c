/*
 * Runs a replay as a network watch battle, replacing the receiver, setup card event, operation
 * collection and operate receive with replay versions. The constructor starts a coroutine that
 * waits for a turn end button, then attaches a replay button prefab beside it. That prefab's
 * pause, forward and skip buttons flip the manager's flags and Time.timeScale. When results are
 * sent or shown, the win flag recorded in Data.ReplayBattleInfo is used instead of the value
 * passed in. The retire handler stops the replay data, every battle coroutine and the network
 * agent before ending the battle and changing scene.
 */
using System.Collections;

using UnityEngine;

using Wizard.BattleMgr;
using Wizard.Replay;
using Wizard;

/// <summary>
/// 通信を使用するリプレイバトルマネジャー
/// </summary>
public class NetworkReplayBattleMgr : NetworkWatchBattleMgr
{
	/// <summary>
	/// These three are assigned from the replay prefab in NtWaitTillTurnEndUIReady.
	/// </summary>
	public UIButton StopReplayBtn;
	public UIButton ReplayForwardBtn;
	public UIButton ReplaySkipBtn;

	/// <summary>
	/// Both values go to Time.timeScale, so skipping speeds up the whole game clock, animations and
	/// waits alike.
	/// </summary>
	const int NORMAL_SPEED = 1;
	const int SKIP_SPEED = 5;
	public bool isStopReplay { get; private set; }
	/// <summary>
	/// Its setter is public because this class only ever sets it to true, from the forward button.
	/// </summary>
	public bool isForwardReplay { get; set; }
	public bool isSkipReplay { get; private set; }

	public ReplayController	ReplayController = null;	//	リプレイ制御系

	const string PLAY_BUTTON_NAME = "btn_replay_play";
	const string PAUSE_BUTTON_NAME = "btn_replay_pause";
	const string SKIP_BUTTON_NAME = "btn_replay_turn_end";
	const string REPLAY_BUTTON_PREFAB_PATH = "Prefab/UI/Replay/BtnBattleReplay";

	UISprite StopReplayBtnSprite;
	UILabel ReplaySkipBtnLabel;
	GameObject TagPause;
	NguiObjs ReplayObjs;

	public NetworkReplayBattleMgr( IBattleMgrContentsCreator contentsCreator) : base(contentsCreator)
	{
		// The replay receiver and setup card event are built after the base constructor has run.
		networkReceiver = new NetworkReplayBattleReceiver(this);
		_networkBattleSetupCardEventBase = new NetworkReplayBattleSetupCardEvent(this,RegisterActionManager,networkBattleData);

		// Run on UIManager because the turn end button may not exist yet; the coroutine checks
		// once per frame.
		UIManager.GetInstance().StartCoroutine(NtWaitTillTurnEndUIReady());
	}


	protected override void SetUpDisconnectCheck()
	{
		//リプレイは通信を閉じる事が無いため 特に切断チェックは行わない
	}

	/// <summary>
	/// Needs the prefab attached first, since the label comes from it; it also stops a battle
	/// ending with the clock still at five times speed.
	/// </summary>
	public void ResetSkipStatus()
	{
		isSkipReplay = false;
		ReplaySkipBtnLabel.text = SystemText.Get("Nt_Replay_004");
		Time.timeScale = NORMAL_SPEED;
	}

	protected override void SetUpRetireEvent()
	{

		//	投降ボタンが押されたら/勝敗がついたときの処理
		BattlePlayer.PlayerBattleView.OnRetire += () =>
				{

					// Without a realtime network agent, nothing is stopped and the scene does not
					// change.
					if (ToolboxGame.RealTimeNetworkAgent == null)
					{
						return;
					}
					ResetSkipStatus();
					// Feeding of recorded data and all battle coroutines are stopped before the
					// agent is destroyed, so no queued replay step keeps running.
					ReplayController._replayDataHandler.Stop();
					BattleCoroutine.GetInstance().StopAllCoroutines();
					ToolboxGame.RealTimeNetworkAgent.DestroyObj(RealTimeNetworkAgent.DESTROY_OBJECT_LOG.Replay);

						// OC watch or replay battles return to the OC fast scene; any other replay
						// goes to the scene and parameter stored in ReplayBattleInfo.
						if( (OCFastCompetitionManager.GetInstance().IsWatchBattle) || (OCFastCompetitionManager.GetInstance().IsReplayBattle) )
						{
							UIManager.GetInstance().StartCoroutine(GameMgr.GetIns().GetBattleCtrl().BattleEnd(() =>
							{
								//ＯＣ復帰
								OCFastCompetitionManager.GetInstance().returnToOCFastScene(null);
							}));
						}
						else
						{
								UIManager.GetInstance().StartCoroutine(GameMgr.GetIns().GetBattleCtrl().BattleEnd(() =>
								{
									UIManager.ViewScene nextScene = Data.ReplayBattleInfo.ReplayEndBackScene;
									UIManager.ChangeViewSceneParam nextSceneParam = Data.ReplayBattleInfo.ReplayEndBackSceneParam;

									// With no parameter there is no hook, so the scene changes
									// without fetching anything again.
									if (nextSceneParam != null)
									{
										//リプレイ成功した次の画面から、読込が始まるようにフックする
										nextSceneParam.OnFinishChangeView = () =>
										{
											// The flag is cleared, the replay info is fetched
											// again, and the dialog is created when the connection
											// calls back, whatever the result.
											if (Data.ReplayInfo.IsOtherReplay)
											{	//　他人のリプレイ視聴の場合
												Data.ReplayInfo.IsOtherReplay = false;

												//　他人の情報を再度取り直し　＋　ダイアログ表示
												var task = new ReplayInfoTask();
												task.SetParameter();

												UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task,
													(result) =>
													{
														// 他人のリプレイダイアログ表示
														ReplayDialog.Create();
													}));

											}
										};
									}
									//	フック結果に応じて、ScreenChange
									UIManager.GetInstance().ChangeViewScene( nextScene ,nextSceneParam);
								}));
			}




		};

	}

	/// <summary>The replay's end (judged from the board, or as its record says): the result screen shows the recorded result.</summary>
	public override void FinishBattle()
	{
		base.FinishBattle();
		// Both ending paths call ShowReplayResult, so the result screen appears however the end is
		// reached.
		ShowReplayResult();
	}

	public override void InitiateGameEndSequence(bool hasWon)
	{
		base.InitiateGameEndSequence(hasWon);
		ShowReplayResult();
	}

	/// <summary>The result screen, made once, started with the recorded result once the end's effects have played.</summary>
	private void ShowReplayResult()
	{
		if (CreateBattleResultControl(BattleResultUIController.BattleResultObjectPass))
		{
			// The recorded is_win is used, not hasWon: InitiateGameEndSequence(true) with is_win
			// false shows a loss.
			VfxMgr.RegisterSequentialVfx(Wizard.Battle.View.Vfx.InstantVfx.Create(() => BattleResultControl.StartUI(Data.ReplayBattleInfo.is_win, Camera)));
		}
	}

	public override void DisposeBattleGameObj()
	{
		base.DisposeBattleGameObj();
		ReplayController = null;

		// Reset here in case skip was still on when the battle objects were disposed.
		Time.timeScale = NORMAL_SPEED;
	}

	protected override NetworkOperationCollectionBase CreateNetworkOperationCollection(NetworkBattleReceiver.ReceiveData receivedData, bool isPlayer)
	{
		return new ReplayOperationCollection(this, OperateMgr, receivedData, networkBattleData, isPlayer);
	}

	public override void ReceiveRetire(bool isWin)
	{
		// Example: is_win true and a retire saying win gives RetireWin and sends ReplayRetireDiff;
		// a mismatch goes to the base handling.
		if(isWin == Data.ReplayBattleInfo.is_win)
		{	// リプレイから復元した勝敗が正しかった場合
			JudgeResultReceiveCode = isWin ? NetworkBattleReceiver.RESULT_CODE.RetireWin : NetworkBattleReceiver.RESULT_CODE.RetireLose;
			FinishBattleSend(NetworkBattleSender.JUDGE_RESULT_STATUS.ReplayRetireDiff, Data.ReplayBattleInfo.is_win);
			return;
		}
		base.ReceiveRetire(isWin);


	}

	/// <summary>
	/// バトル終了処理
	/// </summary>
	protected override void FinishBattleSend(NetworkBattleSender.JUDGE_RESULT_STATUS log, bool isWin = false, bool isNotRetry = false)
	{
		//リプレイの場合は勝者を反転させると不具合が起こる為、勝者はリプレイ情報を使用する
		isWin = Data.ReplayBattleInfo.is_win;

		// Whatever isWin the caller passed, the recorded result is sent.
		base.FinishBattleSend(log, isWin, isNotRetry);

	}

	protected override bool isNetworkOepn()
	{
		// A replay has no live connection to close, so the network is reported open.
		return true;
	}

	protected override OperateReceive CreateOperateReceive()
	{
		return new ReplayOperateReceive
		(
			this,
			RegisterActionManager,
			OperateMgr,
			networkBattleData
		);
	}
	IEnumerator NtWaitTillTurnEndUIReady()
	{
		while(TurnEndButton() == null)
		{
			yield return null;
		}

		GameMgr.GetIns().GetPrefabMgr().Load(REPLAY_BUTTON_PREFAB_PATH);
		// The prefab is loaded, then made a child of the turn end button at local origin, so it
		// sits on that button.
		var replay = NGUITools.AddChild(TurnEndButton(), GameMgr.GetIns().GetPrefabMgr().Get(REPLAY_BUTTON_PREFAB_PATH));
		NguiObjs nguiObjs = replay.GetComponent<NguiObjs>();
		nguiObjs.transform.localPosition = new Vector3(0, 0);
		ReplayObjs = nguiObjs;
		// The prefab must keep this layout: objs[0] is the pause tag, buttons 0 to 2 are stop,
		// forward and skip, with sprites[0], labels[0] and panels 0 and 1.
		TagPause = nguiObjs.objs[0];
		TagPause.SetActive(false);

		//Stop Replay
		StopReplayBtn = nguiObjs.buttons[0];
		StopReplayBtnSprite = nguiObjs.sprites[0];
		StopReplayBtnSprite.spriteName = PAUSE_BUTTON_NAME;
		// Stop and forward start hidden here; skip is left active.
		StopReplayBtn.gameObject.SetActive(false);
		StopReplayBtn.onClick.Clear();
		StopReplayBtn.onClick.Add(new EventDelegate(delegate ()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			// Forward is un-greyed only while paused, matching the greyed state set on it at
			// start.
			isStopReplay = !isStopReplay;
			if (isStopReplay)
			{
				StopReplayBtnSprite.spriteName = PLAY_BUTTON_NAME;
				UIManager.SetObjectToGrey(ReplayForwardBtn.gameObject, false, true);
				TagPause.SetActive(true);
			}
			else
			{
				StopReplayBtnSprite.spriteName = PAUSE_BUTTON_NAME;
				UIManager.SetObjectToGrey(ReplayForwardBtn.gameObject, true, true);
				TagPause.SetActive(false);
			}
		}));

		//Forward to next turn
		ReplayForwardBtn = nguiObjs.buttons[1];
		ReplayForwardBtn.gameObject.SetActive(false);
		ReplayForwardBtn.onClick.Clear();
		ReplayForwardBtn.onClick.Add(new EventDelegate(delegate ()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			isForwardReplay = true;
		}));

		UIManager.SetObjectToGrey(ReplayForwardBtn.gameObject, true, true);

		//Skip replay
		ReplaySkipBtn = nguiObjs.buttons[2];
		ReplaySkipBtnLabel = nguiObjs.labels[0];
		ReplaySkipBtnLabel.text = SystemText.Get("Nt_Replay_004");
		ReplaySkipBtn.onClick.Clear();
		ReplaySkipBtn.onClick.Add(new EventDelegate(delegate ()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			// Turning skip off goes through ResetSkipStatus, which restores the label and normal
			// speed.
			isSkipReplay = !isSkipReplay;
			if (isSkipReplay)
			{
				ReplaySkipBtnLabel.text = SystemText.Get("Nt_Replay_005");
				Time.timeScale = SKIP_SPEED;
			}
			else
			{
				ResetSkipStatus();
			}
		}));

		if (BattlePlayer.BattleView.StatusParentPanel != null)
		{
			// The status panel hands its PP effect sorting order to SetReplayBtnSortingOrder, so
			// the replay panels follow the turn end button.
			BattlePlayer.BattleView.StatusParentPanel.GetComponent<PlayerStatusPanelControl>().SetPpEffectCallback(new System.Action<int>(SetReplayBtnSortingOrder));
		}

	}
	/// <summary>The turn end button the replay's buttons sit beside: the player's view's, or where the view shows none, the battle's own.</summary>
	private GameObject TurnEndButton()
	{
		GameObject button = BattlePlayer.PlayerBattleView.TurnEndButtonUI.GetTurnEndButton();
		// Used when the player's view returns no button.
		if (button == null && SBattleLoad != null)
		{
			button = SBattleLoad.m_TurnEndBtnUI;
		}
		return button;
	}

	/// <summary>
	/// ターン終了ボタンとリプレイボタンのパネルに同じSortingOrderを設定する
	/// </summary>
	/// <param name="order"></param>
	private void SetReplayBtnSortingOrder(int order)
	{
		// Only the view's button is used here, not the fallback from SBattleLoad that
		// TurnEndButton can return.
		BattlePlayer.PlayerBattleView.TurnEndButtonUI.GetTurnEndButton().GetComponent<UIPanel>().sortingOrder = order;
		ReplayObjs.panels[0].sortingOrder = order;
		ReplayObjs.panels[1].sortingOrder = order;
	}
}
