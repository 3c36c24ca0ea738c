/*
 * Fades out to black through scenarioUI.FadeOut_Black over the 時間 value, parsed with FADEOUT_KEY.
 * The call is wrapped in a delegate passed to scenario.Exec with the delay and cancel flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    public class FadeOutBlackCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            float? time = null;

            float delay = 0;
            bool isCancelOnChangeState = false;

            // Key/value pairs. Unlisted keys are ignored, and a repeated key keeps its last value.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.FADEOUT_KEY key = (ScenarioFormat.FADEOUT_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.FADEOUT_KEY.時間:
                        time = float.Parse(value);
                        break;
                    case ScenarioFormat.FADEOUT_KEY.実行遅延時間:
                        delay = float.Parse(value);
                        break;
                    case ScenarioFormat.FADEOUT_KEY.実行遅延遷移時キャンセル:
                        // 0 sets the flag.
                        isCancelOnChangeState = (int.Parse(value) == 0);
                        break;
                }
            }

            Timer.OnEndDelegate fun = delegate ()
            {
                // time.Value throws InvalidOperationException when the delegate runs if the
                // command had no 時間 entry.
                scenarioUI.FadeOut_Black(time.Value);
            };

            scenario.Exec(delay, fun, isCancelOnChangeState);
        }
    }
}
