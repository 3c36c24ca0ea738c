/*
 * Loads the chapter list of one story section and character and rebuilds Data.StoryInfo.DataList
 * from it. Parse turns each entry of story_master_list into a StoryInfoData, filling scalar
 * fields, rewards, per-deck-class battle overrides and optional sub-chapters. Only after that does
 * it derive the clear status through GetChapterClearStatus. The constructor flag picks the limited
 * or regular API, and SetParameter supplies the section and character ids for the request. A
 * maintenance_card_list in the response is forwarded to DataMgr.
 */
using LitJson;

namespace Wizard {
    public class StoryInfoTask : BaseTask {
        #region Constructors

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

        protected override int Parse() {
            int result = base.Parse();
            if(result != 1) {
                return result;
            }

            // Clearing first makes each successful call replace the list instead of appending to
            // it; a failed call returns earlier and leaves the old list in place.
            Data.StoryInfo.DataList.Clear();
            JsonData storyMasterList = this.ResponseData["data"]["story_master_list"];
            // Entries are appended in response order, so DataList keeps the server's chapter
            // order.
            for(int chapterIndex = 0; chapterIndex < storyMasterList.Count; ++chapterIndex) {
                JsonData chapterData = storyMasterList[chapterIndex];
                StoryInfoData storyInfoData = new StoryInfoData();
                storyInfoData.story_id = chapterData["story_id"].ToInt();
                storyInfoData.chara_id = chapterData["chara_id"].ToInt();
                storyInfoData.chapter_id = chapterData["chapter_id"].ToInt();
                storyInfoData.next_chapter_id = chapterData["next_chapter_id"].ToInt();
                storyInfoData.x_coordinate = chapterData["x_coordinate"].ToString();
                storyInfoData.y_coordinate = chapterData["y_coordinate"].ToString();
                // These flags arrive as integers, and only the value 1 counts as true; 0, 2 or any
                // other number gives false.
                storyInfoData.ShowCoordinate = chapterData["show_coordinate"].ToInt() == 1;
                storyInfoData.ShowSubitles = chapterData["show_subtitles"].ToInt() == 1;
                storyInfoData.IsEnableDragMapBG = chapterData["is_camera_ movable"].ToInt() == 1;
                storyInfoData._isExistBattle = chapterData["battle_exists"].ToBoolean();
                storyInfoData._enemyCharaId = chapterData["enemy_chara_id"].ToInt();
                storyInfoData._enemyClassId = chapterData["enemy_class"].ToInt();
                storyInfoData.enemy_ai_id = chapterData["enemy_ai_id"].ToInt();
                storyInfoData.bg_file_name = chapterData["bg_file_name"].ToString();
                storyInfoData.battle3dfield_id = chapterData["battle3dfield_id"].ToInt();
                string bgmIdText = chapterData["bgm_id"].ToString();
                // A bgm id of "0" is stored as "NONE"; any other text, such as "12", is kept as
                // is.
                string bgmId = (!(bgmIdText == "0") ? bgmIdText : "NONE");
                storyInfoData.bgm_id = bgmId;
                storyInfoData.IsMaintenanceChapter = chapterData["is_maintenance_chapter"].ToBoolean();
                storyInfoData.is_released = chapterData["is_released"].ToBoolean();
                // These keys are optional; a chapter without them gets an empty string.
                storyInfoData.chapter_effect_path = chapterData.Keys.Contains("chapter_effect_path")
                                                        ? chapterData["chapter_effect_path"].ToString()
                                                        : "";
                storyInfoData.chapter_clear_text_id = chapterData.Keys.Contains("chapter_clear_text_id")
                                                          ? chapterData["chapter_clear_text_id"].ToString()
                                                          : "";
                // The reward array is sized from story_reward's count, so an empty list yields a
                // zero-length array.
                storyInfoData.reward = new StoryInfoData.StoryReward[chapterData["story_reward"].Count];
                for(int rewardIndex = 0; rewardIndex < storyInfoData.reward.Length; ++rewardIndex) {
                    JsonData rewardData = chapterData["story_reward"][rewardIndex];
                    storyInfoData.reward[rewardIndex] = new StoryInfoData.StoryReward();
                    storyInfoData.reward[rewardIndex].reward_type = rewardData["reward_type"].ToInt();
                    storyInfoData.reward[rewardIndex].RewardUserGoodsId = rewardData["reward_detail_id"].ToLong();
                    storyInfoData.reward[rewardIndex].reward_number = rewardData["reward_number"].ToInt();
                }

                // Each battle setting is keyed by its deck_class_id: the id joins
                // AvailableDeckClassList and indexes every override for that deck class.
                for(int settingIndex = 0; settingIndex < chapterData["battle_settings"].Count; ++settingIndex) {
                    JsonData settingData = chapterData["battle_settings"][settingIndex];
                    int key = settingData["deck_class_id"].ToInt();
                    storyInfoData.AvailableDeckClassList.Add(key);
                    storyInfoData.player_emotion_override.Add(key, settingData["player_emotion_override"].ToInt());
                    storyInfoData.enemy_emotion_override.Add(key, settingData["enemy_emotion_override"].ToInt());
                    storyInfoData.chara_id_override.Add(key, settingData["skin_id_override"].ToInt());
                    storyInfoData.battle3dfield_id_override.Add(key, settingData["battle3dfield_id_override"].ToInt());
                    string bgmIdOverrideText = settingData["bgm_id_override"].ToString();
                    // This is the same "0" to "NONE" mapping as the chapter-level bgm id.
                    string bgmIdOverride = (!(bgmIdOverrideText == "0") ? bgmIdOverrideText : "NONE");
                    storyInfoData.bgm_id_override.Add(key, bgmIdOverride);
                    storyInfoData.AddDeckSkinIdOverride(key, settingData["deck_skin_id_override"].ToInt());
                }

                // sub_chapters is optional; without it, SubChapterDatas is left as created.
                if(chapterData.Keys.Contains("sub_chapters")) {
                    JsonData subChapters = chapterData["sub_chapters"];
                    for(int subChapterIndex = 0; subChapterIndex < subChapters.Count; ++subChapterIndex) {
                        storyInfoData.SubChapterDatas.Add(new StoryInfoData.SubChapterData(subChapters[subChapterIndex]));
                    }
                }

                // This must run after SubChapterDatas is filled, because the clear status is taken
                // from the sub-chapters whenever any exist.
                storyInfoData.ClearStatus = GetChapterClearStatus(chapterData, storyInfoData);
                Data.StoryInfo.DataList.Add(storyInfoData);
            }

            // The list is only forwarded when present; otherwise DataMgr's maintenance card ids
            // are not touched here.
            if(this.ResponseData["data"].Keys.Contains("maintenance_card_list")) {
                GameMgr.GetIns().GetDataMgr().SetMaintenanceCardIds(this.ResponseData["data"]["maintenance_card_list"]);
            }

            return result;
        }

        /// <summary>
        /// Sub-chapters decide first. Otherwise is_finish gives Cleared, then is_skipped gives
        /// AlreadyRead, and anything else gives NotCleared. A chapter that is both finished and
        /// skipped is Cleared.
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
