using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

/// <summary>
/// The returning player's page: the event's background and character, the days taken part, and
/// each day's missions with their progress and the day's rewards, marked when received. The close
/// button goes back to my page.
/// </summary>
public class NtBackFlowActivity : UIBase
{
	[SerializeField] private UITexture _texBg;
	[SerializeField] private UITexture _texChara;
	[SerializeField] private UILabel _labelDays;
	[SerializeField] private GameObject _closeBt;
	[SerializeField] private UIGrid _dayGrid;
	[SerializeField] private NtBackFlowDayItem _dayItemPrefab;

	private ResourceHandler _resourceHandler;

	private List<NtBackFlowDayItem> _dayItems = new List<NtBackFlowDayItem>();

	public override void onFirstStart()
	{
		// no footer menu on this page
		IsShowFooterMenu = false;
		UIManager.GetInstance().ShowFooterMenu(IsShowFooterMenu);
		base.onFirstStart();
		_resourceHandler = NGUITools.AddMissingComponent<ResourceHandler>(gameObject);
		UIEventListener.Get(_closeBt).onClick = g => OnCloseBtnClick();
		StartCoroutine(LoadUI());
	}

	/// <summary>
	/// The close button was tapped.
	/// </summary>
	public void OnCloseBtnClick()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
	}

	private IEnumerator LoadUI()
	{
		BackFlowActivityTask task = new BackFlowActivityTask();
		yield return StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, _ =>
		{
			BackFlowActivityInfo info = BackFlowActivityTask.ActivityInfo;
			string bgTxName = info.bgTextureName;
			string charaTxName = info.charactId;
			List<string> loadTextureLst = new List<string>();
			loadTextureLst.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(bgTxName, Cute.ResourcesManager.AssetLoadPathType.Background));
			loadTextureLst.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(charaTxName, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase));
			UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(loadTextureLst, () =>
			{
				_texBg.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(
					Cute.Toolbox.ResourcesManager.GetAssetTypePath(bgTxName, Cute.ResourcesManager.AssetLoadPathType.Background, true));
				_texChara.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(
					Cute.Toolbox.ResourcesManager.GetAssetTypePath(charaTxName, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, true));
			}));
			UpdateUI();
		}));
		// wait for the screen's effects
		UIManager.GetInstance().OnReadyViewScene();
	}

	/// <summary>Shows the event as BackFlowActivityTask last read it: one row a day.</summary>
	public void UpdateUI()
	{
		BackFlowActivityInfo info = BackFlowActivityTask.ActivityInfo;
		_labelDays.text = info.accumulativeDays.ToString();
		for (int i = 0; i < info.dayInfoList.Count; i++)
		{
			if (i == _dayItems.Count)
			{
				NtBackFlowDayItem item = Instantiate(_dayItemPrefab);
				item.transform.parent = _dayGrid.transform;
				item.gameObject.SetActive(true);
				_dayItems.Add(item);
			}
			_dayItems[i].SetData(info.dayInfoList[i], info.accumulativeDays, _resourceHandler);
		}
		for (int i = info.dayInfoList.Count; i < _dayItems.Count; i++)
		{
			_dayItems[i].gameObject.SetActive(false);
		}
		_dayGrid.Reposition();
	}

	public override bool IsUseCommonBackground()
	{
		return true;
	}

	protected override void OnDestroy()
	{
		if (_resourceHandler != null)
		{
			_resourceHandler.UnloadAll();
		}
		base.OnDestroy();
	}
}
