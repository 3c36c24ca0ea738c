/*
 * Fetches the player's owned leader skin IDs. On success, it marks the matching class character
 * master data as acquired. The request carries only an empty base parameter object.
 */
using LitJson;
using Wizard;

namespace Wizard
{
    public class LeaderSkinInfoTask : BaseTask
    {
        //int leader_skin_id    リーダーアバタースキンのid情報

        public LeaderSkinInfoTask()
        {
            type = ApiType.Type.LeaderSkinInfo;
        }

        public void SetParameter()
        {
            var p = new BaseParam();
            Params = p;
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            if (ret != (int)ApiType.Code.Success)
            {
                return ret;
            }

            var userLeaderSkinList = ResponseData["data"]["user_leader_skin_ids"];
            for (int i = 0; i < userLeaderSkinList.Count; i++)
            {
                // Entries are bare integers rather than objects. A skin ID with no matching
                // character data is skipped by the null check instead of stopping the loop.
                var skinId = userLeaderSkinList[i].ToInt();
                ClassCharacterMasterData charaPrm = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(skinId);
                if (charaPrm != null)
                {
                    charaPrm.Acquired();
                }
            }
            return ret;
        }

    }
}
