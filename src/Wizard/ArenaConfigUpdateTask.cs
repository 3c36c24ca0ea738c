/*
 * Builds the request that saves the player's arena settings: whether premium cards are used in
 * two-pick challenges, and the sleeve ids for two-pick and sealed play.
 */
namespace Wizard
{
    public class ArenaConfigUpdateTask : BaseTask
    {
        public ArenaConfigUpdateTask() :
            base()
        {
            type = ApiType.Type.ArenaConfigUpdate;
        }

        public void SetParameter(bool useChallenge2pickPremiumCard, long useChallenge2pickSleeveId, long useChallengeOpen6SleeveId)
        {
            ArenaConfigUpdateTaskParam param = new ArenaConfigUpdateTaskParam();
            // The flag goes out as an integer, 1 for true and 0 for false.
            param.use_challenge_two_pick_premium_card = useChallenge2pickPremiumCard ? 1 : 0;
            param.challenge_two_pick_sleeve_id = useChallenge2pickSleeveId;
            // The open6 sleeve argument is sent under the sealed field name.
            param.challenge_sealed_sleeve_id = useChallengeOpen6SleeveId;
            this.Params = param;
        }

        public class ArenaConfigUpdateTaskParam : BaseParam
        {
            public int  use_challenge_two_pick_premium_card;
            public long challenge_two_pick_sleeve_id;
            public long challenge_sealed_sleeve_id;
        }
    }
}
