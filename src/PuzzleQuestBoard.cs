using System.Collections.Generic;
using LitJson;

/// <summary>
/// The set board of a puzzle quest as its start brings it: for each side its leader's life, its
/// play points, its hand, its field and its deck (top first).
/// </summary>
public class PuzzleQuestBoard
{
    public class Side
    {
        public int CharaId { get; private set; }
        public int Life { get; private set; }
        public int Pp { get; private set; }
        public List<int> Hand { get; private set; }
        public List<int> InPlay { get; private set; }
        public List<int> Deck { get; private set; }

        /// <summary>From chara_id, life, pp, hand, inplay and deck.</summary>
        public Side(JsonData data)
        {
            CharaId = data["chara_id"].ToInt();
            Life = data["life"].ToInt();
            Pp = data["pp"].ToInt();
            Hand = ReadIds(data["hand"]);
            InPlay = ReadIds(data["inplay"]);
            Deck = ReadIds(data["deck"]);
        }

        private static List<int> ReadIds(JsonData ids)
        {
            var list = new List<int>();
            for (int i = 0; i < ids.Count; i++)
            {
                list.Add(ids[i].ToInt());
            }
            return list;
        }
    }

    public Side Player { get; private set; }
    public Side Enemy { get; private set; }

    /// <summary>From the player's and the enemy's sides.</summary>
    public PuzzleQuestBoard(JsonData data)
    {
        Player = new Side(data["player"]);
        Enemy = new Side(data["enemy"]);
    }
}
