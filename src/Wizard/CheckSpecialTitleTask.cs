/*
 * Requests the special-title check and, on success, copies the returned title image id into the
 * shared DataMgr.
 */
namespace Wizard
{
	public class CheckSpecialTitleTask : BaseTask
	{
		public CheckSpecialTitleTask()
		{
			this.type = global::Wizard.ApiType.Type.CheckSpecialTitle;
		}

		/// <summary>
		/// This is not an override of Parse, so the caller must invoke it; a base result other than
		/// 1 is returned untouched.
		/// </summary>
		public int ParseTitleCheckData()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			LitJson.JsonData responseData = this.ResponseData["data"];
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			// When the key is absent, TitleImageType keeps its previous value.
			if (responseData.Keys.Contains("title_image_id"))
			{
				dataMgr.TitleImageType = (TitleUI.ImageType)responseData["title_image_id"].ToInt();
			}
			return result;
		}
	}
}
