/*
 * Shows the gathering's deck list on demand. The button fetches the list through the chat
 * connection and opens it in a list dialog; picking a deck opens a detail dialog with a button for
 * the full deck view. The detail dialog's callback refetches the list and rebuilds it without fade
 * or open sound. Voice assets used by detail dialogs go into one shared list, which is released
 * when this component is destroyed.
 */
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
	using static Cute.Toolbox;
	//ギャザリングのデッキ表示UI
	public class GatheringChatDeckList : MonoBehaviour, IChatActionUI
	{
		[SerializeField]
		private UIButton _buttonGatheringDeckList;

		[SerializeField]
		private UILabel _labelGatheringDeckListButton;

		[SerializeField]
		private NtDeckDetailDialog _deckDetailDialogPrefab;

		private NtDeckDetailDialog _deckDetailDialog;

		private GatheringInfo _gatheringInfo;

		/// <summary>
		/// Holds the latest list dialog. The full deck view hides and restores it, and a rebuild
		/// closes it before creating the replacement.
		/// </summary>
		private DialogBase _dialogDeckList = null;

		private ChatConnectController _chatConnectController = null;

		private ChatLogUI _chatLogUI = null;

		//使用したボイスを記録しておくリスト
		private readonly List<string> _loadedVoiceList = new List<string>();

		//デッキ詳細ダイアログ表示Depth（閉じるボタンの[x](Depth21)より下にする
		private const int DECK_DETAIL_DIALOG_DEPTH = 100;

		/// <summary>
		/// GatheringInfo is read once here, and both the button title and the entry-only flag come
		/// from this snapshot. Handlers are cleared so repeated Init calls leave one.
		/// </summary>
		public void Init(IChatSettings chatSettings, ChatConnectController chatConnectController, ChatLogUI chatLogUI, System.Action actionAddNewChatLogAfterSendChat)
		{
			_chatConnectController = chatConnectController;
			_chatLogUI = chatLogUI;

			GatheringChatSettings gatheringChatSettings = chatSettings as GatheringChatSettings;
			this._gatheringInfo = gatheringChatSettings.GatheringInfo;

			_labelGatheringDeckListButton.text = GetTextDeckListTitle(_gatheringInfo);

			_buttonGatheringDeckList.onClick.Clear();
			_buttonGatheringDeckList.onClick.Add(new EventDelegate(() =>
			{
				OnClickGatheringDeckList();
			}));
		}

		/// <summary>
		/// IsEntryDeckOnly picks between the registered-deck title and the all-players title. The
		/// same text labels both the button and the list dialog.
		/// </summary>
		private string GetTextDeckListTitle(GatheringInfo gatheringInfo)
		{
			string text;
			if (gatheringInfo.Rule.IsEntryDeckOnly)
			{
				// 登録されたDeckListが一覧表示される
				text = Data.SystemText.Get("Gathering_Chat_0001");
			}
			else
			{
				// 全プレイヤーの選択されたDeckListが一覧表示される
				text = Data.SystemText.Get("Gathering_Chat_0021");
			}

			return text;
		}

		private void OnClickGatheringDeckList()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

			GatheringConfirmDeckListTask task = new GatheringConfirmDeckListTask();
			_chatConnectController.StartConnectCommon(task, (NetworkTask.ResultCode result) =>
			{
				CreateDeckList(task.DisplayDeckListParamData, task.DeckFormat);
			});
		}

		/// <summary>
		/// Both flags default to true for a first open. The rebuild passes false for both, so the
		/// replacement appears without a background fade or sound.
		/// </summary>
		private void CreateDeckList(DisplayDeckListParamData displayDeckListParamData, Format deckFormat, bool isFadeBackView = true, bool isOpenSE = true)
		{
			var dialog = DeckListDialog.CreateDeckDialogDeckList(GetTextDeckListTitle(_gatheringInfo), displayDeckListParamData, deckFormat, false, (DialogBase dialogDeckList, DeckData deckData) =>
			{
				CreateDeckDetailDialog(deckData);
			}, true);

			_dialogDeckList = dialog.Dialog;
			_dialogDeckList.IsEnableOpenSe = isOpenSE;

			if (isFadeBackView == false)
			{
				_dialogDeckList.ResetBackViewAlpha();
			}

			// デッキ一覧画面はチャットを除く全ての範囲
			_dialogDeckList.SetLayer("Loading");
		}

		/// <summary>
		/// A fresh detail dialog is instantiated for each selection, overwriting _deckDetailDialog.
		/// Its Final runs when the wrapping dialog closes.
		/// </summary>
		private void CreateDeckDetailDialog(DeckData deck)
		{
			_deckDetailDialog = GameObject.Instantiate(_deckDetailDialogPrefab);
			_deckDetailDialog.gameObject.SetActive(true);
			_deckDetailDialog.InitializeForGathering(deck, _gatheringInfo.Rule.IsEntryDeckOnly, () =>
			{
				// デッキを編集してもどってきた時用に取得しなおして作り直す。
				GatheringConfirmDeckListTask task = new GatheringConfirmDeckListTask();
				_chatConnectController.StartConnectCommon(task, (NetworkTask.ResultCode result) =>
				{
					_dialogDeckList.Close();
					CreateDeckList(task.DisplayDeckListParamData, task.DeckFormat, false, false);
				});
			}, _loadedVoiceList);

			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(useCloseButton: false);
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetPanelDepth(DECK_DETAIL_DIALOG_DEPTH); // 閉じるボタンの下
			dialog.SetTitleLabel("");
			dialog.SetObj(_deckDetailDialog.gameObject);
			dialog.OnClose += () =>
			{
				_deckDetailDialog.Final();
			};

			// Opening the full deck view hides the list and closes the detail dialog. Closing the
			// view only brings the list back, so the detail dialog does not return.
			System.Action OnOpenDeckView = () =>
			{
				if (_dialogDeckList != null)
				{
					_dialogDeckList.SetActive(false);
				}
				dialog.Close();
			};
			System.Action OnCloseDeckView = () =>
			{
				if (_dialogDeckList != null)
				{
					_dialogDeckList.SetActive(true);
				}
			};
			// フルデッキを見るコールバック
			System.Action callBackShowFullDeck = () =>
			{
				_chatLogUI.ShowDeckViewByDeckData(deck, OnOpenDeckView, OnCloseDeckView, false, false);
			};

			dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
			dialog.SetButtonText(Data.SystemText.Get("Card_0083"));
			dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE;
			dialog.onPushButton1 = callBackShowFullDeck;
			// Button 1 does not close the dialog itself; OnOpenDeckView does the closing once the
			// deck view opens.
			dialog.isNotCloseWindowButton1 = true;
		}

		private void OnDestroy()
		{
			// Voices are stopped and the asset group released only when some voice was recorded.
			if (_loadedVoiceList.Count > 0)
			{
				GameMgr.GetIns().GetSoundMgr().StopVoiceAll();
				ResourcesManager.RemoveAssetGroup(_loadedVoiceList);
				_loadedVoiceList.Clear();
			}
		}
	}
}
