/*
 * Builds the requests that enter decks into the colosseum, one for the normal entry and one for
 * the HOF entry. Both collect each deck's id in list order and send them as a JSON array string.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class ColosseumDeckEntryTask : BaseTask
    {
        public ColosseumDeckEntryTask() :
            base()
        {
            type = ApiType.Type.ColosseumDeckEntry;
        }
        
        /// <summary>
        /// The deck list must be non-null; an empty list sends "[]".
        /// </summary>
        public void SetParameter(List<DeckData> deckList, bool isPublished)
        {
            ColosseumDeckEntryTaskParam param = new ColosseumDeckEntryTaskParam();
            List<int> deck_no_list = new List<int>();
            for (int i = 0; i < deckList.Count; i++)
            {
                deck_no_list.Add(deckList[i].GetDeckID());
            }
            // The ids are sent as one JSON text field, e.g. decks with ids 3 and 7 become "[3,7]".
            param.deck_no_list = LitJson.JsonMapper.ToJson(deck_no_list);
            param.is_published = isPublished;
            this.Params = param;
        }

        public class ColosseumDeckEntryTaskParam : BaseParam
        {
            public string   deck_no_list;
            public bool     is_published;
        }
    }
    /// <summary>
    /// The HOF entry sends the same deck id list as the normal entry but carries no publish flag.
    /// </summary>
    public class ColosseumDeckEntryHOFTask : BaseTask
    {
        public ColosseumDeckEntryHOFTask() :
            base()
        {
            type = ApiType.Type.ColosseumHOFDeckEntry;
        }
        
        public void SetParameter(List<DeckData> deckList)
        {
            ColosseumDeckEntryHOFTaskParam param = new ColosseumDeckEntryHOFTaskParam();
            List<int> deck_no_list = new List<int>();
            for (int i = 0; i < deckList.Count; i++)
            {
                deck_no_list.Add(deckList[i].GetDeckID());
            }
            param.deck_no_list = LitJson.JsonMapper.ToJson(deck_no_list);
            this.Params = param;
        }

        public class ColosseumDeckEntryHOFTaskParam : BaseParam
        {
            public string   deck_no_list;
        }
    }
}
