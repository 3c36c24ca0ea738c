/*
 * Requests the player's degrees and, when the reply parses successfully, marks each degree ID
 * listed under data.user_degree_list as acquired in the degree master. Degrees are only added
 * here, never cleared. SetParameter takes an optional degree ID that defaults to 0.
 */
using LitJson;
using Wizard;


namespace Wizard
{
    public class DegreeInfoTask : BaseTask
    {
        //int degree_id       プレゼント付与された学位ID

        public DegreeInfoTask()
        {
            type = ApiType.Type.DegreeInfo;
        }

        public void SetParameter(int degree_id = 0)
        {
            var p = new DegreeInfoTaskParam();
            p.degree_id = degree_id;
            Params = p;
        }

        public class DegreeInfoTaskParam : BaseParam
        {
            public int degree_id;
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            if (ret != (int)ApiType.Code.Success)
            {
                return ret;
            }

            var degreeIdList = ResponseData["data"]["user_degree_list"];
            for (int i = 0; i < degreeIdList.Count; i++)
            {
                // Each list entry is an object whose degree_id is cast to int; an empty list marks
                // nothing and still returns success.
                int degreeId = (int)degreeIdList[i]["degree_id"];
                Data.Master.DegreeMgr.Acquired(degreeId);
            }
            return ret;
        }
    }
}
