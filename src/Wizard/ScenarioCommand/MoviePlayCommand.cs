/*
 * Plays a movie with subtitles, chosen by ID from scenario.MovieSubtitlesList, and registers
 * scenario.OnEndPlayMovie as the end callback. Downloads are asked to stop as soon as Exec is
 * called. Playback itself is deferred in a delegate passed to scenario.Exec with the delay and
 * cancel flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.ScenarioData;

using static Cute.Toolbox;

namespace Wizard.ScenarioCommand
{
    public class MoviePlayCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            // 音の処理が重い可能性を考え、動画再生前にストップ
            ResourcesManager.RequestDownloadStopForMovie();

            string id = null;

            float delay = 0;
            bool isCancelOnChangeState = false;

            // The download stop above is requested before parsing, so it happens whatever delay
            // the command gives.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.MOVIE_PLAY_KEY key = (ScenarioFormat.MOVIE_PLAY_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.MOVIE_PLAY_KEY.ID:
                        id = value;
                        break;

                    case ScenarioFormat.MOVIE_PLAY_KEY.実行遅延時間:
                        delay = float.Parse(value);
                        break;
                    case ScenarioFormat.MOVIE_PLAY_KEY.実行遅延遷移時キャンセル:
                        isCancelOnChangeState = (int.Parse(value) == 0);
                        // 0 sets the flag.
                        break;
                }
            }

            Timer.OnEndDelegate fun = delegate ()
            {
                // The end callback is registered before PlayWithSubtitles starts playback. The
                // MovieSubtitlesList lookup by id happens only when the delegate runs.
                MovieManager.SetCallbackEnd(scenario.OnEndPlayMovie);
                MovieManager.PlayWithSubtitles(scenario.MovieSubtitlesList[id]);

                // 続きを見る動画はもう再生しづらいのでNeverへ
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
            };

            scenario.Exec(delay, fun, isCancelOnChangeState);
        }
    }
}
