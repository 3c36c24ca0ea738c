/*
 * Refreshes every bracket slot in itemList. Slots of round type ROUND_8, and all connecting lines,
 * are shown only when the manager reports isHasRound8, and hidden ROUND_8 slots are not refreshed.
 * Start attaches the UI atlas through a coroutine, and OnDestroy releases any asset group held in
 * assetList.
 */
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard;

public class OCFastTreeUI : MonoBehaviour
{
	private void OnDestroy()
	{
		if (this.assetList != null && this.assetList.Count > 0)
		{
			Toolbox.ResourcesManager.RemoveAssetGroup(this.assetList);
			this.assetList.Clear();
		}
	}

	public void UpdateUI()
	{
		for (int i = 0; i < this.itemList.Count; i++)
		{
			if (this.itemList[i].roundType == OCFastTreeItem.RoundType.ROUND_8)
			{
				this.itemList[i].gameObject.SetActive(OCFastCompetitionManager.GetInstance().isHasRound8);
				if (OCFastCompetitionManager.GetInstance().isHasRound8)
				{
					this.itemList[i].UpdateUI();
				}
			}
			else
			{
				this.itemList[i].UpdateUI();
			}
		}
		for (int j = 0; j < this.lineObjList.Count; j++)
		{
			this.lineObjList[j].SetActive(OCFastCompetitionManager.GetInstance().isHasRound8);
		}
	}

	private void Start()
	{
		base.StartCoroutine(this.InitResources());
	}

	private IEnumerator InitResources()
	{
		// The atlas is attached one frame after Start rather than within it.
		yield return null;
		UIManager.GetInstance().AttachAtlas(base.gameObject, true);
		yield break;
	}

	public List<OCFastTreeItem> itemList = new List<OCFastTreeItem>();

	public List<GameObject> lineObjList = new List<GameObject>();

	private List<string> assetList = new List<string>();
}
