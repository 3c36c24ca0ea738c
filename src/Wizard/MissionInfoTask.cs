namespace Wizard
{
	/// <summary>
	/// The player's missions; the answer is kept in Data.MissionInfo.
	/// </summary>
	public class MissionInfoTask : BaseTask
	{
		public MissionInfoTask()
		{
			type = ApiType.Type.MissionInfo;
		}

		public void SetParameter()
		{
			Params = new BaseParam();
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			Data.MissionInfo.data = new MissionInfoDetail(ResponseData["data"]);
			return result;
		}
	}
}
