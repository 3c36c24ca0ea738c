/*
 * Shows a deck's card list in a view that is built from prefabs on first use and reused
 * afterwards. ShowDeckViewByDeckData stores open and close callbacks, shows a center loading
 * indicator and starts a coroutine. The coroutine loads the card assets, fills the list, then
 * shows the view and hides the loading. CloseDeckView hides the view, releases the loaded assets
 * and calls the close callback. For a deletable deck log, a red button leads to a confirm dialog,
 * a delete request through the shared ChatConnectController, a completion dialog, and callbacks
 * carrying the message id and the returned deck logs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using NetworkHandler.Chat;
using UnityEngine;
using Format = Wizard.Format;

namespace Wizard
{
    using static Cute.Toolbox;
    public class ChatDeckView : MonoBehaviour
    {
        /// <summary>
        /// Panel depth given to both the confirm dialog and the completion dialog.
        /// </summary>
        private const int DEPTH_CONFIRM_DIALOG = 100;

        [SerializeField] private GameObject _deckViewPrefab = null;
		[SerializeField] private GameObject _cardDetailPrefab = null;
		
		private GameObject _deckViewObj = null;
		
		private UICardList _uiCardList = null;
        private GameObject _cardDetailObj = null;
        private CardDetailUI _cardDetail = null;

		/// <summary>
		/// Asset names loaded for the deck now shown. CloseDeckView releases them and empties the
		/// list.
		/// </summary>
		private List<string> _loadCardAssetList;

	    private IChatApiSettings _chatApiSettings;
		private ChatConnectController _chatConnectCtr;

		/// <summary>
		/// Called with the message id of a deck log that was deleted.
		/// </summary>
		private Action<int> _actionCloseChatLogContent;

		private Action _onOpen;
        private Action _onClose;
	    
        private Action<
                        Format,
                        Dictionary<Format, List<ChatMessageInfo.DeckLogData>>
                        > _onDeleteDeckSuccess;
		
        /// <summary>
        /// Only stores references; the prefabs are instantiated on the first show.
        /// </summary>
        public void Init(IChatApiSettings chatApiSettings, ChatConnectController chatConnectCtr, Action<int> actionCloseChatLogContent)
        {
            _chatApiSettings = chatApiSettings;
            _chatConnectCtr = chatConnectCtr;

			_actionCloseChatLogContent = actionCloseChatLogContent;
		}
		
		/// <summary>
		/// デッキ表示状態かどうか
		/// </summary>
		public bool IsShowDeckCardView()
		{
			if (_deckViewObj == null)
			{
				return false;
			}

			return _deckViewObj.activeSelf;
		}

		public void ShowDeckViewByDeckLog(
                                            ChatMessageInfo.DeckLogData deckLogData
                                            ,System.Action onOpen = null
                                            ,System.Action onClose = null
                                            ,System.Action<
                                                            Format,
                                                            Dictionary<Format, List<ChatMessageInfo.DeckLogData>>
                                                            > onDeleteDeckSuccess = null
                                            )
		{
            // Stored before showing because the delete flow reads it later. A later show without
            // this argument replaces it with null.
            _onDeleteDeckSuccess = onDeleteDeckSuccess;

            // Must run before the red button callback is set, because on first use it creates
            // _uiCardList.
            ShowDeckViewByDeckData(
                                    deckLogData.DeckData,
                                    onOpen,
                                    onClose,
                                    deckLogData.IsAbleDeleteDeck
                                    );

            if (deckLogData.IsAbleDeleteDeck)
            {
                // The red button only opens the confirm dialog; DeleteDeckLog runs only from that
                // dialog's first button.
                _uiCardList.SetRedButtonOnClickCallBack(
                    Data.SystemText.Get("Guild_Chat_0034"),
                    () =>
                    {
                        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

                        CreateConfirmDialogDeleteDeckLog(deckLogData);
                    });
            }
        }

        /// <summary>
        /// デッキ画像表示ごとに呼んでも問題ないようにしている
        /// データだけを更新し、Dialogを２つ以上かかさないようにする
        /// </summary>
        public void ShowDeckViewByDeckData(
                                            DeckData deck
                                           ,System.Action onOpen
                                           ,System.Action onClose
                                           ,bool isActiveRedButton
                                           ,bool isActiveDeckIntroductionObj = true
                                            )
        {
			// A later call replaces both callbacks, so only the most recent show's onClose runs on
			// close.
			_onOpen = onOpen;
            _onClose = onClose;

	        const string cardDetailLayerName = "Detail";
			
			//ダイアログのカード詳細を生成
			if (_cardDetailObj == null)
			{
				// Created once as a child of this object and kept hidden. The card list below
				// receives it for card details.
				_cardDetailObj = NGUITools.AddChild(gameObject, _cardDetailPrefab);
				_cardDetail = _cardDetailObj.GetComponent<CardDetailUI>();
				_cardDetail.Initialize(LayerMask.NameToLayer(cardDetailLayerName), CardMaster.CardMasterId.Default, null);
				_cardDetailObj.SetActive(false);
			}
			//デッキ表示を生成
		    if (_deckViewObj == null)
		    {
		        // Created once; later shows reuse it and refresh only its data, so repeated shows
		        // never build a second view.
		        _deckViewObj = GameObject.Instantiate(_deckViewPrefab) as GameObject;

			    _uiCardList = _deckViewObj.GetComponent<UICardList>();
			    _uiCardList.Init(
                                gameObject // 親の代入
                                ,_cardDetail
                                ,null
                                ,() => CloseDeckView()
			                    ,cardDetailLayerName
                                ,true
                                ,null
                                ,40
			        );
                _deckViewObj.SetActive(false);
            }

            // Button and introduction visibility are set on every show, because one list object is
            // shared by every deck shown.
            _uiCardList.SetEnableRedButton(isActiveRedButton);
            _uiCardList.SetActiveDeckIntroductionObj(isActiveDeckIntroductionObj);

            // この画面以下の処理では、複数回画面を切り替える場合があるため、早めに中央ローディングを表示する
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);

			// The view stays hidden until the coroutine has loaded the assets; the loading
			// indicator created above is closed there.
			StartCoroutine(CardLoadCoroutine(deck));
		}
		
        /// <summary>
        /// UIを閉じる通知を行う
        /// </summary>
        public void CloseDeckView()
        {
            // Does nothing if the view was never created or is already hidden, so onClose runs at
            // most once per show.
            if (!IsShowDeckCardView()) { return; }

            _deckViewObj.SetActive(false);

            if (_loadCardAssetList != null)
            {
                // カード画像をアセットから削除
                ResourcesManager.RemoveAssetGroup(_loadCardAssetList);
                // Emptied after release; the next show fills it again with that deck's asset
                // names.
                _loadCardAssetList.Clear();
            }

            _onClose.Call();

            // Cleared so a later close cannot call callbacks from an earlier show.
            _onOpen = null;
            _onClose = null;
        }

		/// <summary>
		/// デッキに使用されるカードの画像を更新する
		/// </summary>
		private IEnumerator CardLoadCoroutine(DeckData deck)
		{
			var list = deck.GetCardIdList();
			
            // Old card data is removed before loading, because the same list object shows each
            // deck.
            _uiCardList.RemoveData();
            _loadCardAssetList = _uiCardList.GetLoadFileList(list as List<int>);
            yield return StartCoroutine(ResourcesManager.LoadAssetGroupAsync(_loadCardAssetList, null, true));
            _uiCardList.SetDeck(deck, null);
            _uiCardList.UpdateShortageRedEther();
            _uiCardList.SetShortageCardVisible(_uiCardList.IsEnableShortageCardVisible);

			// Waits one frame after the list is filled before the view is shown.
			yield return null;

            // ローディングとカード一覧のダイアログを同じタイミングでクローズ/表示するために、ローディングクローズはここで実施する
            _deckViewObj.SetActive(true);
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);

            // onOpen runs only after the view is visible.
            _onOpen.Call();
		}

        /// <summary>
        /// デッキログを削除する際の確認ダイアログを生成
        /// </summary>
        private void CreateConfirmDialogDeleteDeckLog(ChatMessageInfo.DeckLogData deckLogData)
        {
            // Only the first button gets a handler here, and it starts the deletion.
            var dialog = UIManager.GetInstance().CreateDialogClose(false);

            dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
            
            dialog.SetTitleLabel(Data.SystemText.Get("Guild_Chat_0035"));
            dialog.SetText(Data.SystemText.Get("Guild_Chat_0036"), false);
            dialog.SetButtonText(Data.SystemText.Get("Guild_Chat_0037"), null, null, null);
            dialog.SetPanelDepth(DEPTH_CONFIRM_DIALOG);

            dialog.onPushButton1 = () =>
            {
                DeleteDeckLog(deckLogData.DeckData.Format, deckLogData.MessageId);
            };
        }

        private void DeleteDeckLog(Format format, int messageId)
        {
            // The deck view is closed before the delete request is sent.
            CloseDeckView();

            var task = new ChatDeleteDeckTask(_chatApiSettings.ApiChatDeleteDeck);
            task.SetParameter(
                                Data.FormatConvertApi(format),
                                messageId
                                );

            _chatConnectCtr.StartConnectCommon(task,
                                                r =>
                                                {
                                                    // On success, the completion dialog is shown and the
                                                    // log entry with this message id is closed through
                                                    // the callback. The deck log lists returned by the
                                                    // task are then passed on with the format.
                                                    CreateCompleteDialogDeleteDeckLog();

                                                    _actionCloseChatLogContent.Call(messageId);

                                                    // チャットログの保存を更新する
                                                    _onDeleteDeckSuccess.Call(
                                                                            format,
                                                                            task.DictDeckLogList
                                                                         );
                                                });
        }

        private void CreateCompleteDialogDeleteDeckLog()
        {
            var dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetText(Data.SystemText.Get("Guild_Chat_0038"), false);
            dialog.SetPanelDepth(DEPTH_CONFIRM_DIALOG);

            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        }
    }
}
