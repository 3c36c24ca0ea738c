/*
 * Sets the BGM volume through scenario.SetBgmVolume once scenario.Exec runs the delegate built
 * here. The volume has no default, so the command must carry a 音量 entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.ScenarioCommand
{
    public class BgmVolumeCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            float? volume = null;
            float delay = 0;
            bool isCancelOnChangeState = false;

            // Each key index is followed by its value. A key missing from the switch is ignored
            // rather than rejected.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.BGM_VOLUME_KEY key = (ScenarioFormat.BGM_VOLUME_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.BGM_VOLUME_KEY.音量:
                        volume = float.Parse(value);
                        break;
                    case ScenarioFormat.BGM_VOLUME_KEY.実行遅延時間:
                        delay = float.Parse(value);
                        break;
                    case ScenarioFormat.BGM_VOLUME_KEY.実行遅延遷移時キャンセル:
                        // Same convention as the other commands: 0 means true.
                        isCancelOnChangeState = (int.Parse(value) == 0);
                        break;
                }
            }

            Timer.OnEndDelegate fun = delegate ()
            {
                // If no 音量 entry was parsed, volume is still null and .Value throws
                // InvalidOperationException when the delegate runs.
                scenario.SetBgmVolume(volume.Value);
            };

            scenario.Exec(delay, fun, isCancelOnChangeState);
        }
    }
}
