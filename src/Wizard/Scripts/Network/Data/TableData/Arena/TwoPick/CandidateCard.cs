namespace Wizard.Scripts.Network.Data.TableData.Arena.TwoPick
{
    using LitJson;

    /// <summary>One of the two pairs of cards offered at a pick of a draft.</summary>
    public class CandidateCard
    {
        /// <summary>The id the choice of this pair is sent back with.</summary>
        public int id;
        public int cardId1;
        public int cardId2;

        public CandidateCard()
        {
        }

        /// <summary>From card_id_1 and card_id_2, or from an array of the two ids.</summary>
        public CandidateCard(JsonData data)
        {
            if (data.IsArray)
            {
                this.cardId1 = data.Count > 0 ? data[0].ToInt() : 0;
                this.cardId2 = data.Count > 1 ? data[1].ToInt() : 0;
                return;
            }
            this.id = data.Keys.Contains("id") ? data["id"].ToInt() : 0;
            this.cardId1 = data.Keys.Contains("card_id_1") ? data["card_id_1"].ToInt() : 0;
            this.cardId2 = data.Keys.Contains("card_id_2") ? data["card_id_2"].ToInt() : 0;
        }
    }
}
