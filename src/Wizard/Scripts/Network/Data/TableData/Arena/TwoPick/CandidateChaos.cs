/*
 * Holds a chaos draft's candidate leaders and the choice made. The JSON constructor always builds
 * three candidates from numbered keys. The static GetChaosCharaData builds one leader from a
 * chaos_info object keyed by id. The instance GetChaosCharaData finds a candidate by chaos id.
 * SelectedClassId derives the chosen class through that lookup unless a value was set, and a set
 * value wins even when the choice changes.
 */
namespace Wizard.Scripts.Network.Data.TableData.Arena.TwoPick
{
    using LitJson;

    /// <summary>
    /// The three chaos leaders offered in a chaos draft, and the one chosen.
    /// </summary>
    public class CandidateChaos
    {
        /// <summary>
        /// Sets both the array size and the N of the numbered keys, from 1 to 3.
        /// </summary>
        public const int CANDIDATE_NUM = 3;

        /// <summary>
        /// One chaos leader: its chaos id, class, leader and the classes its cards come from.
        /// </summary>
        public class ChaosCharaData
        {
            public int ChaosId { get; set; }
            public int ClassId { get; set; }
            public int CharaId { get; set; }
            public int[] SourceClassIds { get; set; }
        }

        public ChaosCharaData[] CharaData { get; set; }
        public int SelectedChaosId { get; set; }
        public int SelectedCharaId { get; set; }

        /// <summary>
        /// Null until the setter runs; after that, the derived class is never used again for this
        /// object.
        /// </summary>
        private int? _selectedClassId;

        /// <summary>The class of the chosen chaos leader (0 before the choice), unless one was set (a rebuilt battle sets it).</summary>
        public int SelectedClassId
        {
            get
            {
                if (_selectedClassId.HasValue)
                {
                    return _selectedClassId.Value;
                }
                // If SelectedChaosId is 12 and a candidate with ChaosId 12 has ClassId 4, this
                // gives 4; 0 or an id not among the candidates gives 0.
                ChaosCharaData chosen = GetChaosCharaData(SelectedChaosId);
                return chosen != null ? chosen.ClassId : 0;
            }
            set { _selectedClassId = value; }
        }

        public CandidateChaos()
        {
            // Empty rather than null, so lookups on an unfilled object find nothing instead of
            // failing.
            CharaData = new ChaosCharaData[0];
        }

        /// <summary>
        /// From chaos_id_N, chaos_class_id_N, leader_skin_id_N and source_class_ids_N (N = 1..3) and
        /// the optional choice (selected_chaos_id, selected_leader_skin_id).
        /// </summary>
        public CandidateChaos(JsonData data)
        {
            CharaData = new ChaosCharaData[CANDIDATE_NUM];
            for (int i = 0; i < CANDIDATE_NUM; i++)
            {
                // N is one-based, so i = 0 reads the keys ending in _1.
                string n = (i + 1).ToString();
                ChaosCharaData chara = new ChaosCharaData();
                // chaos_id_N is the only required key of a candidate; the others default to 0 or
                // an empty array.
                chara.ChaosId = data["chaos_id_" + n].ToInt();
                chara.ClassId = data.Keys.Contains("chaos_class_id_" + n) ? data["chaos_class_id_" + n].ToInt() : 0;
                chara.CharaId = data.Keys.Contains("leader_skin_id_" + n) ? data["leader_skin_id_" + n].ToInt() : 0;
                if (data.Keys.Contains("source_class_ids_" + n))
                {
                    JsonData sources = data["source_class_ids_" + n];
                    chara.SourceClassIds = new int[sources.Count];
                    for (int j = 0; j < sources.Count; j++)
                    {
                        chara.SourceClassIds[j] = sources[j].ToInt();
                    }
                }
                else
                {
                    chara.SourceClassIds = new int[0];
                }
                CharaData[i] = chara;
            }
            // Without a choice both stay 0, and SelectedClassId then returns 0 unless it was set.
            SelectedChaosId = data.Keys.Contains("selected_chaos_id") ? data["selected_chaos_id"].ToInt() : 0;
            SelectedCharaId = data.Keys.Contains("selected_leader_skin_id") ? data["selected_leader_skin_id"].ToInt() : 0;
        }

        /// <summary>One chaos leader as the draft's chaos_info names it (class_id, leader_skin_id, source_class_ids under its id).</summary>
        public static ChaosCharaData GetChaosCharaData(JsonData chaosInfo, string chaosId)
        {
            // An id absent from chaosInfo still returns a leader with that id and zero values,
            // never null.
            JsonData info = chaosInfo.Keys.Contains(chaosId) ? chaosInfo[chaosId] : null;
            ChaosCharaData chara = new ChaosCharaData();
            // chaosId must be a decimal integer string, or int.Parse throws.
            chara.ChaosId = int.Parse(chaosId);
            chara.ClassId = info != null && info.Keys.Contains("class_id") ? info["class_id"].ToInt() : 0;
            chara.CharaId = info != null && info.Keys.Contains("leader_skin_id") ? info["leader_skin_id"].ToInt() : 0;
            chara.SourceClassIds = new int[0];
            if (info != null && info.Keys.Contains("source_class_ids"))
            {
                JsonData sources = info["source_class_ids"];
                chara.SourceClassIds = new int[sources.Count];
                for (int j = 0; j < sources.Count; j++)
                {
                    chara.SourceClassIds[j] = sources[j].ToInt();
                }
            }
            return chara;
        }

        public ChaosCharaData GetChaosCharaData(int chaosId)
        {
            // 0 means no choice, so it never matches, and a candidate whose id is 0 cannot be
            // found here.
            if (chaosId == 0 || CharaData == null)
            {
                return null;
            }
            // If ids repeat, the first matching candidate is returned.
            foreach (ChaosCharaData chara in CharaData)
            {
                if (chara.ChaosId == chaosId)
                {
                    return chara;
                }
            }
            return null;
        }
    }
}
