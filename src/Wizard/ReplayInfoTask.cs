/*
 * Fetches the replay list. SetParameter attaches an empty parameter object, and Parse turns each
 * element of the data array into a ReplayInfoItem and assigns the new list to
 * Data.ReplayInfo.Items.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard
{
    /// <summary>
    /// リプレイ一覧
    /// </summary>
    public class ReplayInfoTask : BaseTask
    {
        public ReplayInfoTask() : base()
        {
            type = ApiType.Type.ReplayInfo;
        }

        public void SetParameter()
        {
            var param = new ReplayInfoTaskParam();

            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();

            if (result != 1)
            {
                return result;
            }

            // The list is built completely before it is assigned, and a failed base parse returns
            // earlier, so the previous items stay in place.
            List<ReplayInfoItem> items = new List<ReplayInfoItem>();

            JsonData data = this.ResponseData["data"];

            for (int i = 0; i < data.Count; i++)
            {
                items.Add(new ReplayInfoItem(data[i]));
            }

            Data.ReplayInfo.Items = items;

            return result;
        }

        public class ReplayInfoTaskParam : BaseParam
        {
        }


    }
}
