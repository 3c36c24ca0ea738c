/*
 * Reports the end of a quest battle, or of a puzzle quest when constructed with isPuzzle, and
 * reads the results into Data.QuestFinish.data. For normal quests, SetParameter gathers the stage,
 * deck, outcome and turn details and attaches recovery data and mission information from the
 * current battle. For puzzles, SetParameterForPuzzle sends only the puzzle ID, outcome and retry
 * count. Parse copies experience, points, mission clears, win bonus data and reward thresholds,
 * takes the bonus points out of AddPoint, and updates owned goods.
 */
using Wizard.Battle;
using Wizard.Battle.Recovery;
using LitJson;

namespace Wizard
{
    /// <summary>
    /// クエストバトル終了
    /// </summary>
    public class QuestFinishTask : BaseTask
    {
        public QuestFinishTask(bool isPuzzle = false)
        {
            // The API type chosen here also decides, in Parse, whether the puzzle_quest node is
            // read.
            this.type = isPuzzle ? ApiType.Type.QuestPuzzleFinish : ApiType.Type.QuestFinish;
        }

        public void SetParameter(
            int quest_stage_id,
            int deck_no,
            bool is_win,
            Format format,
            bool isPreBuildDeck,
            bool isTrialDeck,
            bool isFirst,
            int totalTurn)
        {
            var param = new QuestFinishTaskParam();

            param.quest_stage_id = quest_stage_id;
            param.deck_no = deck_no;
            param.is_win = is_win;
            param.deck_format = Data.FormatConvertApi(format);
            param.is_prebuild_deck = isPreBuildDeck;
            param.is_trial_deck = isTrialDeck;
            // turn_state is 0 when the player went first and 1 otherwise.
            param.turn_state = isFirst ? 0 : 1;
            param.total_turn = totalTurn;

            var battleManager = BattleManagerBase.GetIns();
            var dataMgr = GameMgr.GetIns().GetDataMgr();

            var playerPair = battleManager.GetBattlePlayerPair(true);
            var cardBase = battleManager.GetBattlePlayer(true).Class;
            // When no recovery data is held in memory, it is read from the single-battle recovery
            // file and stored, so that the next step can serialize it.
            if (dataMgr.RecoveryData == null)
            {
                var rec = RecoveryOperationInfo.ReadRecoveryFile(OperationRecorderBase.RecordDirectoryPath + RecoveryRecordManagerBase.SingleRecoveryWrapper);
                dataMgr.SetRecoveryData(rec);
            }

            param.recovery_data = dataMgr.RecoveryData.ToJson();

            // Mission data is derived from the player pair and class fetched from the battle
            // manager above.
            param.mission = dataMgr.QuestBattleData.MissionNecessaryInformation.GetMissionNecessaryInfo(playerPair, cardBase);

            this.Params = param;
        }

        public void SetParameterForPuzzle(int puzzleId, bool isWin)
        {
            var param = new QuestFinishTaskParamForPuzzle();

            param.puzzle_id = puzzleId;
            param.is_win = isWin;
            // Requires the active battle manager to be a PuzzleBattleManager, since the retry
            // count is read from it.
            param.retry_count = (BattleManagerBase.GetIns() as PuzzleBattleManager).RetryCount;
            this.Params = param;
        }

        /// <summary>
        /// 解析を行います.
        /// </summary>
        protected override int Parse()
        {
            var result = base.Parse();

            if (result != 1)
            {
                // Before the code is returned, it is passed to
                // DeleteRecoveryFileIfBattleAlreadyEnded, which decides from it whether to remove
                // the recovery file. Data.QuestFinish.data is left untouched.
                this.DeleteRecoveryFileIfBattleAlreadyEnded(result);
                return result;
            }

            // A new detail object replaces the previous one, so values from an earlier battle do
            // not carry over.
            Data.QuestFinish.data = new QuestFinishDetail();

            // JSON全体のデータを保持
            Data.QuestFinish.data._responseData = this.ResponseData;

            var jsonData = this.ResponseData["data"];

            if (type == ApiType.Type.QuestPuzzleFinish)
            {
                JsonData puzzleQuest;
                // puzzle_quest is optional; when it is absent, PuzzleQuest stays unset.
                if (jsonData.TryGetValue("puzzle_quest", out puzzleQuest))
                {
                    Data.QuestFinish.data.PuzzleQuest = PuzzleQuestSelectDialog.CreateDisplayData(puzzleQuest);
                }
            }

            Data.QuestFinish.data.get_class_chara_experience = jsonData["get_class_experience"].ToInt();
            Data.QuestFinish.data.class_chara_experience = jsonData["class_experience"].ToInt();
            Data.QuestFinish.data.class_chara_level = jsonData["class_level"].ToInt();
            Data.QuestFinish.data.CurrentPoint = jsonData["current_point"].ToInt();
            Data.QuestFinish.data.AddPoint = jsonData["add_point"].ToInt();
            Data.QuestFinish.data.ClassBonusPoint = jsonData["class_bonus_point"].ToInt();
            Data.QuestFinish.data.FormatBonusPoint = jsonData["format_bonus_point"].ToInt();

            // 共通ミッションクリア情報
            var commonMission = jsonData["clear_mission_list"]["common_mission"];
            Data.QuestFinish.data.CommonMissionClearInfoList = new System.Collections.Generic.List<QuestFinishDetail.MissionClearInfo>();

            // Each cleared common mission becomes a name and point pair. The list stays empty when
            // the array is empty.
            for (var i = 0; i < commonMission.Count; i++)
            {
                Data.QuestFinish.data.CommonMissionClearInfoList.Add(
                    new QuestFinishDetail.MissionClearInfo(commonMission[i]["name"].ToString(), commonMission[i]["point"].ToInt()));
            }

            // キャラミッションクリア情報
            var characterMission = jsonData["clear_mission_list"]["character_mission"];
            Data.QuestFinish.data.CharacterMissionClearInfoList = new System.Collections.Generic.List<QuestFinishDetail.MissionClearInfo>();

            for (var i = 0; i < characterMission.Count; i++)
            {
                Data.QuestFinish.data.CharacterMissionClearInfoList.Add(
                    new QuestFinishDetail.MissionClearInfo(characterMission[i]["name"].ToString(), characterMission[i]["point"].ToInt()));
            }

            // These win bonus fields are optional and default to 0. The status default of 0 is
            // cast to the WinBonusStatus value 0.
            Data.QuestFinish.data.WinBonusPoint = jsonData.GetValueOrDefault("win_bonus_point", 0);
            Data.QuestFinish.data.WinCount = jsonData.GetValueOrDefault("win_count", 0);
            Data.QuestFinish.data.WinCountForWinBonusPoint = jsonData.GetValueOrDefault("required_win_count_for_win_bonus_point", 0);
            Data.QuestFinish.data.WinBonusPointStatus = (QuestFinishDetail.WinBonusStatus)(jsonData.GetValueOrDefault("win_bonus_point_status", 0));

            // 実際に獲得したポイントから各種ボーナスポイントを引く
            Data.QuestFinish.data.AddPoint = Data.QuestFinish.data.AddPoint
                                                                    - Data.QuestFinish.data.WinBonusPoint
                                                                    - Data.QuestFinish.data.GetTotalBonusPoint()
                                                                    - Data.QuestFinish.data.GetTotalCommonMissionClearPoint()
                                                                    - Data.QuestFinish.data.GetTotalCharacterMissionClearPoint();

            // Stores the gap between consecutive reward thresholds rather than the thresholds
            // themselves. For example, thresholds 100, 300 and 600 give 100, 200 and 300.
            Data.QuestFinish.data.NecessaryPointList = new System.Collections.Generic.List<int>();
            // currentLine holds the previous threshold and starts at 0, so the first gap equals
            // the first threshold.
            int currentLine = 0;
            for (var i = 0; i < jsonData["point_reward_list"].Count; i++)
            {
                int next = jsonData["point_reward_list"][i]["point"].ToInt();
                Data.QuestFinish.data.NecessaryPointList.Add(next - currentLine);
                currentLine = next;
            }

            Data.QuestFinish.data.NecessaryPointList.Add(-1);   // 最終報酬ライン

            var achievedInfo = this.ResponseData["data"]["achieved_info"];
            // AchievedInfo is not created here; Read fills the instance that the new
            // QuestFinishDetail already holds.
            Data.QuestFinish.data.AchievedInfo.Read(achievedInfo);

            // Owned goods counts in the shared player data are updated from reward_list.
            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(this.ResponseData["data"]["reward_list"]);

            return result;
        }

        /// <summary>
        /// Request body for normal quest finishes; recovery_data carries the serialized recovery
        /// record.
        /// </summary>
        public class QuestFinishTaskParam : BaseParam
        {
            public int quest_stage_id;
            public int deck_no;
            public bool is_win;
            public int deck_format;
            public bool is_prebuild_deck;
            public bool is_trial_deck;
            public int total_turn; // 総ターン数（第二試合時のみ送信。第三試合目では送らない）
            public int turn_state; // 0:先攻 1:後攻
            public System.Collections.Generic.Dictionary<string, int> mission;
            public string recovery_data;    // JSON
        }

        /// <summary>
        /// Request body for puzzle finishes, filled by SetParameterForPuzzle.
        /// </summary>
        public class QuestFinishTaskParamForPuzzle : BaseParam
        {
            public int puzzle_id;
            public bool is_win;
            public int retry_count;
        }
    }
}
