/*
 * Runs a sound-effect stop command. It reads the effect ID, fade-out time, delay and
 * cancel-on-transition flag from key/value pairs. It then schedules the stop through
 * scenario.Exec. When the command gives no fade-out time, the scenario's default is used.
 */
using System.Collections.Generic;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    //===============================
    /// <summary>
    /// サウンド　再生停止
    /// </summary>
    public class SeStopCommand : CommandBase
    {
        /// <summary>実行</summary>
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            string id = null;
            // The scenario's default fade-out applies unless a fade-out key overrides it.
            float fadeOutTime = scenario.SeStop_FadeOutTime;
            float delayTime = 0;
            bool hasCancelOnTrans = false;
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.SE_STOP_KEY key = (ScenarioFormat.SE_STOP_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.SE_STOP_KEY.ID:
                        id = value;
                        break;
                    case ScenarioFormat.SE_STOP_KEY.フェードアウト時間:
                        fadeOutTime = float.Parse(value);
                        break;
                    case ScenarioFormat.SE_STOP_KEY.実行遅延時間:
                        delayTime = float.Parse(value);
                        break;
                    case ScenarioFormat.SE_STOP_KEY.実行遅延遷移時キャンセル:
                        // A value of 0 enables cancellation on transition; any other integer
                        // disables it.
                        hasCancelOnTrans = int.Parse(value) == 0;
                        break;
                }
            }

            Timer.OnEndDelegate callback = () =>
            {
                // If no ID key was given, id is null when passed to StopSe.
                GameMgr.GetIns().GetSoundMgr().StopSe(id, fadeOutTime);
            };

            scenario.Exec(delayTime, callback, hasCancelOnTrans);
        }
    }
}
