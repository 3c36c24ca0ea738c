/*
 * Sends the matching request for a two-pick room battle. The API type comes from deck format and
 * rule, replacing the open room type the base picks. Timeout, HTTP status and result code popups
 * are all turned off.
 */
using LitJson;
using Wizard.RoomMatch;

namespace Wizard
{
    public class RoomBattle2PickDoMatchingTask : RoomBattleDoMatchingTask
    {
        public class RoomBattle2PickDoMatchingTaskParam : BaseParam
        {
            public int deck_no;
        }

        public RoomBattle2PickDoMatchingTask(TwoPickFormat deckFormatType, RoomConnectController.BattleRule rule) : base(false, false)
        {
            type = RoomTwoPickApiVariation.GetApiType(deckFormatType, rule, RoomTwoPickApiVariation.VariationType.DoMatching);

            SkipCuteTimeOutPopup();
            SkipCuteHttpStatusErrorPopup();
            SkipAllCuteResultCodeCheckErrorPopup();
        }
    }
}
