/*
 * Opens the spot-card exchange dialog. On first use it starts the first-time tips, waits until
 * they are active plus half a second, and then builds the dialog; otherwise it builds the dialog
 * at once. Building creates an XL close dialog that hosts a new SpotCardExchange copy, which is
 * initialised after being attached.
 */
using System.Collections;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// スポットカード交換所のダイアログ
	/// </summary>
	public class SpotCardExchangeDialog: MonoBehaviour
	{
		// スポットカード交換所ダイアログの深度
		private const int EXCHANGE_DIALOG_DEPTH = 900;

		[SerializeField]
		private SpotCardExchange _spotCardExchangeOriginal = null;

		public void CreateSpotCardExchangeDialog()
		{
			if (FirstTips.IsFirstTipsOpen(FirstTips.TipsType.SpotCardExchange))
			{
				CreateDialogWithFirstTips();
			}
			else
			{
				CreateDialog();
			}
		}

		private void CreateDialog()
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetSize(DialogBase.Size.XL);
			dialog.SetTitleLabel(Data.SystemText.Get("Shop_0149"));
			dialog.SetLayer("MyPage");
			dialog.SetPanelDepth(EXCHANGE_DIALOG_DEPTH);

			SpotCardExchange spotCardExchange = (SpotCardExchange)Instantiate(_spotCardExchangeOriginal);
			dialog.SetObj(spotCardExchange.gameObject);
			// Init starts the atlas load and the list request on the attached copy.
			spotCardExchange.Init();
		}

		// 初回チュートリアルを表示してからダイアログを作成する
		private void CreateDialogWithFirstTips()
		{
			UIManager.GetInstance().StartFirstTips(FirstTips.TipsType.SpotCardExchange);
			StartCoroutine(CreateDialogAfterOpenFirstTips());
		}

		private IEnumerator CreateDialogAfterOpenFirstTips()
		{
			UIManager uiMgr = UIManager.GetInstance();
			// Polls each frame until the tips report active; this waits for them to open, not to
			// close.
			while (!uiMgr.IsActiveFirstTips())
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.5f);

			CreateDialog();
		}
	}
}
