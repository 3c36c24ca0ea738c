/*
 * Runs a command that switches the displayed UI type. It reads the type, delay and
 * cancel-on-transition flag from key/value pairs. It then schedules the switch through
 * scenario.Exec.
 */
using System.Collections.Generic;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    //===============================
    /// <summary>
    /// 表示UIタイプ　切り替え
    /// </summary>
    public class UiChangeCommand : CommandBase
    {
        /// <summary>実行</summary>
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            ScenarioFormat.DISP_UI_TYPE? type = null;
            float delayTime = 0;
            bool hasCancelOnTrans = false;
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.CHANGEUI_KEY key = (ScenarioFormat.CHANGEUI_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.CHANGEUI_KEY.タイプ:
                        type = (ScenarioFormat.DISP_UI_TYPE)int.Parse(value);
                        break;
                    case ScenarioFormat.CHANGEUI_KEY.実行遅延時間:
                        delayTime = float.Parse(value);
                        break;
                    case ScenarioFormat.CHANGEUI_KEY.実行遅延遷移時キャンセル:
                        // A value of 0 enables cancellation on transition; any other integer
                        // disables it.
                        hasCancelOnTrans = int.Parse(value) == 0;
                        break;
                }
            }

            Timer.OnEndDelegate callback = () =>
            {
                // The type key is required: casting a null nullable when the callback runs fails.
                scenarioUI.ChangeDispUiType((ScenarioFormat.DISP_UI_TYPE)type);
            };

            scenario.Exec(delayTime, callback, hasCancelOnTrans);
        }
    }
}
