/*
 * Runs a chat panel. Init wires the send, stamp, log and action UIs to one ChatConnectController,
 * then loads a first page of messages: around the last read message id kept in PlayerPrefs, or the
 * latest page if no id is stored. After that, the controller's timer calls PollingChatLog, which
 * fetches messages newer than the last one shown, and reaching the oldest shown log pages in older
 * messages. Sending text or a stamp pauses polling, closes the input UI, then fetches new messages
 * and resumes polling. The newest visible id is saved after each fetch, and two counters limit how
 * many older pages one chain of paging may request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using static Cute.Toolbox;
using UnityEngine;
using Wizard.ChatLogDrawer;
using Wizard.ErrorDialog;
using NetworkHandler.Chat;

namespace Wizard
{
    /// <summary>
    /// Holds no network code of its own. Every request goes through _chatConnectController, which
    /// delivers success callbacks only while its static open flag is set.
    /// </summary>
    public class Chat : UIBase
    {
        /// <summary> チャット過去ログに取得を行う最大数 </summary>
        private const int MAX_PAST_MESSAGE_REQUEST = 30;

        /// <summary>
        /// Bit flags for the fetch direction sent with ChatGetMessagesTask: OLD is 1, NEW is 2, and
        /// BOTH combines them into 3. This class sends BOTH only for the first load around the last
        /// read id.
        /// </summary>
        public enum eRequestDirection
        {
            OLD     = 1 << 0,
            NEW     = 1 << 1,
            BOTH    = OLD | NEW,
        };

        /// <summary> チャット過去ログに取得を行った回数 </summary>
        private int _pastMessageRequestCnt;

	    /// <summary> チャットサーバーの設定 </summary>
	    private IChatSettings _chatSettings;

        /// <summary> チャット表示の実行場所 </summary>
        [SerializeField] private ChatConnectController _chatConnectController = null;

        /// <summary> ログ表示UIとその周辺を制御 </summary>
        [SerializeField] private ChatLogUI _chatLogUI;

        /// <summary> チャットテキストの送信UIを制御 </summary>
        [SerializeField] private ChatSendTextUI _chatSendTextUI;

        /// <summary> スタンプの送信UIを制御 </summary>
        [SerializeField] private ChatSendStampUI _sendStampUI;

        /// <summary> 送信UIを閉じる為のUIイベント </summary>
        [SerializeField] private UIEventListener _sendUICloseArea = null;

        /// <summary> チャットの過去ログが全て取得しきったかどうか </summary>
        private bool _isPastLogComplete;

        /// <summary> 過去取得したチャット表示ログの数 </summary>
        private int _pastVisibleMessageCnt;

        /// <summary> チャットの接続設定が完了しているかどうか </summary>
        private bool _isInitComplete = false;

        /// <summary> 新着チャットログが追加された際に呼ばれる </summary>
        public Action<ChatInfo> OnAddNewChatMessage { get; set; }

	    /// <summary> チャットの開始処理</summary>
	    public void Init(
			IChatSettings chatSettings,
		    List<IChatActionUI> chatActionUIList,
		    List<int> stampList,
            Action<ChatInfo> OnFinish
	    )
	    {
		    // Stored first, because the request builders and the callbacks handed to every UI
		    // below read _chatSettings.ApiSettings.
		    _chatSettings = chatSettings;
            // The controller is set up before the other UIs because ChatLogUI and every action UI
            // receive it. Its polling timer starts counting from this call.
            _chatConnectController.Init(
                                        PollingChatLog,
                                        OnConnectResultError
                                        );

            // The open and close handlers keep only one input panel open at a time and resize the
            // log view to follow the panel animation.
            _chatSendTextUI.Init(
                                    SendTextMessage,
                                    OnOpenTextInputUI,
                                    OnCloseTextInputUI
                                    );

            _sendStampUI.Init(
                                SendStamp,
                                OnOpenStampUI,
                                OnCloseStampUI,
                                stampList
                                );

			// ChatLogUI gets the same stamp list as the stamp UI and the same shared controller.
			_chatLogUI.Init(
			                chatSettings,
			                _chatConnectController,
			                stampList
			                );

			// Each action UI gets AddNewChatLogAfterSendChat, so after it posts something it can
			// refresh the log and scroll to the newest message.
			foreach (var item in chatActionUIList)
		    {
				item.Init(
					_chatSettings,
					_chatConnectController,
					_chatLogUI,
					AddNewChatLogAfterSendChat
					);
		    }

			// チャット送信UIを閉じる
			_sendUICloseArea.onClick += (g) =>
            {
                // Both panels are closed with no follow-up callback, so unlike the send paths no
                // log fetch happens here.
                _chatSendTextUI.CloseInputUI(false, null);
                _sendStampUI.CloseStampList(null);
            };

            // _isInitComplete becomes true only after the first page is built and any extra older
            // pages are loaded. This keeps OnInitializeOldestLog from starting its own paging
            // during the initial build. OnFinish then receives the ChatInfo of that first request.
            StartConnectChatInfo(chatInfo =>
            {
                _isInitComplete = true;
				OnFinish.Call(chatInfo);
            });
	    }

        /// <summary>
        /// チャット終了前の、処理
        /// </summary>
        public void ReadyClose()
	    {
		    // Stopping the controller also clears its open flag, so success callbacks of requests
		    // still in flight are dropped. Call this before ExecuteClose destroys the object.
		    _chatConnectController.Close();
	    }

	    /// <summary>
	    /// チャットを削除する
	    /// </summary>
	    public void ExecuteClose()
	    {
            // ログ表示終了
	        _chatLogUI.CloseChatLogView();

			// ゲームオブジェクトを削除
			Destroy(gameObject);
	    }
		        
        /// <summary>
        /// 通信に失敗した
        /// </summary>
        private void OnConnectResultError()
        {
            // The controller has already stopped polling when this runs. Every dialog except the
            // newest is closed; in the polling path the newest is the error dialog just created.
            // The deck view is closed as well.
            UIManager.GetInstance().CloseNotLatestDialogAll();
            _chatLogUI.CloseDeckView();
        }
	    
        /// <summary>
        /// テキストを入力するUIを開いた際に呼ばれる
        /// </summary>
        private void OnOpenTextInputUI(ChatOpenCloseAnimation openCloseAnim)
        {
            // Opening the text input closes the stamp list first, then resizes the log view to
            // follow the input animation.
            _sendStampUI.CloseStampList(null);

            _chatLogUI.ChangeLogViewSizeByInputUIAnimation(openCloseAnim);
        }

        /// <summary>
        /// テキストを入力するUIを閉じた際に呼ばれる
        /// </summary>
        private void OnCloseTextInputUI(ChatOpenCloseAnimation openCloseAnim)
        {
            // The log view is resized back only when the stamp list is not open, so the log keeps
            // the size the still-open panel needs.
            if (!_sendStampUI.IsOpen)
            {
                _chatLogUI.ChangeLogViewSizeByInputUIAnimation(openCloseAnim);
            }
        }

        /// <summary>
        /// メッセージを送信する
        /// </summary>
        private void SendTextMessage(string text)
        {
            // Text that fails the word review gets an error dialog and is never posted.
            var reviewResult = EnvSDK.instance.ReviewWords("0", "0", 5, text, null, false);
            if (!reviewResult)
            {
                ErrorDialog.Dialog.Create(207);
                return;
            }

            var task = new ChatPostTask(_chatSettings.ApiSettings.ApiChatPost);
            task.SetParameter(
                                ChatPostTask.eMessageType.TEXT,
                                text
                             );

            // On success, polling is paused so the timer cannot fire another fetch while the input
            // UI closes. The new-message fetch and the resume run only in the callback after the
            // close animation.
            _chatConnectController.StartConnectCommon(task,
                                code =>
                                {
                                    // チャットのポーリングを一時停止させる
                                    _chatConnectController.PausePolling();

                                    _chatSendTextUI.CloseInputUI(
                                        true,
                                        () =>
                                        {
                                            AddNewChatLogAfterSendChat();

                                            // チャットのポーリング再開
                                            _chatConnectController.ResumePolling();
                                        });
                                });
        }

        /// <summary>
        /// Mirror of OnOpenTextInputUI: the text input is closed before the log view is resized for
        /// the stamp panel.
        /// </summary>
        private void OnOpenStampUI(ChatOpenCloseAnimation openCloseAnim)
        {
            _chatSendTextUI.CloseInputUI(false, null);

            _chatLogUI.ChangeLogViewSizeByInputUIAnimation(openCloseAnim);
        }

        /// <summary>
        /// The log is resized back only when the text input is not open either.
        /// </summary>
        private void OnCloseStampUI(ChatOpenCloseAnimation openCloseAnim)
        {
            if (!_chatSendTextUI.IsOpen)
            {
                _chatLogUI.ChangeLogViewSizeByInputUIAnimation(openCloseAnim);
            }
        }

        /// <summary>
        /// スタンプを送信する
        /// </summary>
        private void SendStamp(int id)
        {
            var task = new ChatPostTask(_chatSettings.ApiSettings.ApiChatPost);
            task.SetParameter(
                                ChatPostTask.eMessageType.STAMP,
                                id.ToString()
                                );

            // Same order as the text path: pause polling, close the stamp list, then fetch new
            // messages and resume.
            _chatConnectController.StartConnectCommon(task,
                                                        code =>
                                                        {
                                                            // チャットのポーリングを一時停止させる
                                                            _chatConnectController.PausePolling();

                                                            _sendStampUI.CloseStampList(() =>
                                                            {
                                                                AddNewChatLogAfterSendChat();

                                                                // チャットのポーリング再開
                                                                _chatConnectController.ResumePolling();
                                                            });
                                                        });
        }

        /// <summary>
        /// メッセージやデッキ送信後に最新のログを取得し、最新の表示ログ位置へ移動する
        /// </summary>
        private void AddNewChatLogAfterSendChat()
        {
            // The scroll to the newest position runs from the fetch's callback, which is called
            // whether or not new messages arrived.
            AddNewChatLog(() =>
            {
                // 次の新着チャット時まで最下部へ移動 
                _chatLogUI.MoveNewMessagePosition();
            });
        }

	    /// <summary>
	    /// UI updates stop while any dialog or the deck view is open. Update resumes them once both
	    /// are gone, and AddNewChatLog passes this value to ChatLogUI when adding new messages.
	    /// </summary>
	    private bool GetCanUpdateUI()
	    {
		    // ダイアログ出力中はUIの更新を止める
		    if (UIManager.GetInstance().isOpenDialog())
		    {
			    return false;
		    }

			// デッキ表示中はUIの更新を止める
			if (_chatLogUI.IsShowDeckView())
			{
				return false;
			}

			return true;
	    }
		        
        private void Update()
        {
			// UIの更新が止まっていて、更新可能な状態になった場合は、更新を再開する
	        if (!_chatLogUI.IsEnableUpdateUI && GetCanUpdateUI())
		    {
                // This method never disables updates. It only turns them back on once
                // GetCanUpdateUI allows it.
                _chatLogUI.SetEnableUpdateUI();
		    }
        }
        
        /// <summary>
        /// 指定の間隔でチャットの通信状態を確認し、取得を行う
        /// </summary>
        private void PollingChatLog()
        {
            // Passes isPolling true, so the request skips library popups and the loading indicator
            // and uses the controller's polling error handlers.
            AddNewChatLog(null, true);
        }

        /// <summary>
        /// チャットの通信を開始する
        /// </summary>
        private void StartConnectChatInfo(Action<ChatInfo> callbackOnSuccess)
        {
            // 最後に読んだMessageIdを取得する
            int latestMessageId = PlayerPrefsWrapper.GetValue(_chatSettings.PlayerPrefsKeyLatestReadChatMessageId);
            // A stored id of zero or more starts the log near the last read message; a negative
            // value loads the latest page instead.
            if (0 <= latestMessageId)
            {
                CreateChatLogReadMessage(latestMessageId, callbackOnSuccess);

            }
            else
            {
                CreateChatLog(callbackOnSuccess);
            }
        }
        
        /// <summary>
        /// 既読ログの一つ前の過去ログ10件、既読ログ以降の10件の計20件から取得
        /// 既読ログの後から、未読メッセージの数が10件以上あるときは、既読ログから過去20件のメッセージを取得する
        /// </summary>
        private void CreateChatLogReadMessage(int latestMessageId, Action<ChatInfo> callbackOnSuccess)
        {
            // The first request uses DEFAULT_POLLING_TIME instead of the controller's current
            // interval.
            var task = new ChatGetMessagesTask(_chatSettings.ApiSettings.ApiChatMessages);
            task.SetParameter(latestMessageId, eRequestDirection.BOTH, ChatConnectController.DEFAULT_POLLING_TIME);

            _chatConnectController.StartConnectCommon(task,
                                                        code =>
                                                        {
                                                            var chatInfo = task.ChatInfo;

                                                            // Each reply's WaitInterval becomes the polling
                                                            // interval, so the server sets the pace of later
                                                            // polls.
                                                            _chatConnectController.UpdatePollingInterval(chatInfo.WaitInterval);

                                                            // 未読ログの最初のIDを格納
                                                            int unreadMessageId = -1;

                                                            var visibleMessageList = chatInfo.VisibleMessageList;
                                                            if (0 < visibleMessageList.Count)
                                                            {
                                                                // Example: visible ids are 5, 6, 7 and 8, and the
                                                                // last read id is 6. FindIndex gives 1, so the
                                                                // unread index is 2, unreadMessageId becomes 7, and
                                                                // 8 is saved. If 6 is absent, FindIndex gives -1,
                                                                // the index becomes 0 and unreadMessageId stays -1.
                                                                // If the last read id is already the newest, nothing
                                                                // is saved.
                                                                int newMessageId = visibleMessageList.Last().MessageId;

                                                                // 最後に読んだID以降にチャットがあるかどうかを判定する
                                                                if (latestMessageId != newMessageId)
                                                                {
                                                                    // 最新のログの次が未読ログなので、アクセスする前にチェックする
                                                                    int unreadMessageIndex = visibleMessageList.FindIndex(x => x.MessageId == latestMessageId) + 1;
                                                                    if (0 < unreadMessageIndex && visibleMessageList.Count > unreadMessageIndex)
                                                                    {
                                                                        unreadMessageId = visibleMessageList[unreadMessageIndex].MessageId;
                                                                    }
                                                                    
                                                                    // 最新IDを保存する
                                                                    SaveReadLatestId(newMessageId);
                                                                }
                                                            }

                                                            // This count feeds NeedsPastMessage, which keeps
                                                            // paging older logs while ten or fewer visible
                                                            // messages have been gathered.
                                                            _pastVisibleMessageCnt += chatInfo.VisibleMessageList.Count;

                                                            // ログ表示を生成
                                                            _chatLogUI.CreateChatLogView(
                                                                                            chatInfo.MessageList,
                                                                                            OnInitializeOldestLog ,
                                                                                            () =>
                                                                                            {
                                                                                                // Extra older pages are loaded before scrolling to
                                                                                                // the first unread message, so the scroll target is
                                                                                                // set once the view has its final content. The
                                                                                                // caller's callback waits for this too.
                                                                                                if (CheckNeedsPastVisibleMessage(chatInfo))
                                                                                                {
                                                                                                    AddPastChatLog(() =>
                                                                                                    {
                                                                                                        _chatLogUI.ResetScrollDefaultPosition(unreadMessageId);

                                                                                                        callbackOnSuccess.Call(chatInfo);
                                                                                                    });
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    callbackOnSuccess.Call(chatInfo);
                                                                                                }
                                                                                            },
                                                                                            unreadMessageId
                                                                                        );
                                                        });
        }

        /// <summary>
        /// デフォルトサイズの最新のログを取得する
        /// </summary>
        private void CreateChatLog(Action<ChatInfo> callbackOnSuccess)
        {
            var task = new ChatGetMessagesTask(_chatSettings.ApiSettings.ApiChatMessages);
            // With no stored read id, the request simply asks for the latest page, again with the
            // default interval.
            task.SetParameterLatestLog(ChatConnectController.DEFAULT_POLLING_TIME);

            _chatConnectController.StartConnectCommon(task,
                                                        code =>
                                                        {
                                                            var chatInfo = task.ChatInfo;

                                                            _chatConnectController.UpdatePollingInterval(chatInfo.WaitInterval);

                                                            if (0 < chatInfo.VisibleMessageList.Count)
                                                            {
                                                                // 最新IDを保存する
                                                                SaveReadLatestId(chatInfo.VisibleMessageList.Last().MessageId);
                                                            }

                                                            _pastVisibleMessageCnt += chatInfo.VisibleMessageList.Count;

                                                            // ログ表示を生成
                                                            _chatLogUI.CreateChatLogView(   chatInfo.MessageList
                                                                                            , OnInitializeOldestLog
                                                                                            , () =>
                                                                                            {
                                                                                                if (CheckNeedsPastVisibleMessage(chatInfo))
                                                                                                {
                                                                                                    AddPastChatLog(() =>
                                                                                                    {
                                                                                                        // Same paging step as the read-message path, but the
                                                                                                        // scroll reset gets -1, the value that path uses
                                                                                                        // when no unread message is found.
                                                                                                        _chatLogUI.ResetScrollDefaultPosition(-1);

                                                                                                        callbackOnSuccess.Call(chatInfo);
                                                                                                    });
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    callbackOnSuccess.Call(chatInfo);
                                                                                                }
                                                                                            },
                                                                                            -1
                                                                                        );
                                                        });
        }

        /// <summary>
        /// 表示ログ中で最も古いログの上下部分に表示される物を出力する
        /// </summary>
        private void OnInitializeOldestLog()
        {
            // ChatLogUI may call this while the first view is still being built. Paging starts
            // here only after Init's first load has finished, because that load does its own
            // paging.
            if (_isInitComplete)
            {
                AddPastChatLog();
            }
        }

        /// <summary>
        /// 最も古いログを取得できていない状態に関わらず、取得表示数が最大数を超えていた場合は、カウントをリセットして表示を止める
        /// </summary>
        /// <remarks>
        /// アクセスのみが長く続いた場合に止めるために作成
        /// </remarks>
        private bool CheckNeedsPastVisibleMessage(ChatInfo chatInfo)
        {
            // Example: each older-page reply increments _pastMessageRequestCnt before this check.
            // When the count reaches 31, the test 30 < 31 ends the chain and both counters are
            // reset.
            if (MAX_PAST_MESSAGE_REQUEST < _pastMessageRequestCnt)
            {
                // カウントをリセット
                ResetPastMessageCnt();

                return false;
            }

            // When no more pages are needed, the counters are reset as well, so the next chain of
            // paging starts from zero.
            bool isNeeds = NeedsPastMessage(chatInfo);
            if (!isNeeds)
            {
                // 表示数のカウントをリセットする
                ResetPastMessageCnt();
            }
            return isNeeds;
        }

        /// <summary>
        /// 取得したChatInfoがスクロールに収まりきっているかどうか
        /// 末尾の次のchatInfoが更に存在するかどうか
        /// </summary>
        private bool NeedsPastMessage(ChatInfo chatInfo)
        {
            // 最も古いログを取得済みかどうか
            if (_isPastLogComplete)
            {
                return false;
            }

            // (一部が)表示スクロール附近に来ていないとき
            if (!chatInfo.IsIncludeInvisibleMessage)
            {
                // Paging continues only while the latest reply included invisible messages.
                return false;
            }

            // 取得したChatInfoの表示数が達していないかどうか
            if (_pastVisibleMessageCnt > 10)
            {
                // Example: a first page with 8 visible messages leaves the count at 8, so an older
                // page is fetched. If that page adds 5, the count is 13, above 10, and paging
                // stops.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called whenever a paging chain ends, so both limits apply to each chain rather than to
        /// the whole life of the chat.
        /// </summary>
        private void ResetPastMessageCnt()
        {
            _pastVisibleMessageCnt      = 0;
            _pastMessageRequestCnt      = 0;
        }

        /// <summary>
        /// 新着ログを取得する
        /// </summary>
        private void AddNewChatLog(
                                        Action callbackOnSuccess    = null
                                        , bool isPolling            = false
                                        )
        {
            var task = new ChatGetMessagesTask(_chatSettings.ApiSettings.ApiChatMessages);
            // The timer must restart here. UpdatePolling calls the polling event every frame while
            // the count is at or above the interval, and this reset is what brings the count back
            // to zero.
            _chatConnectController.ResetPolling();
                
            if (0 < _chatLogUI.ChatAllLogList.Count)
            {
                // 最新のメッセージのIdを基準に、未来ログを取得する
                int baseMessageId = _chatLogUI.ChatAllLogList.Last().MessageId;
                // Asks for messages newer than the last one held in ChatAllLogList; with an empty
                // list it falls back to the latest page. Both use the controller's current
                // interval rather than the default.
                task.SetParameter(baseMessageId, eRequestDirection.NEW, _chatConnectController.PollingInterval);
            }
            else
            {
                task.SetParameterLatestLog(_chatConnectController.PollingInterval);
            }

            _chatConnectController.StartConnectCommon(task,
                                                      code =>
                                                      {
                                                          var chatInfo = task.ChatInfo;

                                                          _chatConnectController.UpdatePollingInterval(chatInfo.WaitInterval);

                                                          // メッセージが無い場合は処理しない
                                                          if (chatInfo.MessageList.Count <= 0)
                                                          {
                                                              // An empty reply still runs the callback, so the
                                                              // post-send scroll and the polling resume still
                                                              // happen. The read id and the new-message event are
                                                              // skipped.
                                                              callbackOnSuccess.Call();
                                                              return;
                                                          }

                                                          // Only visible messages move the saved read id; a
                                                          // reply holding only invisible messages leaves it
                                                          // unchanged.
                                                          if (0 < chatInfo.VisibleMessageList.Count)
                                                          {
                                                              // 最新IDを保存する
                                                              SaveReadLatestId(chatInfo.VisibleMessageList.Last().MessageId);
                                                          }

                                                          // チャットログを更新
                                                          _chatLogUI.AddChatLogView(chatInfo
                                                                                    , eRequestDirection.NEW
                                                                                    , GetCanUpdateUI()
                                                                                    , callbackOnSuccess
                                                                                    );

                                                          // Listeners are told after the log view was asked to
                                                          // add the messages, and only when the reply held at
                                                          // least one message.
                                                          OnAddNewChatMessage.Call(chatInfo);
                                                      },
                                                      isPolling
                                                    );
        }

        /// <summary>
        /// 古い方向へログを取得する
        /// </summary>
        private void AddPastChatLog(Action onFinish = null)
        {
            // 最も古いログを取得済みだった場合は無視する
            if (_isPastLogComplete)
            {                
                // Once the oldest log is known, paging ends at once. The counters are reset and
                // onFinish still runs, so the initial load can complete.
                ResetPastMessageCnt();
                onFinish.Call();
                return;
            }

            // The first entry of ChatAllLogList is the oldest message shown, and the request asks
            // for messages older than it.
            int baseMessageId = _chatLogUI.ChatAllLogList[0].MessageId;
            
            // 古いログを取得
            var task = new ChatGetMessagesTask(_chatSettings.ApiSettings.ApiChatMessages);
            task.SetParameter(baseMessageId, eRequestDirection.OLD, _chatConnectController.PollingInterval);

            _chatConnectController.StartConnectCommon(task,
                                                      code =>
                                                      {
                                                          // 過去ログリクエスト回数をカウント
                                                          _pastMessageRequestCnt++;

                                                          var chatInfo = task.ChatInfo;

                                                          // メッセージが無い場合は、取得済みにする
                                                          if (chatInfo.MessageList.Count <= 0)
                                                          {
                                                              // An empty reply marks the history complete, so
                                                              // later paging calls return without sending a
                                                              // request.
                                                              _isPastLogComplete = true;
                                                          }

                                                          _chatConnectController.UpdatePollingInterval(chatInfo.WaitInterval);

                                                          _chatLogUI.AddChatLogView(chatInfo, eRequestDirection.OLD, true, null);

                                                          _pastVisibleMessageCnt += chatInfo.VisibleMessageList.Count;

                                                          // Calls itself with the same onFinish until
                                                          // CheckNeedsPastVisibleMessage says stop, so
                                                          // onFinish runs once, at the end of the whole chain.
                                                          if (CheckNeedsPastVisibleMessage(chatInfo))
                                                          {
                                                              AddPastChatLog(onFinish);
                                                          }
                                                          else
                                                          {
                                                              onFinish.Call(); 
                                                          }
                                                      });
        }

        /// <summary>
        /// ローカルに最新のメッセージIdを保存する
        /// </summary>
        private void SaveReadLatestId(int latestMessageId)
        {
            // Stored only on this device. StartConnectChatInfo reads it back on the next Init.
            PlayerPrefsWrapper.SetValue(_chatSettings.PlayerPrefsKeyLatestReadChatMessageId, latestMessageId);
        }

        /// <summary>
        /// ユーザートークの設定の取得など、GameTOP側から直接通信できるメソッド
        /// </summary>
        public void StartConnectCommon(Cute.NetworkTask task, Action<Cute.NetworkTask.ResultCode> callbackOnSuccess, bool isPolling = false)
        {
            // Lets outside code send its own requests through the same controller, sharing its
            // loading indicator, error handling and open-chat check.
            _chatConnectController.StartConnectCommon(task, callbackOnSuccess, isPolling);
        }
    }
}
