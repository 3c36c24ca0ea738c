/*
 * Shows the ranking tab of a gathering. Show first re-requests the viewer's own info; only if the
 * parent reports no status change is the ranking requested. Once it arrives the root is shown and
 * InitRanking loads member images, clones a plate per ranked user into the grid and resets the
 * scroll view. The time and rule labels are filled from the passed info after the self-info
 * response, whether or not the ranking was requested.
 */
using Cute;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Wizard
{
    using static Cute.Toolbox;
    public class GatheringRanking : MonoBehaviour
    {
		[SerializeField] private GameObject _rankingPlateOriginal;

		[SerializeField] private UIGrid _grid;

		[SerializeField] private UIScrollView _scrollView;

		[SerializeField] private GameObject _rootObject;

		[SerializeField] private UILabel _ruleLabel;

		[SerializeField] private UILabel _timeLabel;

		private void Start()
		{
			// The template plate stays hidden; InitRanking clones it and activates each clone.
			_rankingPlateOriginal.SetActive(false);

			UIManager.GetInstance().AttachAtlas(gameObject, true);
		}

		public void Show(GatheringInfo info, GatheringJoining parent)
		{
			var rule = info.Rule;
			_rootObject.SetActive(false);

			var getSelfInfoTask = new GatheringGetSelfInfoTask(isActiveStateOnly: true);
			StartCoroutine(NetworkManager.Connect(getSelfInfoTask, selfInfoErrorCode =>
			{
				// When CheckChangeStatus returns true the ranking is not requested and the root
				// stays hidden.
				if (!parent.CheckChangeStatus(getSelfInfoTask.Info))
				{
					var task = new GatheringRankingTask();
					UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(task, code =>
					{
						_rootObject.SetActive(true);
						StartCoroutine(InitRanking(task));
					}));
				}

				_timeLabel.text = Data.SystemText.Get("Gathering_Information_0014", new string[] { info.BattleStartTime, info.FinishTime });
				_ruleLabel.text = RoomMatch.RoomRuleSetting.GetWinTypeString(rule.BattleParameterInstance.Rule) + "  " + FormatBehaviorManager.GetFormatName(rule.BattleParameterInstance.DeckFormat);
			}));
		}

		public void OnDestroy()
		{
			if(_loadedResourceList.Count>0)
			{
				ResourcesManager.RemoveAssetGroup(_loadedResourceList);
				_loadedResourceList.Clear();
			}
		}

		private List<string> _loadedResourceList = new List<string>();

		private IEnumerator LoadImages(GatheringRankingTask task)
		{
			var memberList = new List<GatheringUserInfo>();
			foreach(var member in task.RankingList)
			{
				memberList.Add(member.gatheringUserInfo);
			}

			var userAssetList = new List<string>();
			for (int i = 0; i < memberList.Count; ++i)
			{
				var member = memberList[i];
				userAssetList.AddRange(member.GetUserAssetPathList());
			}

			// Paths needed by several users, or loaded by an earlier call, are not loaded again.
			var loadPathList = userAssetList.Distinct().Except(_loadedResourceList).ToList();

			if (loadPathList.Count > 0)
			{
				yield return StartCoroutine(ResourcesManager.LoadAssetGroupAsync(loadPathList));
				_loadedResourceList.AddRange(loadPathList);
			}
		}

		private IEnumerator InitRanking(GatheringRankingTask task)
		{
			// Images are loaded before any plate is created, so plates are built only after their
			// assets have been loaded.
			yield return LoadImages(task);

			foreach (var userInfo in task.RankingList)
			{
				var plate = NGUITools.AddChild(_grid.gameObject, _rankingPlateOriginal).GetComponent<GatheringRankingPlate>();
				plate.gameObject.SetActive(true);
				plate.Initialize(userInfo);
			}

			// Grid repositioning and the scroll reset come after all plates are added, so the
			// layout covers the whole list.
			_grid.Reposition();
			_scrollView.ResetPosition();
		}
    }
}
