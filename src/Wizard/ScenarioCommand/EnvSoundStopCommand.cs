/*
 * Stops an environment sound by ID through the global sound manager. The fade-out is
 * scenario.EnvSoundStop_FadeOutTime unless the command overrides it. The stop call runs from a
 * delegate passed to scenario.Exec with the parsed delay and cancel flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    public class EnvSoundStopCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            string id = null;
            float fadeOutTime = scenario.EnvSoundStop_FadeOutTime;
            float delay = 0;
            bool isCancelOnChangeState = false;

            // Key/value pairs. A key not named in the switch has no effect, and the last duplicate
            // wins.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.ENVSOUND_STOP_KEY key = (ScenarioFormat.ENVSOUND_STOP_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.ENVSOUND_STOP_KEY.ID:
                        id = value;
                        break;

                    case ScenarioFormat.ENVSOUND_STOP_KEY.フェードアウト時間:
                        fadeOutTime = float.Parse(value);
                        break;

                    case ScenarioFormat.ENVSOUND_STOP_KEY.実行遅延時間:
                        delay = float.Parse(value);
                        break;
                    case ScenarioFormat.ENVSOUND_STOP_KEY.実行遅延遷移時キャンセル:
                        // 0 means cancel, and any other integer means no cancel.
                        isCancelOnChangeState = (int.Parse(value) == 0);
                        break;
                }
            }

            Timer.OnEndDelegate fun = delegate ()
            {
                // The id lookup in EnvSoundList happens only when the delegate runs, so an unknown
                // ID is not detected during parsing.
                GameMgr.GetIns().GetSoundMgr().StopEnvSound(scenario.EnvSoundList[id], fadeOutTime);
            };

            scenario.Exec(delay, fun, isCancelOnChangeState);
        }
    }
}
