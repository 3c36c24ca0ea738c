namespace Wizard.Scripts.Network.Data.TableData.Arena.TwoPick
{
    using LitJson;

    /// <summary>
    /// The three classes offered at the start of a take-two draft, with their leaders, and the one chosen.
    /// </summary>
    public class CandidateClass
    {
        public int classId1;
        public int classId2;
        public int classId3;
        public int charaId1;
        public int charaId2;
        public int charaId3;
        public int selectedClassId;
        public int selectedCharacterId;

        public CandidateClass()
        {
        }

        /// <summary>
        /// From class_id_1..3, the optional leader ids chara_id_1..3 and the optional choice
        /// (selected_class_id, selected_chara_id).
        /// </summary>
        public CandidateClass(JsonData data)
        {
            if (data == null)
            {
                return;
            }
            this.classId1 = data["class_id_1"].ToInt();
            this.classId2 = data["class_id_2"].ToInt();
            this.classId3 = data["class_id_3"].ToInt();
            this.charaId1 = data.Keys.Contains("chara_id_1") ? data["chara_id_1"].ToInt() : 0;
            this.charaId2 = data.Keys.Contains("chara_id_2") ? data["chara_id_2"].ToInt() : 0;
            this.charaId3 = data.Keys.Contains("chara_id_3") ? data["chara_id_3"].ToInt() : 0;
            this.selectedClassId = data.Keys.Contains("selected_class_id") ? data["selected_class_id"].ToInt() : 0;
            this.selectedCharacterId = data.Keys.Contains("selected_chara_id") ? data["selected_chara_id"].ToInt() : 0;
        }
    }
}
