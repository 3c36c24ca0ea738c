/*
 * Builds the request that assigns a card sleeve to a gathering deck. SetParameter packs the deck
 * number and sleeve id into the param object sent as Params. Parse is not overridden, so responses
 * get only the base class handling.
 */
namespace Wizard
{
    public class GatheringUpdateDeckSleeve : BaseTask
    {
        public GatheringUpdateDeckSleeve()
        {
            type = ApiType.Type.GatheringUpdateDeckSleeve;
        }

        public void SetParameter(int deckNo, long sleeveId)
        {
            var param = new GatheringUpdateDeckSleeveParam();
            param.deck_no = deckNo;
            param.sleeve_id = sleeveId;
            Params = param;
        }

        public class GatheringUpdateDeckSleeveParam:BaseParam
        { 
            public int deck_no;
            public long sleeve_id;
        }
    }
}
