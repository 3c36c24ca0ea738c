/*
 * Sends an invitation to another viewer to join a competition. The caller supplies the viewer ID,
 * deck number, deck side and the value for no through SetParameter. The response only goes through
 * the base handling.
 */
using Cute;

namespace Wizard
{
	public class OCFastCompetitionInviteTask : Cute.NetworkTask
	{
		public class OCFastCompetitionInviteTaskParam : Wizard.BaseParam
		{
			public int invite_viewer_id;
			public int no;
			public int deck_no;
			public int deck_side;
		}
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionInvite;

		/// <summary>
		/// The argument order differs from the field order: no is passed last but declared second.
		/// </summary>
		public void SetParameter(int invite_viewer_id, int deck_no, int deck_side, int no)
		{
			var param = new OCFastCompetitionInviteTaskParam();
			param.invite_viewer_id = invite_viewer_id;
			param.deck_no = deck_no;
			param.deck_side = deck_side;
			param.no = no;
			this.Params = param;
		}

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }


		protected override int Parse()
		{
			var result = base.Parse();
			return result;
		}

		private void Log(string msg)
		{
		}
	}
}
