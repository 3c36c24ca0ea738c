/*
 * Runs a sound-effect play command. It reads the effect ID, start position, fade-in time, delay
 * and cancel-on-transition flag from key/value pairs. It then schedules playback through
 * scenario.Exec so the sound starts after the delay. Start position and fade-in default to 0 when
 * their keys are absent.
 */
using System.Collections.Generic;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    //===============================
    /// <summary>
    /// サウンド　再生
    /// </summary>
    public class SePlayCommand : CommandBase
    {
        /// <summary>実行</summary>
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            string id = null;
            float startPos = 0;
            float fadeInTime = 0;
            float delayTime = 0;
            bool hasCancelOnTrans = false;
            // Keys and values alternate in dataList.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.SE_PLAY_KEY key = (ScenarioFormat.SE_PLAY_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.SE_PLAY_KEY.ID:
                        id = value;
                        break;
                    case ScenarioFormat.SE_PLAY_KEY.開始位置:
                        startPos = float.Parse(value);
                        break;
                    case ScenarioFormat.SE_PLAY_KEY.フェードイン時間:
                        fadeInTime = float.Parse(value);
                        break;
                    case ScenarioFormat.SE_PLAY_KEY.実行遅延時間:
                        delayTime = float.Parse(value);
                        break;
                    case ScenarioFormat.SE_PLAY_KEY.実行遅延遷移時キャンセル:
                        // A value of 0 enables cancellation on transition; any other integer
                        // disables it.
                        hasCancelOnTrans = int.Parse(value) == 0;
                        break;
                }
            }

            Timer.OnEndDelegate callback = () =>
            {
                // The start position is read in seconds and passed in milliseconds: 1.5 becomes
                // 1500. The cast truncates, so 0.0015 becomes 1.
                GameMgr.GetIns().GetSoundMgr().PlaySeByStr(id, fadeInTime, (long)(startPos * 1000));
            };

            // With a delay of 0 the callback is still handed to scenario.Exec rather than run
            // directly.
            scenario.Exec(delayTime, callback, hasCancelOnTrans);
        }
    }
}
