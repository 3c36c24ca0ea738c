namespace Wizard.Scripts.Network.Data.TableData.Arena.TwoPick
{
    using LitJson;

    /// <summary>
    /// The deck of a draft as far as it is picked: its class, leader skin and cards.
    /// </summary>
    public class Deck
    {
        /// <summary>The number the battle knows the drafted deck by.</summary>
        public int entryId;
        public int classId;
        public int skinId;
        public int[] cardIds;
        public bool isSelectCompleted;

        public Deck()
        {
        }

        /// <summary>
        /// From class_id, the optional entry_id and leader_skin_id, card_id_list and
        /// is_select_completed.
        /// </summary>
        public Deck(JsonData data)
        {
            this.entryId = data.Keys.Contains("entry_id") ? data["entry_id"].ToInt() : 0;
            this.classId = data["class_id"].ToInt();
            this.skinId = data.Keys.Contains("leader_skin_id") ? data["leader_skin_id"].ToInt() : 0;
            JsonData cards = data["card_id_list"];
            this.cardIds = new int[cards.Count];
            for (int i = 0; i < cards.Count; i++)
            {
                this.cardIds[i] = cards[i].ToInt();
            }
            this.isSelectCompleted = data.Keys.Contains("is_select_completed") && data["is_select_completed"].ToBoolean();
        }
    }
}
