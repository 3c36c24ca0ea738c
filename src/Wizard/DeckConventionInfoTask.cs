/*
 * Asks for a convention's entered decks and turns the answer into a ConventionDeckList.
 * SetParameter must run first. It stores the convention, which Parse later uses both to build the
 * list and to choose the format the decks are read in.
 */
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>The decks a player entered in a convention (offline_event/deck_info).</summary>
    public class DeckConventionInfoTask : BaseTask
    {
        public class DeckConventionInfoTaskParam : BaseParam
        {
            public string tournament_id;
            public int deck_no;
            public List<int> deck_no_list;
        }

        /// <summary>
        /// Kept from SetParameter for Parse; it may be null.
        /// </summary>
        private ConventionInfo _conventionInfo;

        /// <summary>The entered decks, by deck id.</summary>
        public ConventionDeckList DeckList { get; private set; }

        public DeckConventionInfoTask()
        {
            type = ApiType.Type.DeckInfoConvention;
        }

        /// <summary>deckNo 0 asks for every entered deck; deckNoList names the ones wanted, when given.</summary>
        public void SetParameter(int deckNo, ConventionInfo conventionInfo, List<int> deckNoList = null)
        {
            _conventionInfo = conventionInfo;
            DeckConventionInfoTaskParam param = new DeckConventionInfoTaskParam();
            // Without a convention the id is sent as an empty string.
            param.tournament_id = conventionInfo != null ? conventionInfo.Id : "";
            param.deck_no = deckNo;
            param.deck_no_list = deckNoList;
            // deck_no_list stays null when no list is given.
            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();
            if (result != Error.SUCCESS)
            {
                return result;
            }
            // A new list is built on every successful parse, so DeckList holds only the latest
            // answer. After a failed parse it keeps its earlier value, which is null before any
            // success.
            DeckList = new ConventionDeckList(_conventionInfo);
            LitJson.JsonData data = ResponseData["data"];
            // An answer without user_deck gives an empty list, not null.
            if (data.Keys.Contains("user_deck"))
            {
                // Without a convention the decks are read with Format.Max.
                Format format = _conventionInfo != null ? _conventionInfo.BattleParameterInstance.DeckFormat : Format.Max;
                foreach (DeckData deck in DeckListUtility.ParseDeckListJson(data["user_deck"], format, DeckAttributeType.CustomDeck))
                {
                    DeckList.Add(deck);
                }
            }
            return result;
        }
    }
}
