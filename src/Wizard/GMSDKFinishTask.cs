using System;
using Cute;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// Reports a finished operator mission and shows any rewards it granted.
	/// </summary>
	public class GMSDKFinishTask : Cute.NetworkTask
	{
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.GMOpenMissionFinish;

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }

		protected override int Parse()
		{
			var result = base.Parse();
			if (result != Cute.CuteNetworkDefine.ParseResult.Success)
				return result;

			// This flag is saved only after a successful response.
			Cute.Toolbox.SavedataManager.SetInt("GMSDKFinishTask", 1);

			JsonData jsonData = ResponseData["data"];

			Wizard.SystemText systemText = Wizard.Data.SystemText;
			var achievedinfo = new AchievedInfo(jsonData);

			UnityEngine.Debug.Log("GMSDKFinishTask Callback111111");
			if (jsonData != null && jsonData.Keys.Contains("reward_list"))
			{

				UnityEngine.Debug.Log("GMSDKFinishTask Callback22222");
				// Item counts are updated before the reward dialog opens.
				PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(jsonData["reward_list"]);
			}

			// The dialog is shown only when AchievedInfo parsed at least one reward.
			if (achievedinfo._rewards.Count > 0)
			{
				UIManager.GetInstance().CreateRewardDialog(systemText.Get("Story_0029"), achievedinfo._rewards);
			}

			return result;
		}
	}
}
