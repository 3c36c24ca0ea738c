/*
 * Loads the list of story sections and rebuilds Data.StorySection.DataList, with one
 * StorySectionData per entry of section_list. Besides copying flags and counts, Parse resolves two
 * display texts per section through the master story-section title table: the name from the
 * entry's text id, and a numbered label built from the section id.
 */
namespace Wizard {
    public class StorySectionTask : BaseTask {
        #region Constructors

        public StorySectionTask(bool isLimited = false) {
            this.type = isLimited
                            ? global::Wizard.ApiType.Type.LimitedStorySection
                            : global::Wizard.ApiType.Type.StorySection;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The flag is sent as a bool field rather than as 0 or 1.
        /// </summary>
        public void SetParameter(bool isDispFirstTips) {
            var param = new StorySectionTaskParam();
            param.is_disp_first_tips = isDispFirstTips;
            this.Params = param;
        }

        protected override int Parse() {
            int result = base.Parse();
            if(result != 1) {
                return result;
            }

            // The list is cleared first, so each successful call replaces the sections; a failure
            // returns earlier and keeps the old list.
            Data.StorySection.DataList.Clear();
            var responseData = this.ResponseData["data"]["section_list"];
            for(int i = 0; i < responseData.Count; i++) {
                var storySectionData = new StorySectionData();
                storySectionData.Id = responseData[i]["section_id"].ToInt();
                storySectionData.ImageName = responseData[i]["image_name"].ToString();
                storySectionData.IsLeaderSelect = responseData[i]["is_leader_select"].ToBoolean();
                storySectionData.IsFinish = responseData[i]["is_finished"].ToBoolean();
                storySectionData.IsUnderMaintenance = responseData[i]["is_under_maintenance"].ToBoolean();
                storySectionData.ReleasedCharaCount = responseData[i]["released_chara_count"].ToInt();
                storySectionData.FinishedCharaCount = responseData[i]["finished_chara_count"].ToInt();
                storySectionData.BackGroundId = responseData[i]["back_ground_id"].ToInt();
                storySectionData.IsEnableSkip = responseData[i]["is_skip_enabled"].ToBoolean();
                // is_new and is_spoiler are optional and default to false.
                storySectionData.IsNew = responseData[i].GetValueOrDefault("is_new", false);
                storySectionData.IsSpoiler = responseData[i].GetValueOrDefault("is_spoiler", false);

                // spoiler_message is read only for spoiler sections, and defaults to an empty
                // string when it is absent.
                if(storySectionData.IsSpoiler) {
                    storySectionData.SpoilerMessage = responseData[i]
                        .GetValueOrDefault("spoiler_message", string.Empty);
                }

                string textId1 = responseData[i]["name"].ToString();
                storySectionData.Name = Data.Master.GetStorySectionTitleText(textId1);

                // D2 pads the id to at least two digits: section 3 gives "story_section_no_03",
                // section 12 gives "story_section_no_12", and section 123 gives
                // "story_section_no_123".
                const string FORMAT_STORY_SECTION_NO = "story_section_no_{0:D2}";
                var textId2 = string.Format(FORMAT_STORY_SECTION_NO, storySectionData.Id);
                storySectionData.NameNo = Data.Master.GetStorySectionTitleText(textId2);

                Data.StorySection.DataList.Add(storySectionData);
            }

            return result;
        }

        #endregion Methods

        public class StorySectionTaskParam : BaseParam {
            #region Fields

            public bool is_disp_first_tips;

            #endregion Fields

            #region Constructors

            public StorySectionTaskParam() {
            }

            #endregion Constructors
        }
    }
}
