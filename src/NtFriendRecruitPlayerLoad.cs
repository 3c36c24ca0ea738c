using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using static Cute.Toolbox;

/// <summary>
/// Loads the emblems and rank icons of the players the recruit screens list. LoadedList holds
/// the paths loaded (the rows wait for theirs there); LoadClear lets them all go.
/// </summary>
public class NtFriendRecruitPlayerLoad
{
	public List<string> LoadedList { get; private set; }

	public NtFriendRecruitPlayerLoad()
	{
		LoadedList = new List<string>();
	}

	/// <summary>Loads what the players show that is not loaded yet, then calls onFinish.</summary>
	public IEnumerator LoadAssetGroup(MonoBehaviour parent, List<NtFriendRecruitActivityInfo.FRPlayerInfo> players, Action onFinish = null)
	{
		List<string> paths = new List<string>();
		foreach (NtFriendRecruitActivityInfo.FRPlayerInfo player in players)
		{
			AddPath(paths, ResourcesManager.GetAssetTypePath(player.EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S, false));
			AddPath(paths, ResourcesManager.GetAssetTypePath(player.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, false));
		}
		if (paths.Count > 0)
		{
			yield return parent.StartCoroutine(ResourcesManager.LoadAssetGroupAsync(paths));
			LoadedList.AddRange(paths);
		}
		if (onFinish != null)
		{
			onFinish();
		}
	}

	public void LoadClear()
	{
		if (LoadedList.Count > 0)
		{
			ResourcesManager.RemoveAssetGroup(LoadedList);
		}
		LoadedList = new List<string>();
	}

	private void AddPath(List<string> paths, string path)
	{
		if (!LoadedList.Contains(path) && !paths.Contains(path))
		{
			paths.Add(path);
		}
	}
}
