/*
 * Pairs a spectatable room id with the viewer ids of its two players.
 */
namespace Wizard {
    /// <summary>
    /// 対戦の組み合わせデータ
    /// </summary>
	public class TournamentWatchData {
        public int RoomId;
        public int ViewerId0;
        public int ViewerId1;
	}
}
