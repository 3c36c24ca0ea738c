/*
 * Sets the leader skin of one gathering deck. SetParameter puts the deck number and skin id in the
 * parameters of the GatheringUpdateDeckLeaderSkin call, and no response is parsed here.
 */
namespace Wizard
{
    public class GatheringUpdateDeckLeaderSkin : BaseTask
    {
        public class GatheringUpdateDeckLeaderSkinParam : BaseParam
        {
            public int deck_no;
            public int leader_skin_id;
        }

        public GatheringUpdateDeckLeaderSkin()
        {
            this.type = ApiType.Type.GatheringUpdateDeckLeaderSkin;
        }

        public void SetParameter(int deckNo, int leaderSkinId)
        {
            GatheringUpdateDeckLeaderSkinParam parameter = new GatheringUpdateDeckLeaderSkinParam();
            parameter.deck_no = deckNo;
            parameter.leader_skin_id = leaderSkinId;
            this.Params = parameter;
        }
    }
}
