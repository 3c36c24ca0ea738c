/*
 * Sends the chosen card set during two-pick deck building and refreshes the stored draft state. On
 * success, the deck built so far is always replaced from deck_info. The next candidate cards are
 * replaced only when the response includes candidate_card_list.
 */
using Wizard.Scripts.Network.Data.TableData.Arena;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;
using LitJson;
using Wizard.RoomMatch;
namespace Wizard
{
    public class OpenRoom2PickBattleSelectCardTask : BaseTask
    {
        public OpenRoom2PickBattleSelectCardTask(TwoPickFormat deckFormatType, RoomConnectController.BattleRule rule)
        {
            type = RoomTwoPickApiVariation.GetApiType(deckFormatType, rule, RoomTwoPickApiVariation.VariationType.SelectCardSet);
        }

        public void SetParameter(int selectedId)
        {
            var param = new OpenRoom2PickBattleSelectCardTaskParam(selectedId);
            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();

            if (result == RESULT_SUCCEEDED)
            {
                JsonData data = ResponseData["data"];
                // deck_info is read without a presence check, so a successful response is expected
                // to carry it.
                Data.RoomTwoPickInfo.deckData = new Deck(data["deck_info"]);

                // When candidate_card_list is absent, the previous candidateCardInfo is kept
                // unchanged rather than cleared.
                if (data.Keys.Contains("candidate_card_list"))
                {
                    Data.RoomTwoPickInfo.candidateCardInfo = new CandidateCardInfo(data["candidate_card_list"]);
                }
            }

            return result;
        }

        public class OpenRoom2PickBattleSelectCardTaskParam : BaseParam
        {
            /// <summary>
            /// Sent as card_set_id, exactly as the caller passed it to SetParameter.
            /// </summary>
            public int card_set_id;

            public OpenRoom2PickBattleSelectCardTaskParam(int id)
            {
                card_set_id = id;
            }
        }
    }
}
