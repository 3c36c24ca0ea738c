/*
 * Holds one scenario branch option: a text id, the display text and the callback for when it is
 * chosen, all set only through the constructor.
 */
using System;

namespace Wizard {
    /// <summary>
    /// シナリオ分岐の選択肢が持つべきデータを定義したクラス
    /// </summary>
    public class ScenarioChoiceData
    {
        public string TextId { get; private set; }
        public string Text { get; private set;}
        public Action ChooseCallback { get; private set;}

        public ScenarioChoiceData(string textId, string text, Action chooseCallback)
        {
            TextId = textId;
            Text = text;
            ChooseCallback = chooseCallback;
        }
    }
}
