/*
 * Sends a class ID and a leader skin ID and keeps that parameter object in a field. After a
 * successful reply, it reuses the same two IDs to set the class's current character to the
 * character that owns the skin. SetParameter has to run before the reply is parsed, because Parse
 * reads the stored field.
 */
using LitJson;
using Wizard;

namespace Wizard
{
    public class LeaderSkinUpdateTask : BaseTask
    {
        //int  leader_skin_id    リーダーアバタースキンのid情報

        public LeaderSkinUpdateTask()
        {
            type = ApiType.Type.LeaderSkinUpdate;
            // Starts as null and is filled only by SetParameter.
            _param = null;
        }

        public void SetParameter(int class_id, int leader_skin_id)
        {
            _param = new LeaderSkinUpdateTaskParam();
            _param.class_id = class_id;
            _param.leader_skin_id = leader_skin_id;
            Params = _param;
        }

        //Reqest
        LeaderSkinUpdateTaskParam _param;

        public class LeaderSkinUpdateTaskParam : BaseParam
        {
            public int class_id;        //クラスID
            public int leader_skin_id;  //リーダーアバタースキンのid情報
        }

        protected override int Parse()
        {
            int ret = base.Parse();

            if (ret != (int)ApiType.Code.Success)
            {
                return ret;
            }

            var dataMgr = GameMgr.GetIns().GetDataMgr();

            // The skin ID is resolved to character data only to obtain its chara_id, which then
            // becomes the current character of the given class.
            ClassCharacterMasterData charaPrm = dataMgr.GetCharaPrmBySkinId(_param.leader_skin_id);
            ClassCharaPrm classCharaPrm = dataMgr.GetClassPrm(_param.class_id);
            classCharaPrm.SetCurrentCharaId(charaPrm.chara_id);

            return ret;
        }
    }
}
