/*
 * Sets how the scenario moves on to its next step. With a condition key it switches to
 * tap-after-message or movie-finished mode. Without one it switches to time-elapsed mode and
 * starts a timer. When the timer ends, the scenario either waits for the next scenario or executes
 * its next command.
 */
using System.Collections.Generic;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    //===============================
    /// <summary>
    /// 遷移条件　設定
    /// </summary>
    public class TransConditionCommand : CommandBase
    {
        /// <summary>実行</summary>
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            ScenarioFormat.TRANS_CONDITION? type = null;
            float? time = null;
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.TRANS_CONDITION_KEY key = (ScenarioFormat.TRANS_CONDITION_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.TRANS_CONDITION_KEY.条件:
                        type = (ScenarioFormat.TRANS_CONDITION)int.Parse(value);
                        break;
                    case ScenarioFormat.TRANS_CONDITION_KEY.条件_時間:
                        time = float.Parse(value);
                        break;
                }
            }

            // When a condition is given, no timer is started, and condition values other than the
            // two handled cases leave TransCondition unchanged.
            if (type != null)
            {
                switch (type)
                {
                    case ScenarioFormat.TRANS_CONDITION.メッセージ終了後にタップされたら:
                        scenario.TransCondition = Scenario.TransitionCondition.Tapped;
                        break;
                    case ScenarioFormat.TRANS_CONDITION.動画再生が終了したら:
                        scenario.TransCondition = Scenario.TransitionCondition.MovieFinished;
                        break;
                }
            }
            else
            {
                scenario.TransCondition = Scenario.TransitionCondition.TimeElapsed;//経過時間で遷移

                Timer.OnEndDelegate callback = () =>
                {
                    // When the timer ends, the scenario waits for the next scenario if every
                    // command has already run; otherwise it executes the next command.
                    scenario.SetState(scenario.IsExecutedAllCommand
                        ? Scenario.STATE.Waiting_For_Next_Scnenario
                        : Scenario.STATE.Exec_Next_Command
                    );
                };
                // Without a condition, the time key is required, because (float)time is read from
                // a nullable. No cancel flag is passed here.
                scenario.Exec((float)time, callback);
            }
        }
    }
}
