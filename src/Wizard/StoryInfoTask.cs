using LitJson;

namespace Wizard {
    public class StoryInfoTask : BaseTask {
        #region Constructors

        /// <summary>
        /// isLimited selects the limited-story endpoint instead of the regular one.
        /// </summary>
        public StoryInfoTask(bool isLimited) {
            this.type = isLimited
                            ? global::Wizard.ApiType.Type.LimitedStoryInfo
                            : global::Wizard.ApiType.Type.StoryInfo;
        }

        #endregion Constructors

        #region Methods

        public void SetParameter(int sectionId, int charaId) {
            var param = new StoryInfoTaskParam();
            param.section_id = sectionId;
            param.chara_id = charaId;
            this.Params = param;
        }

        /// <summary>
        /// On result 1, Data.StoryInfo.DataList is cleared and refilled with one entry per chapter
        /// in story_master_list.
        /// </summary>
        protected override int Parse() {
            int num = base.Parse();
            if(num != 1) {
                return num;
            }

            Data.StoryInfo.DataList.Clear();
            JsonData jsonData1 = this.ResponseData["data"]["story_master_list"];
            for(int index1 = 0; index1 < jsonData1.Count; ++index1) {
                JsonData jsonData2 = jsonData1[index1];
                StoryInfoData storyInfoData = new StoryInfoData();
                storyInfoData.story_id = jsonData2["story_id"].ToInt();
                storyInfoData.chara_id = jsonData2["chara_id"].ToInt();
                storyInfoData.chapter_id = jsonData2["chapter_id"].ToInt();
                storyInfoData.next_chapter_id = jsonData2["next_chapter_id"].ToInt();
                storyInfoData.x_coordinate = jsonData2["x_coordinate"].ToString();
                storyInfoData.y_coordinate = jsonData2["y_coordinate"].ToString();
                // These flags arrive as integers, and only exactly 1 counts as true.
                storyInfoData.ShowCoordinate = jsonData2["show_coordinate"].ToInt() == 1;
                storyInfoData.ShowSubitles = jsonData2["show_subtitles"].ToInt() == 1;
                // The key is matched exactly as written, space included.
                storyInfoData.IsEnableDragMapBG = jsonData2["is_camera_ movable"].ToInt() == 1;
                storyInfoData._isExistBattle = jsonData2["battle_exists"].ToBoolean();
                storyInfoData._enemyCharaId = jsonData2["enemy_chara_id"].ToInt();
                storyInfoData._enemyClassId = jsonData2["enemy_class"].ToInt();
                storyInfoData.enemy_ai_id = jsonData2["enemy_ai_id"].ToInt();
                storyInfoData.bg_file_name = jsonData2["bg_file_name"].ToString();
                storyInfoData.battle3dfield_id = jsonData2["battle3dfield_id"].ToInt();
                string str = jsonData2["bgm_id"].ToString();
                // A bgm id of "0" is stored as "NONE". For example, "0" becomes "NONE" and "12"
                // stays "12".
                string first = (!(str == "0") ? str : "NONE");
                storyInfoData.bgm_id = first;
                storyInfoData.IsMaintenanceChapter = jsonData2["is_maintenance_chapter"].ToBoolean();
                storyInfoData.is_released = jsonData2["is_released"].ToBoolean();
                // Both text fields are optional and default to an empty string.
                storyInfoData.chapter_effect_path = jsonData2.Keys.Contains("chapter_effect_path")
                                                        ? jsonData2["chapter_effect_path"].ToString()
                                                        : "";
                storyInfoData.chapter_clear_text_id = jsonData2.Keys.Contains("chapter_clear_text_id")
                                                          ? jsonData2["chapter_clear_text_id"].ToString()
                                                          : "";
                // The reward array is sized from story_reward, so that field must be present, even
                // if empty.
                storyInfoData.reward = new StoryInfoData.StoryReward[jsonData2["story_reward"].Count];
                for(int index2 = 0; index2 < storyInfoData.reward.Length; ++index2) {
                    JsonData jsonData3 = jsonData2["story_reward"][index2];
                    storyInfoData.reward[index2] = new StoryInfoData.StoryReward();
                    storyInfoData.reward[index2].reward_type = jsonData3["reward_type"].ToInt();
                    storyInfoData.reward[index2].RewardUserGoodsId = jsonData3["reward_detail_id"].ToLong();
                    storyInfoData.reward[index2].reward_number = jsonData3["reward_number"].ToInt();
                }

                // Every override is stored under the entry's deck_class_id. AvailableDeckClassList
                // gets one entry per setting.
                for(int index2 = 0; index2 < jsonData2["battle_settings"].Count; ++index2) {
                    JsonData jsonData3 = jsonData2["battle_settings"][index2];
                    int key = jsonData3["deck_class_id"].ToInt();
                    storyInfoData.AvailableDeckClassList.Add(key);
                    storyInfoData.player_emotion_override.Add(key, jsonData3["player_emotion_override"].ToInt());
                    storyInfoData.enemy_emotion_override.Add(key, jsonData3["enemy_emotion_override"].ToInt());
                    storyInfoData.chara_id_override.Add(key, jsonData3["skin_id_override"].ToInt());
                    storyInfoData.battle3dfield_id_override.Add(key, jsonData3["battle3dfield_id_override"].ToInt());
                    string second = jsonData3["bgm_id_override"].ToString();
                    // The same "0" to "NONE" mapping applies to the per-deck bgm override.
                    string first2 = (!(second == "0") ? second : "NONE");
                    storyInfoData.bgm_id_override.Add(key, first2);
                    storyInfoData.AddDeckSkinIdOverride(key, jsonData3["deck_skin_id_override"].ToInt());
                }

                // sub_chapters is optional, and a chapter without it keeps an empty
                // SubChapterDatas list.
                if(jsonData2.Keys.Contains("sub_chapters")) {
                    JsonData jsonData3 = jsonData2["sub_chapters"];
                    for(int index2 = 0; index2 < jsonData3.Count; ++index2) {
                        storyInfoData.SubChapterDatas.Add(new StoryInfoData.SubChapterData(jsonData3[index2]));
                    }
                }

                // This must run after SubChapterDatas is filled, because the status is taken from
                // the sub chapters whenever any exist.
                storyInfoData.ClearStatus = GetChapterClearStatus(jsonData2, storyInfoData);
                Data.StoryInfo.DataList.Add(storyInfoData);
            }

            // The maintenance card ids are replaced only when the list is present. Otherwise
            // DataMgr keeps the ids it already held.
            if(this.ResponseData["data"].Keys.Contains("maintenance_card_list")) {
                GameMgr.GetIns().GetDataMgr().SetMaintenanceCardIds(this.ResponseData["data"]["maintenance_card_list"]);
            }

            return num;
        }

        /// <summary>
        /// Precedence: any sub chapter decides the status. Otherwise is_finish gives Cleared, then
        /// is_skipped gives AlreadyRead, and the fallback is NotCleared.
        /// </summary>
        private AreaSelectUI.ChapterClearStatus GetChapterClearStatus(JsonData jsonData, StoryInfoData storyInfoData) {
            if(storyInfoData.ExistsSubChapter()) {
                return storyInfoData.GetClearStatusUsingSubChapter();
            }

            if(jsonData["is_finish"].ToBoolean()) {
                return AreaSelectUI.ChapterClearStatus.Cleared;
            }

            if(jsonData["is_skipped"].ToBoolean()) {
                return AreaSelectUI.ChapterClearStatus.AlreadyRead;
            }

            return AreaSelectUI.ChapterClearStatus.NotCleared;
        }

        #endregion Methods

        public class StoryInfoTaskParam : BaseParam {
            #region Fields

            public int section_id;
            public int chara_id;

            #endregion Fields

            #region Constructors

            public StoryInfoTaskParam() {
            }

            #endregion Constructors
        }
    }
}
