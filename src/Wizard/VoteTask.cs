/*
 * Sends a vote for one target within a given vote; with no Parse override, the reply is handled
 * only by the base task.
 */
using LitJson;
using Wizard;


namespace Wizard
{
	public class VoteTask : BaseTask
	{
	//	int vote_id                     投票ID
	//	int target_id                     投票の結果

		public VoteTask()
		{
			type = ApiType.Type.Vote;
		}

		public void SetParameter(int voteId, int targetId)
		{
			var p = new VoteTaskParam();
			p.vote_id = voteId;
			p.target_id = targetId;
			Params = p;
		}

		public class VoteTaskParam : BaseParam
		{
			public int vote_id;
			public int target_id;
		}

	}
}
