/*
 * Posts a danmaku message with a color to a competition room. The caller supplies the room ID,
 * text and color through SetParameter. The response only goes through the base handling.
 */
using Cute;

namespace Wizard
{
	public class OCFastCompetitionDanmakuTask : Wizard.BaseTask
	{
		public class OCFastCompetitionDanmakuTaskParam : Wizard.BaseParam
		{
			public int room_id;
			public string msg;
			public int color;
		}
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionDanmaku;

		public void SetParameter(int room_id, string msg, int color)
		{
			var param = new OCFastCompetitionDanmakuTaskParam();
			param.room_id = room_id;
			param.msg = msg;
			param.color = color;
			// The values are sent as given; color is a plain int, not checked against any set of
			// values here.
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
