/*
 * Shows one competitor, either in a result list or in a winner or runner-up slot. UpdateUI fills
 * emblem, name and highlights from an OCFastCompetitor, and it loads the emblem asset first when
 * this item has not loaded it before. Clicking the item looks the competitor up again by viewer id
 * and shows a detail popup. All items share that popup through a static field, and it is created
 * on first use under the parent set by setDetailTransform. Emblem paths loaded by the item are
 * released when it is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using Cute;
using Wizard;


/// <summary>
/// Competition Result Screen
/// Ranking Item
/// </summary>
public class OCFastCompetitionResultItem : MonoBehaviour {

	private enum ResultItemType
	{
		Normal,
		WinnerRunnerUp
	}

	public UITexture TexHead;

	public UILabel TxtName;

	public UILabel TxtOCRank;

	public UISprite SpIcon;

	/// <summary>
	/// The three arrays are indexed by OCRanking minus one: index 0 for first place and index 1 for
	/// second.
	/// </summary>
	private string[] iconSpriteNameArr = new string[]{ "nt_offline_race_result_icon_Champion", "nt_offline_race_result_icon_Runner_up" };
	private Vector2[] iconSizeArr = new Vector2[]{ new Vector2 (66, 52), new Vector2 (46, 38) };
	private Vector3[] iconPosArr = new Vector3[]{ new Vector3 (0, 105, 0), new Vector3 (0, 100, 0) };

	/// <summary>
	/// Any nonzero value selects the medium emblem size; the value of ResultItemType.WinnerRunnerUp
	/// also turns on the rank text and icon.
	/// </summary>
	public int type = 0;

	int viewId;

	private List<string> assetList = new List<string>();

	private void OnDestroy()
	{
		// オブジェクトの参照解放
		Toolbox.ResourcesManager.RemoveAssetGroup (assetList);
	}

	/// <summary>
	/// Static, so every item shares one popup instance, which stays parented under the detail
	/// parent it was created with.
	/// </summary>
	private static OfflineCompetition.OCMallCompetitionPopup mPlayerDetailInfo = null;
	private GameObject detailPosObj;

	public GameObject ClickObj;

	public GameObject SelectObj;

	public GameObject MyselfObj;

	public void setDetailTransform(GameObject parent)
	{
		detailPosObj = parent;
	}

	/// <summary>
	/// Shows details only if the competitor is found among the manager's finished competitors;
	/// otherwise the selection highlight is turned off.
	/// </summary>
	void showCompetitorDetail(bool isShowSelect = false)
	{
		OCFastCompetitor info = OCFastCompetitionManager.GetInstance ().GetFinishCompetitor (viewId);

		if (info != null) 
		{
			if (mPlayerDetailInfo == null)
			{
				// setDetailTransform must have been called first, because the new popup is
				// parented under detailPosObj.
				GameObject detailpopUpObj = GameObject.Instantiate (Toolbox.ResourcesManager.LoadObject<GameObject> ("UI/OfflineCompetition/OCFastCompetitorInfo", false));

				if (detailpopUpObj != null)
				{
					detailpopUpObj.transform.parent = detailPosObj.transform;
					detailpopUpObj.transform.localPosition = new Vector3 (-331, 46, 0);
					detailpopUpObj.transform.localScale = Vector3.one;

					UIManager.GetInstance().AttachAtlas(detailpopUpObj, true);
					mPlayerDetailInfo = detailpopUpObj.GetComponent<OfflineCompetition.OCMallCompetitionPopup>();
					mPlayerDetailInfo.gameObject.SetActive( false );
				}
			}

			// The close callback is set again on each show, so closing clears the highlight of the
			// item opened last.
			mPlayerDetailInfo.mClickCloseCallBack = OnClickClosePoupCallBack;

			mPlayerDetailInfo.Show (info, true);

			if (SelectObj != null) 
			{
				SelectObj.SetActive (true);
			}
		} 
		else if(SelectObj!=null)
		{
			SelectObj.SetActive (false);
		}
	}

	void OnClickClosePoupCallBack(){
		if (mPlayerDetailInfo != null) 
		{
			mPlayerDetailInfo.Hide ();
		}
		if (SelectObj != null) 
		{
			SelectObj.SetActive (false);
		}
	}

	public void UpdateUI(OCFastCompetitor info)
	{
		if (info != null) {
			viewId = info.ViewerId;
			UIEventListener.Get (ClickObj).onClick = (GameObject a) => {
				showCompetitorDetail (true);
			};

			ResourcesManager.AssetLoadPathType embleType = ResourcesManager.AssetLoadPathType.Emblem_S;
			if (type != 0)
			{
				embleType = ResourcesManager.AssetLoadPathType.Emblem_M;
			}

			ResourcesManager resMgr = Toolbox.ResourcesManager;	// リソース管理
			List<string> loadPath = new List<string>();

			string emblemPath = resMgr.GetAssetTypePath (info.UserEmblemID.ToString (), embleType);
			// Only paths this item has not recorded yet are loaded, so a repeated update with the
			// same emblem skips the load and runs loadFunc at once.
			if (!assetList.Contains (emblemPath)) 
			{
				assetList.Add (emblemPath);
				loadPath.Add (emblemPath);
			}

			// The head texture stays hidden until loadFunc has assigned the emblem.
			MonoUtils.SetActive (TexHead, false);
				
			System.Action loadFunc = () => {
				if(embleType == ResourcesManager.AssetLoadPathType.Emblem_M)
				{
					Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial( TexHead , info.UserEmblemID, PlayerStaticData.EmblemTexSize.M);
				}else{
					Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial( TexHead , info.UserEmblemID, PlayerStaticData.EmblemTexSize.S);
				}
				MonoUtils.SetActive (TexHead, true);
			};

			if (loadPath.Count > 0) 
			{
				resMgr.StartCoroutine_LoadAssetGroupAsync (loadPath, loadFunc);
			}
			else
			{
				loadFunc.Call ();
			}

			// ユーザーネーム
			this.TxtName.text = info.UserName;

			if (MyselfObj != null) 
			{
				MyselfObj.SetActive (info.ViewerId==PlayerStaticData.UserViewerID);
			}

			if (type == (int)ResultItemType.WinnerRunnerUp)
			{
				if (TxtOCRank!=null) {
					TxtOCRank.text = getOCRankText (info.OCRanking);
				}

				// Only first place gets the gradient on the rank text.
				if (info.OCRanking == 1) {
					TxtOCRank.applyGradient = true;
				} else {
					TxtOCRank.applyGradient = false;
				}
					
				// OCRanking must be 1 or 2 here, because the icon arrays hold only two entries.
				int iconIndex = info.OCRanking-1;
				SpIcon.gameObject.SetActive (true);
				SpIcon.spriteName = iconSpriteNameArr [iconIndex];
				SpIcon.width = (int)iconSizeArr [iconIndex].x;
				SpIcon.height = (int)iconSizeArr [iconIndex].y;
				SpIcon.transform.localPosition = iconPosArr [iconIndex];

			}
			else
			{
				// In normal rows the local player's name gets its own color and every other name
				// is white.
				if (info.ViewerId == PlayerStaticData.UserViewerID) {
					TxtName.color = Zenvalor.ColorConstant.IntToColor (2089965);
				} else {
					TxtName.color = Color.white;
				}
			}

		} else
		{
			// A null competitor empties the item; the rank text, name and icon are cleared only
			// for the winner and runner-up type.
			if (MyselfObj != null) {
				MyselfObj.SetActive (false);
			}
			MonoUtils.SetActive (TexHead, false);
			if (type == (int)ResultItemType.WinnerRunnerUp) {
				TxtOCRank.text = "";
				TxtName.text = "";
				SpIcon.gameObject.SetActive (false);
			}
		}

	}

	/// <summary>
	/// Returns the first-place text for 1, the second-place text for 2 and an empty string for any
	/// other ranking.
	/// </summary>
	private string getOCRankText(int ocrank)
	{
		string text = "";
		if (ocrank == 1) {
			text = Wizard.Data.SystemText.Get ("Nt_Offline_238");
		} else if (ocrank == 2) {
			text = Wizard.Data.SystemText.Get ("Nt_Offline_239");
		}

		return text;
	}
}
