/*
 * Sets the environment sound volume through scenario.SetEnvSoundVolume, from a delegate that
 * scenario.Exec receives with the parsed delay and cancel flag. Unlike the fade times of the other
 * sound commands, the volume has no default.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.ScenarioCommand
{
    public class EnvSoundVolumeCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            float? volume = null;
            float delay = 0;
            bool isCancelOnChangeState = false;

            // Pairs of key index and value, with later duplicates overriding earlier ones.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.ENVSOUND_VOLUME_KEY key = (ScenarioFormat.ENVSOUND_VOLUME_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.ENVSOUND_VOLUME_KEY.音量:
                        volume = float.Parse(value);
                        break;
                    case ScenarioFormat.ENVSOUND_VOLUME_KEY.実行遅延時間:
                        delay = float.Parse(value);
                        break;
                    case ScenarioFormat.ENVSOUND_VOLUME_KEY.実行遅延遷移時キャンセル:
                        // 0 sets the cancel flag.
                        isCancelOnChangeState = (int.Parse(value) == 0);
                        break;
                }
            }

            Timer.OnEndDelegate fun = delegate ()
            {
                // An absent 音量 entry leaves volume null, so .Value throws
                // InvalidOperationException when the delegate runs.
                scenario.SetEnvSoundVolume(volume.Value);
            };

            scenario.Exec(delay, fun, isCancelOnChangeState);
        }
    }
}
