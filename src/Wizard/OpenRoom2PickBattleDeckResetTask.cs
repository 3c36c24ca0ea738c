/*
 * Sends the ResetDeck variation of the two-pick room API, with the endpoint chosen from the deck
 * format and the battle rule. The request has no fields.
 */
using Wizard.Scripts.Network.Data.TableData.Arena;
using Wizard.RoomMatch;
namespace Wizard
{
    public class OpenRoom2PickBattleDeckResetTask : BaseTask
    {
        public OpenRoom2PickBattleDeckResetTask(TwoPickFormat deckFormatType, RoomConnectController.BattleRule rule)
        {
            type = RoomTwoPickApiVariation.GetApiType(deckFormatType, rule, RoomTwoPickApiVariation.VariationType.ResetDeck);
        }

        public void SetParameter()
        {
            var param = new OpenRoom2PickBattleDeckResetParam();
            Params = param;
        }

        protected override int Parse()
        {
            // Nothing from the response body is stored. Only the base result code is returned.
            int result = base.Parse();
            return result;
        }

        public class OpenRoom2PickBattleDeckResetParam : BaseParam
        {
        }
    }
}
