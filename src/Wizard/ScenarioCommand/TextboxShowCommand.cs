/*
 * Runs a message-window show or hide command. It reads the show flag, delay and
 * cancel-on-transition flag from key/value pairs. It then schedules a change that only alters
 * whether the window is visible.
 */
using System.Collections.Generic;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    //===============================
    /// <summary>
    /// テキストボックス　表示
    /// </summary>
    public class TextboxShowCommand : CommandBase
    {
        /// <summary>実行</summary>
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            ScenarioFormat.SHOW? show = null;
            float delayTime = 0;
            bool hasCancelOnTrans = false;
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.TEXTBOX_SHOW_KEY key = (ScenarioFormat.TEXTBOX_SHOW_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.TEXTBOX_SHOW_KEY.表示:
                        show = (ScenarioFormat.SHOW)int.Parse(value);
                        break;
                    case ScenarioFormat.TEXTBOX_SHOW_KEY.実行遅延時間:
                        delayTime = float.Parse(value);
                        break;
                    case ScenarioFormat.TEXTBOX_SHOW_KEY.実行遅延遷移時キャンセル:
                        // A value of 0 enables cancellation on transition; any other integer
                        // disables it.
                        hasCancelOnTrans = int.Parse(value) == 0;
                        break;
                }
            }

            // The show key is required: show.Value is read when the callback runs, and an absent
            // key leaves show null.
            Timer.OnEndDelegate callback = () =>
            {
                //見た目だけ変更
                scenarioUI.SetActiveMessageWindow(show.Value == ScenarioFormat.SHOW.ON);
            };

            scenario.Exec(delayTime, callback, hasCancelOnTrans);
        }
    }
}
