/*
 * Drives the turn-end timer while watching. The base controller's flow is kept, but the turn time
 * never decrements, a forced turn end is always refused, and the timer position is never updated.
 */
using UnityEngine;
using Wizard.Battle;
using Wizard.Battle.Touch;
using Wizard.Battle.View;

/// <summary>
/// 観戦用ターン終了ボタンコントローラUI表示クラス
/// </summary>
public class WatchTurnEndTimeController : TurnEndTimeController
{
    protected override bool IsTurnTimeDecrement
    {
        // The setter discards assignments, so this always reads false.
        get { return false; }
        set { }
    }

    /// <summary>
    /// TurnEndTimeController コンストラクタ
    /// </summary>
    /// <param name="battle">バトル情報</param>
    public WatchTurnEndTimeController(BattleManagerBase battleMgr, BattlePlayer battlePlayer, ITurnEndButtonUI turnEnd) :
            base(battleMgr, battlePlayer, turnEnd)
    {
    }
    
    protected override bool CompulsionTurnEnd()
    {
        return false;
    }

    protected override void UpdateTimerPosition(float timeDifference, bool isShowingAlert)
    {
    }
}
