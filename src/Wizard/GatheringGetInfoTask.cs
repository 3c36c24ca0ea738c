/*
 * Requests one gathering by id. SetParameter supplies the id, and a successful Parse builds Info
 * from the response's data object.
 */
namespace Wizard
{
	public class GatheringGetInfoTask : BaseTask
	{
		public class GatheringGetInfoTaskParam : BaseParam
		{
			public string gathering_id;
		}

		public GatheringInfo Info { get; private set; }

		public GatheringGetInfoTask()
		{
			type = ApiType.Type.GatheringGetInfo;
		}

		public void SetParameter(string id)
		{
			GatheringGetInfoTaskParam gatheringGetInfoTaskParam = new GatheringGetInfoTaskParam();
			gatheringGetInfoTaskParam.gathering_id = id;
			base.Params = gatheringGetInfoTaskParam;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			// Info stays unset when the base result is not 1.
			Info = new GatheringInfo(base.ResponseData["data"]);
			return result;
		}
	}
}
