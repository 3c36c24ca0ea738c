/*
 * Casts a vote through the vote tasks on the server session and reads the result back through
 * VoteDataTask, which fills Wizard.Data.VoteInfo. The second vote is sent with Connect, so its
 * error can be read instead of failing the test.
 */
using GameServer;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>The month's vote my page's banner opens: one vote a player, told back as cast.</summary>
    public sealed class VoteTests
    {
        [Fact]
        public void APlayerVotesOnceAndIsToldItsVote()
        {
            using (var game = new GameAtMyPage())
            {
                VoteDataTask info = new VoteDataTask();
                info.SetParameter(Apis.VOTE_ID);
                game.Session.ConnectOk(info);
                Assert.False(Wizard.Data.VoteInfo.is_vote);
                Assert.Equal(3, Wizard.Data.VoteInfo.vote_target_list.Count);

                VoteTask vote = new VoteTask();
                vote.SetParameter(Apis.VOTE_ID, 2);
                game.Session.ConnectOk(vote);
                VoteTask again = new VoteTask();
                again.SetParameter(Apis.VOTE_ID, 3);
                game.Session.Connect(again);
                // Only one code is expected, so the first vote raised none and only the repeat was
                // refused.
                Assert.Equal(new[] { Apis.INVALID_PARAMETER }, game.Session.ErrorCodes);

                VoteDataTask after = new VoteDataTask();
                after.SetParameter(Apis.VOTE_ID);
                game.Session.ConnectOk(after);
                // is_vote is true after the refused attempt, so the first vote still stands.
                Assert.True(Wizard.Data.VoteInfo.is_vote);
                Assert.Equal(Wizard.Data.VoteInfo.vote_target_list[2], Wizard.Data.VoteInfo.vote_name);
            }
        }
    }
}
