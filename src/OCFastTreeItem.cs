/*
 * Draws one match slot of a tournament bracket. UpdateUI looks up the table for this item's
 * roundType and tableId in OCFastCompetitionManager, fills both player halves, and sets the centre
 * label to either bye text or versus text. Clicking the slot opens a details dialog, which stays
 * hidden until its resources finish loading. Emblem paths requested by the players are gathered in
 * assetList, and OnDestroy releases them.
 */
using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard;

public class OCFastTreeItem : MonoBehaviour
{
	private List<string> assetList = new List<string>();

	private void Start()
	{
		UIEventListener.Get(this.ClickObj).onClick = delegate(GameObject a)
		{
			this.OnClickItem();
		};
	}

	public void UpdateUI()
	{
		OCFastCompetitionTable treeCompetition = OCFastCompetitionManager.GetInstance().GetTreeCompetition(this.roundType, this.tableId);
		if (treeCompetition != null)
		{
			OCFastCompetitor competitor = OCFastCompetitionManager.GetInstance().GetCompetitor(treeCompetition.CompetitorLeftViewId);
			OCFastCompetitor competitor2 = OCFastCompetitionManager.GetInstance().GetCompetitor(treeCompetition.CompetitorRightViewId);
			this.player1.SetPlayerData(competitor, this.assetList, treeCompetition);
			this.player2.SetPlayerData(competitor2, this.assetList, treeCompetition);
			if (this.vsLable != null)
			{
				this.vsLable.gameObject.SetActive(true);
				// A table in the Bye state gets a different centre label from a normal match.
				if (treeCompetition.CompetitionState == OCFastCompetitionTable.TableType.Bye)
				{
					this.vsLable.text = SystemText.Get("Nt_Offline_105", null);
					return;
				}
				this.vsLable.text = SystemText.Get("Nt_Offline_259", null);
				return;
			}
		}
		else
		{
			// Without a table, both player halves are cleared and the centre label is hidden.
			this.player1.SetPlayerData(null, null, null);
			this.player2.SetPlayerData(null, null, null);
			if (this.vsLable != null)
			{
				this.vsLable.gameObject.SetActive(false);
			}
		}
	}

	private void OnClickItem()
	{
		this.ShowTableInfo(this.tableId);
	}

	private void ShowTableInfo(int tableID)
	{
		// Nothing opens when no table exists for this slot.
		if (OCFastCompetitionManager.GetInstance().GetTreeCompetition(this.roundType, tableID) != null)
		{
			OCFastCompetitionMatchTableInfoPopup component = UnityEngine.Object.Instantiate<GameObject>(Toolbox.ResourcesManager.LoadObject<GameObject>("UI/OfflineCompetition/OCFastCompetitionMatchTableInfoPopup", false, false)).GetComponent<OCFastCompetitionMatchTableInfoPopup>();
			component.SetTable(tableID, this.roundType);
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetTitleLabel(SystemText.Get("Nt_Offline_250", new string[]
			{
				tableID.ToString()
			}).ToString());
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.LINE_ONLY);
			dialog.SetObj(component.gameObject);
			// The dialog stays hidden while a centre loading indicator shows. Once the popup's
			// resource group has loaded, the callback reveals the dialog and closes the indicator.
			dialog.gameObject.SetActive(false);
			UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
			Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(component.GetResourcesPaths(), delegate
			{
				dialog.gameObject.SetActive(true);
				UIManager.GetInstance().closeInSceneCenterLoading(true, false);
			}, true);
		}
	}

	private void OnDestroy()
	{
		if (this.assetList != null)
		{
			Toolbox.ResourcesManager.RemoveAssetGroup(this.assetList);
			this.assetList.Clear();
		}
		UIEventListener.Get(this.ClickObj).onClick = null;
	}

	[SerializeField]
	public OCFastTreeItem.OCFastTreePlayerItem player1;

	[SerializeField]
	public OCFastTreeItem.OCFastTreePlayerItem player2;

	[SerializeField]
	private UILabel vsLable;

	public int tableId = 1;

	public OCFastTreeItem.RoundType roundType = OCFastTreeItem.RoundType.ROUND_8;

	public GameObject ClickObj;

	[Serializable]
	public class OCFastTreePlayerItem
	{
		public UITexture TexHead;

		public UILabel TxtName;

		public UISprite SpOCRank;

		public GameObject MyselfObj;

		public UISprite OfflineIcon;

		public UILabel TxtLose;

		/// <summary>
		/// With both a competitor and a table, this loads the emblem asynchronously, sets the name
		/// and the self marker, and applies the win, lose and offline display. Otherwise it clears
		/// the half.
		/// </summary>
		public void SetPlayerData(OCFastCompetitor info = null, List<string> assetList = null, OCFastCompetitionTable tableInfo = null)
		{
			if (info != null && tableInfo != null)
			{
				ResourcesManager.AssetLoadPathType emblemPathType = ResourcesManager.AssetLoadPathType.Emblem_M;
				ResourcesManager resMgr = Toolbox.ResourcesManager;
				List<string> list = new List<string>();
				string assetTypePath = resMgr.GetAssetTypePath(info.UserEmblemID.ToString(), emblemPathType, false);
				list.Add(assetTypePath);
				// Each emblem path is added to the shared list only once, so the owner releases it
				// once. A null list skips this step.
				if (assetList != null && assetList.IndexOf(assetTypePath) == -1)
				{
					assetList.Add(assetTypePath);
				}
				Action callback = delegate()
				{
					// The emblem texture is applied only after its asset group has loaded.
					Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(this.TexHead, info.UserEmblemID, PlayerStaticData.EmblemTexSize.M, null);
					MonoUtils.SetActive(this.TexHead, true);
				};
				if (list.Count > 0)
				{
					resMgr.StartCoroutine_LoadAssetGroupAsync(list, callback, true);
				}
				else
				{
					callback.Call();
				}
				this.TxtName.text = info.UserName;
				if (this.MyselfObj != null)
				{
					this.MyselfObj.SetActive(info.ViewerId == PlayerStaticData.UserViewerID);
				}
				// Colour and icons are reset before applying the new state, because an item can be
				// redrawn with different data.
				this.TexHead.color = Color.white;
				if (this.OfflineIcon != null)
				{
					this.OfflineIcon.gameObject.SetActive(false);
				}
				if (this.TxtLose != null)
				{
					this.TxtLose.gameObject.SetActive(false);
				}
				// A WinnerViewId of 0 means no result yet, so no rank icon appears. Once a result
				// exists, both halves show an icon: the winner gets the champion sprite, and the
				// other player gets the runner-up sprite, a greyed head and the lose label.
				if (tableInfo.WinnerViewId != 0)
				{
					this.UpdateWin(info.ViewerId == tableInfo.WinnerViewId, true);
					if (info.ViewerId == tableInfo.WinnerViewId)
					{
						this.TexHead.color = Color.white;
					}
					else
					{
						this.TexHead.color = Color.gray;
						if (this.TxtLose != null)
						{
							this.TxtLose.gameObject.SetActive(true);
						}
					}
				}
				else
				{
					this.UpdateWin(false, false);
				}
				// An offline player, or one whose PlayerState equals 3, is also greyed. The
				// offline icon appears only when the lose label is not already visible.
				if (!info.IsOnline || info.PlayerState == 3)
				{
					this.TexHead.color = Color.gray;
					if (this.OfflineIcon != null && (this.TxtLose == null || !this.TxtLose.gameObject.activeSelf))
					{
						this.OfflineIcon.gameObject.SetActive(true);
					}
				}
				return;
			}
			if (this.OfflineIcon != null)
			{
				this.OfflineIcon.gameObject.SetActive(false);
			}
			if (this.TxtLose != null)
			{
				this.TxtLose.gameObject.SetActive(false);
			}
			MonoUtils.SetActive(this.TexHead, false);
			this.MyselfObj.SetActive(false);
			this.TxtName.text = "";
			this.UpdateWin(false, false);
		}

		/// <summary>
		/// show controls whether the rank icon is visible, and win chooses sprite index 0 rather
		/// than index 1.
		/// </summary>
		public void UpdateWin(bool win = false, bool show = false)
		{
			if (this.SpOCRank != null)
			{
				this.SpOCRank.gameObject.SetActive(show);
				if (win)
				{
					this.SpOCRank.spriteName = OCFastTreeItem.OCFastTreePlayerItem.iconSpriteNameArr[0];
					return;
				}
				this.SpOCRank.spriteName = OCFastTreeItem.OCFastTreePlayerItem.iconSpriteNameArr[1];
			}
		}

		private static string[] iconSpriteNameArr = new string[]
		{
			"nt_offline_race_result_icon_Champion",
			"nt_offline_race_result_icon_Runner_up"
		};
	}

	[Serializable]
	public enum RoundType
	{
		Max = 16,
		ROUND_2 = 2,
		ROUND_4 = 4,
		ROUND_8 = 8
	}
}
