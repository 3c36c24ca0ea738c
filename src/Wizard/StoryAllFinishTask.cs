/*
 * Reports completion of all sub-stories of a story, using the limited or regular API according to
 * the constructor flag. On success nothing is stored. On failure, the result code is passed to
 * DeleteRecoveryFileIfBattleAlreadyEnded before being returned.
 */
namespace Wizard {
    public class StoryAllFinishTask : BaseTask {
        #region Constructors

        public StoryAllFinishTask(bool isLimited) {
            this.type = isLimited
                            ? global::Wizard.ApiType.Type.LimitedStoryAllFinish
                            : global::Wizard.ApiType.Type.StoryAllFinish;
        }

        #endregion Constructors

        #region Methods

        public void SetParameter(StoryInfoData storyInfoData) {
            var param = new StoryFinishTaskParam();
            // The ids come from the StoryInfoData's sub-story list rather than being passed in
            // directly.
            param.story_ids = storyInfoData.GetSubStoryIds();
            this.Params = param;
        }

        protected override int Parse() {
            int result = base.Parse();
            if(result != 1) {
                this.DeleteRecoveryFileIfBattleAlreadyEnded(result);
                return result;
            }

            return result;
        }

        #endregion Methods

        public class StoryFinishTaskParam : BaseParam {
            #region Fields

            public int[] story_ids;

            #endregion Fields

            #region Constructors

            public StoryFinishTaskParam() {
            }

            #endregion Constructors
        }
    }
}
