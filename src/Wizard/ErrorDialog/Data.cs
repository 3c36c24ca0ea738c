/*
 * Holds one error-dialog definition parsed from string fields, together with the error ID
 * constants and the button and contact-display enums the dialog uses. A second block names an
 * error code that the client defines itself. The constructor normalizes a numeric ID to at least
 * four digits. When the title or body key is the "-" placeholder, it derives that key from the ID.
 * It then parses the contact flag, both button types and the panel depth as integers; int.Parse
 * throws on text that is not a number.
 */
namespace Wizard.ErrorDialog
{
    /// <summary>
    /// エラーダイアログ　データ
    /// </summary>
    public class Data
    {
        /// <summary>マジックナンバー</summary>
        public const string MAGIC_NUMBER = "ERROR_DIALOG_DATA";
        /// <summary>バージョン</summary>
        public const string VERSION = "01_02";
        /// <summary>エラー内容　指定なし</summary>
        public const string NONE = "-";
        /// <summary>エラーID デフォルト</summary>
        public const string DEFAULT_ID = "DEFAULT";
        /// <summary>エラーID タイムアウト</summary>
        public const string _TIMEOUT = "TIMEOUT";
        /// <summary>エラーID 通信</summary>
        public const string _COMMUNICATION = "COMMUNICATION";
        /// <summary>エラーID ウェブビュー起動失敗</summary>
        public const string _WEBVIEW_OPEN_FAIL = "WEBVIEW_OPEN_FAIL";
        /// <summary>エラーID リソースバージョンアップ</summary>
        public const string _RES_VERSION_UP = "RES_VERSION_UP";
        /// <summary>エラーID 緊急メンテナンス</summary>
        public const string _URGENCY_MAINTENANCE = "URGENCY_MAINTENANCE";
        /// <summary>エラーID ソーシャルサービス　応答なし</summary>
        public const string _SOCIAL_SERVICE_NO_RESPONSE = "SOCIAL_SERVICE_NO_RESPONSE";
        /// <summary>エラーID タイムアウト リトライをさせない。</summary>
        public const string _TIMEOUT_NORETRY = "TIMEOUT_NORETRY";

        /// <summary>タイトルテキスト</summary>
        public string TitleId { get; private set; }
        /// <summary>エラーテキスト</summary>
        public string BodyId { get; private set; }
        /// <summary>サポート表示</summary>
        public bool IsDisplayContact { get; private set; }
        /// <summary>ボタン メイン</summary>
        public ButtonType MainButton { get; private set; }
        /// <summary>ボタン サブ</summary>
        public ButtonType SubButton { get; private set; }
        /// <summary>パネルの深さ</summary>
        public int PanelDepth { get; private set; }

        /// <summary>コンストラクタ</summary>
        public Data(string id, string titleId, string bodyId, string contactDisplay, string mainButton, string subButton, string panelDepth)
        {
            //エラーダイアログデータのID値をきれいにしておく。
            int id_tmp = 0;
            // Only IDs that parse as integers are reformatted: "12" becomes "0012" and "12345"
            // stays "12345". Named IDs such as "TIMEOUT" pass through unchanged.
            if (int.TryParse(id, out id_tmp))
            {
                id = id_tmp.ToString("0000");
            }

            // When the title is "-", the key is built from the normalized ID, so ID "12" gives
            // "ErrorHeader_0012".
            TitleId = ((titleId == NONE) ? "ErrorHeader_" + id : titleId);
            // In the same way, a body of "-" with ID "12" gives "Error_0012".
            BodyId = ((bodyId == NONE) ? "Error_" + id : bodyId);
            // "1" turns the contact display on, and any other integer turns it off.
            IsDisplayContact = (int.Parse(contactDisplay) == 1);
            // The cast does no range check, so an integer outside the enum is kept as an unnamed
            // ButtonType value.
            MainButton = (ButtonType)int.Parse(mainButton);
            SubButton = (ButtonType)int.Parse(subButton);
            PanelDepth = int.Parse(panelDepth);
        }

        /// <summary>ボタンタイプ</summary>
        public enum ButtonType
        {
            /// <summary>
            /// Values run from 0 to 7, and the trailing MAX equals 8.
            /// </summary>
            _NONE_ = 0,
            OK = 1,
            リトライ = 2,
            タイトルへ戻る = 3,
            ホームへ戻る = 4,
            アプリ終了 = 5,
            バージョンアップ = 6,
            推奨端末一覧 = 7,
            MAX
        };

        /// <summary>表示タイプ</summary>
        public enum ContactDisplayType
        {
            /// <summary>
            /// The trailing MAX equals 2.
            /// </summary>
            _NONE_ = 0,
            表示 = 1,
            MAX
        };
    }
}

namespace Wizard.ErrorDialog
{
    /// <summary>Error codes the client names itself (the server's codes come as numbers).</summary>
    public static class ID
    {
        /// <summary>A contest (quiz) page that could not be opened.</summary>
        public const int ErrorMessage_99950 = 99950;
    }
}
