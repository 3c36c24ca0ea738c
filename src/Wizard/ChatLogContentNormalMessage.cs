/*
 * Shows a plain chat message in one of two labels: one that resizes freely with the text and one
 * of fixed width whose height grows. SetNormalText tries the free label first and switches to the
 * fixed-width label when the text is wider than that label. GetSize runs the same layout to
 * measure, restores both labels' text, and adds a 42x23 frame padding.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>通常チャットメッセージ</summary>
    public class ChatLogContentNormalMessage : ChatLogContentBase
    {
        /// <summary>メッセージ部分のパディングサイズ</summary>
        readonly Vector2 PADDING_SIZE_FRAME = new Vector2(42, 23);

        /// <summary>サイズリサイズ自由テキスト</summary>
        [SerializeField] UILabel _labelMessageResizeFreely = null;

        /// <summary>サイズリサイズ高さ限定テキスト</summary>
        [SerializeField] UILabel _labelMessageResizeHeight = null;

        /// <inheritdoc />
        public override List<ChatMessageInfo.eMessageType> ListMessagetType { get; } =
            new List<ChatMessageInfo.eMessageType>()
            {
                ChatMessageInfo.eMessageType.NORMAL
            };

        //--------------------------------------------------------------
        /// <inheritdoc />
        public override void SetData(ChatMessageInfo messageInfo)
        {
            // Both labels are emptied first, so the one not chosen shows no text from an earlier
            // message.
            _labelMessageResizeFreely.text = string.Empty;
            _labelMessageResizeHeight.text = string.Empty;
            SetNormalText(messageInfo.Message);
        }

        //--------------------------------------------------------------
        /// <inheritdoc />
        public override Vector2 GetSize(ChatMessageInfo messageInfo)
        {
            return GetSizeLabelNormalText(messageInfo) + PADDING_SIZE_FRAME;
        }

        //--------------------------------------------------------------

        /// <summary>通常テキストのサイズ情報を取得</summary>
        Vector2 GetSizeLabelNormalText(ChatMessageInfo info)
        {
            // The fixed-width label is activated before measuring, because SetNormalText compares
            // against its width.
            _labelMessageResizeHeight.gameObject.SetActive(true);

            // Measuring overwrites the label text, so both texts are saved and put back
            // afterwards; active states stay as SetNormalText left them.
            string bakupText1 = _labelMessageResizeHeight.text;
            string bakupText2 = _labelMessageResizeFreely.text;

            var label = SetNormalText(info.Message);
            var size = new Vector2(label.width, label.height);

            _labelMessageResizeHeight.text = bakupText1;
            _labelMessageResizeFreely.text = bakupText2;

            return size;
        }

        /// <summary>通常テキストを設定</summary>
        UILabel SetNormalText(string text)
        {
            _labelMessageResizeFreely.gameObject.SetActive(true);
            _labelMessageResizeFreely.InitializeFont();
            _labelMessageResizeFreely.text = text;
            // ProcessText updates the label's width and height now, so the comparison below sees
            // the new text.
            _labelMessageResizeFreely.ProcessText();

            // Text wider than the fixed-width label moves to it, where its height grows; narrower
            // text stays in the tight free-size label.
            if (_labelMessageResizeFreely.width > _labelMessageResizeHeight.width)
            {
                _labelMessageResizeFreely.gameObject.SetActive(false);
                _labelMessageResizeHeight.gameObject.SetActive(true);
                _labelMessageResizeHeight.InitializeFont();
                _labelMessageResizeHeight.text = text;
                _labelMessageResizeHeight.ProcessText();
                return _labelMessageResizeHeight;
            }

            // The unused label is hidden, so one label is visible at a time.
            _labelMessageResizeHeight.gameObject.SetActive(false);
            return _labelMessageResizeFreely;
        }
    }
}
