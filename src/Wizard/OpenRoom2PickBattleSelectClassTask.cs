/*
 * Sends the class or chaos picked at the start of a two-pick draft and stores the first card
 * candidates returned. Callers fill the request through one of two setters, and the setter used
 * decides the parameter type. Parse later checks that type to decide whether to read chaos class
 * information.
 */
using Wizard.Scripts.Network.Data.TableData.Arena;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;
using LitJson;
using Wizard.RoomMatch;
namespace Wizard
{
    public class OpenRoom2PickBattleSelectClassTask : BaseTask
    {
        public OpenRoom2PickBattleSelectClassTask(TwoPickFormat deckFormatType, RoomConnectController.BattleRule rule)
        {
            type = RoomTwoPickApiVariation.GetApiType(deckFormatType, rule, RoomTwoPickApiVariation.VariationType.SelectClass);
        }

        public void SetParameter(int classId)
        {
            var param = new OpenRoom2PickBattleSelectClassTaskParam();
            param.class_id = classId;
            Params = param;
        }

        /// <summary>
        /// Replaces any parameter set earlier by SetParameter, because Params holds a single
        /// object. Whichever setter is called last decides what is sent.
        /// </summary>
        public void SetParameterForChaos(int chaosId)
        {
            var param = new OpenRoom2PickBattleSelectClassTaskParamForChaos();
            param.chaos_id = chaosId;
            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();

            if (result == RESULT_SUCCEEDED)
            {
                JsonData data = ResponseData["data"];
                // candidate_card_list is read for both class picks and chaos picks, with no
                // presence check.
                Data.RoomTwoPickInfo.candidateCardInfo = new CandidateCardInfo(data["candidate_card_list"]);

                JsonData Value;
                // The type test on Params ties parsing to the setter used. After a class pick,
                // CandidateChaos is never touched, even if class_info is present.
                if (Params is OpenRoom2PickBattleSelectClassTaskParamForChaos &&
                    data.TryGetValue("class_info", out Value))
                {
                    Data.RoomTwoPickInfo.CandidateChaos = new CandidateChaos(Value);
                }
            }

            return result;
        }

        public class OpenRoom2PickBattleSelectClassTaskParam : BaseParam
        {
            public int class_id;
        }

        public class OpenRoom2PickBattleSelectClassTaskParamForChaos : BaseParam
        {
            public int chaos_id;
        }
    }
}
