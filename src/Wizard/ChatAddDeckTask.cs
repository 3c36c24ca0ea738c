/*
 * Builds the request that posts one of the player's decks to chat, picked by deck format and deck
 * number. The caller chooses the API type, and the response is only checked by the base parser.
 */
namespace Wizard
{
    public class ChatAddDeckTask : BaseTask
    {
        public ChatAddDeckTask(ApiType.Type apiType)
        {
            // 設定.
            type = apiType;
        }
            
        /// <summary>
        /// Parameter設定.
        /// </summary>
        public void SetParameter(int deckFormat, int deckNo)
        {
            // The int format is sent as received; no Format-to-API conversion happens here, unlike
            // the tasks that take a Format.
            ChatAddDeckTaskParam param = new ChatAddDeckTaskParam();
            param.deck_format = deckFormat;
            param.deck_no = deckNo;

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
        public class ChatAddDeckTaskParam : BaseParam
        {
            public int deck_format { get; set; }    //chatに送る予定のデッキの形式.
            public int deck_no { get; set; }        //chatに送る予定のデッキのデッキ No.
        }
    }
}
