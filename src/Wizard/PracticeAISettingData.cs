/*
 * Holds one practice AI configuration row, parsed once from seven string columns into integers
 * that only the constructor can set. The data set uses class and difficulty together as the row's
 * key.
 */
namespace Wizard
{
    public class PracticeAISettingData
    {
        public int ClassId
        {
            get;
            private set;
        }

        public int Difficulty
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

        public int MaxLife
        {
            get;
            private set;
        }

        public PracticeAISettingData(string[] columns)
        {
            // Columns are consumed strictly in order through the incrementing index: class,
            // difficulty, deck, style, emote, logic level, max life. Fewer than seven columns
            // throw IndexOutOfRangeException, and any extra columns are ignored.
            int dataId = 0;
            ClassId = AIScriptParser.ParseInt(columns[dataId++]);
            Difficulty = AIScriptParser.ParseInt(columns[dataId++]);
            DeckId = AIScriptParser.ParseInt(columns[dataId++]);
            StyleId = AIScriptParser.ParseInt(columns[dataId++]);
            EmoteId = AIScriptParser.ParseInt(columns[dataId++]);
            LogicLevel = AIScriptParser.ParseInt(columns[dataId++]);
            MaxLife = AIScriptParser.ParseInt(columns[dataId++]);
        }
    }
}
