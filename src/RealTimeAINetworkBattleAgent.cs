/*
 * Runs a real-time battle against an AI opponent over the network, keeping one agent alive across
 * scene loads and registered with ToolboxGame. Messages whose URI IsMatchingURI accepts go
 * straight to PlayReceiveData. That method parses them with SetNetworkInfo and drops malformed
 * data or data that arrives after a disconnect. Before the Starting status, it hands messages to
 * OnMatchingReceiveUri listeners; after that, it passes defined URIs to the battle manager's
 * receiver. IsPlayReceiveDataOk always reports ready here, and the stocked-message playback and
 * recovery recording are no-ops.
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
public class RealTimeAINetworkBattleAgent : RealTimeNetworkAgent
{
	/// <summary>
	/// Registers this agent through ToolboxGame and keeps its GameObject across scene loads, so the
	/// connection outlives a scene change.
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
		// After the base reset, the opponent's status is replaced with a fresh NetworkStatus.
		OpponentNetworkStatus = new NetworkStatus();
	}

	//-----------------------------
	// Gungnir初期化
	//-----------------------------
	protected override void InitializeGungnir()
	{
		// Adds nothing to the base setup, so no opponent liveness events are subscribed in this
		// override.
		base.InitializeGungnir();
	}

	/// <summary>
	/// 受信したメッセージを再生(依存部)
	/// </summary>
	protected override void PlayReceiveData()
	{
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

	//---------------------
	// 終了処理(破棄)
	//---------------------
	protected override void OnDestroy()
	{
		// Drops the callbacks registered on this agent before the base teardown, so none of them
		// is invoked through a destroyed object.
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
		// Before the matching status reaches Starting, maintenance errors are not shown at all.
		if (CurrentMatchingStatus >= MatchingStatus.Starting)
		{
			base.ShowMaintenanceError();
		}
	}

	public override void EndRecovery()
	{
		// Base recovery handling runs first, so the failed-recovery flag is read after the base
		// has finished with it.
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
		// The base fills all four outputs, and then turnState_ is overwritten with the turn state
		// from the network user info data.
		turnState_ = GameMgr.GetIns().GetNetworkUserInfoData().TurnState;
	}

	/// <summary>
	/// リカバリ情報の記録を開始
	/// </summary>
	public override void StartRecoveryRecording()
	{
	}

	/// <summary>
	/// 戦闘完了通知受信時の結果画面再生
	/// </summary>
	/// <param name="result"></param>
	protected override void FinishResultSuccses(Cute.NetworkTask.ResultCode result)
	{
		// _isFinishResultSuccses makes this run once; any later finish result returns here without
		// clearing dialogs or replaying the finish effect.
		if (_isFinishResultSuccses)
		{
			return;
		}

		_isFinishResultSuccses = true;
		UIManager.GetInstance().dialogAllClear();
		// Requires the current battle manager to be an AINetworkBattleManager, since the result of
		// the as cast is used without a check.
		AINetworkBattleManager aiNetworkBattleManager = BattleManagerBase.GetIns() as AINetworkBattleManager;
		aiNetworkBattleManager.FinishBattleEffect();
		DestroyObj(DESTROY_OBJECT_LOG.BattleResult);
	}

	//---------------------
	//ネットワーク対戦中止処理
	//---------------------
	public override void StopNetworkBattle(bool isNotCloseWindow = false)
	{
		// The status is set to Disconnected first, so PlayReceiveData discards any message that
		// arrives during or after this shutdown.
		SetCurrentMatchingStatus(MatchingStatus.Disconnected);
		LocalLog.AccumulateLastTraceLog("StopNetworkBattle");
		StopAllCoroutines();
		base.StopNetworkBattle(isNotCloseWindow: isNotCloseWindow);

		//Gungnirを停止処理
		_gungnir.Stop();

		ManagerClose();

		// ダイアログを閉じる
		if (!isNotCloseWindow)
		{
			// Dialogs are cleared unless the caller passes isNotCloseWindow as true.
			UIManager.GetInstance().dialogAllClear();
		}

		//捨てアニメ状態を解除
		if (BattleManagerBase.GetIns() != null)
		{
			// When a battle manager exists, the player's view leaves its not-hide/not-create state
			// and its alert dialogue is hidden.
			BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.OffNotHideAndNotCreate();
			//吹き出しを閉じる
			BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.HideAlertDialogue();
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
			// SetNetworkInfo fills uriMessage by ref. A throw is logged and sets isError, and any
			// URI already set is still traced below before the message is dropped.
			SetNetworkInfo(synchronizeData, ref uriMessage);
		}
		catch (Exception e)
		{
			LocalLog.AccumulateTraceLog("AbnormalData :" + e);
			isError = true;
		}

		if (uriMessage != NetworkBattleDefine.NetworkBattleURI.None)
		{
			LocalLog.AccumulateLastTraceLog("PlayReceiveData:" + uriMessage);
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

		// Before Starting, every parsed message, including None, goes to the OnMatchingReceiveUri
		// listeners and not to the battle manager.
		if (CurrentMatchingStatus < MatchingStatus.Starting)
		{
			//start受信前なら
			OnMatchingReceiveUri.Call(uriMessage, synchronizeData);
			return;
		}
		else if (Enum.IsDefined(typeof(NetworkBattleDefine.NetworkBattleURI), uriMessage) && _networkBattleManager != null)
		{
			// After Starting, the receiver gets only URIs defined in NetworkBattleURI, together
			// with whether the data carries a sequence number.
			_networkBattleManager.GetNetworkBattleReceiver().ReceivedMessage(uriMessage, IsDataHaveSequenceNumber(synchronizeData), synchronizeData);
		}
	}

	/// <summary>
	/// 受信データ処理可能の確認フラグ
	/// </summary>
	/// <returns>確認フラグ</returns>
	public override bool IsPlayReceiveDataOk(string uri = null, bool isWatchCheck = false)
	{
		// Always ready, so received data is never held back by status, VFX or echo checks in this
		// agent.
		return true;
	}
}
