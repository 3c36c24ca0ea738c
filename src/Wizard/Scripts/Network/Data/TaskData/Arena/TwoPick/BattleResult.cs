/*
 * Parses a TwoPick battle result from JSON: win_count, plus a result_list of integers turned into
 * booleans in the same order.
 */
namespace Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick
{
    using LitJson;
    using System.Collections.Generic;

    public class BattleResult
    {
        public int winCount;
        public List<bool> resultList = new List<bool>();

        public BattleResult()
        {
        }

        public BattleResult(JsonData data)
        {
            JsonData data2 = data["result_list"];
            this.resultList = new List<bool>();
            for (int i = 0; i < data2.Count; i++)
            {
                // Only 1 maps to true and any other integer becomes false, so [1,0,2] yields true,
                // false, false.
                bool item = data2[i].ToInt() == 1;
                this.resultList.Add(item);
            }
            this.winCount = data["win_count"].ToInt();
        }
    }
}
