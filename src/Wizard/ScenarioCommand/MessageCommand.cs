/*
 * Shows one message line immediately. The 内容 value is a key into scenario.IndividualTextList, and
 * the speaker name comes from scenario.NameTextList via the MessageList entry. A display text and
 * a log text are written to scenario.MessageWindowData and scenario.LogData. When the message has
 * a character, every character in that character's group gets its layer reset: the speaker gets 手前
 * and the rest ショートカット.
 */
using System.Collections.Generic;
using Wizard.ScenarioData;

namespace Wizard.ScenarioCommand
{
    public class MessageCommand : CommandBase
    {
        public override void Exec(Scenario scenario, ScenarioUI scenarioUI, List<string> dataList)
        {
            string id = null;
            string text = null;
            // Defaults to scenario.MessageSpeed, and a スピード entry overrides it.
            int speed = scenario.MessageSpeed;

            for (int i = 0; i < dataList.Count; i += 2)
            {
                ScenarioFormat.MESSAGE_KEY key = (ScenarioFormat.MESSAGE_KEY)int.Parse(dataList[i]);
                string value = dataList[i + 1];

                switch (key)
                {
                    case ScenarioFormat.MESSAGE_KEY.ID:
                        id = value;
                        break;

                    case ScenarioFormat.MESSAGE_KEY.内容:
                        text = value;
                        break;

                    case ScenarioFormat.MESSAGE_KEY.スピード:
                        speed = int.Parse(value);
                        break;
                }
            }

            // Without 内容 the command does nothing, not even the MessageList lookup.
            if (text == null)
            {
                return;
            }

            // This needs the ID entry. The lookup happens here, not in a delegate, because this
            // command is not scheduled through scenario.Exec.
            MessageData messageData = scenario.MessageList[id];

            string nameID = messageData.Name;
            string name = null;
            scenario.NameTextList.TryGetValue(nameID, out name);

            string message = null;
            scenario.IndividualTextList.TryGetValue(text, out message);

            // ログと非ログ用をつくる
            string messageForLog = RubyText.RemoveRubyTag(message);
            // The log copy has RemoveRubyTag applied before the dot-tag conversion, so tags
            // produced by the conversion are not removed from it.
            message = RubyText.ReplaceDotTagToRubyTag(message);
            messageForLog = RubyText.ReplaceDotTagToRubyTag(messageForLog);

            scenario.MessageWindowData.SetName(name);
            scenario.MessageWindowData.SetMessage(message, speed);

            scenario.LogData.SetName(name);
            // The log receives the 内容 key together with the log text, not the display text.
            scenario.LogData.SetMessage(text, messageForLog);

            // 同じグループのキャラはショートカット表示
            string currentCharaID = messageData.CharaId;
            
            // A CharaId of "-" skips the group layering.
            if (currentCharaID != "-")
            {
                Dictionary<string, CharaData> currentCharaList = scenario.CharaList;
                // The speaker's id must be in CharaList, or this indexer throws
                // KeyNotFoundException.
                string currentCharaGroupID = currentCharaList[currentCharaID].Group;
                
                foreach (string key in currentCharaList.Keys)
                {
                    CharaData chara = currentCharaList[key];
                    if(chara.Group == currentCharaGroupID)
                    {
                        // Example: A and B in group g1, C in g2, speaker A: A gets 手前, B gets
                        // ショートカット, and C keeps its layer.
                        chara.SetLayer(key == currentCharaID ? ScenarioFormat.CHARA_LAYER.手前 : ScenarioFormat.CHARA_LAYER.ショートカット);
                    }
                }
            }
        }
    }
}
