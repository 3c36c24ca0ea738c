/*
 * Fetches the sleeves the player owns and, on success, records each returned sleeve id in two
 * places: the master sleeve manager and the loaded acquired-sleeve list.
 */
namespace Wizard {
    public class SleeveListTask : BaseTask {
        public SleeveListTask() {
            this.type = ApiType.Type.SleeveList;
        }

        protected override int Parse() {
            int result = base.Parse();
            if(result != 1) {
                return result;
            }

            LitJson.JsonData jsonData = this.ResponseData["data"];
            for(int index = 0; index < jsonData.Count; ++index) {
                long sleeveId = jsonData[index]["sleeve_id"].ToLong();
                Data.Master.SleeveMgr.Acquired(sleeveId);
                // The list stores ids as int, so the long sleeve_id is narrowed here.
                Data.Load.data._acquiredSleeveList.Add((int)sleeveId);
            }

            return result;
        }
    }
}
