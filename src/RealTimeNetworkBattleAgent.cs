/*
 * Runs a real-time network battle against a remote opponent, with one agent kept across scene
 * loads and registered with ToolboxGame. Gungnir's opponent liveness events are bound to
 * OpponentNetworkStatus. IsPlayReceiveDataOk gates playback on matching status, running VFX and
 * echo waits. PlayReceiveData() plays stocked messages from the front of stockReceiveMessageMgr
 * and toggles Gungnir's action sequence-number flag on turn-end and judge URIs. Incoming
 * matching-URI messages follow the parse, drop, pre-start listener and receiver path in
 * PlayReceiveData(Dictionary). Stopping marks the agent Disconnected, then shuts down Gungnir, the
 * battle manager's effects and receiving, and the dialogs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cute;

using Wizard;
using Wizard.Battle;
using Wizard.Battle.Recovery;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>
/// ネットワーク対戦用のモジュール
/// リアルタイムゴーストとのバトル
/// </summary>
public class RealTimeNetworkBattleAgent : RealTimeNetworkAgent
{
	/// <summary>
	/// Registers this agent through ToolboxGame and keeps its GameObject across scene loads.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		ToolboxGame.SetRealTimeNetworkBattle(this);
		DontDestroyOnLoad(gameObject);
	}

	//-----------------------------
	// プレイヤーのネットワーク情報初期化
	//-----------------------------
	protected override void InitializePlayerNetworkStatus()
	{
		base.InitializePlayerNetworkStatus();
		// OpponentNetworkStatus must already be set when InitializeGungnir runs, because that
		// method reads it to subscribe handlers.
		OpponentNetworkStatus = new NetworkStatus();
	}

	//-----------------------------
	// Gungnir初期化
	//-----------------------------
	protected override void InitializeGungnir()
	{
		base.InitializeGungnir();
		// The handlers are bound to the current OpponentNetworkStatus instance, so replacing that
		// object later would leave Gungnir calling the old one.
		_gungnir.OnOpponentAlive += OpponentNetworkStatus.ToKeepAlive;
		_gungnir.OnOpponentDisconnect += OpponentNetworkStatus.ToDisconnect;
		_gungnir.OnOpponentOffLine += OpponentNetworkStatus.ToOffLine;
		_gungnir.OnOpponentTimeOut += OpponentNetworkStatus.ToTimeOut;
	}

	/// <summary>
	/// 受信データ処理可能の確認フラグ
	/// </summary>
	/// <returns>確認フラグ</returns>
	public override bool IsPlayReceiveDataOk(string uri = null, bool isWatchCheck = false)
	{
		// When isWatchCheck is true, the status checks are skipped; otherwise data is refused
		// after a disconnect or before WaitStarting.
		if (!isWatchCheck)
		{
			if (CurrentMatchingStatus == MatchingStatus.Disconnected)
			{
				return false;
			}

			if (CurrentMatchingStatus < MatchingStatus.WaitStarting)
			{
				return false;
			}
		}

		if (_networkBattleManager != null)
		{
			// Refuses while the battle VFX manager has not finished, so a message is not played
			// over running effects.
			if (!_networkBattleManager.VfxMgr.IsEnd)
			{
				return false;
			}

			//エコー中の場合は処理を行わない
			if (!GameMgr.GetIns().IsWatchBattle && _networkBattleManager.IsEchoWait())
			{
				return false;
			}
		}

		// Only uri reaches the base, so the base check runs with its default isWatchCheck.
		return base.IsPlayReceiveDataOk(uri);
	}


	/// <summary>
	/// 受信したメッセージを再生(依存部)
	/// </summary>
	protected override void PlayReceiveData()
	{
		// In RoomReady or Room, base playback runs unchanged and the URI filtering below is
		// skipped.
		if (CurrentMatchingStatus == MatchingStatus.RoomReady
			|| CurrentMatchingStatus == MatchingStatus.Room)
		{
			base.PlayReceiveData();
			return;
		}
		// Takes the front stocked message; null means nothing is waiting and the method does
		// nothing.
		Dictionary<string, object> es = stockReceiveMessageMgr.GetFrontData();
		//メッセージが存在しているか
		if (es != null)
		{
			//データをNetworkBattleManagerに送る処理
			string uri = "";
			//URIメッセージ文字列を取得する
			uri = es[RECEIVE_URI].ToString();

			// Enum.IsDefined with a string compares it to NetworkBattleURI member names,
			// case-sensitively, so only an exact member name is played.
			if (Enum.IsDefined(typeof(NetworkBattleDefine.NetworkBattleURI), uri) && _networkBattleManager != null)
			{
				//受信ターンとアクト数を把握し、相手の受信シーケンスナンバー状態を判定
				if (uri == NetworkBattleDefine.NetworkURINames[NetworkBattleDefine.NetworkBattleURI.TurnEnd]
					|| uri == NetworkBattleDefine.NetworkURINames[NetworkBattleDefine.NetworkBattleURI.TurnEndFinal])
				{
					// TurnEnd and TurnEndFinal switch Gungnir's sequence-number sending flag on
					// and Judge switches it off; other URIs leave the flag as it is.
					_gungnir.SetSendActionSequenceNumFlag(true);
				}
				else if (uri == NetworkBattleDefine.NetworkURINames[NetworkBattleDefine.NetworkBattleURI.Judge])
				{
					_gungnir.SetSendActionSequenceNumFlag(false);
				}
				//1メッセージ分終わる度にメッセージを破棄
				base.PlayReceiveData();
				return;
			}
			// If the URI is not a defined member name or no battle manager exists, the front
			// message is removed without being played.
			stockReceiveMessageMgr.RemoveSelectData(es);
		}
	}

	//-------------------------
	// メッセージ処理
	//-------------------------
	protected override void ProcessingRecivedData(Dictionary<string, object> receivedMessage)
	{
		//フレーズURI
		if (IsMatchingURI(receivedMessage[RECEIVE_URI].ToString()))
		{
			// Matching-URI messages are played at once; every other URI is left to the base
			// handler.
			PlayReceiveData(receivedMessage);
		}
		else
		{
			base.ProcessingRecivedData(receivedMessage);
		}
	}

	/// <summary>
	/// 対戦コマンドが来た時に作動する
	/// </summary>
	/// <param name="synchronizeData"></param>
	public override void PlayReceiveData(Dictionary<string, object> synchronizeData)
	{
		base.PlayReceiveData(synchronizeData);
		NetworkBattleDefine.NetworkBattleURI uriMessage = NetworkBattleDefine.NetworkBattleURI.None;
		//受信したメッセージを元にNetworkBattleManagerで処理を行えるように情報をセットする

		bool isError = false;//エラー発生
		try
		{
			// SetNetworkInfo fills uriMessage by ref, and a throw is logged and flags the message
			// as abnormal.
			SetNetworkInfo(synchronizeData, ref uriMessage);
		}
		catch (Exception e)
		{
			LocalLog.AccumulateTraceLog("AbnormalData :" + e);
			isError = true;
		}

		// None and Watch are kept out of the last-trace log; every other parsed URI is recorded,
		// even when the message is dropped below.
		switch (uriMessage)
		{
			case NetworkBattleDefine.NetworkBattleURI.None:
			case NetworkBattleDefine.NetworkBattleURI.Watch:
				break;
			default:
				LocalLog.AccumulateLastTraceLog("PlayReceiveData:" + uriMessage);
				break;
		}

		if (isError)
		{
			//異常受信でもいったん捨てる（ちゃんとしたデータじゃないので処理出来ない）
			return;
		}

		if (CurrentMatchingStatus == MatchingStatus.Disconnected)
		{
			//切断後のデータ処理しても意味がないので……
			return;
		}

		// Before Starting, every parsed message goes to the OnMatchingReceiveUri listeners and not
		// to the battle manager.
		if (CurrentMatchingStatus < MatchingStatus.Starting)
		{
			//start受信前なら
			OnMatchingReceiveUri.Call(uriMessage, synchronizeData);
			if (uriMessage == NetworkBattleDefine.NetworkBattleURI.Matched)
			{
				// For Matched, the received sequence number is updated after the listeners run.
				UpdateReciveSeqNumber(synchronizeData);
			}
			return;
		}
		else if (Enum.IsDefined(typeof(NetworkBattleDefine.NetworkBattleURI), uriMessage) && _networkBattleManager != null)
		{
			// After Starting, the receiver gets only URIs defined in NetworkBattleURI, together
			// with whether the data carries a sequence number.
			_networkBattleManager.GetNetworkBattleReceiver().ReceivedMessage(uriMessage, IsDataHaveSequenceNumber(synchronizeData), synchronizeData);
		}
	}

	//---------------------
	// 終了処理(破棄)
	//---------------------
	protected override void OnDestroy()
	{
		// Drops the callbacks registered on this agent before the base teardown.
		OnMatchingReceiveUri = null;
		OnEmit = null;
		base.OnDestroy();
	}

	/// <summary>
	/// プレイヤーのクラスIDを返す
	/// </summary>
	/// <returns></returns>
	public int GetSelfClassId()
	{
		return GameMgr.GetIns().GetDataMgr().GetPlayerClassId();
	}

	/// <summary>
	/// タイトルへ戻るかのダイアログを生成
	/// </summary>
	public void CreateGoTitleDialog()
	{
		// Builds a medium close dialog with the system texts for title and body and a single
		// back-to-title button, drawn at panel depth 5000 with the fade button disabled.
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
		dialog.SetSize(DialogBase.Size.M);
		dialog.SetTitleLabel(Data.SystemText.Get("System_0003"));
		dialog.SetText(Data.SystemText.Get("System_0005"));
		dialog.AddButton(DialogBase.ButtonType.BackToTitle, true, null);
		dialog.SetPanelDepth(5000);
		dialog.SetFadeButtonEnabled(false);
	}

	/// <summary>
	/// stageDataGetにしか使わない特殊メソッド
	/// </summary>
	protected override void ShowMaintenanceError()
	{
		// Maintenance errors appear only once the matching status has reached Starting.
		if (CurrentMatchingStatus >= MatchingStatus.Starting)
		{
			base.ShowMaintenanceError();
		}
	}

	public override void EndRecovery()
	{
		// Base recovery handling runs first, so the failed-recovery flag is read afterwards.
		base.EndRecovery();
		//●リカバリ失敗完了送信の抑止
		if (RecoveryManagerBase.failedRecoveryFlag)
		{
			_notSendFinishTask = true;
		}
	}

	/// <summary>
	/// リカバリ時送信情報
	/// </summary>
	/// <param name="battleId"></param>
	/// <param name="maxSequenceNumber"></param>
	/// <param name="currentSequenceNumber"></param>
	/// <param name="turnState_"></param>
	public override void GetRecoveryInfo(out string battleId, out int maxSequenceNumber, out int currentSequenceNumber, out int turnState_)
	{
		base.GetRecoveryInfo(out battleId, out maxSequenceNumber, out currentSequenceNumber, out turnState_);
		// Overwrites the turn state that the base supplied with the one from the network user info
		// data.
		turnState_ = GameMgr.GetIns().GetNetworkUserInfoData().TurnState;
	}

	//---------------------
	//ネットワーク対戦中止処理
	//---------------------
	public override void StopNetworkBattle(bool isNotCloseWindow = false)
	{
		// Disconnected is set first, so PlayReceiveData and IsPlayReceiveDataOk reject anything
		// that arrives during the shutdown.
		SetCurrentMatchingStatus(MatchingStatus.Disconnected);
		LocalLog.AccumulateLastTraceLog("StopNetworkBattle");
		StopAllCoroutines();
		base.StopNetworkBattle(isNotCloseWindow: isNotCloseWindow);

		//Gungnirを停止処理
		_gungnir.Stop();

		// With a battle manager, card touches are blocked through an immediate VFX, and then
		// interval checking, effects and receiving are stopped before ManagerClose.
		if (_networkBattleManager != null)
		{
			//戦闘終了予備動作対応
			_networkBattleManager.VfxMgr.RegisterImmediateVfx<CanNotTouchCardVfx>(new CanNotTouchCardVfx(true, false));
			//インターバル監視停止
			_networkBattleManager.BattleFinishToStopIntervalChecker();
			//演出削除
			_networkBattleManager.BattleFinishToEffectClear();
			//受信処理停止
			_networkBattleManager.ReceiveStop();
		}

		ManagerClose();

		// ダイアログを閉じる
		if (!isNotCloseWindow)
		{
			UIManager.GetInstance().dialogAllClear();
		}

		//捨てアニメ状態を解除
		if (BattleManagerBase.GetIns() != null
			&& BattleManagerBase.GetIns().BattlePlayer != null)
		{
			BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.OffNotHideAndNotCreate();
			//吹き出しを閉じる
			BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.HideAlertDialogue();
		}
	}
}
