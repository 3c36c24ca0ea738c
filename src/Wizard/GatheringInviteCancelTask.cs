/*
 * Cancels a gathering invite. SetParameter wraps the invite id in the parameters of the
 * GatheringInviteCancel call, and no response is parsed here.
 */
namespace Wizard
{
	public class GatheringInviteCancelTask : BaseTask
	{
		public class GatheringInviteCancelTaskParam : BaseParam
		{
			public string invite_id;
		}

		public GatheringInviteCancelTask()
		{
			type = ApiType.Type.GatheringInviteCancel;
		}

		public void SetParameter(string inviteId)
		{
			GatheringInviteCancelTaskParam gatheringInviteCancelTaskParam = new GatheringInviteCancelTaskParam();
			gatheringInviteCancelTaskParam.invite_id = inviteId;
			base.Params = gatheringInviteCancelTaskParam;
		}
	}
}
