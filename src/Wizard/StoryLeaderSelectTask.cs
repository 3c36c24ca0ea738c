/*
 * Loads the leader choices of one story section and rebuilds Data.StoryLeaderSelect from them. For
 * each leader in leader_list, Parse builds a StoryLeaderSelectData with its own list of
 * StoryInfoData chapters, taking the clear status straight from is_finish and is_skipped. For
 * chapters with a battle, it looks up the enemy AI deck and marks the chapter as under maintenance
 * if any card in it is a maintenance card. That result therefore depends on DataMgr's maintenance
 * card state at parse time. It also records how many leaders there are, falling back to a default.
 */
using LitJson;

namespace Wizard {
    public class StoryLeaderSelectTask : BaseTask {
        #region Constructors

        /// <summary>
        /// isLimited defaults to false, which selects the regular StoryLeaderSelect API.
        /// </summary>
        public StoryLeaderSelectTask(bool isLimited = false) {
            this.type = isLimited
                            ? global::Wizard.ApiType.Type.LimitedStoryLeaderSelect
                            : global::Wizard.ApiType.Type.StoryLeaderSelect;
        }

        #endregion Constructors

        #region Methods

        public void SetParameter(int section_id) {
            var param = new StoryLeaderSelectTaskParam();
            param.section_id = section_id;
            this.Params = param;
        }

        protected override int Parse() {
            var result = base.Parse();
            if(result != 1) {
                return result;
            }

            // Clearing first makes each successful call replace the leaders; a failed call returns
            // before this and keeps the old list.
            Data.StoryLeaderSelect.DataList.Clear();
            JsonData responseData = this.ResponseData["data"];
            JsonData leaderList = responseData["leader_list"];
            for(int leaderIndex = 0; leaderIndex < leaderList.Count; ++leaderIndex) {
                var storyLeaderSelectData = new StoryLeaderSelectData();
                storyLeaderSelectData.CharaId = leaderList[leaderIndex]["chara_id"].ToInt();
                storyLeaderSelectData.IsFinished = leaderList[leaderIndex]["is_finished"].ToBoolean();
                storyLeaderSelectData.CurrentChapter = leaderList[leaderIndex]["current_chapter"].ToInt();
                // Each leader gets a fresh chapter list, so chapters never mix across leaders.
                storyLeaderSelectData.StoryInfoDataList = (new System.Collections.Generic.List<StoryInfoData>());
                JsonData storyMasterList = leaderList[leaderIndex]["story_master_list"];
                for(int chapterIndex = 0; chapterIndex < storyMasterList.Count; ++chapterIndex) {
                    JsonData chapterData = storyMasterList[chapterIndex];
                    var storyInfoData = new StoryInfoData();
                    storyInfoData.story_id = chapterData["story_id"].ToInt();
                    storyInfoData.chara_id = chapterData["chara_id"].ToInt();
                    storyInfoData.chapter_id = chapterData["chapter_id"].ToInt();
                    storyInfoData.next_chapter_id = chapterData["next_chapter_id"].ToInt();
                    storyInfoData.x_coordinate = chapterData["x_coordinate"].ToString();
                    storyInfoData.y_coordinate = chapterData["y_coordinate"].ToString();
                    // Only the value 1 counts as true for these integer flags.
                    storyInfoData.ShowCoordinate = chapterData["show_coordinate"].ToInt() == 1;
                    storyInfoData.ShowSubitles = chapterData["show_subtitles"].ToInt() == 1;
                    storyInfoData.IsEnableDragMapBG = chapterData["is_camera_ movable"].ToInt() == 1;
                    storyInfoData._isExistBattle = chapterData["battle_exists"].ToBoolean();
                    storyInfoData._enemyCharaId = chapterData["enemy_chara_id"].ToInt();
                    storyInfoData._enemyClassId = chapterData["enemy_class"].ToInt();
                    storyInfoData.enemy_ai_id = chapterData["enemy_ai_id"].ToInt();
                    storyInfoData.bg_file_name = chapterData["bg_file_name"].ToString();
                    storyInfoData.battle3dfield_id = chapterData["battle3dfield_id"].ToInt();
                    // bgm_id is kept as the raw string from the response.
                    storyInfoData.bgm_id = chapterData["bgm_id"].ToString();
                    storyInfoData.is_released = chapterData["is_released"].ToBoolean();
                    // is_finish is checked first, so a chapter that is both finished and skipped
                    // ends up Cleared; a chapter with neither flag is NotCleared.
                    if(chapterData["is_finish"].ToBoolean()) {
                        storyInfoData.ClearStatus = AreaSelectUI.ChapterClearStatus.Cleared;
                    }
                    else if(chapterData["is_skipped"].ToBoolean()) {
                        storyInfoData.ClearStatus = AreaSelectUI.ChapterClearStatus.AlreadyRead;
                    }
                    else {
                        storyInfoData.ClearStatus = AreaSelectUI.ChapterClearStatus.NotCleared;
                    }

                    // Missing optional keys leave these as empty strings.
                    storyInfoData.chapter_effect_path = chapterData.Keys.Contains("chapter_effect_path")
                                                            ? chapterData["chapter_effect_path"].ToString()
                                                            : "";
                    storyInfoData.chapter_clear_text_id = chapterData.Keys.Contains("chapter_clear_text_id")
                                                              ? chapterData["chapter_clear_text_id"].ToString()
                                                              : "";
                    // The array size follows story_reward's count; an empty list gives a
                    // zero-length array.
                    storyInfoData.reward = new StoryInfoData.StoryReward[chapterData["story_reward"].Count];
                    for(int rewardIndex = 0; rewardIndex < storyInfoData.reward.Length; ++rewardIndex) {
                        JsonData rewardData = chapterData["story_reward"][rewardIndex];
                        storyInfoData.reward[rewardIndex] = new StoryInfoData.StoryReward();
                        storyInfoData.reward[rewardIndex].reward_type = rewardData["reward_type"].ToInt();
                        storyInfoData.reward[rewardIndex].RewardUserGoodsId = rewardData["reward_detail_id"].ToInt();
                        storyInfoData.reward[rewardIndex].reward_number = rewardData["reward_number"].ToInt();
                    }

                    // Each battle setting adds its deck_class_id to AvailableDeckClassList and
                    // stores that setting's overrides under the same id.
                    for(int settingIndex = 0; settingIndex < chapterData["battle_settings"].Count; ++settingIndex) {
                        JsonData settingData = chapterData["battle_settings"][settingIndex];
                        int key = settingData["deck_class_id"].ToInt();
                        storyInfoData.AvailableDeckClassList.Add(key);
                        storyInfoData.player_emotion_override.Add(key, settingData["player_emotion_override"].ToInt());
                        storyInfoData.enemy_emotion_override.Add(key, settingData["enemy_emotion_override"].ToInt());
                        storyInfoData.chara_id_override.Add(key, settingData["skin_id_override"].ToInt());
                        storyInfoData.battle3dfield_id_override.Add(key, settingData["battle3dfield_id_override"].ToInt());
                        storyInfoData.bgm_id_override.Add(key, settingData["bgm_id_override"].ToString());
                    }

                    // The maintenance check runs only for chapters with a battle. It maps
                    // enemy_ai_id to the story AI setting's DeckId, then to an AI deck file name,
                    // and searches the AI library under "ai/" plus that name.
                    if(storyInfoData._isExistBattle) {
                        int deckId = Data.Master.StoryAISettingList.GetSettingData(storyInfoData.enemy_ai_id).DeckId;
                        AIDeckData dataById = GameMgr.GetIns().GetDataMgr().m_AIDataLibrary
                                                     .SearchDeckData("ai/" +
                                                                     Data.Master.AIDeckFileNameList.GetFileName(deckId));
                        // If no deck is found, this code leaves IsMaintenanceChapter unset;
                        // otherwise the scan stops at the first card id that DataMgr reports as a
                        // maintenance card.
                        if(dataById != null) {
                            foreach(var cardEntry in dataById.CardDic) {
                                if(GameMgr.GetIns().GetDataMgr().IsMaintenanceCard(cardEntry.Key)) {
                                    storyInfoData.IsMaintenanceChapter = true;
                                    break;
                                }
                            }
                        }
                    }

                    // A chapter is appended to its leader's list only after all its fields and the
                    // maintenance flag are set.
                    storyLeaderSelectData.StoryInfoDataList.Add(storyInfoData);
                }

                Data.StoryLeaderSelect.DataList.Add(storyLeaderSelectData);
            }

            // leader_count is optional; without it, LeaderCount falls back to 8.
            if(responseData.Keys.Contains("leader_count")) {
                Data.StoryLeaderSelect.LeaderCount = responseData["leader_count"].ToInt();
            }
            else {
                Data.StoryLeaderSelect.LeaderCount = 8;
            }

            return result;
        }

        #endregion Methods

        public class StoryLeaderSelectTaskParam : BaseParam {
            #region Fields

            public int section_id;

            #endregion Fields

            #region Constructors

            public StoryLeaderSelectTaskParam() {
            }

            #endregion Constructors
        }
    }
}
