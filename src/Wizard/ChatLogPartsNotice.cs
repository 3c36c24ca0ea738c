/*
 * Holds two labels, one for the end notice and one for the sharing notice, and shows the one that
 * matches isEnd. GetSize measures a text in the matching label without keeping it there, and adds
 * 42 to the width.
 */
using UnityEngine;

namespace Wizard
{
    /// <summary>コンテンツ終了等の通知テキスト表示部分</summary>
    public class ChatLogPartsNotice : MonoBehaviour
    {
        //..............................................................
        // SerializeField.

        /// <summary>コンテンツ終了時の通知</summary>
        [SerializeField] UILabel _labelEndNotice = null;
        /// <summary>
        /// Shown when isEnd is false.
        /// </summary>
        [SerializeField] UILabel _labelShareNotice = null;

        //..............................................................
        // サイズ用定数.

        /// <summary>通知メッセージとフレームとの隙間</summary>
        const int PADDING_NOTICE_MESSAGE_AND_FRAME = 42;

        //..............................................................
        // メソッド.

        /// <summary>テキスト取得</summary>
        public void SetText(string text, bool isEnd)
        {
                // Exactly one of the two labels is visible after each call.
                _labelEndNotice.gameObject.SetActive(isEnd);
                _labelShareNotice.gameObject.SetActive(!isEnd);

                if (isEnd)
                {
                    _labelEndNotice.text = text;
                    return;
                }
                _labelShareNotice.text = text;
        }

        /// <summary>テキストのサイズ情報を取得</summary>
        public Vector2 GetSize(string text, bool isEnd)
        {
            var addition = PADDING_NOTICE_MESSAGE_AND_FRAME;
            UILabel label = _labelShareNotice;
            if (isEnd)
            {
                label = _labelEndNotice;
            }

            // The label's current text is put back after measuring, so GetSize can run on a notice
            // on screen without changing it.
            string backup = label.text;

            label.InitializeFont();
            label.text = text;
            label.ProcessText();
            // Padding is added to the width only, e.g. a 200-wide label gives 242; the height is
            // the label's own.
            int width = addition + label.width;
            int height = label.height;

            label.text = backup;

            return new Vector2(width, height);
        }
    }
}
