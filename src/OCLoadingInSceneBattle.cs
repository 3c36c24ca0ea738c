/*
 * Loading screen for recovering a watched battle, kept alive across scene loads by
 * DontDestroyOnLoad. Each frame, Update copies the manager's watchRecoveryProgress into the bar
 * and the percentage label, but only when the value has increased, so the display never moves
 * backwards. The background texture loads asynchronously, and OnDestroy releases its asset group.
 * The back button stays hidden until ShowBackBtn is called; tapping it ends the battle and returns
 * to the hall.
 */
using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;

public class OCLoadingInSceneBattle : MonoBehaviour
{
	private void Awake()
	{
		this.InitUI();
		this.initEventListener();
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Update()
	{
		float watchRecoveryProgress = OCFastCompetitionManager.GetInstance().watchRecoveryProgress;
		if (watchRecoveryProgress > this.CurrentProgress)
		{
			this.CurrentProgress = watchRecoveryProgress;
			// The fraction is shown with one decimal place; for example, 0.456 becomes "45.6%".
			this.TxtProgress.text = string.Format("{0:f1}%", this.CurrentProgress * 100f);
			this.Progress.value = this.CurrentProgress;
		}
	}

	private void OnDestroy()
	{
		Toolbox.ResourcesManager.RemoveAssetGroup(this.assetList);
	}

	public void InitUI()
	{
		this.CurrentProgress = 0f;
		this.TxtProgress.text = string.Format("{0:f1}%", this.CurrentProgress * 100f);
		this.Progress.value = this.CurrentProgress;
		this.BtnBackToOcHall.SetActive(false);
		this.LoadingTip.text = "";
		this.OCFastLogo.SetLayer(base.gameObject.layer, true);
		this.loadResources();
	}

	private void initEventListener()
	{
		UIEventListener.Get(this.BtnBackToOcHall).onClick = new UIEventListener.VoidDelegate(this.onClickBackToOCHall);
	}

	private void loadResources()
	{
		UIManager.GetInstance().AttachAtlas(this.OCFastLogo, true);
		ResourcesManager resMgr = Toolbox.ResourcesManager;
		string assetTypePath = resMgr.GetAssetTypePath("bg_mausoleum_1_1", ResourcesManager.AssetLoadPathType.StoryBackground, false);
		this.assetList.Add(assetTypePath);
		// The background texture is assigned only after its asset group has finished loading.
		resMgr.StartCoroutine_LoadAssetGroupAsync(this.assetList, delegate
		{
			this.BG.mainTexture = (resMgr.LoadObject(resMgr.GetAssetTypePath("bg_mausoleum_1_1", ResourcesManager.AssetLoadPathType.StoryBackground, true), true, false) as Texture);
		}, true);
	}

	private void onClickBackToOCHall(GameObject btn)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
		// When BattleEnd completes, the callback clears IsWatchRecovery, returns to the OC scene,
		// and closes this loading screen.
		UIManager.GetInstance().StartCoroutine(GameMgr.GetIns().GetBattleCtrl().BattleEnd(delegate
		{
			OCFastCompetitionManager.GetInstance().IsWatchRecovery = false;
			OCFastCompetitionManager.GetInstance().returnToOCFastScene(null);
			UIManager.GetInstance().CloseOCLoadingBattle();
		}));
	}

	public void ShowBackBtn()
	{
		this.BtnBackToOcHall.SetActive(true);
	}

	public void SetLoadingTip(int curSeq, int maxSeq)
	{
		int num = 30;
		// The tip text is filled from two numbers, 30 and 60.
		this.LoadingTip.text = Wizard.Data.SystemText.Get("Nt_Offline_152", new string[]
		{
			num.ToString(),
			(num + 30).ToString()
		});
	}

	public GameObject OCFastLogo;

	public GameObject BtnBackToOcHall;

	public UITexture BG;

	public UIProgressBar Progress;

	public UILabel TxtProgress;

	public UILabel LoadingTip;

	private float CurrentProgress;

	private List<string> assetList = new List<string>();

	private const string bgName = "bg_mausoleum_1_1";
}
