namespace Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick
{
    using LitJson;
    using System.Runtime.CompilerServices;

    public class Entry : HeaderData
    {
        public int[] candidateClassIds;

        /// <summary>
        /// The parameterless constructor leaves candidateClassIds null.
        /// </summary>
        public Entry()
        {
        }

        public Entry(JsonData data)
        {
            JsonData data2 = data["candidate_class_ids"];
            // The array length always equals the number of ids in the reply.
            this.candidateClassIds = new int[data2.Count];
            for (int i = 0; i < data2.Count; i++)
            {
                int num2 = data2[i].ToInt();
                this.candidateClassIds[i] = num2;
            }
        }
    }
}
