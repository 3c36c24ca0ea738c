/*
 * Reads the player's emblem list from a successful reply and marks each emblem ID as acquired in
 * the emblem master. This class sets no request parameters of its own.
 */
using LitJson;
using Wizard;

namespace Wizard
{
    public class EmblemInfoTask : BaseTask
    {
        //long emblem_id       プレゼント付与されたエンブレムID

        public EmblemInfoTask()
        {
            type = ApiType.Type.EmblemInfo;
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            if (ret != (int)ApiType.Code.Success)
            {
                return ret;
            }

            var userEmblemList = ResponseData["data"]["user_emblem_list"];
            for (int i = 0; i < userEmblemList.Count; i++)
            {
                // Emblem IDs are read as long, unlike the int degree IDs, matching the long field
                // used by the emblem update request.
                var emblemId = userEmblemList[i]["emblem_id"].ToLong();
                Data.Master.EmblemMgr.Acquired(emblemId);
            }
            return ret;
        }
    }
}
