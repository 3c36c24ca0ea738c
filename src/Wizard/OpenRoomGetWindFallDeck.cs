/*
 * Fetches the list of Windfall-format decks. Parse reads the data array and turns each element
 * into a custom DeckData appended to DeckList.
 */
using System;
using System.Collections.Generic;

namespace Wizard
{
    public class OpenRoomGetWindFallDeck : BaseTask
    {
        #region members
        public List<DeckData> DeckList { get; private set; }
        #endregion

        #region methods
        public OpenRoomGetWindFallDeck()
        {
            type = ApiType.Type.OpenRoomGetDeckWindFall;

            // Created once here, and Parse only appends, so parsing twice on the same instance
            // yields the decks twice.
            DeckList = new List<DeckData>();
        }

        protected override int Parse()
        {
            int result = base.Parse();
            if (result != (int)Result.OK)
                return result;

            LitJson.JsonData deckObject = ResponseData["data"];
            // data is read as an array, and each element becomes a Windfall-format custom deck in
            // server order.
            for (int i = 0; i < deckObject.Count; i++)
            {
                LitJson.JsonData deckJson = deckObject[i];
                DeckData deck = new DeckData(Format.Windfall, DeckAttributeType.CustomDeck);
                deck.Initialize(deckJson);               
                DeckList.Add(deck);
            }
            return result;
        }
        #endregion
    }
}
