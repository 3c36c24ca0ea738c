/*
 * Reads a TwoPick entry response, copying the candidate_class_ids JSON array into an int array of
 * the same length and order.
 */
namespace Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick
{
    using LitJson;
    using System.Runtime.CompilerServices;

    public class Entry : HeaderData
    {
        public int[] candidateClassIds;

        /// <summary>
        /// Leaves candidateClassIds null, since only the JSON constructor fills it.
        /// </summary>
        public Entry()
        {
        }

        public Entry(JsonData data)
        {
            JsonData candidateIds = data["candidate_class_ids"];
            this.candidateClassIds = new int[candidateIds.Count];
            for (int i = 0; i < candidateIds.Count; i++)
            {
                int classId = candidateIds[i].ToInt();
                this.candidateClassIds[i] = classId;
            }
        }
    }
}
