/*
 * Renders a chat log entry that shares a deck. SetData either shows only an end notice or fills
 * the deck card, class icon and format from the message's DeckLogData. OnInit wires the view
 * button and the instantiated deck card's own button to one handler, which opens the deck viewer
 * with the stored log data. GetSize returns the notice's measured size for closed entries and a
 * fixed 514x172 otherwise. _deckLogData is reset on every SetData, so a closed entry keeps no deck
 * from an earlier message.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Wizard
{
    /// <summary>デッキ情報</summary>
    public class ChatLogContentDeck : ChatLogContentBase
    {
        //..............................................................
        // 定数.

        /// <summary>デッキを閲覧UIの深度</summary>
        const int DECK_UI_DEPTH = 5;

        /// <summary>各コンテンツのサイズ</summary>
        static readonly Vector2 SIZE_DECK_CONTENT = new Vector2(514, 172);

        //..............................................................
        // SerializeField.

        /// <summary>デッキ情報の表示部分のルート</summary>
        [SerializeField] GameObject _deckContentRoot = null;

        /// <summary>サブクラスのアイコンパーツ</summary>
        [SerializeField] ClassInfoParts _classInfoParts = null;

        /// <summary>フォーマットアイコン</summary>
        [SerializeField] UISprite _formatIconSprite = null;

        /// <summary>フォーマットテキスト</summary>
        [SerializeField] UILabel _formatLabel = null;

        /// <summary>デッキ情報の表示場所</summary>
        [SerializeField] GameObject _deckUIRoot = null;

        /// <summary>デッキ情報のプレハブ</summary>
        [SerializeField] DeckListDeck _prefabDeckUI = null;

        /// <summary>デッキ情報のUI</summary>
        DeckListDeck _deckUI = null;

        /// <summary>デッキ情報閲覧ボタン</summary>
        [SerializeField] UIButton _btnDeckView = null;

        /// <summary>終了情報の表示パーツ</summary>
        [SerializeField] ChatLogPartsNotice _noticeUI = null;

        /// <summary>デッキ情報のログ情報</summary>
        ChatMessageInfo.DeckLogData _deckLogData = null;

        //..............................................................
        // プロパティ.

        /// <inheritdoc />
        public override List<ChatMessageInfo.eMessageType> ListMessagetType { get; } =
            new List<ChatMessageInfo.eMessageType>() { ChatMessageInfo.eMessageType.DECK };

        //--------------------------------------------------------------
        // 外部からの呼び出し用メソッド.

        /// <inheritdoc />
        public override void SetData(ChatMessageInfo messageInfo)
        {
            // Delegates all display; which layout is used depends only on
            // messageInfo.IsCloseContent inside SetDeckDisplay.
            SetDeckDisplay(messageInfo);
        }

        /// <inheritdoc />
        public override Vector2 GetSize(ChatMessageInfo messageInfo)
        {
            // Closed entries measure the notice label with the end text, so the row size follows
            // that text; the open case measures nothing.
            if (messageInfo.IsCloseContent)
            {
                // デッキ情報共有終了の場合.

                return _noticeUI.GetSize(GetNoticeText(true), true);
            }

            return SIZE_DECK_CONTENT;
        }

        //--------------------------------------------------------------
        // アクセス用メソッド.

        /// <inheritdoc />
        protected override void OnInit()
        {
            // One delegate instance goes to both buttons, so tapping the view button or the deck
            // card itself runs OnClickBtnDeckView.
            EventDelegate eventDeck = new EventDelegate(() => { OnClickBtnDeckView(); });
            // Clearing first keeps a single handler on the button even if OnInit runs again.
            _btnDeckView.onClick.Clear();
            _btnDeckView.onClick.Add(eventDeck);

            if (_deckUI == null)
            {
                // The null check means the prefab is cloned under _deckUIRoot once per content
                // object, and later calls reuse it.
                _deckUI = NGUITools.AddChild(_deckUIRoot, _prefabDeckUI.gameObject).GetComponent<DeckListDeck>();
                // Depth 5 sets the deck texture's draw order among the NGUI widgets of this
                // content.
                _deckUI.GetComponent<UITexture>().depth = DECK_UI_DEPTH;
                // Adds a UIDragScrollView only if the card lacks one, so drags that start on the
                // card reach the enclosing scroll view.
                NGUITools.AddMissingComponent<UIDragScrollView>(_deckUI.gameObject);
            }

            // The deck prefab carries its own UIButton, which is cleared and rewired on every
            // OnInit, unlike the one-time instantiation above.
            UIButton btnDeckViewInDeckUI = _deckUI.GetComponent<UIButton>();
            btnDeckViewInDeckUI.onClick.Clear();
            btnDeckViewInDeckUI.onClick.Add(eventDeck);

            // 押してる間アニメーション.
            UIEventListener.Get(_deckUI.gameObject).onPress += (g, b) => StartCoroutine(PushedAnimation(g));
        }

        //--------------------------------------------------------------
        // メソッド.

        /// <summary>デッキ情報の表示をする</summary>
        void SetDeckDisplay(ChatMessageInfo messageInfo)
        {
            // The deck area and the notice are toggled together: a closed entry shows the end
            // notice alone, an open one shows the deck area with the sharing notice.
            bool isEnd = messageInfo.IsCloseContent;
            _deckContentRoot.SetActive(!isEnd);

            // The notice object is always active; SetText decides which of its two labels is
            // visible.
            _noticeUI.gameObject.SetActive(true);
            _noticeUI.SetText(GetNoticeText(isEnd), isEnd);

            // Cleared before the early return, so the view button on a reused closed entry passes
            // null instead of a previous message's deck.
            _deckLogData = null;

            if (isEnd)
            {
                // デッキ情報共有終了の場合.

                return;
            }
            // Only reached for open entries, which must carry DeckInfo with its DeckData.
            _deckLogData = messageInfo.DeckInfo;
            DeckData deckData = _deckLogData.DeckData;

            // 共有中の場合.
            _deckUI.Initialize(deckData);
            _deckUI.SetDisplayByDeckData(true);
            // The class icon is optional on the deck prefab, so it is only set when the reference
            // exists.
            if (_deckUI._ntCareerrIcon != null)
            {
                // The class ID is padded to two digits for the sprite suffix, e.g. class ID 3
                // gives "03" and 12 gives "12".
                _deckUI._ntCareerrIcon.spriteName = "nt_icon_class_color2_" + deckData.GetDeckClassID().ToString("00");
            }

            // Class and format views read the same DeckData that initialized the deck card.
            SetViewClass(deckData.GetDeckClassID());
            SetViewFormat(deckData.Format);
        }

        /// <summary>テキスト取得</summary>
        string GetNoticeText(bool isEnd)
        {
            // isEnd picks the end key or the sharing key; GetSize also calls this with true, so
            // measured and displayed text match.
            string text = isEnd
                ? Data.SystemText.Get("Guild_Chat_0010")
                : Data.SystemText.Get("Guild_Chat_0009");
            return text;
        }

        /// <summary>サブクラスの表示</summary>
        /// <param name="classId">自クラスを0</param>
        void SetViewClass(int classId)
        {
            // The class ID is used directly as the character ID for the master data lookup.
            ClassCharacterMasterData data = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(classId);
            _classInfoParts.InitByCharaPrm(data, -1);
        }

        /// <summary>フォーマットの表示</summary>
        void SetViewFormat(Format format)
        {
            // Icon name and format name both come from FormatBehaviorManager for the given format.
            string spritePath = FormatBehaviorManager.GetDefaultBehaviour(format).SmallIconSpriteName;
            string textFormat = FormatBehaviorManager.GetFormatName(format);

            _formatIconSprite.spriteName = spritePath;
            _formatLabel.text = textFormat;
            // An empty icon name or format name hides that widget instead of showing an empty
            // sprite or label.
            _formatIconSprite.gameObject.SetActive(spritePath != string.Empty);
            _formatLabel.gameObject.SetActive(textFormat != string.Empty);
        }

        /// <summary>押してる間</summary>
        IEnumerator PushedAnimation(GameObject obj)
        {
            // 押された時.

            var tween = obj.GetComponent<TweenScale>();

            // Objects without a TweenScale get no press animation, and the coroutine ends at once.
            if (!tween)
            {
                yield break;
            }

            // 押されてるモーションの再生.
            tween.PlayForward();

            // Polls mouse button 0 each frame, so the pressed scale stays until that button is
            // released, wherever the pointer is.
            while (Input.GetMouseButton(0))
            {
                yield return null;
            }

            // 押されてるモーションの終了.
            tween.PlayReverse();
        }

        /// <summary>デッキを閲覧UIの閲覧ボタンを押した.</summary>
        void OnClickBtnDeckView()
        {
            // Plays the common button sound, then passes the stored log data to the deck viewer on
            // _partsForPlate; _deckLogData is null for closed entries.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

            _partsForPlate.DeckView.ShowDeckViewByDeckLog(_deckLogData);
        }
    }
}
