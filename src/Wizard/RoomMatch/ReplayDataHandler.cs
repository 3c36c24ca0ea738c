/*
 * Plays back stored battle messages for a replay watch. Received playlist entries are collected
 * into a stock, and a coroutine feeds them to the battle receiver one sequence number at a time.
 * ParseBattleWatchData records the highest "seq" seen and stocks each entry the stock manager
 * accepts. StockDataPlayer, started in Setup on the UI manager, looks up the entry after
 * SequenceAlreadyNumber and moves past it with NextStockReceive. The stop, forward and skip flags
 * on the replay battle manager decide whether an entry waits, is consumed or clears the skip
 * state. The player's skill-selection entries are delayed by a fixed time per operation, and Stop
 * ends the coroutine that Setup started.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using Wizard.RoomMatch;

namespace Wizard.RoomMatch
{
    //■ 先読み受信処理クラス
    /// <summary>リプレイウォッチで使用するバトルデータの受信&保存処理を行うクラスです。</summary>
    public class ReplayDataHandler : WatchDataHandler
    {
        #region 変数

        /// <summary>スキル選択開始待ち時間</summary>
        private const float WAIT_TIME_SKILL_SELECT_START = 0.0f;
        /// <summary>スキルカード決定後の演出待ち時間</summary>
        private const float WAIT_TIME_SKILL_SELECT_CARD = 0.5f;
        /// <summary>スキル選択キャンセル演出待ち時間</summary>
        private const float WAIT_TIME_SKILL_SELECT_CANCEL = 0.5f;
        /// <summary>スキル選択完了演出待ち時間</summary>
        private const float WAIT_TIME_SKILL_SELECT_COMPLETE = 1.0f;

        /// <summary>スキル選択の選択開始演出の演出待ち時間</summary>
        private const float WAIT_TIME_SKILL_CHOICE_START = 0f;
        /// <summary>スキル選択の選択カード決定演出よりの演出待ち時間</summary>
        private const float WAIT_TIME_SKILL_CHOICE_SELECT = 0.2f;
        /// <summary>スキル選択の選択カードキャンセル演出よりの演出待ち時間</summary>
        private const float WAIT_TIME_SKILL_CHOICE_CANCEL = 0.5f;
        /// <summary>スキル選択の選択カード完了演出よりの演出待ち時間</summary>
        private const float WAIT_TIME_SKILL_CHOICE_COMPLETE = 1.0f;

        /// <summary>融合開始時の演出待ち時間</summary>
        private const float WAIT_TIME_SKILL_FUSION_START = 0.5f;
        /// <summary>融合カード選択時の演出待ち時間</summary>
        private const float WAIT_TIME_SKILL_FUSION_SELECT = 0.5f;
        /// <summary>融合カード選択完了時の演出待ち時間</summary>
        private const float WAIT_TIME_SKILL_FUSION_COMPLETE = 1.0f;

        /// <summary>リプレイ用Battle管理クラス</summary>
        private NetworkReplayBattleMgr _networkReplayBattleMgr;

        /// <summary>Replayで送らない項目リスト</summary>
        private readonly List<NetworkBattleDefine.NetworkBattleURI> ReplayExceptUriList = new List<NetworkBattleDefine.NetworkBattleURI>()
        {
            NetworkBattleDefine.NetworkBattleURI.Touch,
            NetworkBattleDefine.NetworkBattleURI.TurnEndReady,
            NetworkBattleDefine.NetworkBattleURI.SlideObject,
            NetworkBattleDefine.NetworkBattleURI.SelectObject
        };
        #endregion
        #region 関数
        public ReplayDataHandler(NetworkWatchBattleMgr nBattleMgr, RoomConnectController room, float waitTime)
            : base(nBattleMgr, room, waitTime)
        {
        }

        /// <summary>初期化処理</summary>
        protected override void Setup(NetworkWatchBattleMgr nBattleMgr, RoomConnectController room, float waitTime)
        {
            // The base fields are assigned here directly, so the rest of the handler can rely on
            // _networkBattleMgr and ConstWaitTime once Setup has run.
            _networkBattleMgr = nBattleMgr;
            ConstWaitTime = waitTime;
            // リプレイ用Battle管理クラスを取得
            _networkReplayBattleMgr = BattleManagerBase.GetIns() as NetworkReplayBattleMgr;

            // The coroutine runs on the UI manager's MonoBehaviour, not on this handler, and the
            // handle is kept so Stop can stop it on that same object. _networkReplayBattleMgr, set
            // just above, is null when the current battle manager is not a NetworkReplayBattleMgr.
            _coroutineInBattle = UIManager.GetInstance().StartCoroutine(StockDataPlayer());

            // For a replay battle, the danmaku UI is removed and the danmaku room is joined
            // through the socket manager, passing null.
            if (OCFastCompetitionManager.GetInstance().IsReplayBattle)
            {
                // コメントをデストロイ
                OCFastCompetitionDanmakuUI.RemoveUI();
                // 対象の部屋に入室
                OCBattleDanmakuSocketManager.GetInstance().JoinDanmakuRoom(null);
            }
        }

        public override void Stop()
        {
            // StopCoroutine has to be called on UIManager because Setup started the coroutine
            // there; calling it on another MonoBehaviour would leave playback running.
            UIManager.GetInstance().StopCoroutine(_coroutineInBattle);
        }

        /// <summary>
        /// Only a "playlist" value that is a List&lt;object&gt; is read; if the key is missing or
        /// has another type, the message is ignored without error.
        /// </summary>
        protected override void ParseBattleWatchData(Dictionary<string, object> received)
        {
            if (received.TryGetValue("playlist", out object playlistObject))
            {
                if (playlistObject is List<object> list)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Each entry must be a dictionary with a "seq" key. An entry that is not a
                        // dictionary, or that has no "seq", throws on the next line.
                        Dictionary<string, object> battleProgress = list[i] as Dictionary<string, object>;
                        int newSeq = int.Parse(battleProgress["seq"].ToString());
                        // Keeps the highest sequence number seen, in any arrival order. For
                        // example, seqs 5, 3 and 7 leave 7.
                        if (receivedMaxSequenceNum < newSeq)
                        {
                            receivedMaxSequenceNum = int.Parse(battleProgress["seq"].ToString());
                        }

                        // The maximum above is updated before this check, so it also counts
                        // entries that CheckStockData rejects and that are never stocked.
                        if (stockReceiveMessageMgr.CheckStockData(battleProgress))
                        {
                            stockReceiveMessageMgr.StockData(battleProgress);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridden as a no-op, so no connection check runs while a replay is playing.
        /// </summary>
        protected override void CheckConnection()
        {
        }

        /// <summary>
        /// Loops until stopped from outside. Battle entries yield a frame after each one, so at
        /// most one is dispatched per frame. Non-battle entries continue without yielding, so
        /// several in a row are consumed in the same frame.
        /// </summary>
        protected override IEnumerator StockDataPlayer()
        {
            while (true)
            {
                // When a RealTimeNetworkAgent exists and says received data cannot be played yet,
                // the loop waits a frame. When there is no agent, playback goes ahead.
                if (ToolboxGame.RealTimeNetworkAgent
                    && !ToolboxGame.RealTimeNetworkAgent.IsPlayReceiveDataOk(null))
                {
                    yield return null;
                }
                else
                {
                    // Fetches the entry one past the last consumed sequence. For example, if 10 is
                    // done it asks for 11. If only 12 is stocked, it gets null and waits at the
                    // final yield until 11 arrives, so a gap stalls playback.
                    Dictionary<string, object> frontData = stockReceiveMessageMgr.FindData((stockReceiveMessageMgr.SequenceAlreadyNumber + 1));
                    if (frontData != null
                        && _networkReplayBattleMgr != null
                        && _networkReplayBattleMgr.isStopReplay)
                    {
                        // While the replay is stopped and forward replay is off, the same entry is
                        // retried every frame. With forward replay on, ResetForwardReplay may turn
                        // it off, but the current entry is still processed in this pass.
                        if (!_networkReplayBattleMgr.isForwardReplay)
                        {
                            yield return null;
                            continue;
                        }
                        else
                        {
                            // バトルデータでなければすっ飛ばす.
                            ResetForwardReplay(frontData);
                        }
                    }

                    if (frontData != null)
                    {
                        // Entries that are not battle data are consumed without being sent to the
                        // receiver.
                        if (!IsBattleData(frontData))
                        {
                            // バトルデータではない場合は情報の処理を行わず次のデータを取得する
                            NextStockReceive(frontData);
                            continue;
                        }
                        else
                        {
                            // isOwner works from the entry's viewer id. The result decides whether
                            // the skill wait applies and is passed on to the receiver.
                            bool isPlayer = isOwner(frontData[DATA_PARAM_VID].ToString());
                            string uriName = frontData.FirstOrDefault((KeyValuePair<string, object> f) => f.Key == DATA_PARAM_URI).Value.ToString();
                            // Enum.Parse throws if the uri string is not a NetworkBattleURI name.
                            NetworkBattleDefine.NetworkBattleURI dataUri = (NetworkBattleDefine.NetworkBattleURI)System.Enum.Parse(typeof(NetworkBattleDefine.NetworkBattleURI), uriName);

                            // Only the player's own SelectSkill entries are delayed. For example,
                            // a SelectCard operation waits 0.5 s before it is dispatched.
                            if (isPlayer && dataUri == NetworkBattleDefine.NetworkBattleURI.SelectSkill)
                            {
                                float waitTime = GetWaitTimeForSelectSkill(frontData);
                                // スキル選択演出待ち時間分だけ待機
                                yield return new WaitForSeconds(waitTime);
                            }

                            // During a skip, reaching a TurnEnd, TurnEndFinal, JudgeResult,
                            // BattleFinish or ReplayFinish entry clears the skip state. The entry
                            // itself is still dispatched below.
                            if (_networkReplayBattleMgr != null && _networkReplayBattleMgr.isSkipReplay)
                            {
                                if ((dataUri == NetworkBattleDefine.NetworkBattleURI.TurnEnd)
                                    || (dataUri == NetworkBattleDefine.NetworkBattleURI.TurnEndFinal)
                                    || (dataUri == NetworkBattleDefine.NetworkBattleURI.JudgeResult)
                                    || (dataUri == NetworkBattleDefine.NetworkBattleURI.BattleFinish)
                                    || (dataUri == NetworkBattleDefine.NetworkBattleURI.ReplayFinish))
                                {
                                    _networkReplayBattleMgr.ResetSkipStatus();
                                }
                            }

                            // バトル終了時や、リプレイで送らない項目は処理をスキップ
                            if ((_networkReplayBattleMgr.BattleResultControl == null || !_networkReplayBattleMgr.BattleResultControl.IsResultOn) && !ReplayExceptUriList.Contains(dataUri))
                            {
                                // Sent only while no result screen is showing and the uri is not
                                // in ReplayExceptUriList. In every case NextStockReceive then
                                // consumes the entry, so skipped entries are never retried.
                                _networkBattleMgr.GetNetworkBattleReceiver().ReceivedMessage(dataUri, true, frontData, isPlayer, this);
                            }

                            NextStockReceive(frontData);
                        }
                    }
                    yield return null;

                }
            }
        }

        /// <summary>前方リプレイの初期化</summary>
        private void ResetForwardReplay(Dictionary<string, object> frontData)
        {
            // Only battle data can end forward mode; other entries leave the flag as it is.
            if (!IsBattleData(frontData))
            {
                return;
            }

            string uriName = frontData.FirstOrDefault((KeyValuePair<string, object> f) => f.Key == DATA_PARAM_URI).Value.ToString();
            var dataUri = (NetworkBattleDefine.NetworkBattleURI)System.Enum.Parse(typeof(NetworkBattleDefine.NetworkBattleURI), uriName);
            // Forward replay continues through TurnEnd, TurnEndActions and Loaded entries and ends
            // at any other battle uri. After that, a stopped replay holds entries again.
            if ((dataUri != NetworkBattleDefine.NetworkBattleURI.TurnEnd)
                && (dataUri != NetworkBattleDefine.NetworkBattleURI.TurnEndActions)
                && (dataUri != NetworkBattleDefine.NetworkBattleURI.Loaded))
            {
                _networkReplayBattleMgr.isForwardReplay = false;
            }
        }

        /// <summary>スキル選択演出時間を受け取る</summary>
        private float GetWaitTimeForSelectSkill(Dictionary<string, object> frontData)
        {
            // Operations without a case below keep this 0, so they are dispatched without delay.
            float waitTime = 0f;

            var rcvData = frontData[DATA_PARAM_VALUE] as List<object>;

            // The first element of the DATA_PARAM_VALUE list names the operation. If the value is
            // not a list, or the name is not a SELECT_SKILL_OPERATION, this throws.
            switch (((NetworkBattleSender.SELECT_SKILL_OPERATION)System.Enum.Parse(typeof(NetworkBattleSender.SELECT_SKILL_OPERATION), rcvData[0].ToString())))
            {
                case NetworkBattleSender.SELECT_SKILL_OPERATION.StartSelect:
                    waitTime = WAIT_TIME_SKILL_SELECT_START;
                    break;

                case NetworkBattleSender.SELECT_SKILL_OPERATION.SelectCard:
                    waitTime = WAIT_TIME_SKILL_SELECT_CARD;
                    break;

                case NetworkBattleSender.SELECT_SKILL_OPERATION.CancelSelect:
                    waitTime = WAIT_TIME_SKILL_SELECT_CANCEL;
                    break;

                case NetworkBattleSender.SELECT_SKILL_OPERATION.CompleteSelect:
                    waitTime = WAIT_TIME_SKILL_SELECT_COMPLETE;
                    break;

                case NetworkBattleSender.SELECT_SKILL_OPERATION.StartChoiceSelect:
                    waitTime = WAIT_TIME_SKILL_CHOICE_START;
                    break;

                case NetworkBattleSender.SELECT_SKILL_OPERATION.SelectChoiceCard:
                    waitTime = WAIT_TIME_SKILL_CHOICE_SELECT;
                    break;

                case NetworkBattleSender.SELECT_SKILL_OPERATION.CancelChoiceSelect:
                    waitTime = WAIT_TIME_SKILL_CHOICE_CANCEL;
                    break;

                case NetworkBattleSender.SELECT_SKILL_OPERATION.CompleteChoiceSelect:
                    waitTime = WAIT_TIME_SKILL_CHOICE_COMPLETE;
                    break;

                case NetworkBattleSender.SELECT_SKILL_OPERATION.StartFusionSelect:
                    waitTime = WAIT_TIME_SKILL_FUSION_START;
                    break;

                case NetworkBattleSender.SELECT_SKILL_OPERATION.SelectFusionIngredient:
                    waitTime = WAIT_TIME_SKILL_FUSION_SELECT;
                    break;

                case NetworkBattleSender.SELECT_SKILL_OPERATION.CompleteFusionSelect:
                    waitTime = WAIT_TIME_SKILL_FUSION_COMPLETE;
                    break;
            }

            return waitTime;
        }

        #endregion
    }
}
