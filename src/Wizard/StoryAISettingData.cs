/*
 * Holds one story AI row parsed from six string columns into properties set only by the
 * constructor, keyed by enemy AI id.
 */
using UnityEngine;

namespace Wizard
{
    public class StoryAISettingData
    {
        public int EnemyAiId
        {
            get;
            private set;
        }

        public int DeckId
        {
            get;
            private set;
        }

        public int StyleId
        {
            get;
            private set;
        }

        public int EmoteId
        {
            get;
            private set;
        }

        public int LogicLevel
        {
            get;
            private set;
        }

        public bool UseInnerEmote
        {
            get;
            private set;
        }

        public StoryAISettingData(string[] columns)
        {
            // The order matters: id, deck, style, emote, logic level, then the inner-emote flag.
            // Fewer than six columns throw IndexOutOfRangeException.
            int dataId = 0;
            EnemyAiId = AIScriptParser.ParseInt(columns[dataId++]);
            DeckId = AIScriptParser.ParseInt(columns[dataId++]);
            StyleId = AIScriptParser.ParseInt(columns[dataId++]);
            EmoteId = AIScriptParser.ParseInt(columns[dataId++]);
            LogicLevel = AIScriptParser.ParseInt(columns[dataId++]);
            // Any value above zero enables inner emotes, so "1" gives true while 0 or a negative
            // value gives false.
            UseInnerEmote = AIScriptParser.ParseInt(columns[dataId++]) > 0;
        }
    }
}
