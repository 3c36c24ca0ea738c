/*
 * Sends a new name for one deck, identified by deck number and format. The response gets only base
 * parsing.
 */
namespace Wizard
{
    /// <summary>
    /// デッキ名登録・更新タスク.
    /// </summary>
    public class DeckNameUpdateTask : BaseTask
    {
        public DeckNameUpdateTask()
        {
            // 設定
            type = ApiType.Type.DeckNameUpdate;
        }

        /// <summary>
        /// Parameter設定.
        /// </summary>
        public void SetParameter(int deck_no, string deck_name, Format format)
        {
            // The Format is converted to its API number with Data.FormatConvertApi. deck_no and
            // deck_name go out unchanged, with no length or content check here.
            DeckNameUpdateTaskParam param = new DeckNameUpdateTaskParam();
            param.deck_no = deck_no;
            param.deck_name = deck_name;
            param.deck_format = Data.FormatConvertApi(format);

            Params = param;
        }

        /// <summary>
        /// 解析.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();

            return result;
        }

        /// <summary>
        /// パラメータクラス.
        /// </summary>
        public class DeckNameUpdateTaskParam : BaseParam
        {
            public int deck_no;             // 変更するデッキのNo.
            public string deck_name;        // 新しいデッキ名.
            public int deck_format;         // 取得するデッキの形式。拡張メッセージ用.
        }
    }
}
