/*
 * Starts the ending through scenarioUI.PlayEnding. The command parses only the shared delay and
 * cancel flag, and the call is wrapped in a delegate that scenario.Exec receives.
 */
using System.Collections.Generic;
using Wizard.ScenarioData;
using UnityEngine;

namespace Wizard.ScenarioCommand
{
    public class EndingPlayCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            float delay = 0;
            bool isCancelOnChangeState = false;

            // Pairs of key index and value. Unrecognised keys are skipped, and a later duplicate
            // replaces an earlier one.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.ENDING_PLAY_KEY key = (ScenarioFormat.ENDING_PLAY_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.ENDING_PLAY_KEY.実行遅延時間:
                        delay = float.Parse(value);
                        break;
                    case ScenarioFormat.ENDING_PLAY_KEY.実行遅延遷移時キャンセル:
                        // 0 enables the flag, and any other integer leaves it off.
                        isCancelOnChangeState = (int.Parse(value) == 0);
                        break;
                }
            }

            Timer.OnEndDelegate fun = delegate ()
            {
                scenarioUI.PlayEnding();
            };

            scenario.Exec(delay, fun, isCancelOnChangeState);
        }
    }
}
