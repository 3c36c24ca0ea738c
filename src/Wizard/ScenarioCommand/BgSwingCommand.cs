/*
 * Starts a swing animation on the scenario background. It reads alternating key/value strings from
 * dataList and copies the times, cycle time and X/Y vector from a preset in
 * scenario.SwingBgDataList. The StartSwing call is wrapped in a delegate that scenario.Exec
 * receives together with the parsed delay and cancel flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    public class BgSwingCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            int? times = null;
            float? cycleTime = null;
            float? vectorX = null;
            float? vectorY = null;
            float delay = 0;
            bool isCancelOnChangeState = false;

            // dataList holds pairs: an enum integer at each even index, with its value right after
            // it. An odd count makes dataList[i + 1] go out of range, and a repeated key
            // overwrites the earlier one.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.SWING_BG_KEY key = (ScenarioFormat.SWING_BG_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.SWING_BG_KEY.ID:
                        // The preset is looked up here, during parsing, not later when the
                        // delegate runs.
                        SwingBgData data = scenario.SwingBgDataList[value];
                        times = data.Times;
                        cycleTime = data.CycleTime;
                        vectorX = data.VectorX;
                        vectorY = data.VectorY;
                        break;

                    case ScenarioFormat.SWING_BG_KEY.実行遅延時間:
                        delay = float.Parse(value);
                        break;
                    case ScenarioFormat.SWING_BG_KEY.実行遅延遷移時キャンセル:
                        // A value of 0 sets the flag, and any other integer leaves it false.
                        isCancelOnChangeState = (int.Parse(value) == 0);
                        break;
                }
            }

            Timer.OnEndDelegate fun = delegate ()
            {
                // An ID entry is required. Without one the nullables stay null, and .Value throws
                // InvalidOperationException when the delegate runs.
                scenarioUI.Background.StartSwing(times.Value, cycleTime.Value, vectorX.Value, vectorY.Value);
            };

            scenario.Exec(delay, fun, isCancelOnChangeState);
        }
    }
}
