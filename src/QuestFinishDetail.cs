/*
 * Holds a quest result: experience values, the raw response JSON, the point figures and mission
 * clear lists behind the progress display, and achieved missions, achievements and rewards. The
 * three achieved lists are views onto one AchievedInfo that the constructor creates. The Get
 * methods work out totals on demand from the properties. Both mission clear lists must be assigned
 * before their totals are asked for, because calling Count on a null list throws.
 */
using System.Collections.Generic;

public class QuestFinishDetail
{
    public LitJson.JsonData _responseData;
    public int get_class_chara_experience;
    public int class_chara_experience;
    public int class_chara_level;

	// ミッションの付加情報
	// ミッション間でそれぞれ違う表記の付加情報となるため、表示用文字列と
	// それに応じたポイント数をスロット数分積んでおき、そちらに代入してから表示

    // プログレスに表示しているポイント
	public int CurrentPoint { get; set; }
	// バトルで獲得したポイント
    public int AddPoint { get; set; }

    // クラスボーナス分
    public int ClassBonusPoint { get; set; }
	
	// フォーマットボーナス分
	public int FormatBonusPoint { get; set; }
	
	// 各階層の必要ポイント
	public List<int> NecessaryPointList { get; set; }
	
	// 汎用ミッションクリア時の情報
    public List<MissionClearInfo> CommonMissionClearInfoList { get; set; }
    
	// クラス固有ミッションクリア時の情報
	public List<MissionClearInfo> CharacterMissionClearInfoList { get; set; }

	// 勝利数に関する、最終的にプログレスへ加算するポイント
	public int WinBonusPoint { get; set; }
	
	// 勝利数のボーナスポイントを付加して表示する勝利数
	public int WinCount { get; set; }

	// 勝利数によるボーナスポイントの数
	public int WinCountForWinBonusPoint { get; set; }

	// 勝利数に関するボーナス
	public WinBonusStatus WinBonusPointStatus { get; set; }

	// 合計ポイント取得用関数
	public int GetTotalCommonMissionClearPoint() {
		int totalCommonMissionClearPoint = 0;
		// Adds the MissionPoint of each entry, so an empty list gives 0; points 10 and 5 give 15.
		for (int i = 0; i < CommonMissionClearInfoList.Count; i++) {
			totalCommonMissionClearPoint += CommonMissionClearInfoList[i].MissionPoint;
		}
		return totalCommonMissionClearPoint;
	}

	// 合計ポイント取得用関数
	public int GetTotalCharacterMissionClearPoint() {
		int totalCharacterMissionClearPoint = 0;
		for (int i = 0; i < CharacterMissionClearInfoList.Count; i++) {
			totalCharacterMissionClearPoint += CharacterMissionClearInfoList[i].MissionPoint;
		}
		return totalCharacterMissionClearPoint;
	}

	// ボーナスポイントを獲得している場合のトータルポイント取得関数
	public int GetTotalBonusPoint() {
		// Only the class and format bonuses are summed; mission and win bonus points are left out.
		// Example: 30 + 20 = 50.
		return ClassBonusPoint + FormatBonusPoint;
	}


	// ミッションクリア時の情報
	public class MissionClearInfo
    {
        public string MissionText { get; private set; }
        public int MissionPoint { get; private set; }

        /// <summary>
        /// Values are set only here; the private setters keep each entry unchanged afterwards.
        /// </summary>
        public MissionClearInfo(string missionText, int missionPoint)
        {
            MissionText = missionText;
            MissionPoint = missionPoint;
        }
    }
	
	// 勝利数のボーナスポイントに関して
	public enum WinBonusStatus
	{
		NotAchieved,		// 未達成
		NowAchieved,		// クエストで達成
		AlreadyAchieved,	// 達成済み
	}

	
    /// <summary>
    /// Forwards to AchievedInfo on every read instead of keeping its own list.
    /// </summary>
    public List<UserMission> achieved_mission_list { get { return AchievedInfo._missions; } }
    public List<UserAchievement> achieved_achievement_list { get { return AchievedInfo._achievements; } }
    public List<ReceivedReward> Rewards { get { return AchievedInfo._rewards; } }
    public AchievedInfo AchievedInfo { get; private set; }



    public List<Wizard.PuzzleQuestSelectDialog.DisplayData> PuzzleQuest { get; set; }


    public QuestFinishDetail()
    {
        // Created here so the three forwarding properties never read through a null AchievedInfo.
        AchievedInfo = new AchievedInfo();
    }


}
