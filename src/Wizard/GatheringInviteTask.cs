/*
 * Invites one user to the gathering by viewer id, which is passed as a string in the request
 * parameters. No response is parsed here.
 */
namespace Wizard
{
	public class GatheringInviteTask : BaseTask
	{
		public class GatheringInviteTaskParam : BaseParam
		{
			public string target_viewer_id;
		}

		public GatheringInviteTask()
		{
			type = ApiType.Type.GatheringInvite;
		}

		public void SetParameter(string targetViewerId)
		{
			GatheringInviteTaskParam gatheringInviteTaskParam = new GatheringInviteTaskParam();
			gatheringInviteTaskParam.target_viewer_id = targetViewerId;
			base.Params = gatheringInviteTaskParam;
		}
	}
}
