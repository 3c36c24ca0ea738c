using LitJson;

namespace Wizard {
    public class StoryLeaderSelectTask : BaseTask {
        #region Constructors

        /// <summary>
        /// isLimited selects the limited-story endpoint instead of the regular one.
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

        /// <summary>
        /// On result 1, Data.StoryLeaderSelect.DataList is rebuilt with one entry per leader, each
        /// holding its own chapter list.
        /// </summary>
        protected override int Parse() {
            var result = base.Parse();
            if(result != 1) {
                return result;
            }

            Data.StoryLeaderSelect.DataList.Clear();
            JsonData responseData = this.ResponseData["data"];
            JsonData jsonData1 = responseData["leader_list"];
            for(int i1 = 0; i1 < jsonData1.Count; ++i1) {
                var storyLeaderSelectData = new StoryLeaderSelectData();
                storyLeaderSelectData.CharaId = jsonData1[i1]["chara_id"].ToInt();
                storyLeaderSelectData.IsFinished = jsonData1[i1]["is_finished"].ToBoolean();
                storyLeaderSelectData.CurrentChapter = jsonData1[i1]["current_chapter"].ToInt();
                // A fresh list per leader keeps chapters from mixing between leaders.
                storyLeaderSelectData.StoryInfoDataList = (new System.Collections.Generic.List<StoryInfoData>());
                JsonData jsonData2 = jsonData1[i1]["story_master_list"];
                for(int i2 = 0; i2 < jsonData2.Count; ++i2) {
                    JsonData jsonData3 = jsonData2[i2];
                    var storyInfoData = new StoryInfoData();
                    storyInfoData.story_id = jsonData3["story_id"].ToInt();
                    storyInfoData.chara_id = jsonData3["chara_id"].ToInt();
                    storyInfoData.chapter_id = jsonData3["chapter_id"].ToInt();
                    storyInfoData.next_chapter_id = jsonData3["next_chapter_id"].ToInt();
                    storyInfoData.x_coordinate = jsonData3["x_coordinate"].ToString();
                    storyInfoData.y_coordinate = jsonData3["y_coordinate"].ToString();
                    storyInfoData.ShowCoordinate = jsonData3["show_coordinate"].ToInt() == 1;
                    storyInfoData.ShowSubitles = jsonData3["show_subtitles"].ToInt() == 1;
                    // The key is matched exactly as written, space included.
                    storyInfoData.IsEnableDragMapBG = jsonData3["is_camera_ movable"].ToInt() == 1;
                    storyInfoData._isExistBattle = jsonData3["battle_exists"].ToBoolean();
                    storyInfoData._enemyCharaId = jsonData3["enemy_chara_id"].ToInt();
                    storyInfoData._enemyClassId = jsonData3["enemy_class"].ToInt();
                    storyInfoData.enemy_ai_id = jsonData3["enemy_ai_id"].ToInt();
                    storyInfoData.bg_file_name = jsonData3["bg_file_name"].ToString();
                    storyInfoData.battle3dfield_id = jsonData3["battle3dfield_id"].ToInt();
                    // Here bgm_id is stored as sent, so "0" stays "0". StoryInfoTask turns it into
                    // "NONE".
                    storyInfoData.bgm_id = jsonData3["bgm_id"].ToString();
                    storyInfoData.is_released = jsonData3["is_released"].ToBoolean();
                    // is_finish takes precedence over is_skipped when both are true.
                    if(jsonData3["is_finish"].ToBoolean()) {
                        storyInfoData.ClearStatus = AreaSelectUI.ChapterClearStatus.Cleared;
                    }
                    else if(jsonData3["is_skipped"].ToBoolean()) {
                        storyInfoData.ClearStatus = AreaSelectUI.ChapterClearStatus.AlreadyRead;
                    }
                    else {
                        storyInfoData.ClearStatus = AreaSelectUI.ChapterClearStatus.NotCleared;
                    }

                    storyInfoData.chapter_effect_path = jsonData3.Keys.Contains("chapter_effect_path")
                                                            ? jsonData3["chapter_effect_path"].ToString()
                                                            : "";
                    storyInfoData.chapter_clear_text_id = jsonData3.Keys.Contains("chapter_clear_text_id")
                                                              ? jsonData3["chapter_clear_text_id"].ToString()
                                                              : "";
                    storyInfoData.reward = new StoryInfoData.StoryReward[jsonData3["story_reward"].Count];
                    for(int i3 = 0; i3 < storyInfoData.reward.Length; ++i3) {
                        JsonData jsonData4 = jsonData3["story_reward"][i3];
                        storyInfoData.reward[i3] = new StoryInfoData.StoryReward();
                        storyInfoData.reward[i3].reward_type = jsonData4["reward_type"].ToInt();
                        storyInfoData.reward[i3].RewardUserGoodsId = jsonData4["reward_detail_id"].ToInt();
                        storyInfoData.reward[i3].reward_number = jsonData4["reward_number"].ToInt();
                    }

                    // Every override is stored under deck_class_id. Unlike StoryInfoTask, there is
                    // no "0" to "NONE" bgm mapping, no deck skin override and no sub chapters.
                    for(int i3 = 0; i3 < jsonData3["battle_settings"].Count; ++i3) {
                        JsonData jsonData4 = jsonData3["battle_settings"][i3];
                        int key = jsonData4["deck_class_id"].ToInt();
                        storyInfoData.AvailableDeckClassList.Add(key);
                        storyInfoData.player_emotion_override.Add(key, jsonData4["player_emotion_override"].ToInt());
                        storyInfoData.enemy_emotion_override.Add(key, jsonData4["enemy_emotion_override"].ToInt());
                        storyInfoData.chara_id_override.Add(key, jsonData4["skin_id_override"].ToInt());
                        storyInfoData.battle3dfield_id_override.Add(key, jsonData4["battle3dfield_id_override"].ToInt());
                        storyInfoData.bgm_id_override.Add(key, jsonData4["bgm_id_override"].ToString());
                    }

                    // For chapters with a battle, the maintenance flag is worked out on the
                    // client. The path is enemy_ai_id, then its DeckId, then the deck file under
                    // "ai/". The chapter is flagged if any card in that deck is a maintenance
                    // card.
                    if(storyInfoData._isExistBattle) {
                        int deckId = Data.Master.StoryAISettingList.GetSettingData(storyInfoData.enemy_ai_id).DeckId;
                        AIDeckData dataById = GameMgr.GetIns().GetDataMgr().m_AIDataLibrary
                                                     .SearchDeckData("ai/" +
                                                                     Data.Master.AIDeckFileNameList.GetFileName(deckId));
                        // If the AI deck is not found, IsMaintenanceChapter keeps its default.
                        if(dataById != null) {
                            foreach(var keyValuePair in dataById.CardDic) {
                                // The check uses whatever maintenance card ids DataMgr holds at
                                // this moment.
                                if(GameMgr.GetIns().GetDataMgr().IsMaintenanceCard(keyValuePair.Key)) {
                                    storyInfoData.IsMaintenanceChapter = true;
                                    // One maintenance card is enough to flag the chapter.
                                    break;
                                }
                            }
                        }
                    }

                    storyLeaderSelectData.StoryInfoDataList.Add(storyInfoData);
                }

                Data.StoryLeaderSelect.DataList.Add(storyLeaderSelectData);
            }

            // leader_count is optional and falls back to 8 when the reply omits it.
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
