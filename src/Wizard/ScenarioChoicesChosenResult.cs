/*
 * Result handed on once a scenario choice is made: every offered choice plus the index of the one
 * picked, both fixed after construction.
 */
using System.Collections.Generic;

namespace Wizard {
    /// <summary>
    /// シナリオ選択のチョイスが終了した時に refer される結果を定義したクラス
    /// </summary>
    public class ScenarioChoicesChosenResult
    {
        public IReadOnlyList<ScenarioChoiceData> ChoiceDataList { get; private set; }
        public int ChosenIndex{ get; private set; }

        public ScenarioChoicesChosenResult(IReadOnlyList<ScenarioChoiceData> choiceDataList, int chosenIndex)
        {
            // Copies into a new list, so later changes to the caller's list do not alter the
            // stored choices.
            ChoiceDataList = new List<ScenarioChoiceData>(choiceDataList);
            ChosenIndex = chosenIndex;
        }
    }
}
