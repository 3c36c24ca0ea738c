/*
 * Raises an event once 30 seconds have passed since startTick. Each interval check compares the
 * elapsed seconds with that limit and, when it is reached, calls the OnIntervalTime listeners,
 * resets the timer and stops the checker. The null subclass overrides start, stop, finish and the
 * check with empty bodies, so it never times or fires.
 */
using System;
using UnityEngine;

namespace Wizard
{
    public class ReceiveTurnEndToJudgeResult : NetworkBattleIntervalCheckerBase
    {
        private const float INTERVAL = 30f;

        public event Action OnIntervalTime;

        protected override void IntervalCheck()
        {
            base.IntervalCheck();
            // Exactly 30 seconds already counts as reached because the test uses >=.
            if (NetworkUtility.GetTimeSpanSecond(startTick) >= INTERVAL)
            {
                if (OnIntervalTime != null) OnIntervalTime();
                InitTimer();
                StopChecker();
            }
        }
    }

    public class NullReceiveTurnEndToJudgeResult : ReceiveTurnEndToJudgeResult
    {
        public override void StopChecker()
        {
        }

        protected override void IntervalCheck()
        {
        }

        public override void FinishChecker()
        {
        }

        public override void StartChecker(string log = "")
        {
        }
    }
}
