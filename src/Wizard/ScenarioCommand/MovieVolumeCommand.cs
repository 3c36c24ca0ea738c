/*
 * Sets the movie volume through the global sound manager's SetMovieVolume, from a delegate passed
 * to scenario.Exec with the parsed delay and cancel flag. The 音量 entry has no default.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.ScenarioCommand
{
    public class MovieVolumeCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            float? volume = null;
            float delay = 0;
            bool isCancelOnChangeState = false;

            // Pairs of key index and value. Unknown keys are ignored, and the last duplicate wins.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.MOVIE_VOLUME_KEY key = (ScenarioFormat.MOVIE_VOLUME_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.MOVIE_VOLUME_KEY.音量:
                        volume = float.Parse(value);
                        break;
                    case ScenarioFormat.MOVIE_VOLUME_KEY.実行遅延時間:
                        delay = float.Parse(value);
                        break;
                    case ScenarioFormat.MOVIE_VOLUME_KEY.実行遅延遷移時キャンセル:
                        // 0 yields true.
                        isCancelOnChangeState = (int.Parse(value) == 0);
                        break;
                }
            }

            Timer.OnEndDelegate fun = delegate ()
            {
                // volume.Value throws InvalidOperationException here if 音量 was never parsed.
                GameMgr.GetIns().GetSoundMgr().SetMovieVolume(volume.Value);
            };

            scenario.Exec(delay, fun, isCancelOnChangeState);
        }
    }
}
