/*
 * Runs a voice command. It reads the voice ID, delay and cancel-on-transition flag from key/value
 * pairs. The log replay callback is registered at once, while the voice itself plays later through
 * scenario.Exec. Because of this, the log can replay the voice even if a transition cancels the
 * delayed playback.
 */
using System.Collections.Generic;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    //===============================
    /// <summary>
    /// ボイス再生　通知
    /// </summary>
    public class VoiceCommand : CommandBase
    {
        /// <summary>実行</summary>
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            string id = null;
            float delayTime = 0;
            bool hasCancelOnTrans = false;
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.VOICE_KEY key = (ScenarioFormat.VOICE_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.VOICE_KEY.ID:
                        id = value;
                        break;
                    case ScenarioFormat.VOICE_KEY.実行遅延時間:
                        delayTime = float.Parse(value);
                        break;
                    case ScenarioFormat.VOICE_KEY.実行遅延遷移時キャンセル:
                        hasCancelOnTrans = int.Parse(value) == 0;
                        // A value of 0 enables cancellation on transition; any other integer
                        // disables it.
                        break;
                }
            }

            //ログ画面で再生できるように登録
            scenario.LogData.SetVoicePlayButtonClickCallback(() =>
            {
                // Stopping both the scene voice and the log voice before replaying keeps two
                // voices from overlapping.
                scenario.StopVoice();
                scenario.StopLogVoice();
                scenario.PlayLogVoice(id);
            });

            //再生
            Timer.OnEndDelegate callback = () =>
            {
                scenario.PlayVoice(id);
            };
            // Only playback is delayed; the log callback above is set up without a delay.
            scenario.Exec(delayTime, callback, hasCancelOnTrans);
        }
    }
}
