/*
 * Plays an environment sound, chosen by ID from scenario.EnvSoundList, through the global sound
 * manager. It takes an optional start position and a fade-in time that defaults to
 * scenario.EnvSoundPlay_FadeInTime. The play call is deferred into a delegate passed to
 * scenario.Exec along with the delay and cancel flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    public class EnvSoundPlayCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            string id = null;
            float startPos = 0;
            float fadeInTime = scenario.EnvSoundPlay_FadeInTime;
            float delay = 0;
            bool isCancelOnChangeState = false;

            // Values follow their keys in pairs. A key missing from the switch has no effect.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.ENVSOUND_PLAY_KEY key = (ScenarioFormat.ENVSOUND_PLAY_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.ENVSOUND_PLAY_KEY.ID:
                        id = value;
                        break;

                    case ScenarioFormat.ENVSOUND_PLAY_KEY.開始位置:
                        startPos = float.Parse(value);
                        break;
                    case ScenarioFormat.ENVSOUND_PLAY_KEY.フェードイン時間:
                        fadeInTime = float.Parse(value);
                        break;

                    case ScenarioFormat.ENVSOUND_PLAY_KEY.実行遅延時間:
                        delay = float.Parse(value);
                        break;
                    case ScenarioFormat.ENVSOUND_PLAY_KEY.実行遅延遷移時キャンセル:
                        // 0 sets the flag.
                        isCancelOnChangeState = (int.Parse(value) == 0);
                        break;
                }
            }

            Timer.OnEndDelegate fun = delegate ()
            {
                // The start position is multiplied by 1000 and truncated to long: 1.5 becomes
                // 1500, and 0.0004 becomes 0. The EnvSoundList lookup happens when the delegate
                // runs, not during parsing.
                GameMgr.GetIns().GetSoundMgr().PlayEnvSound(scenario.EnvSoundList[id], fadeInTime, (long)(startPos * 1000f));
            };

            scenario.Exec(delay, fun, isCancelOnChangeState);
        }
    }
}
