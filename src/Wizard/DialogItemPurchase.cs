/*
 * Instantiates the item purchase panel and, when its Init callback runs, places it in an
 * extra-large closable dialog titled from system text with a close button.
 */
using Cute;
using UnityEngine;
using Wizard.Scripts.Network.Data;

namespace Wizard
{
	public class DialogItemPurchase : MonoBehaviour
	{
		[SerializeField]
		private ItemPurchase itemPurchaseOriginal;

		public void CreateItemPurcahseDialog()
		{
			var itemPurchase = GameObject.Instantiate<ItemPurchase>(itemPurchaseOriginal);
			// The dialog is built only when Init invokes this callback; until then the copy is not
			// parented to any dialog.
			itemPurchase.Init(() => 
			{
				var dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetSize(DialogBase.Size.XL);
				dialog.SetObj(itemPurchase.gameObject);
				dialog.SetTitleLabel(Data.SystemText.Get("Shop_0128"));
				dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
			});
		}
	}
}
