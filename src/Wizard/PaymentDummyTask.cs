/*
 * Sends a crystal amount to this API and, on success, loads the returned crystal totals into
 * cached data. It then refreshes the crystal display on my-page, and on the gacha and crystal shop
 * screens only when their instances exist.
 */
using Cute;
using Wizard.UI;

namespace Wizard
{
	public class PaymentDummyTask : BaseTask
	{
		public class PaymentDummyTaskParam : BaseParam
		{
			public int crystal;
		}

		public PaymentDummyTask()
		{
			base.type = ApiType.Type.PaymentDummy;
		}

		public void SetParameter(int crystal)
		{
			PaymentDummyTaskParam base_prm = new PaymentDummyTaskParam();
			base_prm.crystal = crystal;
			Params = base_prm;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			// The whole data object is handed to SetUserCrystalCount, which reads the totals from
			// it.
			Data.Load.data._userCrystalCount.SetUserCrystalCount(ResponseData["data"]);
			MyPageMenu.Instance.UpdateCrystalCount();
			if (GachaUI.GetInstance() != null)
			{
				GachaUI.GetInstance().UpdateUserItemCount();
			}
			if (NtShopCrystalBuy.GetInstance() != null)
			{
				NtShopCrystalBuy.GetInstance().UpdateCrystalCount();
			}
			return result;
		}
	}
}
