/*
 * Requests quest mission info and, only when the base parse returns 1, stores a QuestMissionInfo
 * built from the data node in Data.QuestMissionInfo. On any other result the earlier value is
 * kept.
 */
namespace Wizard
{
    /// <summary>
    /// クエストのミッション情報
    /// </summary>
    public class QuestMissionInfoTask : BaseTask
    {
        public QuestMissionInfoTask()
            : base()
        {
            type = ApiType.Type.QuestMission;
        }

        protected override int Parse()
        {
            var result = base.Parse();
            if (result != 1)
            {
                return result;
            }

            Data.QuestMissionInfo = new QuestMissionInfo(this.ResponseData["data"]);

            return result;
        }
    }
}
