using System.Collections.Generic;
using UnityEngine;
using Wizard;

/// <summary>
/// One day of the returning player's page: the day, its missions with their progress, its rewards
/// and what the server says of them, marked once received; greyed while the day is not reached.
/// </summary>
public class NtBackFlowDayItem : MonoBehaviour
{
	[SerializeField] private UILabel _labelDay;
	[SerializeField] private UILabel _labelRewardDes;
	[SerializeField] private GameObject _finishMark;
	[SerializeField] private UIGrid _missionGrid;
	[SerializeField] private UILabel _missionLabel;
	[SerializeField] private UIGrid _rewardGrid;
	[SerializeField] private NtBackFlowRewardItem _rewardItem;

	private List<UILabel> _missionLabels = new List<UILabel>();

	private List<NtBackFlowRewardItem> _rewardItems = new List<NtBackFlowRewardItem>();

	/// <summary>The missions read "name finish/need"; a day past the days taken part is greyed.</summary>
	public void SetData(BackFlowActivityInfo.BFDayInfo day, int accumulativeDays, ResourceHandler resourceHandler)
	{
		gameObject.SetActive(true);
		_labelDay.text = day.id.ToString();
		_labelRewardDes.text = day.rewardDes;
		_finishMark.SetActive(day.isFinish);
		for (int i = 0; i < day.missionList.Count; i++)
		{
			BackFlowActivityInfo.BFMissionInfo mission = day.missionList[i];
			UILabel label = Copy(_missionLabels, _missionLabel, _missionGrid, i);
			label.text = mission.name + " " + Mathf.Min(mission.finishProcess, mission.needProcess) + "/" + mission.needProcess;
		}
		Hide(_missionLabels, day.missionList.Count);
		for (int i = 0; i < day.rewardList.Count; i++)
		{
			Copy(_rewardItems, _rewardItem, _rewardGrid, i).SetData(day.rewardList[i], resourceHandler);
		}
		Hide(_rewardItems, day.rewardList.Count);
		_missionGrid.Reposition();
		_rewardGrid.Reposition();
		UIManager.SetObjectToGrey(gameObject, day.id > accumulativeDays);
	}

	private static T Copy<T>(List<T> items, T original, UIGrid grid, int index) where T : Component
	{
		if (index == items.Count)
		{
			T item = Instantiate(original);
			item.transform.parent = grid.transform;
			items.Add(item);
		}
		items[index].gameObject.SetActive(true);
		return items[index];
	}

	private static void Hide<T>(List<T> items, int count) where T : Component
	{
		for (int i = count; i < items.Count; i++)
		{
			items[i].gameObject.SetActive(false);
		}
	}
}
