/*
 * Triggers a scene change through scenarioUI.ChangeNextScene with Se.TYPE.NONE and
 * UIManager.ViewScene.None. Only the shared delay and cancel flag are parsed, and the call reaches
 * scenario.Exec inside a delegate.
 */
using System.Collections.Generic;
using Wizard.ScenarioData;
using UnityEngine;

namespace Wizard.ScenarioCommand
{
    public class ForcedTerminationCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            float delay = 0;
            bool isCancelOnChangeState = false;

            // Key/value pairs. Keys not named below are skipped.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.FORCED_TERMINATION_KEY key = (ScenarioFormat.FORCED_TERMINATION_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.FORCED_TERMINATION_KEY.実行遅延時間:
                        delay = float.Parse(value);
                        break;
                    case ScenarioFormat.FORCED_TERMINATION_KEY.実行遅延遷移時キャンセル:
                        // As elsewhere, 0 sets the flag.
                        isCancelOnChangeState = (int.Parse(value) == 0);
                        break;
                }
            }

            Timer.OnEndDelegate fun = delegate ()
            {
                scenarioUI.ChangeNextScene(Se.TYPE.NONE, UIManager.ViewScene.None); 
            };

            scenario.Exec(delay, fun, isCancelOnChangeState);
        }
    }
}
