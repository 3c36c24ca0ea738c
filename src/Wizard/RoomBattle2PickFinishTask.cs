/*
 * Finishes a two-pick room battle, using the API type chosen from deck format and rule in place of
 * the open room type the base sets.
 */
using LitJson;
using Wizard.RoomMatch;

namespace Wizard
{
    public class RoomBattle2PickFinishTask : RoomBattleFinishTask
    {
        public RoomBattle2PickFinishTask(TwoPickFormat deckFormatType, RoomConnectController.BattleRule rule) : base(false, false)
        {
            type = RoomTwoPickApiVariation.GetApiType(deckFormatType, rule, RoomTwoPickApiVariation.VariationType.Finish);
        }
    }
}
