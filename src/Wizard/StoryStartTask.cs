/*
 * Starts a story battle and, on success, loads any special battle setting the server returns into
 * DataMgr. The constructor flag picks the limited or regular API, and SetParameter also logs the
 * quest start. Parse always clears the previous special setting first. It then either resets the
 * result-skip flag when no setting comes back, or passes all of the setting's values to
 * SetSpecialBattleSetting.
 */
namespace Wizard {
    public class StoryStartTask : BaseTask {
        #region Constructors

        public StoryStartTask(bool isLimited) {
            this.type = isLimited
                            ? global::Wizard.ApiType.Type.LimitedStoryStart
                            : global::Wizard.ApiType.Type.StoryStart;
        }

        #endregion Constructors

        #region Methods

        public void SetParameter(int[] story_ids, int deck_no) {
            var param = new StoryStartTaskParam();
            param.story_ids = story_ids;
            param.deck_no = deck_no;
            this.Params = param;

            // story_ids must hold at least one id, since the first id is logged together with the
            // deck id currently selected in AreaSelectUI.
            NtLogManager.GetInstance().onQuestStart(story_ids[0], AreaSelectUI._selectStoryDeckId);
        }

        protected override int Parse() {
            int result = base.Parse();
            var dataMgr = GameMgr.GetIns().GetDataMgr();

            // This runs before the result check, so even a failed start clears any earlier special
            // battle setting.
            dataMgr.ClearSpecialBattleSettingInfo();
            if(result != 1) {
                return result;
            }

            var responseData = this.ResponseData["data"][0];
            // An empty first data element means there is no special setting for this story.
            if(responseData.Count == 0) {
                dataMgr.ResetStorySpecialBattleResultSkipFlag();
            }
            else {
                var specialBattleSetting = responseData["special_battle_setting"];
                int playerFirstTurn = specialBattleSetting["player_first_turn"].ToInt();
                bool? playerPlayFirst;
                DataMgr dataMgr2 = dataMgr;
                
                // ReSharper disable once SimplifyConditionalTernaryExpression
                playerPlayFirst = playerFirstTurn == 0 ? new bool?() : new bool?(playerFirstTurn == 1);
                int playerStartPP = specialBattleSetting["player_start_pp"].ToInt();
                int enemyStartPP = specialBattleSetting["enemy_start_pp"].ToInt();
                int playerStartLife = specialBattleSetting["player_start_life"].ToInt();
                int enemyStartLife = specialBattleSetting["enemy_start_life"].ToInt();
                // result_skip follows the same rule, so only 1 turns it on.
                dataMgr2.SetSpecialBattleSetting(playerPlayFirst, specialBattleSetting["player_attach_skill"].ToString(),
                    specialBattleSetting["enemy_attach_skill"].ToString(), playerStartPP, enemyStartPP, playerStartLife,
                    enemyStartLife, specialBattleSetting["id_override_in_battle_log"].ToString(),
                    specialBattleSetting["result_skip"].ToInt() == 1);
            }

            return result;
        }

        #endregion Methods

        public class StoryStartTaskParam : BaseParam {
            #region Fields

            public int[] story_ids;
            public int deck_no;

            #endregion Fields

            #region Constructors

            public StoryStartTaskParam() {
            }

            #endregion Constructors
        }
    }
}
