/*
 * Wraps a GatheringUserInfo for one ranking row, built either from separate values or from a JSON
 * object.
 */
using LitJson;

namespace Wizard
{
    /// <summary>
    /// 集いの場ランキング
    /// </summary>
    public class GatheringRankingUserInfo
    {
        public int Order { get; private set; }
        public int WinCount { get; private set; }
        public GatheringUserInfo GatheringUserInfo { get; private set; }
        /// <summary>
        /// All eight values are forwarded unchanged, in the same order, to GatheringUserInfo's
        /// matching constructor.
        /// </summary>
        public GatheringRankingUserInfo(int viewerId, string name, long emblemId, string country, int rank, int degreeId, bool isFriend,int ntHonourId)
        {
            this.GatheringUserInfo = new GatheringUserInfo(viewerId, name, emblemId, country, rank, degreeId, isFriend, ntHonourId);
        }

        /// <summary>
        /// The whole JSON object is handed to GatheringUserInfo, which reads the user fields from
        /// it.
        /// </summary>
        public GatheringRankingUserInfo(JsonData json)
        {
            this.GatheringUserInfo = new GatheringUserInfo(json);
        }
    }
}
