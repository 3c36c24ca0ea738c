/*
 * Runs the sealed-mode button on My Page: a click opens either an entry flow or a resume prompt,
 * depending on whether the player has already joined. The entry dialog hosts prefab content that
 * reports a chosen pay type to ShowEntryConfirmDialog. That opens a confirm dialog layered above
 * the entry dialog. Confirming closes the stored entry dialog and calls EntrySealed. EntrySealed
 * may first buy gacha crystals, then sends the entry request and switches to the Sealed view.
 * _entryDialog is the state shared between the entry step and the confirm step.
 */
using static Cute.Toolbox;
using static Wizard.MyPage;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Container;
using Wizard.Scripts.Network.Data.TaskData.Task.PackWebApi;

namespace Wizard
{
	public class MyPageTransitionButtonSealed : MyPageTransitionButton
	{
		/// <summary>
		/// The prefab is cloned into the entry dialog body, and its Init receives the entry data
		/// and ShowEntryConfirmDialog as the callback for the pay choice.
		/// </summary>
		[SerializeField] private ArenaCommonEntryDialog _entryDialogPrefab;

		[SerializeField] private SealedEntryConfirmDialog _entryConfirmDialogPrefab;

		/// <summary>
		/// Panel depth given to the confirm dialog, which opens while the entry dialog is still
		/// shown.
		/// </summary>
		private const int ENTRY_CONFIRM_DIALOG_DEPTH = 10;

		/// <summary>
		/// Set only by ShowEntryDialog and closed by the confirm button, so the confirm step relies
		/// on an entry dialog having been opened first.
		/// </summary>
		private DialogBase _entryDialog;

		/// <summary>
		/// Reads through to the shared arena data on every access; nothing is cached in this class.
		/// </summary>
		public SealedMyPageResponseData SealedMyPageResponseData =>
			Data.ArenaData.SealedMyPageResponseData;

		protected override void ButtonClickCallback()
		{
			// Players who have not joined go to the entry flow, and joined players get the resume
			// prompt.
			if (!SealedMyPageResponseData.EntryData.isJoin)
			{
				ShowEntryDialog();
			}
			else
			{
				ShowResumeConfirmDialog();
			}
		}

		private void ShowEntryDialog()
		{
			var systemText = Data.SystemText;

			var commonDialog = UIManager.GetInstance().CreateDialogClose();
			commonDialog.SetSize(DialogBase.Size.M);
			commonDialog.SetTitleLabel(systemText.Get("Sealed_Entry_0001"));
			commonDialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

			// プレハブからダイアログへコンテンツを挿入する。
			var dialogObj = Instantiate(_entryDialogPrefab.gameObject).GetComponent<ArenaCommonEntryDialog>();
			dialogObj.Init(systemText.Get("Sealed_Entry_0002"),
				systemText.Get("Sealed_Entry_0003"),
				WebViewHelper.WebViewType.SEALED_GACHARATE,
				SealedMyPageResponseData.EntryData,
				ShowEntryConfirmDialog,
				commonDialog,
				true);

			// ダイアログへコンテンツをセット。
			commonDialog.SetObj(dialogObj.gameObject);

			_entryDialog = commonDialog;
		}

		private void ShowEntryConfirmDialog(ArenaData.eARENA_PAY payType)
		{
			var systemText = Data.SystemText;

			// SE を既存の画面遷移SEに変更、エントリー直後の画面遷移でSEが再生されないのを防ぐ
			var commonDialog = UIManager.GetInstance().CreateDialogClose();
			commonDialog.SetPanelDepth(ENTRY_CONFIRM_DIALOG_DEPTH);
			commonDialog.SetSize(DialogBase.Size.M);
			commonDialog.SetTitleLabel(systemText.Get("Sealed_Entry_0001"));
			commonDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			commonDialog.SetButtonText(systemText.Get("Dia_Arena_003_Button"));

			// The button plays no sound because the entry request's callback plays
			// SYS_BTN_DECIDE_TRANS once the request completes.
			commonDialog.ClickSe_Btn1 = Se.TYPE.NONE;

			// The captured payType is the value the entry content passed to this method.
			commonDialog.onPushButton1 = () =>
			{
				_entryDialog.Close();
				EntrySealed(payType);
			};

			// プレハブからダイアログへコンテンツを挿入する。
			var dialogObj = Instantiate(_entryConfirmDialogPrefab.gameObject)
				.GetComponent<SealedEntryConfirmDialog>();
			dialogObj.Init(SealedMyPageResponseData, payType);

			// ダイアログへコンテンツをセット。
			commonDialog.SetObj(dialogObj.gameObject);
		}

		private void EntrySealed(ArenaData.eARENA_PAY payType)
		{
			// True when crystals overall cover the cost but gacha crystals alone do not, e.g. cost
			// 100, crystal 80, gacha 30: 110 ≥ 100 and 30 < 100, so it is true. With gacha 120 it
			// is false, and with a total of 90 it is also false.
			var isBuyingGachaCrystalBeforeEntry = (PlayerStaticData.UserCrystalCount +
			                                       PlayerStaticData.UserGachaCrystalCount) >=
			                                      SealedMyPageResponseData.EntryData.crystalCost &&
			                                      PlayerStaticData.UserGachaCrystalCount <
			                                      SealedMyPageResponseData.EntryData.crystalCost;
			var beforeEntryBuyGachaCrystalCount = 0;
			// Only the CaiQuan pay type buys first. With the numbers above it buys 100 − 30 = 70.
			if (payType == ArenaData.eARENA_PAY.CaiQuan && isBuyingGachaCrystalBeforeEntry)
			{
				beforeEntryBuyGachaCrystalCount = SealedMyPageResponseData.EntryData.crystalCost -
				                                  PlayerStaticData.UserGachaCrystalCount;
				var gachaCrystalBuyTask = new GachaCrystalBuyTask();
				gachaCrystalBuyTask.SetParameter(beforeEntryBuyGachaCrystalCount);
				// The entry task starts inside the purchase callback, so entry is sent only after
				// the purchase request returns.
				StartCoroutine(NetworkManager.Connect(gachaCrystalBuyTask, r =>
				{
					StartCoroutine(NetworkManager.Connect(new SealedEntryTask(payType), resultCode =>
					{
						// エントリー完了効果音が鳴るようにした
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
						UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Sealed);
					}));
				}));
			}
			else
			{
				// Same completion as the purchase branch: sound, then the Sealed view.
				StartCoroutine(NetworkManager.Connect(new SealedEntryTask(payType), resultCode =>
				{
					// エントリー完了効果音が鳴るようにした
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
					UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Sealed);
				}));
			}
		}

		private void ShowResumeConfirmDialog()
		{
			var systemText = Data.SystemText;

			var commonDialog = UIManager.GetInstance().CreateDialogClose();
			commonDialog.SetTitleLabel(systemText.Get("Sealed_Resume_0001"));
			commonDialog.SetText(systemText.Get("Sealed_Resume_0002"));
			commonDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			commonDialog.SetButtonText(systemText.Get("Sealed_Resume_0003"));
			// The resume button plays the transition sound itself, since ResumeSealed changes the
			// view with no request.
			commonDialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;

			commonDialog.onPushButton1 = ResumeSealed;
		}

		private void ResumeSealed()
		{
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Sealed);
		}
	}
}
