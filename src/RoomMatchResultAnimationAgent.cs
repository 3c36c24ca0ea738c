/*
 * Plays the room-match result sequence after a battle and then sends the player back to the room
 * or to another scene. RunUI is a coroutine. It loads the lottery images if needed, then sets up
 * and animates the draw, win or lose title, background and sounds. It then shows the lottery and
 * reward dialogs. Last, it gives SetBattlePassGauge a callback that reports the result and calls
 * returnRoom. returnRoom picks an exit route from the watch, replay and OCFast competition flags.
 * Non-watch routes whose connect controller is inactive rebuild room state through PrepareRoom,
 * and plain watching waits for the battle counters in StartCheckState.
 */
using System.Collections;
using UnityEngine;
using Wizard;
using RoomMatch = Wizard.RoomMatch;

public class RoomMatchResultAnimationAgent : ResultAnimationAgent {
	/// <summary>
	/// UIの演出を実行
	/// </summary>
	/// <param name="battleResultControl">メッセージ目パチ制御クラス</param>
	/// <param name="nextSceneSelector">次シーン判定クラス</param>
	/// <param name="isWin">勝ち試合かどうか</param>
	/// <param name='hasSkippedStorySpecialBattleResult'>Storyの特殊試合結果をスキップしたか</param>
	public override System.Collections.IEnumerator RunUI(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector, bool isWin, bool hasSkippedStorySpecialBattleResult = false) {
		battleResultControl._leftArr.SetActive(false);
		// ---くじ引き画像読み込み---
		bool needLottery = false;
		// Lottery is never used while watching, so needLottery stays false and both the image load
		// here and the dialog later are skipped.
		if (!GameMgr.GetIns().IsWatchBattle) {
			needLottery = battleResultControl.ResultReporter.LotteryData.IsEnable;
		}
		if (needLottery) {
			// The image load is awaited before any title animation starts, so its time adds to the
			// start of the sequence.
			yield return this.LoadLotteryImage(battleResultControl.ResultReporter.LotteryData);
		}

		// カットイン用のカメラは消しておく
		m_BattleCamera.m_CutInCamera.gameObject.SetActive(false);

		// Each branch shows exactly one of the three titles at ten times its size with alpha 0, so
		// the later tweens can shrink it to scale 1 and fade it in. The background also starts at
		// alpha 0, and a draw reuses the lose skip sprite.
		if(battleResultControl.IsDraw){//引き分けの場合

			// タイトル
			battleResultControl.TitleWin.gameObject.SetActive(false);
			battleResultControl.TitleLose.gameObject.SetActive(false);
			battleResultControl.TitleDraw.gameObject.SetActive(true);
			battleResultControl.TitleDraw.transform.localScale = Vector3.one * 10;

			battleResultControl.TitleDraw.alpha = 0;
			//bg
			battleResultControl.Bg.color = new Color32(0,48,16,0);

			//スキップ用sprite
			battleResultControl.ResultTitle.spriteName = "result_top_lose";
		} else if( isWin ){//勝った場合

			// タイトル
			battleResultControl.TitleWin.transform.localScale = Vector3.one * 10;
			battleResultControl.TitleWin.gameObject.SetActive(true);
			battleResultControl.TitleLose.gameObject.SetActive(false);
			battleResultControl.TitleDraw.gameObject.SetActive(false);

			battleResultControl.TitleWin.alpha = 0;
			//bg
			battleResultControl.Bg.color = new Color32(32,24,0,0);

			//スキップ用sprite
			battleResultControl.ResultTitle.spriteName = "result_top_win";
		} else {//負けた場合

			// タイトル
			battleResultControl.TitleLose.transform.localScale = Vector3.one * 10;
			battleResultControl.TitleWin.gameObject.SetActive(false);
			battleResultControl.TitleLose.gameObject.SetActive(true);
			battleResultControl.TitleDraw.gameObject.SetActive(false);

			battleResultControl.TitleLose.alpha = 0;
			//bg
			battleResultControl.Bg.color = new Color32(0,24,48,0);

			//スキップ用sprite
			battleResultControl.ResultTitle.spriteName = "result_top_lose";
		}
		// The main panel becomes visible now, but the title and background stay invisible until
		// their tweens run.
		battleResultControl.MainPanel.alpha = 1;

		//少し待つ
		yield return new WaitForSeconds(0.1f);

		// タイトル表示
		if( battleResultControl.IsDraw ) {
			// A draw plays the same voice and jingle as a loss, and PrepareAchievementLog is
			// called only for a win or a loss.
			TweenAlpha.Begin( battleResultControl.TitleDraw.gameObject, 0.2f, 1f );
			iTween.ScaleTo(battleResultControl.TitleDraw.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOULOSE);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_LOSE);
		} else {
			battleResultControl.PrepareAchievementLog();

			if( isWin ) {
				TweenAlpha.Begin( battleResultControl.TitleWin.gameObject, 0.2f, 1f );
				iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOUWIN);
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_WIN);
			} else {
				TweenAlpha.Begin( battleResultControl.TitleLose.gameObject, 0.2f, 1f );
				iTween.ScaleTo(battleResultControl.TitleLose.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOULOSE);
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_LOSE);
			}
		}

		// 背景表示
		TweenAlpha.Begin( battleResultControl.Bg.gameObject, 0.5f, 0.75f );

		//少し待つ
		yield return new WaitForSeconds(0.2f);

		// アルカナ登場
		TweenAlpha.Begin( battleResultControl.ArcaneIn.gameObject, 0.5f, 1);
		// Both layers fade in over 0.5 s while their scale eases to 1 over 2 s with easeOutExpo,
		// so most of the growth happens at the start.
		TweenAlpha.Begin( battleResultControl.ArcaneOut.gameObject, 0.5f, 1);

		iTween.ScaleTo(
			battleResultControl.ArcaneIn.gameObject,
			iTween.Hash(
				"scale", Vector3.one,
				"time", 2f,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutExpo
				)
			);

		iTween.ScaleTo(
			battleResultControl.ArcaneOut.gameObject,
			iTween.Hash(
				"scale", Vector3.one,
				"time", 2f,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutExpo
				)
			);

		// The intro tween has already brought the title near scale 1. It is snapped to exactly 1
		// and then grows linearly to 1.1 during the 2 s wait below. Effect 3 is used for a draw, 1
		// for a win and 2 for a loss.
		if(battleResultControl.IsDraw) {
			// 「DRAW!」エフェクト
			GameMgr.GetIns().GetEffectMgr().Start( EffectMgr.EffectType.CMN_RESULT_TITLE_3, Vector3.zero );

			battleResultControl.TitleDraw.transform.localScale = Vector3.one;
			iTween.ScaleTo(battleResultControl.TitleDraw.gameObject, iTween.Hash("scale", Vector3.one * 1.1f, "time", 2f, "islocal", true, "easetype", iTween.EaseType.linear));
		} else if( isWin) {
			// 「WIN!」エフェクト
			GameMgr.GetIns().GetEffectMgr().Start( EffectMgr.EffectType.CMN_RESULT_TITLE_1, Vector3.zero );

			battleResultControl.TitleWin.transform.localScale = Vector3.one;
			iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash("scale", Vector3.one * 1.1f, "time", 2f, "islocal", true, "easetype", iTween.EaseType.linear));
		} else {
			// 「LOSE...」エフェクト
			GameMgr.GetIns().GetEffectMgr().Start( EffectMgr.EffectType.CMN_RESULT_TITLE_2, Vector3.zero );

			battleResultControl.TitleLose.transform.localScale = Vector3.one;
			iTween.ScaleTo(battleResultControl.TitleLose.gameObject, iTween.Hash("scale", Vector3.one * 1.1f, "time", 2f, "islocal", true, "easetype", iTween.EaseType.linear));
		}

		HideEmotionMessage();

		if(battleResultControl.ResultMsgWindowFlag){
			// This runs as its own coroutine and is not awaited, so it plays alongside the 2 s
			// wait instead of delaying it.
			StartCoroutine(battleResultControl.ShowSpecialResultInfo());
		}

		// Counting from the start of the animation, this point is about 0.1 + 0.2 + 2.0 = 2.3 s
		// in, plus any lottery load time.
		yield return new WaitForSeconds(2.0f);

		// ↓要素が多く削減が難しいので、そのまま記述しています。そのため行数が多いです。

		// --- くじ引きダイアログ画面を作成する ---
		if (needLottery) {
			// The lottery dialog is awaited in full before deck-edit and reward handling begin.
			yield return this.CreateLotteryDialog(battleResultControl.ResultReporter.LotteryData);
		}

		//ここで、デッキ編成画面移動ボタンを押せる状態にする
		battleResultControl.SetDeckEditShowStatus(BattleResultUIController.CardEditType.Hide, false, false, false);

		// --- 報酬表示 ---
		// 報酬表示、魔情教チャレンジボタンの説明、スキップ説明表示、前ページにもどるボタンを押せるようにする
		if (this.ShowRewardDialog(battleResultControl, false, false)) {
			// 報酬ボタンを押して、次のRoomへ戻る待ち状態
			while(true == battleResultControl.IsRewardWait) {
				// Polls once per frame until IsRewardWait clears. The loop is only entered when
				// ShowRewardDialog returns true.
				yield return null;
			}
		}

		// RunUI ends right after this call. FinishResult and returnRoom run only when
		// SetBattlePassGauge calls back, so the exit route starts after the gauge finishes.
		battleResultControl.SetBattlePassGauge(() => {
			// 結果報告!
			battleResultControl.FinishResult();
			// Roomに戻る
			returnRoom();
		});
	}
	 /// <summary>
	/// routines of return to room
	/// </summary>
	private void returnRoom(){
		// Watching covers replays and spectated battles. The else branch covers battles the local
		// player took part in.
		if(GameMgr.GetIns().IsWatchBattle){
			if(GameMgr.GetIns().IsReplayBattle){
				if(OCFastCompetitionManager.GetInstance().IsReplayBattle ) {
					// Here BattleEnd is started as a coroutine on the UIManager instance, and the
					// lambda picks the destination once it finishes.
					UIManager.GetInstance().StartCoroutine(GameMgr.GetIns().GetBattleCtrl().BattleEnd(()=>{
						OCFastCompetitionManager.GetInstance().returnToOCFastScene(null);
					}));
				}else{
					UIManager.GetInstance().StartCoroutine(GameMgr.GetIns().GetBattleCtrl().BattleEnd(()=>{
						// For an ordinary replay, the return scene and its parameters are read
						// from ReplayBattleInfo when the callback runs.
						UIManager.ViewScene view = Wizard.Data.ReplayBattleInfo.ReplayEndBackScene;
						UIManager.ChangeViewSceneParam viewParam = Wizard.Data.ReplayBattleInfo.ReplayEndBackSceneParam;
						UIManager.GetInstance().ChangeViewScene(view, viewParam);
					}));
				}
			}else if(OCFastCompetitionManager.GetInstance().IsWatchBattle){
				UIManager.GetInstance().StartCoroutine(GameMgr.GetIns().GetBattleCtrl().BattleEnd(()=>{
					OCFastCompetitionManager.GetInstance().returnToOCFastScene(null);
				}));
			}else{	
				// Both players' controllers are taken from the live connect controller as watching
				// controllers, and their watch handlers are reset before the counter check starts.
				RoomMatch.PlayerControllerForWatching pcontroller = 
				(RoomMatch.RoomBase.ConnectController.OwnCtrl) as RoomMatch.PlayerControllerForWatching;
				RoomMatch.PlayerControllerForWatching ocontroller = 
				(RoomMatch.RoomBase.ConnectController.OppoCtrl) as RoomMatch.PlayerControllerForWatching;

				pcontroller.ResetWatchHandler();
				ocontroller.ResetWatchHandler();

				// StartCheckState runs on this agent's own coroutine host, not on UIManager.
				StartCoroutine(StartCheckState(pcontroller,ocontroller));
			}
		}else{
			// When the connect controller is still active, it is reused as is. Both branches add
			// one to TotalBattleNum before ending the battle.
			if(RoomMatch.RoomBase.IsConnectControllerActive()){
				if(OCFastCompetitionManager.GetInstance() != null && OCFastCompetitionManager.GetInstance().IsInOCFastCompetition()){
					RoomMatch.RoomBase.ConnectController.TotalBattleNum++;
					GameMgr.GetIns().GetBattleCtrl().BattleEndOCFast(()=>{
						OCFastCompetitionManager.GetInstance().returnToOCFastScene(null);
					});
				}else{
					RoomMatch.RoomBase.ConnectController.TotalBattleNum++;
					GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.Room);
				}
			}else if(OCFastCompetitionManager.GetInstance() != null && OCFastCompetitionManager.GetInstance().IsInOCFastCompetition()){
				// When the connect controller is not active, room state is rebuilt from
				// BattleRecoveryInfo. is_owner selects Entry, otherwise Spectator, and the watch
				// permissions come from PlayerPrefs.
				PrepareRoom(Data.BattleRecoveryInfo.is_owner ? RoomMatch.RoomConnectController.PositionMode.Entry :
				RoomMatch.RoomConnectController.PositionMode.Spectator,
				Data.BattleRecoveryInfo.BattleParameterInstance,
				Data.BattleRecoveryInfo.roomId,
				PlayerPrefsWrapper.GetBool( PlayerPrefsWrapper.ROOM_MATCH_FRIEND_WATCH_PERMIT ),
				PlayerPrefsWrapper.GetBool( PlayerPrefsWrapper.ROOM_MATCH_GUILD_WATCH_PERMIT ),
				Wizard.Data.BattleRecoveryInfo.ConventionInfo,
				Wizard.Data.BattleRecoveryInfo.IsGatheringRoom,
				()=>{
					RoomMatch.RoomBase.OnAlreadySetup();
					// Inside the rebuild callback, setup is marked done and the battle count goes
					// up. The opponent viewer id is then copied from recovery info before the
					// battle ends.
					RoomMatch.RoomBase.ConnectController.TotalBattleNum++;
					//GodGacha対戦imageの問題解消と対戦相手のviewer id同期させる処理を追加。
					RoomMatch.RoomBase.ConnectController.OppoCtrl.Target.ViewerId =  Data.BattleRecoveryInfo.opponent_viewer_id;
                    GameMgr.GetIns().GetBattleCtrl().BattleEndOCFast(() => {
						OCFastCompetitionManager.GetInstance().returnToOCFastScene(null);
					}); 
				});
			}else{
				PrepareRoom(Data.BattleRecoveryInfo.is_owner ? RoomMatch.RoomConnectController.PositionMode.Entry :
				RoomMatch.RoomConnectController.PositionMode.Spectator,
				Data.BattleRecoveryInfo.BattleParameterInstance,
				Data.BattleRecoveryInfo.roomId,
				PlayerPrefsWrapper.GetBool( PlayerPrefsWrapper.ROOM_MATCH_FRIEND_WATCH_PERMIT ),
				PlayerPrefsWrapper.GetBool( PlayerPrefsWrapper.ROOM_MATCH_GUILD_WATCH_PERMIT ),
				Wizard.Data.BattleRecoveryInfo.ConventionInfo,
				Wizard.Data.BattleRecoveryInfo.IsGatheringRoom,
				()=>{
					RoomMatch.RoomBase.OnAlreadySetup();
					RoomMatch.RoomBase.ConnectController.TotalBattleNum++;
					//GodGacha対戦imageの問題解消と対戦相手のviewer id同期させる処理を追加。
					RoomMatch.RoomBase.ConnectController.OppoCtrl.Target.ViewerId =  Data.BattleRecoveryInfo.opponent_viewer_id;
					GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.Room, () => {
						// The room is flagged as recovered only after BattleEnd calls back.
						RoomMatch.RoomBase.GetInstance().isRecoveryRoom = true;
					});
				});
			}
		}
	}
	/// <summary>
	/// マップ戻らない場合のステート対戦準備
	/// </summary>
	/// <param name="mode">Position mode.</param>
	/// <param name="battleParameter">Battle parameter.</param>
	/// <param name="roomId">Room identifier.</param>
	/// <param name="isPermitFriendWatch">If set to <c>true</c> is permit friend watch.</param>
	/// <param name="isPermitGuildWatch">If set to <c>true</c> is permit guild watch.</param>
	/// <param name="callback">Callback.</param>
	public void PrepareRoom(RoomMatch.RoomConnectController.PositionMode mode ,
							BattleParameter battleParameter,
							string roomId,
							bool isPermitFriendWatch,
							bool isPermitGuildWatch,
							ConventionInfo conventionInfo , 
							bool isGathering ,
							System.Action callback)
	{		
		// The loading indicator is opened and closed within this one synchronous call, and the
		// callback runs after it closes.
		UIManager.GetInstance().createInSceneCenterLoading(true, false);//loadingを出す
		RoomMatch.RoomConnectController.InitializeParameter parameter =
		new RoomMatch.RoomConnectController.InitializeParameter(mode,battleParameter,roomId);
		parameter.IsPermitFriendWatch = isPermitFriendWatch;
		parameter.IsPermitGuildWatch = isPermitGuildWatch;

		parameter.ConventionInfo = conventionInfo;
		parameter.IsGathering = isGathering;

		// Turn selection is set only for convention rooms. Otherwise it keeps whatever
		// InitializeParameter sets by default.
		if (conventionInfo != null) {
			parameter.IsEnableTurnSelect = conventionInfo.IsSelectableTurn;
		}

		//対戦状況クラス再生成
		var temp = new RoomMatch.RoomConnectController(parameter);
		temp.InitPlayerController();
		temp.IsEnableGuildInviteButton = Data.BattleRecoveryInfo.IsEnableGuildInviteButton;

		if (conventionInfo != null) {
			// Convention rooms show the room ID stored in PlayerPrefs.
			temp.DisplayRoomID = PlayerPrefsWrapper.GetValue( PlayerPrefsWrapper.ROOM_MATCH_DISPLAY_ID );
		}

		if (isGathering) {
			// Gathering rooms show the last five characters of the ID, so "ABCDEFGH" becomes
			// "DEFGH" and IDs of five or fewer characters are shown whole. This runs after the
			// convention case, so it wins when both apply.
			temp.DisplayRoomID = roomId.Length > 5 ? roomId.Substring(roomId.Length-5,5) : roomId;
		}

		//loadingを消す
		UIManager.GetInstance().closeInSceneCenterLoading(true, false);
		// The callback is invoked synchronously, before PrepareRoom returns.
		callback();
	}

	private IEnumerator StartCheckState(RoomMatch.PlayerControllerForWatching pcontroller, RoomMatch.PlayerControllerForWatching ocontroller)
	{
		// Waits one frame at a time while both counters are equal and the controller is not
		// released. For example, with both at 3 it waits, and when TotalBattleNum becomes 4 the
		// loop exits.
		while ((RoomMatch.RoomBase.ConnectController.TotalWatchBattleNum == RoomMatch.RoomBase.ConnectController.TotalBattleNum) && !RoomMatch.RoomBase.ConnectController.IsRelease)
		{
			yield return null;
		}

		// Setting both counters equal again makes the next watched battle wait for a new
		// increment.
		RoomMatch.RoomBase.ConnectController.TotalWatchBattleNum = RoomMatch.RoomBase.ConnectController.TotalBattleNum;

		pcontroller.ResetReceiveEvent();
		ocontroller.ResetReceiveEvent();

		// Watch event dispatch is removed for both true and false before ending the battle and
		// returning to the Room scene.
		RoomMatch.RoomBase.ConnectController.RemoveWatchEventDispath(true);
		RoomMatch.RoomBase.ConnectController.RemoveWatchEventDispath(false);

		GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.Room);
	}
}
