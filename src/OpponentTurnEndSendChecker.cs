/*
 * Interval checker that raises OnOpponentTurnEndSend and stops itself once 95 seconds have passed
 * since the base startTick. This lets the opponent's turn end be handled locally. Ticks that come
 * while the disconnect checker reports a disconnect are skipped without firing.
 */
using System;
using Cute;
using UniRx;
using UnityEngine;

public class OpponentTurnEndSendChecker : NetworkBattleIntervalCheckerBase
{
    NetworkBattleManagerBase networkBattleManager;

    /// <summary>
    /// This is a time in seconds, compared against the value from
    /// NetworkUtility.GetTimeSpanSecond(startTick).
    /// </summary>
    const float TURN_END_OPPONENT_INTERVAL = 95;

    public event Action OnOpponentTurnEndSend;

    //  自身のターンが終了したかをチェック
    //  相手のターン終了処理を実施タイミング決め用
    public OpponentTurnEndSendChecker(NetworkBattleManagerBase manager)
    {
        networkBattleManager = manager;
    }

    //  相手のターン終了処理を実施
    protected override void IntervalCheck()
    {
        base.IntervalCheck();

        //  切断判定中だったら処理をスキップ
        if (networkBattleManager.disconnectToLoseChecker.IsDisconnect())
        {
            return;
        }

        //  95秒以上対戦相手から応答がなかったら
        //  相手のターン終了処理を実施
        if (NetworkUtility.GetTimeSpanSecond(startTick) >= TURN_END_OPPONENT_INTERVAL)
        {
            OnOpponentTurnEndSend.Call();
            // Stopping right after firing keeps the event from being raised again on later ticks.
            StopChecker();
        }
    }
}
