/*
 * Sends a new deck order for a tournament. There is no Parse override, so the base class handles
 * the response.
 */
namespace Wizard
{
    /// <summary>
    /// デッキ並び順変更タスク.
    /// </summary>
    public class ConventionDeckOrderTask : BaseTask
    {
        public ConventionDeckOrderTask()
        {
            // 設定.
            type = ApiType.Type.ConventionDeckOrder;
        }

        /// <summary>
        /// Parameter設定.
        /// </summary>
        public void SetParameter(string tournament_id, int[] deck_order, Format format)
        {
            DeckOrderTaskParam param = new DeckOrderTaskParam();
            param.tournament_id = tournament_id;
            // The array reference is stored, not copied. The Format is converted to its API number
            // with Data.FormatConvertApi.
            param.deck_order = deck_order;
            param.deck_format = Data.FormatConvertApi(format);

            Params = param;
        }

        /// <summary>
        /// 各種パラメータクラス.
        /// </summary>
        public class DeckOrderTaskParam : BaseParam
        {
            public string tournament_id;
            public int[] deck_order;
            public int deck_format;
        }
    }
}
