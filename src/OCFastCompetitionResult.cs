/*
 * Builds the competition result screen: Start runs InitResources, which loads two particle effects
 * and then calls updateUI. updateUI shows the top two finishers in a left panel and everyone else
 * in a scrolling table grouped into brackets. The competitor list comes from the competition
 * manager's finished-competitor dictionary, or from the downloaded schedule data when an object
 * tagged OCFastWatch exists. Each rebuild first destroys earlier children, so updateUI can run
 * again through updateUICallBack. The two effect instances are templates cloned under effectTrans
 * for the winner's side, and every path recorded in _loadPathList is released in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Cute;

/// <summary>
/// Competition Result Screen
/// </summary>
public class OCFastCompetitionResult : MonoBehaviour
{
	/// <summary>
	/// Holds the two effect paths plus the paths returned by SetUIParticleShader, so OnDestroy can
	/// release the whole group at once.
	/// </summary>
	private List<string> _loadPathList = new List<string>();

	private List<OCFastCompetitor> OCFastCompetitionResultPlayerList = new List<OCFastCompetitor>();

	public UITable PanelTable;
	public UIScrollView panelScroll;

	[SerializeField]
	private OCFastCompetitionResultItem Item;

	[SerializeField]
	private UIGrid ItemGrid;

	[SerializeField]
	private GameObject[] m_itemLabelList;


	[SerializeField]
	private GameObject leftPanelObj;

	[SerializeField]
	private GameObject leftObjType1;

	[SerializeField]
	private GameObject leftObjType2;

	[SerializeField]
	private GameObject detailPanelObj;

	/// <summary>
	/// Replaced by the itemleft and itemright children whenever updateUI creates the first-place
	/// layout.
	/// </summary>
	[SerializeField]
	private OCFastCompetitionResultItem leftItem;
	[SerializeField]
	private OCFastCompetitionResultItem rightItem;

	[SerializeField]
	private GameObject effectTrans;


	/// <summary>
	/// Instantiated once in InitResources under this object and afterwards used only as templates
	/// for NGUITools.AddChild in updateUI.
	/// </summary>
	private GameObject effectObjNt1;
	private GameObject effectObjNt2;

	/// <summary>
	/// Values are cast to int to index m_itemLabelList, so Type1 selects element 0 and Type2
	/// element 1.
	/// </summary>
	private enum LabelType
	{
		Type1,
		Type2
	}

	private void Start(){
		StartCoroutine (InitResources());
	}
	/// <summary>
	/// Init the resources.
	/// </summary>
	/// <returns>The resources.</returns>
	private IEnumerator InitResources()
	{
		ResourcesManager resMgr = Toolbox.ResourcesManager;
		_loadPathList.Add (resMgr.GetAssetTypePath ("nt_oc_cmn_arena_arcane_1", ResourcesManager.AssetLoadPathType.Effect2D));
		_loadPathList.Add (resMgr.GetAssetTypePath ("nt_oc_cmn_arena_arcane_2",ResourcesManager.AssetLoadPathType.Effect2D));

		// Both effect prefabs must finish loading before LoadObject below can return them.
		yield return StartCoroutine (resMgr.LoadAssetGroupAsync (_loadPathList));


		// Counts pending shader setups: each setup increments it, its completion callback
		// decrements it, and the loops below check it once per frame until it is back to zero.
		int lockCount = 0;



		var tex1 = resMgr.LoadObject (resMgr.GetAssetTypePath ("nt_oc_cmn_arena_arcane_1", ResourcesManager.AssetLoadPathType.Effect2D, true)) as GameObject;
		GameObject effectObj1 = NGUITools.AddChild (gameObject, tex1);
		effectObjNt1 = effectObj1;

		lockCount++;
		// The returned paths are added to _loadPathList so they are released along with the
		// effects in OnDestroy.
		_loadPathList.AddRange (GameMgr.GetIns ().GetEffectMgr ().SetUIParticleShader (effectObj1, () => {
			lockCount--;
		}, false));

		while(lockCount>0)
		{
			yield return null;
		}


		// The second effect is set up only after the first effect's shader callback has fired, so
		// the two setups run one after the other.
		var tex2 = resMgr.LoadObject (resMgr.GetAssetTypePath ("nt_oc_cmn_arena_arcane_2", ResourcesManager.AssetLoadPathType.Effect2D, true)) as GameObject;
		GameObject effectObj2 = NGUITools.AddChild (gameObject, tex2);
		effectObjNt2 = effectObj2;

		lockCount++;
		_loadPathList.AddRange (GameMgr.GetIns ().GetEffectMgr ().SetUIParticleShader (effectObj2, () => {
			lockCount--;
		}, false));

		while(lockCount>0)
		{
			yield return null;
		}


		// update ui
		updateUI ();
		UIManager.GetInstance().AttachAtlas(gameObject,true);
	}
		
	/// <summary>
	/// Ignores the data argument and rebuilds the whole screen.
	/// </summary>
	private void updateUICallBack(LitJson.JsonData data=null)
	{
		updateUI ();
	}
		
	/// <summary>
	/// clear all the UI resources.
	/// </summary>
	private void clearAll()
	{
		//clear left
		clearObj(leftPanelObj);
		clearObj (PanelTable.gameObject);
	}

	/// <summary>
	/// clear the object.
	/// </summary>
	/// <param name="parent">Parent.</param>
	private void clearObj(GameObject parent)
	{
		int childCount = parent.transform.childCount;
		for (int i = 0; i < childCount; i++) {
			// Destroys each child by index, using a count read beforehand; Destroy is deferred, so
			// the child order does not shift during the loop.
			Destroy( parent.transform.GetChild (i).gameObject );
		}
	}

	/// <summary>
	/// Updates the UI.
	/// </summary>
	private void updateUI()
	{
		// Removes the previous left panel and table entries so that a repeated call does not
		// create duplicates.
		clearAll ();

		// Without an object tagged OCFastWatch the manager's finished competitors are used, and
		// with one the schedule's competitor list is used; the same test later decides how the top
		// two are placed.
		GameObject watchObj = GameObject.FindGameObjectWithTag("OCFastWatch");
		if(watchObj == null)
		{
			OCFastCompetitionResultPlayerList = OCFastCompetitionManager.GetInstance ().OCFastCompetitorFinishDic.Values.ToList();
		}
		else{
			OCFastCompetitionResultPlayerList = Wizard.Data.OCFastCompetitionSchedule.competitorList;
		}
		// Sorts ascending by OCRanking, e.g. rankings 3, 1, 2 become 1, 2, 3, so the winner ends
		// up at element 0.
		OCFastCompetitionResultPlayerList.Sort ((OCFastCompetitor a,OCFastCompetitor b) => a.OCRanking - b.OCRanking);
		if(OCFastCompetitionResultPlayerList !=null && OCFastCompetitionResultPlayerList.Count >0)
		{
			//create winner and runner up
			int leftNum = 2;
			// Counts the bracket titles created so far; only the first one uses LabelType.Type1.
			int j = 0;

			UIGrid currentGrid = null;
			// 0 means no effect, 1 means the winner is shown on leftItem, and 2 means the winner
			// is on rightItem.
			int effectType = 0;
			GameObject rewardObj;

			// With a first-place entry, the layout with left and right items is used, and both
			// items are reset to empty before they are filled. Otherwise the other layout is used,
			// and leftItem and rightItem keep their earlier references.
			if (OCFastCompetitionResultPlayerList [0].OCRanking == 1) {
				rewardObj = NGUITools.AddChild(leftPanelObj,leftObjType1);
				rewardObj.transform.localPosition = new Vector3 (-233f, -22f, 0f);

				leftItem = rewardObj.transform.Find ("itemleft").GetComponent<OCFastCompetitionResultItem> ();
				rightItem = rewardObj.transform.Find ("itemright").GetComponent<OCFastCompetitionResultItem> ();

				leftItem.UpdateUI (null);
				rightItem.UpdateUI (null);

			} else {
				rewardObj = NGUITools.AddChild(leftPanelObj,leftObjType2);
			}
			rewardObj.SetActive (true);
			for (int i = 0; i < OCFastCompetitionResultPlayerList.Count; i++) 
			{
				OCFastCompetitor competitor = OCFastCompetitionResultPlayerList [i];

				// While leftNum is still 2, ranks 1 and 2 go to the left panel and are skipped for
				// the table.
				if (leftNum == 2) {
					if (competitor.OCRanking <= leftNum) {
						if (watchObj == null) {
							// The competitor's table decides the side: the right viewer id fills
							// rightItem and the left viewer id fills leftItem. When no table is
							// found, the competitor is not shown anywhere.
							OCFastCompetitionTable table = OCFastCompetitionManager.GetInstance ().getTableInfoByViewId (competitor.ViewerId);
							if (table != null && table.CompetitorRightViewId == competitor.ViewerId) {
								rightItem.UpdateUI (competitor);
								rightItem.setDetailTransform (detailPanelObj);

								if (competitor.OCRanking == 1) {
									effectType = 2;
								}
							} else if (table != null && table.CompetitorLeftViewId == competitor.ViewerId) {
								leftItem.UpdateUI (competitor);
								leftItem.setDetailTransform (detailPanelObj);

								if (competitor.OCRanking == 1) {
									effectType = 1;
								}
							}
						} else {
							// In watch mode the first two sorted entries are placed directly,
							// element 0 on the right and element 1 on the left, and this runs
							// again for each top-two entry.
							rightItem.UpdateUI (OCFastCompetitionResultPlayerList [0]);
							rightItem.setDetailTransform (detailPanelObj);

							if (competitor.OCRanking == 1) {
								effectType = 2;
							}

							leftItem.UpdateUI (OCFastCompetitionResultPlayerList [1]);
							leftItem.setDetailTransform (detailPanelObj);

							if (OCFastCompetitionResultPlayerList [1].OCRanking == 1) {
								effectType = 1;
							}
						}
						continue;
					}
				}
				else if (competitor.OCRanking <= leftNum) {
					if (currentGrid != null) {
						CreateCompetitorItem (currentGrid.gameObject, competitor);
						currentGrid.Reposition ();
					}
					continue;
				}

				// Doubles leftNum until the ranking fits and creates a title and a grid only for
				// the bracket that holds it. E.g. with leftNum 2, ranking 3 gives bracket 4; with
				// leftNum 4, ranking 9 skips 8 and gets bracket 16.
				while (competitor.OCRanking > leftNum) {
					leftNum *= 2;
					if (competitor.OCRanking <= leftNum) {
						// Steps back so the next iteration handles this competitor again, now
						// through the bracket branch that adds it to the new grid.
						i--;
						if (j == 0) {
							j++;
							CreateTitleLabel (Wizard.Data.SystemText.Get("Nt_Offline_241",new string[1]{leftNum.ToString()}), true, LabelType.Type1);
						} else {
							j++;
							CreateTitleLabel (Wizard.Data.SystemText.Get("Nt_Offline_241",new string[1]{leftNum.ToString()}), true, LabelType.Type2);
						}

						currentGrid = CreateCreateCompetitorPanel ();
					}
				}
			}
			// Clones the matching template under effectTrans; when effectType stays 0, no effect
			// is added.
			if (effectType == 1) {
				GameObject effectNtObj = NGUITools.AddChild (effectTrans, effectObjNt1);
				effectNtObj.SetActive (true);
			} else if (effectType == 2) {
				GameObject effectNtObj = NGUITools.AddChild (effectTrans, effectObjNt2);
				effectNtObj.SetActive (true);
			}

			// The table and scroll view are laid out again only after all titles and grids have
			// been added.
			PanelTable.Reposition ();
			panelScroll.ResetPosition ();
		}
	}

	/// <summary>
	/// The title label.
	/// </summary>
	/// <param name="text">Text.</param>
	/// <param name="isDispSeparatorLine">If set to <c>true</c> is display separator line.</param>
	/// <param name="type">Label type.</param>
	private void CreateTitleLabel(string text, bool isDispSeparatorLine, LabelType type)
	{
		// The label prefab is picked from m_itemLabelList by the LabelType index, so that array
		// needs at least two entries.
		Wizard.Dialog.Setting.ItemLabel item = NGUITools.AddChild (PanelTable.gameObject, m_itemLabelList [(int)type]).GetComponent<Wizard.Dialog.Setting.ItemLabel> ();
		item.gameObject.SetActive (true);
		item.name = "title";
		item.SetActive_SeparatorLine (isDispSeparatorLine);
		item.SetValue (text);
	}

	/// <summary>
	/// Creates the competitor item.
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="competitor">Competitor.</param>
	private void CreateCompetitorItem(GameObject parent, OCFastCompetitor competitor)
	{
		// Clones the Item template under the given grid; setDetailTransform gives the item the
		// parent it uses for its detail popup.
		GameObject itemObj = NGUITools.AddChild (parent.gameObject, Item.gameObject);
		itemObj.SetActive (true);
		OCFastCompetitionResultItem item = itemObj.GetComponent<OCFastCompetitionResultItem>();
		item.UpdateUI (competitor);
		item.setDetailTransform (detailPanelObj);
	}

	/// <summary>
	/// Creates the creat competitor panel.
	/// </summary>
	/// <returns>The creat competitor panel.</returns>
	private UIGrid CreateCreateCompetitorPanel()
	{
		// Each call adds a new grid under the table; updateUI keeps the returned grid as the
		// target for that bracket's competitors.
		UIGrid ret = NGUITools.AddChild (PanelTable.gameObject, ItemGrid.gameObject).GetComponent<UIGrid>();
		ret.gameObject.SetActive (true);
		return ret;
	}




	public void OnDestroy()
	{
		effectObjNt1 = null;
		effectObjNt2 = null;
		// Releases the effect paths and the shader paths collected in InitResources.
		Toolbox.ResourcesManager.RemoveAssetGroup(_loadPathList);
		_loadPathList.Clear();
	}
}
