namespace Wizard.Scripts.Network.Data.TableData.Arena.TwoPick
{
    using LitJson;

    /// <summary>
    /// One side of a take-two pick: the pair of cards offered together, and the id the choice of
    /// it is sent back with.
    /// </summary>
    public class CandidateCard
    {
        public int id;
        public int cardId1;
        public int cardId2;

        public CandidateCard()
        {
        }

        /// <summary>From id, card_id_1 and card_id_2.</summary>
        public CandidateCard(JsonData data)
        {
            this.id = data["id"].ToInt();
            this.cardId1 = data["card_id_1"].ToInt();
            this.cardId2 = data["card_id_2"].ToInt();
        }
    }
}
