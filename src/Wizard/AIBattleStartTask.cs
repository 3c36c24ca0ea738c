/*
 * Chooses the AI battle start endpoint from the current format and battle type. On a successful
 * response it builds a fresh Data.AIBattleStartData holding the AI id, the turn state and one
 * user-info dictionary for each side. Missing fields never throw. They fall back to -1, to "NONE"
 * for text, or to 100000 for honourId.
 */
using LitJson;
using Wizard.Scripts.Network;

namespace Wizard
{
    public class AIBattleStartTask : BaseTask
    {
        public AIBattleStartTask()
        {
            // The rank endpoints are the default. Rotation picks the rotation variant, and every
            // other format picks unlimited.
            type = Data.CurrentFormat == Format.Rotation
                ? ApiType.Type.AI_BATTLE_START_RANK_ROTATION
                : ApiType.Type.AI_BATTLE_START_RANK_UNLIMITED;
            
            // This must run after the rank choice so that free battle replaces it. Format is
            // mapped the same way here.
            if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.FreeBattle)
            {
                type = Data.CurrentFormat == Format.Rotation
                    ? ApiType.Type.AI_BATTLE_START_FREE_ROTATION
                    : ApiType.Type.AI_BATTLE_START_FREE_UNLIMITED;
            }
        }
        protected override int Parse()
        {
           
            // If the base parse fails, the method returns early and leaves the previous
            // Data.AIBattleStartData as it was.
            var eResult = base.Parse();
            if (eResult != SUCCESS)
                return eResult;

            var data = ResponseData["data"];
            // A new object is created on every successful parse, so no value carries over from an
            // earlier battle.
            Data.AIBattleStartData = new AIBattleStartData();
            Data.AIBattleStartData.Data.AIid = data.Keys.Contains("ai_id") ? data["ai_id"].ToInt() : -1;
			Data.AIBattleStartData.TurnState = data.Keys.Contains("turnState") ? data["turnState"].ToInt() : -1;
            SetAIBattleStartDetail(Data.AIBattleStartData.Data.SelfInfo, data, "self_info");
            SetAIBattleStartDetail(Data.AIBattleStartData.Data.OppoInfo, data, "oppo_info");

            return eResult;
        }

        /// <summary>
        /// Fills info.DataDictionary from data[userKey]. If the key is absent it returns without
        /// adding anything, so that side's dictionary stays as it was.
        /// </summary>
        private void SetAIBattleStartDetail(AIBattleStartDetail.UserInfo info, LitJson.JsonData data, string userKey)
        {
            LitJson.JsonData tempData = null; 
            if (data.Keys.Contains(userKey)) 
               tempData = data[userKey];

            if (tempData == null)
                return;

            info.DataDictionary.Add("country_code", tempData.Keys.Contains("country_code") ? tempData["country_code"] : "NONE"); 
            info.DataDictionary.Add("userName", tempData.Keys.Contains("userName") ? tempData["userName"] : "NONE");
            // sleeveId and emblemId are read as long and the other ids as int. Each is stored as
            // -1 when its key is absent.
            info.DataDictionary.Add("sleeveId", tempData.Keys.Contains("sleeveId") ? tempData["sleeveId"].ToLong() : -1);
            info.DataDictionary.Add("emblemId", tempData.Keys.Contains("emblemId") ? tempData["emblemId"].ToLong() : -1);
            info.DataDictionary.Add("degreeId", tempData.Keys.Contains("degreeId") ? tempData["degreeId"].ToInt() : -1);
            info.DataDictionary.Add("fieldId", tempData.Keys.Contains("fieldId") ? tempData["fieldId"].ToInt() : -1);
            info.DataDictionary.Add("isOfficial", tempData.Keys.Contains("isOfficial") ? tempData["isOfficial"].ToInt() : -1);
            info.DataDictionary.Add("oppoId", tempData.Keys.Contains("oppoId") ? tempData["oppoId"].ToInt() : -1);
            info.DataDictionary.Add("seed", tempData.Keys.Contains("seed") ? tempData["seed"].ToInt() : -1);
            info.DataDictionary.Add("rank", tempData.Keys.Contains("rank") ? tempData["rank"].ToInt() : -1);
            info.DataDictionary.Add("battlePoint", tempData.Keys.Contains("battlePoint") ? tempData["battlePoint"].ToInt() : -1);
            info.DataDictionary.Add("classId", tempData.Keys.Contains("classId") ? tempData["classId"].ToInt() : -1);
            info.DataDictionary.Add("charaId", tempData.Keys.Contains("charaId") ? tempData["charaId"].ToInt() : -1);
            info.DataDictionary.Add("isMasterRank", tempData.Keys.Contains("isMasterRank") ? tempData["isMasterRank"].ToInt() : -1);
            info.DataDictionary.Add("masterPoint", tempData.Keys.Contains("masterPoint") ? tempData["masterPoint"].ToInt() : -1);
            // An absent honourId defaults to 100000 rather than -1.
            info.DataDictionary.Add("honourId", tempData.Keys.Contains("honourId") ? tempData["honourId"].ToInt() : 100000);
        }
    }
}
