/*
 * Fetches a set of decks for this API type and converts every entry of the data array, in order,
 * into a DeckData held in DeckList.
 */
using System.Collections.Generic;
using LovereUtil;

namespace Wizard
{
    public class ColosseumWindFallDeckInfoTask : BaseTask
    {
        public List<DeckData> DeckList { get; private set; }

        public ColosseumWindFallDeckInfoTask()
        {
            // 設定.
            type = ApiType.Type.ColosseumWindFallDeckInfo;
        }

        /// <summary>
        /// 解析.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();
            if (result != Error.SUCCESS)
            {
                return result;
            }

            // DeckList is rebuilt only after a SUCCESS result, so a failed call leaves it as it
            // was. Decks are created as Format.Max and CustomDeck, then filled by Initialize.
            DeckList = new List<DeckData>();
            LitJson.JsonData jsonData = ResponseData["data"];
            for (int i = 0; i < jsonData.Count; i++)
            {
                LitJson.JsonData deckData = jsonData[i];
                DeckData deck = new DeckData(Format.Max, DeckAttributeType.CustomDeck);
                deck.Initialize(deckData);
                DeckList.Add(deck);
            }

            return result;
        }
    }
}
