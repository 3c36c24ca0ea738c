/*
 * Starts two-pick deck building for a room and stores the choices the server offers in
 * Data.RoomTwoPickInfo. The constructor picks the endpoint from the deck format and the battle
 * rule. On success, Parse accepts one of two response shapes. One is a plain list of candidate
 * class ids. The other is a list of chaos ids plus a chaos_info table, and from it Parse fills
 * both CandidateChaos and the class id array.
 */
using UnityEngine;
using Wizard.Scripts.Network.Data.TableData.Arena;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;
using Wizard.RoomMatch;
using LitJson;
using System.Linq;
namespace Wizard
{
    public class OpenRoom2PickBattleBeginDeckCreateTask : BaseTask
    {
        public OpenRoom2PickBattleBeginDeckCreateTask(TwoPickFormat deckFormatType, RoomConnectController.BattleRule rule)
        {
            type = RoomTwoPickApiVariation.GetApiType(deckFormatType, rule, RoomTwoPickApiVariation.VariationType.BeginCreateDeck);
        }

        public void SetParameter()
        {
            var param = new OpenRoom2PickBattleBeginDeckCreateParam();
            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();

            if (result == RESULT_SUCCEEDED)
            {
                JsonData data = ResponseData["data"];
                JsonData CandidateClassIds;
                // The plain class list takes priority. When it is present, the chaos keys are
                // never inspected and CandidateChaos is left as it was.
                if (data.TryGetValue("candidate_class_ids", out CandidateClassIds))
                {
                    Data.RoomTwoPickInfo.candidateClassIds = new int[CandidateClassIds.Count];
                    for (int i = 0; i < CandidateClassIds.Count; i++)
                    {
                        var classId = CandidateClassIds[i].ToInt();
                        Data.RoomTwoPickInfo.candidateClassIds[i] = classId;
                    }
                    return result;
                }

                JsonData CandidateChaosIds;
                JsonData ChaosInfo;
                // Both chaos keys must be present. A response with only one of them falls through
                // to the error log.
                if (data.TryGetValue("candidate_chaos_ids", out CandidateChaosIds) &&
                    data.TryGetValue("chaos_info", out ChaosInfo)) {
                    var candidateChaos = new CandidateChaos() {
                        CharaData = new CandidateChaos.ChaosCharaData[CandidateChaosIds.Count]
                    };
                    for (int i = 0; i < CandidateChaosIds.Count; i++) {
                        // Each chaos id is passed in string form to find its entry in chaos_info,
                        // so CharaData follows the order of candidate_chaos_ids.
                        candidateChaos.CharaData[i] = CandidateChaos.GetChaosCharaData(ChaosInfo, CandidateChaosIds[i].ToString());
                    }
                    Data.RoomTwoPickInfo.CandidateChaos = candidateChaos;
                    // candidateClassIds is rebuilt from the chaos entries so the class ids follow
                    // the same order. For example, entries with class ids 3 and 5 give [3, 5].
                    Data.RoomTwoPickInfo.candidateClassIds = candidateChaos.CharaData.Select(chaosCharaData => chaosCharaData.ClassId).ToArray();
                }
                else
                {
                    // A response with neither shape is only logged. The return value is still the
                    // success code, so callers are not told that the candidates are absent.
                    Debug.LogError("not found : candidate_class_ids or (candidate_chaos_ids and chaos_info)");
                }
            }

            return result;
        }

        public class OpenRoom2PickBattleBeginDeckCreateParam : BaseParam
        {
        }
    }
}
