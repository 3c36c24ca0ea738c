/*
 * Sends a contest vote: SetParameter packs the vote id, player id and vote count into the request
 * parameters, and Parse only returns the base result, storing nothing from the response.
 */
using Wizard;

public class ContestQuizzesVoteTask : BaseTask
{
    #region parameter
    public class ContestQuizzesVoteTaskParam : BaseParam
    {
        public int vote_id;
        public int player_id;
        public int vote_num;
    }
    #endregion

    #region public

    public ContestQuizzesVoteTask() : base()
    {
        this.type = ApiType.Type.ContestQuizzesVote;
    }

    /// <summary>
    /// Each call replaces Params with a new object, so only the values from the last call remain.
    /// </summary>
    public void SetParameter(int voteId, int playerId, int voteNum)
    {
        ContestQuizzesVoteTaskParam opinionSubmitTaskParam = new ContestQuizzesVoteTaskParam();
        opinionSubmitTaskParam.vote_id = voteId;
        opinionSubmitTaskParam.player_id = playerId;
        opinionSubmitTaskParam.vote_num = voteNum;
        this.Params = opinionSubmitTaskParam;
    }

    #endregion

    #region override

    protected override int Parse()
    {
        int result = base.Parse();
        
        return result;
    }

    #endregion
}
