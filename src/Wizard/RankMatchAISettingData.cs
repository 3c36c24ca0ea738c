/*
 * Holds one rank-match AI row parsed from four string columns into integers, with the enemy AI id
 * first as the lookup key.
 */
namespace Wizard
{
    public class RankMatchAISettingData
    {
        public int EnemyAiId
        {
            get;
            private set;
        }

        public int ClassId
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

        public RankMatchAISettingData(string[] columns)
        {
            // Columns are read in order through the incrementing index. Fewer than four columns
            // throw IndexOutOfRangeException, and extra columns are ignored.
            int dataId = 0;
            EnemyAiId = AIScriptParser.ParseInt(columns[dataId++]);
            ClassId = AIScriptParser.ParseInt(columns[dataId++]);
            DeckId = AIScriptParser.ParseInt(columns[dataId++]);
            StyleId = AIScriptParser.ParseInt(columns[dataId++]);
        }
    }
}
