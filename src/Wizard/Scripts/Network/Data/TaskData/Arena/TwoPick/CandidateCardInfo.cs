/*
 * Wraps a JSON array of candidate cards as a list, building one CandidateCard per element in array
 * order.
 */
namespace Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick
{
    using LitJson;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;

    public class CandidateCardInfo
    {
        public List<CandidateCard> candidateCards;

        /// <summary>
        /// Leaves candidateCards null. The JSON constructor always creates a list, which is empty
        /// for an empty array.
        /// </summary>
        public CandidateCardInfo()
        {
        }

        public CandidateCardInfo(JsonData data)
        {
            this.candidateCards = new List<CandidateCard>();
            for (int i = 0; i < data.Count; i++)
            {
                CandidateCard item = new CandidateCard(data[i]);
                this.candidateCards.Add(item);
            }
        }
    }
}
