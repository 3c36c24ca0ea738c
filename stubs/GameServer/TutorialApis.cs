// Stand-in for the game server's tutorial: the step each user's tutorial has reached, recorded as
// the client reports it (tutorial/update), and as the tutorial's own present box and card pack
// move it on: the presents received at the gift step lead on to the card pack step, a pack opened
// there ends the tutorial; the answer tells the client the step.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The tutorial's steps on my page: its presents received, then a card pack bought.</summary>
        public const int TUTORIAL_GIFT_STEP = 31;
        public const int TUTORIAL_PACK_STEP = 41;

        /// <summary>Told of each tutorial step the server records for a user: its viewer id and the step.</summary>
        public static event Action<int, int> TutorialStepRecorded;

        private void AddTutorialApis()
        {
            _sessionApis["tutorial/gift_top"] = Presents.Top;
            _sessionApis["tutorial/gift_receive"] = (request, user) => TutorialStepAfter(Presents.Receive(request, user), user, TUTORIAL_GIFT_STEP, TUTORIAL_PACK_STEP);
            _sessionApis["tutorial/pack_open"] = (request, user) => TutorialStepAfter(PackOpen(request, user), user, TUTORIAL_PACK_STEP, TUTORIAL_CLEAR_STEP);
        }

        /// <summary>The user's tutorial has reached the step.</summary>
        private void RecordTutorialStep(User user, int step)
        {
            _server.Users.Update(user, u => u.TutorialStep = step);
            TutorialStepRecorded?.Invoke(user.ViewerId, step);
        }

        /// <summary>
        /// A tutorial answer of the present box or the card pack: once it is done and the user's
        /// tutorial is at the step, the next step is recorded and told in its data (tutorial_step).
        /// </summary>
        private JsonObject TutorialStepAfter(JsonObject answer, User user, int step, int next)
        {
            if ((int)answer["data_headers"]["result_code"] == OK && user.TutorialStep == step)
            {
                RecordTutorialStep(user, next);
                answer["data"]["tutorial_step"] = next;
            }
            return answer;
        }
    }
}
