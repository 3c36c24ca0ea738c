/*
 * Loads each format's grand master period records into the cached user rank data and sets
 * UserRank.IsGrandMasterAvailability. An empty data object clears the flag. Otherwise each format
 * index from 0 up to Format.Max is read from user_period_master_point, keyed by the API name that
 * Data.FormatConvertApi gives for it.
 */
namespace Wizard
{
    using LitJson;
    using System;

    public class GetGrandMasterTask : BaseTask
    {
        public GetGrandMasterTask()
        {
            type = ApiType.Type.GrandMaster;
        }

        protected override int Parse()
        {
            var result = base.Parse();
            if (result != 1) { return result; }

            if (ResponseData["data"].Count != 0) {
                for (int i = 0; i < (int)Format.Max; i++) {
                    var eachData = ResponseData["data"]["user_period_master_point"][Data.FormatConvertApi((Format)i).ToString()];
                    for (int j = 0; j < eachData.Count; j++) {
                        var data = eachData[j];
                        // Entry j of each response list fills slot j of the parallel id,
                        // periodNum, masterPoint and rankId arrays for format i. An entry without
                        // a rank field stores 0.
                        var eachGrandMasterData = Data.Load.data._userRank[i].grandMasterData;
                        eachGrandMasterData.id[j]           = data["ranking_period_id"].ToInt();
                        eachGrandMasterData.periodNum[j]    = data["ranking_period_num"].ToInt();
                        eachGrandMasterData.masterPoint[j]  = data["master_point"].ToInt();
                        eachGrandMasterData.rankId[j]       = data.Keys.Contains("rank") ? data["rank"].ToInt() : 0;
                    }
                }
                UserRank.IsGrandMasterAvailability = true;
            } else {
                UserRank.IsGrandMasterAvailability = false;
            }
            return result;
        }
    }
}
