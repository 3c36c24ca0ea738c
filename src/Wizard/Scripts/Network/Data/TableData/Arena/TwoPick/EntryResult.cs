/*
 * Holds the counters of a TwoPick arena entry, read as integers from the JSON keys
 * max_battle_count, current_battle_count, win, lose and lose_cheat.
 */
namespace Wizard.Scripts.Network.Data.TableData.Arena.TwoPick
{
    using LitJson;

    public class EntryResult
    {
        public int maxBattleCount;
        public int currentBattleCount;
        public int win;
        public int lose;
        public int loseCheat;

        public EntryResult()
        {
        }

        public EntryResult(JsonData data)
        {
            // For null data every counter keeps its default of zero, the same result as the
            // parameterless constructor.
            if (data != null)
            {
                this.maxBattleCount = data["max_battle_count"].ToInt();
                this.currentBattleCount = data["current_battle_count"].ToInt();
                this.win = data["win"].ToInt();
                this.lose = data["lose"].ToInt();
                this.loseCheat = data["lose_cheat"].ToInt();
            }
        }
    }
}
