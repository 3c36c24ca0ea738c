/*
 * Feeds a spectator's battle view from server messages. OnBattleReceived passes each "Watch"
 * payload to ParseBattleWatchData, which stocks its playlist entries in a StockReceiveMgr keyed by
 * "seq", records the highest sequence seen and captures the opening Deal cards once. On the first
 * parse it also decides whether mid-match recovery with a loading screen is needed.
 * StockDataPlayer, a coroutine started in Setup, drains the stock strictly in sequence order,
 * hands each battle message to the battle manager's receiver and tracks recovery progress. The
 * stock's already-processed sequence number is the state both sides share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.RoomMatch
{
	/// <summary>
	/// 発信するデータ
	/// </summary>
	public class WatchDataHandler
	{
		/// <summary>
		/// This buffer sits between the parse side, which adds entries, and StockDataPlayer, which
		/// removes them one sequence number at a time.
		/// </summary>
		public StockReceiveMgr stockReceiveMessageMgr = new StockReceiveMgr("seq");	//	受け取ったデータがストックされる

		/// <summary>
		/// Holds the highest seq seen across all playlists, whether or not the entry was stocked.
		/// </summary>
		public int receivedMaxSequenceNum { get; protected set; } = 0;

		protected bool isEmitEnterRoom = false;						//エントリーの受付が始まったらエントリーイベント
		protected NetworkWatchBattleMgr _networkBattleMgr = null;		//本番などの時には基本的にnullである。
		protected RoomConnectController _room = null;
		private PlayerControllerForWatching _controllerForWatching = null;	//観戦時、コントロールを行う。
		public bool IsSetFirstCards { get; private set; }			//	最初に配られたカードをセットしたか

		protected Coroutine _coroutineInBattle = null;
		protected const string DATA_PARAM_VID = "vid";
		protected const string DATA_PARAM_URI = "uri"; 
		protected const string DATA_PARAM_TIME = "time";
		protected const string DATA_PARAM_VALUE = "value";

		protected float ConstWaitTime = 0.0f;					//Dealタイミング
		/// <summary>
		/// Guards the one-time setting of the start sequence number in ParseBattleWatchData.
		/// </summary>
		private bool isFirstSeqSetting = false;

		/// <summary>
		/// Cleared after the first non-null playlist; the recovery decision and StockDataPlayer's
		/// recovery-finished check both depend on it.
		/// </summary>
		public bool isFirstParse = true;

		/// <summary>
		/// While true, StockDataPlayer stops consuming data until OfflineWatchRecoveryEnd calls
		/// back.
		/// </summary>
		public bool isWaitReset = false;
		/// <summary>
		/// The sequence number recovery must reach, read from the stock on the first parse when
		/// recovery is chosen.
		/// </summary>
		private int maxSeq = 0;

		public WatchDataHandler(NetworkWatchBattleMgr nBattleMgr, RoomConnectController room, float waitTime)
		{
			// Setup is virtual, so an override in a subclass runs here, before that subclass's own
			// constructor body.
			Setup(nBattleMgr, room, waitTime);
		}

		protected virtual void Setup(NetworkWatchBattleMgr nBattleMgr, RoomConnectController room, float waitTime)
		{
			IsSetFirstCards = false;
			this._networkBattleMgr = nBattleMgr;
			this._room = room;
			// The as cast yields null when the room's controller is not a
			// PlayerControllerForWatching.
			this._controllerForWatching = this._room.OwnCtrl as PlayerControllerForWatching;
			this.ConstWaitTime = waitTime;
			// The player coroutine runs on the room's NetworkAgent, so room must be non-null; Stop
			// halts it on that same object.
			_coroutineInBattle = _room.NetworkAgent.StartCoroutine(StockDataPlayer());
		}

		public virtual void Stop()
		{
			if (_room != null)
			{
				_room.NetworkAgent.StopCoroutine(_coroutineInBattle);
			}
			else
			{
				UIManager.GetInstance().StopCoroutine(_coroutineInBattle);
			}
		}

		/// <summary>
		///	通信終了イベントで途切れていた通信を再チェック検出する
		/// </summary>
		protected virtual void CheckConnection()
		{
			//改めてとぎれチェックを開始する
			if (this._networkBattleMgr.watcherDisconnectChecker.isDisp) this._networkBattleMgr.watcherDisconnectChecker.EraseDisp();
			// Restarted on every received message, after erasing the disconnect display if it is
			// showing.
			this._networkBattleMgr.watcherDisconnectChecker.StartChecker("");
		}

		/// <summary>
        /// 通信受理
        /// </summary>
        /// <param name="received"></param>
		public void OnBattleReceived(Dictionary<string, object> received)
		{
			CheckConnection();
			// received must carry a "uri" entry; messages other than "Watch" only refresh the
			// connection check.
			string uriStr = received[DATA_PARAM_URI].ToString();
			if (uriStr == "Watch")
			{
				ParseBattleWatchData(received);
			}
		}

		protected virtual void ParseBattleWatchData(Dictionary<string, object> received)
		{
			object obj;
			if (received.TryGetValue("playlist", out obj))
			{
				var playlist = obj as List<object>;
				int battleStartSeq = 0;
				if (playlist != null)
				{
					for (int i = 0; i < playlist.Count; i++)
					{
						Dictionary<string, object> result = playlist[i] as Dictionary<string, object>;
						// Each playlist entry must be a dictionary holding "seq" and "uri".
						int resultSeq = Convert.ToInt32(result["seq"]);

						//戦闘開始のURIを取得
						if(result[DATA_PARAM_URI].ToString() == NetworkBattleDefine.NetworkBattleURI.BattleStart.ToString())
						{
							battleStartSeq = resultSeq;
						}

						//	受け取る最大のシーケンス番号を取得する
						if(receivedMaxSequenceNum < resultSeq)
						{
							receivedMaxSequenceNum = resultSeq;
						}

						// Only entries the stock manager accepts are stored; the maximum sequence
						// has already been updated by this point.
						if (stockReceiveMessageMgr.CheckStockData(result))
						{
							stockReceiveMessageMgr.StockData(result);
						}

						if(!IsSetFirstCards)
						{
							// Tried on every entry until a Deal sets the first cards; later
							// playlists skip it.
							SetFirstCardsFromDeal(result);
						}
					}
				}

				//	フレームスキップがあると、受取時と停止時でシーケンス番号が変わり戦闘開始のシーケンス番号が取得できなくなるので初回のみセット
				if(!isFirstSeqSetting)
				{
					// Points the stock one before BattleStart, so StockDataPlayer's first
					// FindData(SequenceAlreadyNumber + 1) fetches BattleStart itself. For example,
					// BattleStart at seq 5 sets 4 and playback begins at 5. Without a BattleStart
					// entry this sets -1, so playback starts at seq 0.
					stockReceiveMessageMgr.SetSequenceNumber(battleStartSeq - 1);
					isFirstSeqSetting = true;
				}

				if (playlist != null && isFirstParse)
				{
					isFirstParse = false;

					//　中途観戦でリカバリが必要とき
					if (OCFastCompetitionManager.GetInstance().IsChooseToWatchRecovery)
					{
						//　ロード中とステップ開始通知をストップ
						if(OCBattleDanmakuSocketManager.GetInstance().IsInOCDanmakuSocket())
						{
							OCBattleDanmakuSocketManager.GetInstance().OnBattleLoadReady();
						}

						//　リカバリ回数からシーケンスに直す
						maxSeq = GetWatchSequenceNum();

						//　本来であればストップ処理は必要ないはずだが、処理が軽くなり一瞬でロードが終わったときにLoadingの切り替わりがみえてしまうのでワンテンポ遅らせる
						if (stockReceiveMessageMgr.SequenceAlreadyNumber + 10 >= maxSeq)
						{
							// Being within 10 of the target counts as caught up. With 95 already
							// processed and maxSeq 100, 105 >= 100, so recovery is skipped and the
							// loading screen closes at once.
							OCFastCompetitionManager.GetInstance().watchRecoveryProgress = 1.0f;
							OCFastCompetitionManager.GetInstance().IsWatchRecovery = false;
							ToolboxGame.UIManager.CloseOCLoadingBattle();
							if (OCFastCompetitionManager.GetInstance().CanTalkOnScreen && OCFastCompetitionManager.GetInstance().IsWatchBattle)
							{
								OCFastCompetitionDanmakuUI.LoadUI();
							}
						}
						else
						{
							// In recovery mode StockDataPlayer reports progress and ends recovery
							// once maxSeq is reached or the match ends; sound stays muted until
							// then.
							OCFastCompetitionManager.GetInstance().IsWatchRecovery = true;
							//	リカバリのためのローディング画面
							ToolboxGame.UIManager.ShowOCLoadingBack();
							GameMgr.GetIns().GetSoundMgr().AllMute(true);
						}
					}
					else
					{
						//　中途参加せずロードが終わったとき
						OCFastCompetitionManager.GetInstance().watchRecoveryProgress = 0.0f;

						if (OCFastCompetitionManager.GetInstance().CanTalkOnScreen && OCFastCompetitionManager.GetInstance().IsWatchBattle)
						{
							OCFastCompetitionDanmakuUI.LoadUI();
						}
					}
				}
			}
		}

		/// <summary>
		/// プレイヤーのDeal通信より、観戦者が最初に配られたカードをセットする
		/// </summary>
		private void SetFirstCardsFromDeal(Dictionary<string, object> received)
		{
			if (IsBattleData(received))
			{
				string uriStr = received[DATA_PARAM_URI].ToString();
				var uri = (NetworkBattleDefine.NetworkBattleURI)Enum.Parse(typeof(NetworkBattleDefine.NetworkBattleURI), uriStr);
				// Only Deal messages carry the opening hands; IsBattleData has already confirmed
				// the uri text names an enum member, so Enum.Parse succeeds.
				if (uri != NetworkBattleDefine.NetworkBattleURI.Deal)
				{
					return;
				}

				//　プレイヤー視点観戦の時はDealの送られる順が違うため事前処理を行わない
				if (OCFastCompetitionManager.GetInstance().IsWatchBattle && OCFastCompetitionManager.GetInstance().OCFastWatchType == OCFastCompetitionManager.RoomWatchType.ONE_SIDE && !GameMgr.GetIns().IsAdmin)
				{
					return;
				}

				object obj;
				if (received.TryGetValue("cards", out obj))
				{
					var cards = obj as List<object>;
					if (cards != null)
					{
						// A capacity of 6 is only an initial size; any number of cards is
						// accepted.
						var selfCardList = new List<CardDataModel>(6);
						var oppoCardList = new List<CardDataModel>(6);

						for (int i = 0; i < cards.Count; i++)
						{
							CardDataModel cardData = new CardDataModel();

							Dictionary<string, object> result = cards[i] as Dictionary<string, object>;
							// A card goes to the self list when its vid equals this viewer's own
							// ID, and to the opponent list otherwise.
							var isPlayer = isOwner(result[DATA_PARAM_VID].ToString());
							var index = Convert.ToInt32(result["idx"]);
							var cardId = Convert.ToInt32(result["cardId"]);

							cardData.Index = index;
							cardData.CardId = cardId;

							if(isPlayer)
							{
								selfCardList.Add(cardData);
							}
							else
							{
								oppoCardList.Add(cardData);
							}
						}

						GameMgr.GetIns().GetNetworkUserInfoData()._selfFirstCards = selfCardList;
						GameMgr.GetIns().GetNetworkUserInfoData()._oppoFirstCards = oppoCardList;
						GameMgr.GetIns().GetNetworkUserInfoData().ReplaceFirstCardData();
						// Set only after both lists are stored. The one-side early return leaves
						// this false, so each later entry repeats the check.
						IsSetFirstCards = true;
					}
				}
			}
		}

		/// <summary>
		/// 戦闘アクションを取得
		/// cat:3の場合は戦闘データではないので判定し、処理を呼び出さない
		/// </summary>
		/// <param name="data"></param>
		protected bool IsBattleData(Dictionary<string, object> data)
		{
			object objCat;
			if (!data.TryGetValue("cat", out objCat))
			{
				return false;
			}
			if (int.Parse(objCat.ToString()) == 3)
			{
				return false;
			}

			//	UriをEnum型に当てはめて範囲外であれば処理を行わない
			object objUri;
			if (!data.TryGetValue(DATA_PARAM_URI, out objUri))
			{
				return false;
			}
			// Enum.IsDefined with a string value matches member names exactly, which is what lets
			// later Enum.Parse calls on the same text succeed.
			if (!Enum.IsDefined(typeof(NetworkBattleDefine.NetworkBattleURI), objUri))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// ロード最終シーケンス取得
		/// </summary>
		public int GetWatchSequenceNum()
		{
			// This value becomes maxSeq, the target for recovery.
			return stockReceiveMessageMgr.GetMaxSequenceNumber();
		}

		/// <summary>
		/// 現在シーケンス取得
		/// </summary>
		public int GetCurrentSequenceNumber()
		{
			return stockReceiveMessageMgr.SequenceAlreadyNumber;
		}

		/// <summary>
		/// 指定したuri存在確認
		/// </summary>
		public bool IsIncludedUri(string uri)
		{
			return stockReceiveMessageMgr.IsIncludedUri(uri);
		}

		/// <summary>
		/// Loops for the handler's whole life. Non-battle entries are consumed without yielding, so
		/// several can be passed in one frame, while each battle message is followed by a one-frame
		/// yield.
		/// </summary>
		protected virtual IEnumerator StockDataPlayer()
		{
			while (true)
			{
				//	通常通信
				if (ToolboxGame.RealTimeNetworkAgent)
				{
					//	後方
					var isCheckPast = ToolboxGame.RealTimeNetworkAgent.IsPlayReceiveDataOk(null, true);
					// A failed backward check restarts the disconnect checker but does not stop
					// playback.
					if (!isCheckPast)
					{
						this._networkBattleMgr.watcherDisconnectChecker.StartChecker("");
					}
					//	前方
					var isCheckFutur = ToolboxGame.RealTimeNetworkAgent.IsPlayReceiveDataOk(null, false);
					if (!isCheckFutur)
					{
						// A failed forward check holds playback for one frame.
						yield return null;
						continue;
					}
				}

				//	リカバリが完了した
				if(!isFirstParse && OCFastCompetitionManager.GetInstance().IsWatchRecovery)
				{
					// Recovery ends when the processed sequence reaches maxSeq. isWaitReset then
					// halts consumption until the offline recovery callback restores sound, closes
					// the loading screen and resets progress.
					if (this.stockReceiveMessageMgr.SequenceAlreadyNumber >= maxSeq)
					{
						OCFastCompetitionManager.GetInstance().IsWatchRecovery = false;
						OCFastCompetitionManager.GetInstance().watchRecoveryProgress = 1.0f;

						//オフライン再送中であればseq数は正しくないかもしれないので、オフライン再送終了までこの数値は問わない
						isWaitReset = true;
						this._networkBattleMgr.OfflineWatchRecoveryEnd( () =>
						{
							isWaitReset = false;
							GameMgr.GetIns().GetSoundMgr().AllMute(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SOUND_MUTE));
							ToolboxGame.UIManager.CloseOCLoadingBattle();
							OCFastCompetitionManager.GetInstance().watchRecoveryProgress = 0.0f;

							if (OCFastCompetitionManager.GetInstance().CanTalkOnScreen && OCFastCompetitionManager.GetInstance().IsWatchBattle)
							{
								OCFastCompetitionDanmakuUI.LoadUI();
							}
						});
					}
					else if(OCFastCompetitionManager.GetInstance().IsWatchRecovery)
					{
						// Progress is processed over target, so 30 of 120 gives 0.25; the same
						// pair feeds the loading tip.
						OCFastCompetitionManager.GetInstance().watchRecoveryProgress = ((float)this.stockReceiveMessageMgr.SequenceAlreadyNumber / maxSeq);
						ToolboxGame.UIManager.SetLoadingTip(this.stockReceiveMessageMgr.SequenceAlreadyNumber, maxSeq);
					}
				}

				//	リカバリ確定演出開始(victory/false)時など演出が終えてから戻るための処理
				if(isWaitReset)
				{
					yield return null;
				}
				else
				{
					//	自シーケンス番号以降のデータを取得
					var frontData = this.stockReceiveMessageMgr.FindData(this.stockReceiveMessageMgr.SequenceAlreadyNumber + 1);

					// Null means the next sequence number has not arrived yet; playback waits
					// instead of skipping ahead, so a gap stalls it.
					if (frontData == null)
					{
						yield return null;
						continue;
					}

					if (!IsBattleData(frontData))
					{
						// Non-battle entries still advance the sequence, so they never block
						// playback.
						NextStockReceive(frontData);
						continue;
					}

					this._networkBattleMgr.watcherDisconnectChecker.StartChecker("");
					// vid must be present; uri was verified by IsBattleData.
					var isPlayer = isOwner(frontData[DATA_PARAM_VID].ToString());
					var uriStr = frontData[DATA_PARAM_URI].ToString();
					var uri = (NetworkBattleDefine.NetworkBattleURI)Enum.Parse(typeof(NetworkBattleDefine.NetworkBattleURI), uriStr);

					if(OCFastCompetitionManager.GetInstance().IsWatchRecovery)
					{
						//　キルシーンの後に表示するTurnEndFinal、強制決着、リタイアでリカバリ状態を抜ける
						if(uri == NetworkBattleDefine.NetworkBattleURI.TurnEndFinal || uri == NetworkBattleDefine.NetworkBattleURI.BattleFinish || uri == NetworkBattleDefine.NetworkBattleURI.Retire)
						{
							// End-of-match messages finish recovery even before maxSeq is reached.
							OCFastCompetitionManager.GetInstance().IsWatchRecovery = false;
							OCFastCompetitionManager.GetInstance().watchRecoveryProgress = 1.0f;

							//オフライン再送中であればseq数は正しくないかもしれないので、オフライン再送終了までこの数値は問わない
							isWaitReset = true;
							this._networkBattleMgr.OfflineWatchRecoveryEnd(() =>
							{
								isWaitReset = false;
								GameMgr.GetIns().GetSoundMgr().AllMute(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SOUND_MUTE));
								ToolboxGame.UIManager.CloseOCLoadingBattle();
								OCFastCompetitionManager.GetInstance().watchRecoveryProgress = 0.0f;
							});
						}

						// Waits for the callback, after which the same frontData is played
						// normally, so the ending message is still handled.
						while(isWaitReset)
						{
							yield return null;
						}
					}

					if (uri == NetworkBattleDefine.NetworkBattleURI.OppoDisconnect)
					{
						// The leave checker starts once, on the first OppoDisconnect; any other
						// battle message stops it.
						if (!_networkBattleMgr.watcherLeaveChecker.IsStarted())
						{
							// 試合離脱の通知が来たら猶予時間開始
							_networkBattleMgr.watcherLeaveChecker.StartChecker("");
						}
					}
					else
					{
						_networkBattleMgr.watcherLeaveChecker.FinishChecker();
					}

					// Urlによって、変数をチェックする。
					if (uri == NetworkBattleDefine.NetworkBattleURI.BattleFinish || uri == NetworkBattleDefine.NetworkBattleURI.JudgeResult || uri == NetworkBattleDefine.NetworkBattleURI.Retire)
					{
						// Any of the three match-ending messages stops the interval checker.
						_networkBattleMgr.BattleFinishToStopIntervalChecker();
					}

					// 受け取ったデータをコマンド処理する
					if (uri == NetworkBattleDefine.NetworkBattleURI.Touch)
					{
						// Touch messages go to their own receiver entry point; every other battle
						// message goes through ReceivedMessage.
						_networkBattleMgr.GetNetworkBattleReceiver().ReceivedTouchData(uri, true, frontData, isPlayer, this);
					}
					else
					{
						_networkBattleMgr.GetNetworkBattleReceiver().ReceivedMessage(uri, true, frontData, isPlayer, this);
					}

					//	受け取ったデータを消す
					NextStockReceive(frontData);

					yield return null;
				}
			}
		}

		//	受信済み番号更新と受信済みデータリストから削除する
		protected void NextStockReceive(Dictionary<string, object> frontData)
		{
			// Advances the processed sequence from this entry before removing it, so the next
			// FindData looks for the following number.
			this.stockReceiveMessageMgr.UpdateSequenceAlreadyNumber(frontData);
			this.stockReceiveMessageMgr.RemoveSelectData(frontData);
		}

		public bool isOwner(string idStr)
		{
			// vid arrives as text and is compared numerically with this viewer's own ID.
			if (Convert.ToInt32(idStr) == GameMgr.GetIns().GetNetworkUserInfoData().GetSelfViewerId())
			{
				return true;
			}

			return false;
		}
	}

}
