using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The quest stage being fought: the stage and extra deck schedule, the opponent (class,
	/// character, AI, emblem, degree and honour), the field and music, and the values its
	/// missions are judged on.
	/// </summary>
	public class QuestBattleData
	{
		public int QuestStageId { get; set; }
		public int ExtraDeckScheduleId { get; set; }
		public bool IsExtra { get; set; }
		// 模擬戦 (報酬なし)
		public bool IsMockBattle { get; set; }
		public int EnemyClass { get; set; }
		public int CharaId { get; set; }
		public int EnemyAiId { get; set; }
		public int DegreeId { get; set; }
		public int EmblemId { get; set; }
		public int NtHonourId { get; set; }
		public string BgmId { get; set; }
		public int Battle3dFieldID { get; set; }
		public QuestMissionNecessaryInformation MissionNecessaryInformation { get; set; }

		public QuestBattleData()
		{
			BgmId = string.Empty;
			MissionNecessaryInformation = new QuestMissionNecessaryInformation();
		}
	}

	/// <summary>
	/// The values of the battle that the quest's missions are judged on, sent with the quest's
	/// end: the turns played, the evolutions used and the leader's life left.
	/// </summary>
	public class QuestMissionNecessaryInformation
	{
		public Dictionary<string, int> GetMissionNecessaryInfo(BattlePlayerReadOnlyInfoPair playerPair, BattleCardBase leader)
		{
			Dictionary<string, int> info = new Dictionary<string, int>();
			info["turn"] = playerPair.ReadOnlySelf.Turn;
			info["used_ep_count"] = playerPair.ReadOnlySelf.UsedEpCount;
			info["leader_life"] = leader != null ? leader.Life : 0;
			return info;
		}
	}
}
