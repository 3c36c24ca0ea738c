/*
 * Runs a tag jump command. It reads a tag ID from key/value pairs and jumps the scenario to that
 * tag immediately, with no delay or cancel options.
 */
using System.Collections.Generic;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    //===============================
    /// <summary>
    /// タグ　ジャンプ
    /// </summary>
    public class TagJumpCommand : CommandBase
    {
        /// <summary>実行</summary>
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            string id = null;
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.TagJumpKey key = (ScenarioFormat.TagJumpKey)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.TagJumpKey.ID:
                        id = value;
                        break;
                }
            }

            // If no ID key was present, null is passed as the tag.
            scenario.JumpToTag(id);
        }
    }
}
