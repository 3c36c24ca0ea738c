/*
 * Registers a tag while commands are being set up. It records the tag's ID together with the
 * command's index in the execution list, so tag jumps can find it. Executing the command does
 * nothing.
 */
using System.Collections.Generic;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    //===============================
    /// <summary>
    /// タグ　登録
    /// </summary>
    public class TagRegisterCommand : CommandBase
    {
        /// <summary>セットアップ</summary>
        public override void Setup(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList, int commandExecListIndex)
        {
            base.Setup(scenario, scenarioUI, dataList, commandExecListIndex);
            // dataList[1] is the value of the first key/value pair, so the ID must come first.
            scenario.RegisterTagData(dataList[1], commandExecListIndex);//idを登録
        }

        /// <summary>実行</summary>
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
        }
    }
}
