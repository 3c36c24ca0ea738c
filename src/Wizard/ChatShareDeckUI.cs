/*
 * Opens a dialog listing the decks that were shared in chat, grouped by format. A button click
 * fetches the deck logs with ChatDeckLogTask, stores them per format, and opens a
 * format-switchable list starting on a chosen format. Each format's list is padded to whole pages
 * of nine. Picking a deck shows it through ChatLogUI. The list is hidden while that view is open
 * and restored afterwards. If the view supplies a new set of logs, the list is closed and rebuilt
 * from them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cute;
using static Cute.Toolbox;
using System.Linq;

namespace Wizard
{
    public class ChatShareDeckUI : MonoBehaviour, IChatActionUI
    {
        [SerializeField]
        private UIButton _btnDeckLogList;

        private IChatApiSettings        _chatApiSettings;
        private ChatConnectController   _chatConnectCtr;
        private ChatLogUI               _chatLogUI;
        /// <summary>
        /// Deck logs by format. The fetch overwrites all three entries, and the rebuild callback
        /// can replace the whole dictionary.
        /// </summary>
        private Dictionary<Format, List<ChatMessageInfo.DeckLogData>> _deckLogDataListFormatDict = 
            new Dictionary<Format, List<ChatMessageInfo.DeckLogData>>();

        /// <summary>
        /// The list dialog currently open. The deck-view callbacks hide, restore or close it.
        /// </summary>
        private DialogBase _dialogDeckList;

        public void Init(IChatSettings chatSettings, ChatConnectController chatConnectCtr, 
            ChatLogUI chatLogUI, Action actionAddNewChatLogAfterSendChat)
        {
            _chatApiSettings = chatSettings.ApiSettings;
            _chatConnectCtr = chatConnectCtr;
            _chatLogUI = chatLogUI;

            _btnDeckLogList.onClick.Clear();
            _btnDeckLogList.onClick.Add(new EventDelegate(() =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                ShowDeckLogList();
            }));
        }


        private void ShowDeckLogList()
        {
            ChatDeckLogTask task = new ChatDeckLogTask(_chatApiSettings.ApiChatDeckLog);
            _chatConnectCtr.StartConnectCommon(task, (r) =>
            {
                // The default is Rotation unless it is empty. Then it is Unlimited if that has
                // decks, or PreRotation only during a prerelease with decks. For example, 0
                // Rotation, 0 Unlimited, 2 PreRotation and no prerelease stays Rotation.
                Format defaultFormat = Format.Rotation;
                if (task.DeckLogListRotation.Count <= 0)
                {
                    if (task.DeckLogListUnlimited.Count > 0)
                    {
                        defaultFormat = Format.Unlimited;
                    }
                    else if (Prerelease.Status != Prerelease.PrereleaseStatus.None && task.DeckLogListPreRotation.Count > 0)
                    {
                        defaultFormat = Format.PreRotation;
                    }
                }
                UpdateDeckLogListAndCreateDialog(task.DeckLogListRotation, task.DeckLogListUnlimited, task.DeckLogListPreRotation, defaultFormat);
            }, false);
        }

        /// <summary>
        /// デッキのリストのDialogを生成
        /// </summary>
        /// <param name="format">フォーマット</param>
        private void CreateDialogDeckList(Format format)
        {
            DisplayDeckListParamData deckListParamData = new DisplayDeckListParamData();

            foreach (KeyValuePair<Format, List<ChatMessageInfo.DeckLogData>> pair in _deckLogDataListFormatDict)
            {
                List<DeckData> list = ChatMessageInfo.DeckLogData.ConvertDeckDataList(pair.Value);
                // メニューで10デッキ以上表示されると1デッキ分の高さを算出する際に1デッキ分になってしまうため、
                // 10デッキ以上表示しないように非表示用の空デッキを追加する.
                const int MAX_DISP_LINE = 3; // 表示の最大行数
                const int NUM_DISP_ROW = 3; // 一行あたりのデッキ表示数
                const int NUM_DISP_PAGE = MAX_DISP_LINE * NUM_DISP_ROW;
                // For example, 10 decks give a remainder of 1, so 8 blanks are added for 18. 9
                // decks or 0 decks add nothing.
                int remainderDeckNum = list.Count % NUM_DISP_PAGE;
                if (remainderDeckNum > 0)
                {
                    int addCount = NUM_DISP_PAGE - remainderDeckNum;
                    for (int i = 0; i < addCount; i++)
                    {
                        // A blank entry of the same format, with the Invalid attribute.
                        list.Add(new DeckData(pair.Key, DeckAttributeType.Invalid));
                    }
                }
                deckListParamData.AddDeckList(list);
            }
            // The dialog first shows the first usable deck of the requested format.
            deckListParamData.PrimaryFirstDisplayDeck = deckListParamData.GetEnableUseFirstDeck(format);

            DeckListDialogWithChangeFormatCategoryUI.DeckListDialogArgParameters parameters =
                new DeckListDialogWithChangeFormatCategoryUI.DeckListDialogArgParameters(
                deckListParamData, Data.SystemText.Get("Guild_Chat_0013"), 
                false,
                (dialogDeckList, deckData) => ShowDeckViewFromDeckLog(deckData),
                true,
                true,
                true
                );
            _dialogDeckList = DeckListDialogWithChangeFormatCategoryUI.Create(format, parameters, false);
        }

        private void ShowDeckViewFromDeckLog(DeckData deck)
        {
            // デッキ作成ログ情報の取得
            ChatMessageInfo.DeckLogData deckLogData = 
                ChatMessageInfo.DeckLogData.GetDeckLogDataByDeckId(_deckLogDataListFormatDict[deck.Format], deck.GetDeckID());

            // 既に書き出しているのでデッキ一覧を非表示
            _chatLogUI.ShowDeckViewByDeckLog(deckLogData, () => 
            {
                // Runs when the deck view opens. The list is hidden but kept for later.
                if (_dialogDeckList != null)
                {
                    _dialogDeckList.SetDisp(false);
                    _dialogDeckList.SetActive(false);
                }
            },
            () =>
            {
                // Runs when the deck view closes. The list is shown again.
                if (_dialogDeckList != null)
                {
                    _dialogDeckList.SetActive(true);
                    _dialogDeckList.SetDisp(true);
                }
            },
            (format, dictDeckLogList) => 
            {
                // The list is reactivated, closed, and rebuilt from the returned dictionary on the
                // given format.
                if (_dialogDeckList != null)
                {
                    _dialogDeckList.SetActive(true);
                    _dialogDeckList.Close();
                    _deckLogDataListFormatDict = dictDeckLogList;
                    CreateDialogDeckList(format);
                }
            });
        }

        private void UpdateDeckLogListAndCreateDialog(
            List<ChatMessageInfo.DeckLogData> deckLogListRotation,
            List<ChatMessageInfo.DeckLogData> deckLogListUnlimited,
            List<ChatMessageInfo.DeckLogData> deckLogListPreRotation,
            Format defaultFormat)
        {
            // All three formats are overwritten before the dialog is built.
            _deckLogDataListFormatDict[Format.Rotation] = deckLogListRotation;
            _deckLogDataListFormatDict[Format.Unlimited] = deckLogListUnlimited;
            _deckLogDataListFormatDict[Format.PreRotation] = deckLogListPreRotation;
            CreateDialogDeckList(defaultFormat);
        }
    }
}
