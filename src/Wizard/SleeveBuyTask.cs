/*
 * Buys a sleeve product. SetParameter stores the series, product and sales type, and after a
 * successful reply Parse updates the player's owned goods from the returned reward list.
 */
using System;

using Cute;
using LitJson;

using UnityEngine;
using UnityEngine.Networking;
namespace Wizard
{
    public class SleeveBuyTask : BaseTask
    {
        public class SleeveBuyTaskParam : BaseParam
        {
            public int series_id;
            public int product_id;
            public int sales_type;

        }

        public SleeveBuyTask()
        {
			type = ApiType.Type.SleeveBuy;
        }
			
			/// <summary>
		/// set param of the sleeve buy api.
		/// </summary>
        public void SetParameter(int series_id,int productId,ShopCommonUtility.SalesType sales_type)
        {
            SleeveBuyTaskParam param = new SleeveBuyTaskParam();          
            param.series_id = series_id;
            param.product_id = productId;
            // The sales type enum is sent as its integer value.
            param.sales_type = (int) sales_type;

            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();
			// Only a base result of 1 goes on to read the reward list; any other code is returned
			// as is and leaves owned goods unchanged.
			if (result != 1)
				return result;

			PlayerStaticData.UpdateHaveUserGoodsNumByJsonData( ResponseData["data"]["reward_list"]);

            return result;
        }
    }

}
