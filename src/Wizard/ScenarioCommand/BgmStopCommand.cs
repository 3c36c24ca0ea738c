/*
 * Stops the BGM through the global sound manager. The fade-out time defaults to
 * scenario.BgmStop_FadeOutTime unless the command gives its own. The stop call is wrapped in a
 * delegate and handed to scenario.Exec with the delay and cancel flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    public class BgmStopCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            float fadeOutTime = scenario.BgmStop_FadeOutTime;
            float delay = 0;
            bool isCancelOnChangeState = false;

            // Entries come in key/value pairs. Keys not listed in the switch are skipped, and a
            // later duplicate wins.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.BGM_STOP_KEY key = (ScenarioFormat.BGM_STOP_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.BGM_STOP_KEY.フェードアウト時間:
                        fadeOutTime = float.Parse(value);
                        break;
                    case ScenarioFormat.BGM_STOP_KEY.実行遅延時間:
                        delay = float.Parse(value);
                        break;
                    case ScenarioFormat.BGM_STOP_KEY.実行遅延遷移時キャンセル:
                        // 0 sets the flag, and any other integer clears it.
                        isCancelOnChangeState = (int.Parse(value) == 0);
                        break;
                }
            }

            Timer.OnEndDelegate fun = delegate ()
            {
                // fadeOutTime is fixed once parsing ends, so the captured value is the default or
                // the override parsed above.
                GameMgr.GetIns().GetSoundMgr().StopBGM(null, fadeOutTime);
            };

            scenario.Exec(delay, fun, isCancelOnChangeState);
        }
    }
}
