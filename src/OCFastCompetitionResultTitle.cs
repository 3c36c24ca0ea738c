/*
 * Fills a result list from OCFastCompetitionResultDetail entries: init creates one hidden item per
 * entry, collects the emblem, degree and rank icon paths and loads them as one group. When the
 * group has loaded, the callback assigns the textures, shows every item, closes the centered
 * loading indicator and repositions the grid. The My Result button plays a continue effect that
 * depends on whether the local player is in the list. OnDestroy releases the loaded assets and
 * destroys the items.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cute;

public class OCFastCompetitionResultTitle : MonoBehaviour {

	public UILabel time;
	public UILabel competiton_name;
	public GameObject btnMyResult;
	public GameObject OCFastResultItem;
	public UIGrid view;

	private List<string> loadPath = new List<string> ();
	private GameObject[] items = null;
	private bool isPromoted = false;

	public void init(string date,string name, List<OCFastCompetitionResultDetail> resultList)
	{
		// The My Result button works only for players who joined; for everyone else it is hidden.
		if (Wizard.Data.OCFastCompetitionSchedule.is_join) {
			UIEventListener.Get (btnMyResult).onClick = onClickMyResult;
		} else {
			btnMyResult.SetActive (false);
		}

		time.text = date;
		competiton_name.text = name;

		items = new GameObject[resultList.Count];

		for (int i = 0; i < resultList.Count; i++) 
		{
			// Each item is named by its index and is active while init fills it, then hidden until
			// its textures are ready.
			items [i] = NGUITools.AddChild (view.gameObject,OCFastResultItem);
			items [i].name = i.ToString ();
			items [i].SetActive (true);

			items [i].GetComponent<OCFastCompetitionMyResult> ().init (resultList [i]);
			items [i].SetActive (false);

			var emblemPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(resultList[i].emblem_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S);
			var degreePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(resultList[i].degree_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_S);
			// The rank is padded to two digits for the icon path, e.g. 3 becomes 03; the load
			// callback builds the same path again to fetch the texture.
			var rankPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(resultList[i].rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S);
			loadPath.Add(emblemPath);
			loadPath.Add(rankPath);
			loadPath.Add(degreePath);
		}

		// Duplicate paths, such as an emblem used by several players, are removed before loading.
		loadPath = loadPath.Distinct ().ToList ();
		Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync (loadPath, ()=>{
			for(int i=0;i<items.Length;i++)
			{
				OCFastCompetitionMyResult item = items[i].GetComponent<OCFastCompetitionMyResult>();

				Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(item.emblem, resultList[i].emblem_id, Wizard.PlayerStaticData.EmblemTexSize.S);
				item.rankIcon.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(resultList[i].rank.ToString("00"),Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, true)) as Texture;
				Wizard.Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(item.degree,resultList[i].degree_id, Wizard.PlayerStaticData.DegreeTexSize.S);

				items[i].SetActive (true);
			}

			UIManager.GetInstance().closeInSceneCenterLoading(true);
			view.repositionNow = true;


		}, true);

		// Promoted means the local player's viewer id appears in resultList; onClickMyResult uses
		// this to pick the GO_IN or ELIMINATE effect.
		isPromoted = resultList.Where (result => result.viewID == Wizard.PlayerStaticData.UserViewerID).ToList ().Count > 0;
	}

	private void onClickMyResult(GameObject go)
	{
		GameMgr.GetIns ().GetSoundMgr ().PlaySe (Se.TYPE.SYS_BTN_DECIDE);

		if (isPromoted) {
			
			StartCoroutine (OCFastEffectManager.GetInstance ().clickConitnueEffectCo (OCFastEffectManager.OCFAST_CONTINUE_TYPE.GO_IN, null));
		}else{
			StartCoroutine (OCFastEffectManager.GetInstance ().clickConitnueEffectCo (OCFastEffectManager.OCFAST_CONTINUE_TYPE.ELIMINATE, null));
		}

	}

	public void UnloadResources()
	{
		Cute.Toolbox.ResourcesManager.RemoveAssetGroup (loadPath);
		loadPath.Clear ();

		// Besides this list's own paths, the emblem, degree and honour managers also unload their
		// resources.
		Wizard.Data.Master.DegreeMgr.UnloadDegreeResources ();
		Wizard.Data.Master.EmblemMgr.UnloadEmblemResources ();
		Wizard.Data.Master.NtHonourMgr.UnloadResources ();
	}

	void OnDestroy ()
	{
		UnloadResources ();
		if (items != null && items.Length > 0) 
		{
			for(int i=0;i<items.Length;i++)
			{
				Destroy (items [i]);
			}
			items = null;
		}
	}
}
