/*
 * Rejects a received gathering invite. SetParameter wraps the invite id in the parameters of the
 * GatheringInviteReject call, and no response is parsed here.
 */
namespace Wizard
{
	public class GatheringInviteRejectTask : BaseTask
	{
		public class GatheringInviteRejectTaskParam : BaseParam
		{
			public string invite_id;
		}

		public GatheringInviteRejectTask()
		{
			type = ApiType.Type.GatheringInviteReject;
		}

		public void SetParameter(string inviteId)
		{
			GatheringInviteRejectTaskParam gatheringInviteRejectTaskParam = new GatheringInviteRejectTaskParam();
			gatheringInviteRejectTaskParam.invite_id = inviteId;
			base.Params = gatheringInviteRejectTaskParam;
		}
	}
}
