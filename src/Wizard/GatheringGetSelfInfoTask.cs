/*
 * Asks for the player's own gathering state. On success it fills Info, EntrySetting, HasInvite and
 * the usable chat stamp ids from the response.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class GatheringGetSelfInfoTask : BaseTask
	{
		/// <summary>
		/// Created with the task; Parse only appends to it.
		/// </summary>
		public List<int> ChatStampList { get; private set; } = new List<int>();
		

		public GatheringInfo Info { get; private set; }

		public bool HasInvite { get; private set; }

		public GatheringEntrySetting EntrySetting { get; private set; }

		public class GatheringGetSelfInfoTaskParam : BaseParam
		{
			public int is_active_state_only;
		}

		/// <summary>
		/// isActiveStateOnly asks only for a gathering the player takes part in now (the
		/// gathering's own screens ask so); the answer is read the same either way.
		/// </summary>
		public GatheringGetSelfInfoTask(bool isActiveStateOnly)
		{
			type = ApiType.Type.GatheringSelfInfo;
			GatheringGetSelfInfoTaskParam param = new GatheringGetSelfInfoTaskParam();
			param.is_active_state_only = isActiveStateOnly ? 1 : 0;
			base.Params = param;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			LitJson.JsonData jsonData = base.ResponseData["data"];
			// has_invite is optional. When it is absent, HasInvite keeps its current value, which
			// is false on a fresh task.
			if ((jsonData).Keys.Contains("has_invite"))
			{
				HasInvite = jsonData["has_invite"].ToInt() != 0;
			}
			// A response with no gathering yields an empty GatheringInfo and leaves EntrySetting
			// and ChatStampList untouched.
			if (jsonData.Count == 0 || !(jsonData).Keys.Contains("gathering"))
			{
				Info = new GatheringInfo();
			}
			else
			{
				// The whole data object, not its gathering member, is passed to GatheringInfo.
				// EntrySetting is derived from the rule parsed there, so it has to be built after
				// Info.
				Info = new GatheringInfo(jsonData);
				EntrySetting = new GatheringEntrySetting(Info.Rule);
				LitJson.JsonData usableStampList = jsonData["usable_stamp_list"];
				for (int i = 0; i < usableStampList.Count; i++)
				{
					ChatStampList.Add(usableStampList[i].ToInt());
				}
			}
			return result;
		}
	}
}
