/*
 * Tracks network liveness for the local player and the opponent while they are in a room.
 * StartAlive resets the flags, subscribes to RealTimeNetworkAgent events and starts a coroutine
 * that counts the seconds since the last ack or own alive signal. StopAlive stops that coroutine
 * and unsubscribes. After 16 silent seconds the player is flagged as disconnected. When the limit
 * runs out (180 seconds by default, or a competition override), the room is force-exited once
 * dialog creation is permitted. Opponent disconnect or offline only toggles a display flag, while
 * an opponent timeout kicks or closes the room depending on tournament and owner/visitor role.
 */
using Cute;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Wizard.RoomMatch
{
    public class RoomConnectChecker
    {
        public bool IsDispOpponentDisconnect { get; private set; }  // 相手の切断チェックが可能か
        public bool IsSelfDisconnect { get; private set; }  // 自分の切断フラグ
        public bool IsOpponentTimeout { get; private set; }

        private RoomBase m_roomUI;
        private RoomConnectController _roomConnectController;
        /// <summary>
        /// True between StartAlive and StopAlive. It keeps handlers from being subscribed twice.
        /// </summary>
        private bool m_isAliveCheck;
        private Coroutine m_aliveSelfCheckCoroutine;
        /// <summary>
        /// Seconds of silence after which the local player is shown as disconnected.
        /// </summary>
        private const int OFFLINE_TIME = 16;
        private const int DISCONNECT_TIME_DEFAULT = 180; // 3分

        /// <summary>
        /// Ticks of the last sign of life from the local connection. Both the coroutine and the ack
        /// handlers use it.
        /// </summary>
        private long m_emitSelfAliveTimer;


        public RoomConnectChecker(RoomBase roomUI, RoomConnectController room)
        {
            m_roomUI = roomUI;
            _roomConnectController = room;
        }

        public void StartAlive()
        {
            if (m_isAliveCheck)
            {
                return;
            }

            IsSelfDisconnect = false;
            IsDispOpponentDisconnect = false;
            m_isAliveCheck = true;
            IsOpponentTimeout = false;
            // Detaches any leftover handlers before attaching, so a handler never ends up
            // subscribed twice. Removing a delegate that is not attached does nothing in C#.
            RoomStopAliveCheck();
            // Restarts the silence timer from now, so the coroutine counts from the start of
            // checking.
            m_emitSelfAliveTimer = TimeUtil.GetAbsoluteTime().Ticks;

            {
                RealTimeNetworkAgent networkAgent = ToolboxGame.RealTimeNetworkAgent;
                networkAgent.OnAck += OnAckCallback;
                networkAgent.PlayerNetworkStatus.OnAlive += UpdateSelfAliveTimer;                                                                   // 自分が生きている

                // 自分の生存チェック
                m_aliveSelfCheckCoroutine = BattleCoroutine.GetInstance().StartCoroutine(CheckSelfDisconnect());

                // 相手のステータスをバインドする
                networkAgent.OpponentNetworkStatus.OnAlive += OpponentAliveCallback;
                networkAgent.OpponentNetworkStatus.OnDisconnect += OpponentDisconnectCallback;
                networkAgent.OpponentNetworkStatus.OnOffLine += OpponentDisconnectCallback;          // 回線切断
                networkAgent.OpponentNetworkStatus.OnTimeOut += OpponentTimeOutCallback;
            }
        }

        private IEnumerator SelfDisconnectExitCoroutine()
        {
            // Waits until the room dialog allows a new dialog, so the forced exit can show one.
            yield return new WaitWhile(() =>
            {
                return !RoomConnectController.RoomDialog.PermissionDialogCreate;
            });
            m_roomUI.DisconnectForceExitRoom();
        }

        public void StopAlive()
        {
            if (m_isAliveCheck)
            {
                m_isAliveCheck = false;

                if (m_aliveSelfCheckCoroutine != null)
                {
                    BattleCoroutine.GetInstance().StopCoroutine(m_aliveSelfCheckCoroutine);
                    m_aliveSelfCheckCoroutine = null;
                }
                // Only runs when checking was active, so a second StopAlive call does nothing.
                RoomStopAliveCheck();
            }

        }
        // 相手の生存を確認する
        private void OpponentAliveCallback()
        {
            IsDispOpponentDisconnect = false;
            m_roomUI.SetOpponentAliveCheckDisp(false);

            // Reacts to the opponent's alive signal only while the room scene is current.
            if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Room)
            {
                PlayerControllerForOwn playerControllerForOwn = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
                if (playerControllerForOwn != null)
                {
                    playerControllerForOwn.OnReceiveAlive();
                    // Once checking has stopped, an alive signal can mark the competition manager
                    // and restart checking after a forced close, clearing the IsDoneForceClose
                    // flag.
                    if (!m_isAliveCheck)
                    {
                        if(OCFastCompetitionManager.GetInstance()!=null && OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
                            OCFastCompetitionManager.GetInstance().isOpponentOnDisconnect = true;
                        if(playerControllerForOwn.IsDoneForceClose)
                        {
                            StartAlive();
                            playerControllerForOwn.IsDoneForceClose = false;
                        }
                    }

                }
            }
        }

        //相手の切断(disconnect, offline)
        private void OpponentDisconnectCallback()
        {
            IsDispOpponentDisconnect = true;
            m_roomUI.SetOpponentAliveCheckDisp(true);
        }

        private void OpponentTimeOutCallback()
        {
            // A timeout is handled once per StartAlive, which is the only place that clears this
            // flag.
            if (IsOpponentTimeout)
                return;

            IsDispOpponentDisconnect = true;
            IsOpponentTimeout = true;

            // In a tournament the local player always kicks and stops checking. Otherwise an owner
            // kicks and stops, and a visitor closes the room but keeps checking running.
            if (m_roomUI.IsTournament)
            {
                _roomConnectController.OwnCtrl.ForceKickRoom();
                StopAlive();
            }
            else
            {
                switch (_roomConnectController.PositionModeValue)
                {
                    case RoomConnectController.PositionMode.OWNER:
                        _roomConnectController.OwnCtrl.ForceKickRoom();
                        StopAlive();
                        break;
                    case RoomConnectController.PositionMode.VISITOR:
                        _roomConnectController.OwnCtrl.ForceCloseRoom();
                        break;
                }
            }
        }



        // 自分の切断をチェック
        private IEnumerator CheckSelfDisconnect()
        {
            int disconnectTimeTemp = DISCONNECT_TIME_DEFAULT;
            // The competition value replaces the 180-second default only when it is not zero.
            if(OCFastCompetitionManager.GetInstance().IsInOCFastCompetition() && OCFastCompetitionManager.GetInstance().OCFastDefJpRoomOppoDisSec!=0)
                disconnectTimeTemp = OCFastCompetitionManager.GetInstance().OCFastDefJpRoomOppoDisSec;

            // Loops until the silence lasts the full limit. UpdateSelfAliveTimer resets the
            // elapsed time, so the loop keeps running as long as signals arrive. For example, with
            // a limit of 180, 20 silent seconds set the disconnect flags, but only 180 silent
            // seconds leave the loop.
            while (disconnectTimeTemp - NetworkUtility.GetTimeSpanSecond(m_emitSelfAliveTimer) > 0)
            {
                // Runs again on every frame past 16 seconds, reasserting the flags and the
                // display.
                if (NetworkUtility.GetTimeSpanSecond(m_emitSelfAliveTimer) > OFFLINE_TIME)
                {
                    IsSelfDisconnect = true;
                    IsDispOpponentDisconnect = false;
                    m_roomUI.SetPlayerAliveCheckDisp(true);
                }

                yield return null;
            }

            // Started on the room UI rather than on BattleCoroutine, so StopAlive does not cancel
            // the exit wait.
            m_roomUI.StartCoroutine(SelfDisconnectExitCoroutine());

        }

        /// <summary>
        /// The ack payload is ignored, and any ack counts as proof that the local player is alive.
        /// </summary>
        private void OnAckCallback(Dictionary<string, object> data)
        {
            UpdateSelfAliveTimer();
        }

        /// <summary>
        /// Marks the local player alive, restarts the silence count and hides the player disconnect
        /// display.
        /// </summary>
        private void UpdateSelfAliveTimer()
        {
            m_emitSelfAliveTimer = TimeUtil.GetAbsoluteTime().Ticks;
            IsSelfDisconnect = false;                                           // 明示的にaliveを返してくれたら、false
            m_roomUI.SetPlayerAliveCheckDisp(false);
            LocalLog.AddGungnirLog("UpdateSelfAliveTimer ");;
        }

        private void RoomStopAliveCheck()
        {
            RealTimeNetworkAgent networkAgent = ToolboxGame.RealTimeNetworkAgent;
            networkAgent.OnAck -= OnAckCallback;
            networkAgent.PlayerNetworkStatus.OnAlive -= UpdateSelfAliveTimer;                                                                                      // 自分が生きていた

            // 相手のOnRecive 破棄
            networkAgent.OpponentNetworkStatus.OnAlive -= OpponentAliveCallback;
            networkAgent.OpponentNetworkStatus.OnDisconnect -= OpponentDisconnectCallback;
            networkAgent.OpponentNetworkStatus.OnOffLine -= OpponentDisconnectCallback;          // 回線切断
            networkAgent.OpponentNetworkStatus.OnTimeOut -= OpponentTimeOutCallback;
        }

        /// <summary>
        /// Lets other code set the opponent display flag directly, outside the network callbacks.
        /// </summary>
        public void SetDispOpponentDisconnect(bool isEnabled)
        {
            IsDispOpponentDisconnect = isEnabled;
        }

    }
}
