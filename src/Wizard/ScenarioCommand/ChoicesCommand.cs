/*
 * Adds one choice to scenarioUI.ChoicesManager straight away, with no delay or scenario.Exec
 * scheduling. The テキスト value is a key into scenario.IndividualTextList. The stored callback jumps
 * to the タグ value and then sets the scenario state to EXEC.
 */
using System.Collections.Generic;

namespace Wizard.ScenarioCommand
{
    public class ChoicesCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            string id = null;
            string tagId = null;
            // Key/value pairs. A repeated テキスト or タグ keeps only the last value.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.ChoicesKey key = (ScenarioFormat.ChoicesKey)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.ChoicesKey.テキスト:
                        id = value;
                        break;

                    case ScenarioFormat.ChoicesKey.タグ:
                        tagId = value;
                        break;
                }
            }

            string text = null;
            scenario.IndividualTextList.TryGetValue(id, out text);
            // Dot tags in the looked-up text are converted to ruby tags before the text is stored
            // in the choice data.
            text = RubyText.ReplaceDotTagToRubyTag(text);

            ScenarioChoiceData data = new ScenarioChoiceData(id, text, delegate ()
            {
                // The jump to tagId happens before the state becomes EXEC. tagId stays null if the
                // command had no タグ entry.
                scenario.JumpToTag(tagId);
                scenario.SetState(Scenario.STATE.EXEC);
            });

            scenarioUI.ChoicesManager.AddChoiceData(data);
        }
    }
}
