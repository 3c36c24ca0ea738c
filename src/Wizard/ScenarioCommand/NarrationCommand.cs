/*
 * Runs a narration command. It reads key/value pairs to find a text key, an optional voice ID and
 * a message speed. It looks the text up in the scenario's individual text table and builds a
 * display version and a log version of it. It then passes both to the message window and the log.
 * When a voice is given, the voice starts at once, and the log entry gets a callback that replays
 * the voice.
 */
using System.Collections.Generic;

namespace Wizard.ScenarioCommand
{
    //===============================
    /// <summary>
    /// ナレーション
    /// </summary>
    public class NarrationCommand : CommandBase
    {
        /// <summary>実行</summary>
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            string content = null;
            string voiceId = null;
            // The scenario's message speed is used unless the command supplies its own speed.
            int speed = scenario.MessageSpeed;

            // dataList alternates key, value, key, value; an odd count makes dataList[i + 1] go
            // past the end of the list.
            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.NarrationKey key = (ScenarioFormat.NarrationKey)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.NarrationKey.内容:
                        content = value;
                        break;
                    case ScenarioFormat.NarrationKey.ボイス:
                        voiceId = value;
                        break;
                    case ScenarioFormat.NarrationKey.スピード:
                        speed = int.Parse(value);
                        break;
                }
            }

            string text = null;
            // If no entry matches the key, text stays null.
            scenario.IndividualTextList.TryGetValue(content, out text);

            // The log version drops ruby tags from the raw text. Dot tags are then turned into
            // ruby in both versions, so the log keeps dot emphasis but not the original ruby.
            string logText = RubyText.RemoveRubyTag(text);
            text = RubyText.ReplaceDotTagToRubyTag(text);
            logText = RubyText.ReplaceDotTagToRubyTag(logText);

            bool hasVoice = voiceId != null;
            System.Action playLogVoiceCallback = null;
            if (hasVoice)
            {
                // The voice starts as soon as the command executes; there is no delay option.
                scenario.PlayVoice(voiceId);

                // The replay stops both the scene voice and any log voice first, so two voices do
                // not overlap.
                playLogVoiceCallback = () =>
                {
                    scenario.StopVoice();
                    scenario.StopLogVoice();
                    scenario.PlayLogVoice(voiceId);
                };
            }

            //メッセージボックスにコマンド設定
            scenario.MessageWindowData.SetNarration(text, speed, hasVoice);
            // The log receives the text key as well as the processed text.
            scenario.LogData.SetNarration(content, logText, playLogVoiceCallback);
        }
    }
}
