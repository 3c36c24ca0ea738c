/*
 * Exchanges crystals for the given number of gacha items. On success, it stores the new crystal
 * count and refreshes the screens that show it. MyPageMenu is updated without a check, while the
 * gacha, crystal shop and two-pick headers are updated only when their instance exists.
 */
using UnityEngine;
using LitJson;
using Cute;

namespace Wizard
{
	public class GachaCrystalBuyTask : BaseTask
	{
		public GachaCrystalBuyTask () 
		{
			type = ApiType.Type.GachaCrystalBuy;
		}

		public void SetParameter (
			int exchange_num)
		{
			GachaCrystalBuyTaskParam param = new GachaCrystalBuyTaskParam ();
			param.exchange_num = exchange_num;
			Params = param;
		}

		protected override int Parse()
		{
			int result_code = base.Parse ();
			if (result_code != (int)CuteNetworkDefine.ResultCode.DataManager_Result_Success)
				return result_code;
			
			var data = ResponseData ["data"];
			Data.Load.data._userCrystalCount.SetUserCrystalCount (data);
			MyPageMenu.Instance.UpdateCrystalCount ();

			if(GachaUI.GetInstance() != null) {
				GachaUI.GetInstance().UpdateUserItemCount();
			}

			if(NtShopCrystalBuy.GetInstance() != null) {
				NtShopCrystalBuy.GetInstance().UpdateCrystalCount();
			}

			if(TwoPickHeadLine.GetInstance() != null) {
				TwoPickHeadLine.GetInstance().UpdateUI();
			}

            return result_code;
		}

		/// <summary>
		/// exchange_num is the only field this param sends.
		/// </summary>
		public class GachaCrystalBuyTaskParam : BaseParam 
		{
			public int exchange_num;
		}
	}
}
