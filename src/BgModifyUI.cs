/*
 * Lets the player pick a background image and a music track for each of a set of slots, plus a
 * random toggle, and saves the choices to the server. On first start the top bar is built, then
 * Init wires the buttons and fetches the current settings. The fetch callback creates one
 * NtBgChangeItem per returned option, preloads the chosen backgrounds before UpdateUI draws the
 * slots, and builds the background and music pickers. The slot components hold the working bgId
 * and bgmId, which the dialogs edit in place. OnClickDoneBtn, or releasing a lone filled slot,
 * packs them into an update request and returns to MyPage; a bgId of 0 marks an empty slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static Cute.Toolbox;
using Wizard;
using System.Linq;

public class BgModifyUI : UIBase
{
	/// <summary>
	/// Template cloned under the grid once for each option the server returns.
	/// </summary>
	[SerializeField] private GameObject ntBgChangeItem;

	[SerializeField] private UIGrid grid;

	[SerializeField] private UIToggle toggle;

	[SerializeField] private GameObject deleteAllBtn;

	[SerializeField] private GameObject doneBtn;

	[SerializeField] private GameObject descriptionBtn;

	/// <summary>
	/// Starts as a template reference; InitBgSelection replaces it with a hidden clone, which every
	/// background dialog then reuses.
	/// </summary>
	[SerializeField] private Wizard.FilteringImageSelection bgSelection;

	/// <summary>
	/// Like bgSelection, this is swapped for a hidden clone in InitBgmSelection.
	/// </summary>
	[SerializeField] private FilteringNtBgmSelection bgmSelection;

	private List<ZenvalorCGData> cgDatas;

	private List<ZenvalorBgmData> bgmDatas;

	private List<NtBgChangeItem> items;

	/// <summary>
	/// Stories the player has opened, from the fetch; a background is unlocked when its section,
	/// chara and chapter match one of these.
	/// </summary>
	private List<CustomizeMainInfoTask.CustomStoryInfo> Infos;

	/// <summary>
	/// Owned background item ids; a background whose item_id is listed here is also unlocked.
	/// </summary>
	private List<int> ntBgIDs;

	/// <summary>
	/// Zero-pads the section id to two digits, so section 3 gives story_section_03 and section 12
	/// gives story_section_12.
	/// </summary>
	private const string FORMAT_SERIES = "story_section_{0:D2}";

	private TopBar topBar;

	/// <summary>
	/// Random flag, sent with every update request.
	/// </summary>
	private bool isRandom;

	private int selectedBgmId;

	public override void onFirstStart()
	{
		base.IsShowFooterMenu = true;
		// The top bar must exist before Init, because Init moves the description button under the
		// top bar's title label.
		this.topBar = UIManager.GetInstance().CreateTopBar(base.gameObject, SystemText.Get("Nt_bg_modify_001"), UIManager.ViewScene.MyPage, true, null);
		this.Init();
		base.onFirstStart();
		UIManager.GetInstance().OnReadyViewScene(true, null, null);
	}

	private void Init()
	{
		this.items = new List<NtBgChangeItem>();
		this.cgDatas = Wizard.Data.Master.ntCGDatas;
		this.bgmDatas = Wizard.Data.Master.bgmDatas;
		UIEventListener.Get(this.deleteAllBtn).onClick = new UIEventListener.VoidDelegate(this.OnClickDeleteAllBtn);
		UIEventListener.Get(this.doneBtn).onClick = new UIEventListener.VoidDelegate(this.OnClickDoneBtn);
		// The description button opens a web view titled with the help text.
		UIEventListener.Get(this.descriptionBtn).onClick = delegate (GameObject g)
		{
			UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(SystemText.Get("Nt_bg_modify_002"), "", null, null, 0, null);
		};
		EventDelegate.Add(this.toggle.onChange, new EventDelegate.Callback(this.OnClickToggle));
		// Moves the description button under the top bar's first label so it sits beside the
		// title; without a top bar or label it stays where the prefab put it.
		if (this.topBar != null)
		{
			UILabel titleLabel = this.topBar.GetComponent<NguiObjs>().labels[0];
			if (titleLabel != null)
			{
				this.descriptionBtn.transform.parent = titleLabel.transform;
				this.descriptionBtn.transform.localScale = Vector3.one;
				this.descriptionBtn.transform.localPosition = new Vector3(330f, 4f, 0f);
			}
		}
		CustomizeMainInfoTask task = new CustomizeMainInfoTask();
		// The rest of setup waits for the settings fetch: slots, preload and both pickers are
		// built only in this callback, so the slot dialogs depend on it having run.
		base.StartCoroutine(NetworkManager.Connect(task, delegate(Cute.NetworkTask.ResultCode r)
		{
			this.toggle.value = this.isRandom = task.isRandom;
			this.Infos = task.storyInfos;
			this.ntBgIDs = task.ntBgIds;
			List<string> list = new List<string>();
			// One slot per returned option, so the server decides the slot count; names and titles
			// are 1-based, so option 0 becomes slot "1".
			for (int i = 0; i < task.options.Length; i++)
			{
				GameObject itemObject = NGUITools.AddChild(this.grid.gameObject, this.ntBgChangeItem);
				itemObject.SetActive(true);
				NtBgChangeItem item = itemObject.GetComponent<NtBgChangeItem>();
				item.name = (i + 1).ToString();
				item.title.text = SystemText.Get("Nt_bg_modify_003", new string[]
				{
					(i + 1).ToString()
				});
				item.bgId = task.options[i].bg_id;
				item.bgmId = task.options[i].bgm_id;
				// All slots share these handlers; change, release and music find their slot from
				// the pressed button, while add picks the first empty slot.
				UIEventListener.Get(item.addButton).onClick = new UIEventListener.VoidDelegate(this.CreateAddBgChangeDialog);
				UIEventListener.Get(item.changeBgBtn).onClick = new UIEventListener.VoidDelegate(this.CreateBgChangeDialog);
				UIEventListener.Get(item.releaseBgBtn).onClick = new UIEventListener.VoidDelegate(this.CreateReleaseBgChangeDialog);
				UIEventListener.Get(item.changeBgmBtn).onClick = new UIEventListener.VoidDelegate(this.CreateBgmChangeDialog);
				this.items.Add(item);
				// Only slots that already have a background queue its asset path, so those images
				// load as a group before the slots are drawn.
				if (item.bgId > 0)
				{
					ZenvalorCGData zenvalorCGData = this.cgDatas.Find((ZenvalorCGData d) => d.id == item.bgId);
					list.Add(ResourcesManager.GetAssetTypePath(zenvalorCGData.path, Cute.ResourcesManager.AssetLoadPathType.NtActivity, false));
				}
			}
			this.grid.repositionNow = true;
            // UpdateUI runs only once the group load finishes; the pickers below are built at once
            // without waiting for it.
            ResourcesManager.StartCoroutine_LoadAssetGroupAsync(list, delegate
            {
                this.UpdateUI();
            }, true);
			this.InitBgSelection();
			this.InitBgmSelection();
		}, null, null, true, false, true, true));
	}

	/// <summary>
	/// Clones the background picker, registers one series per distinct section id in ascending
	/// order, then adds every background with its unlock state.
	/// </summary>
	private void InitBgSelection()
	{
		this.bgSelection = NGUITools.AddChild(base.gameObject, this.bgSelection.gameObject).GetComponent<Wizard.FilteringImageSelection>();
		this.bgSelection.gameObject.SetActive(false);
		List<int> list = new List<int>();
		for (int i = 0; i < this.cgDatas.Count; i++)
		{
			list.Add(this.cgDatas[i].section_id);
		}
		// Section ids [2,0,2,1] become [0,1,2], so the series appear in that order.
		list = list.Distinct<int>().ToList<int>();
		list.Sort();
		this.bgSelection.Initialize(Wizard.Data.Master.ntCGDatas.Count, list.Count);
		for (int j = 0; j < list.Count; j++)
		{
			string name;
			// Section 0 gets a fixed label instead of a numbered title; section 3 shows as "3."
			// followed by the title found under story_section_03.
			if (list[j] != 0)
			{
				int sectionId = list[j];
				name = sectionId + "." + Wizard.Data.Master.GetStorySectionTitleText(string.Format(FORMAT_SERIES, list[j]));
			}
			else
			{
				name = SystemText.Get("Nt_bg_modify_030");
			}
			this.bgSelection.AddSeries(list[j], name);
		}
		int k = 0;
		while (k < this.cgDatas.Count)
		{
            // Each item gets a one-element list with the path built with false, plus a separate
            // path built with true for its large image.
            List<string> imageNames = new List<string>{ ResourcesManager.GetAssetTypePath(this.cgDatas[k].path, Cute.ResourcesManager.AssetLoadPathType.NtActivity, false)};
			string largeImageName = ResourcesManager.GetAssetTypePath(this.cgDatas[k].path, Cute.ResourcesManager.AssetLoadPathType.NtActivity, true);
			// Unlocked when an opened story matches this background's section, chara and chapter,
			// or when its item_id is among the owned background ids.
			bool isOpened = this.Infos.Find((CustomizeMainInfoTask.CustomStoryInfo info) => info.section_id == this.cgDatas[k].section_id && info.chara_id == this.cgDatas[k].chara_id && info.chapter_id == this.cgDatas[k].chapter_id) != null || this.ntBgIDs.Contains(this.cgDatas[k].item_id);
			this.bgSelection.AddItem(this.cgDatas[k].id.ToString(), this.cgDatas[k].section_id, isOpened, imageNames, largeImageName, false, this.cgDatas[k].name, null, null, null, false, false);
			int num2 = k;
			k = num2 + 1;
		}
	}

	/// <summary>
	/// Builds the music picker in the same pattern, but series names come from the music data
	/// itself and every track passes true where backgrounds pass their unlock state.
	/// </summary>
	private void InitBgmSelection()
	{
		this.bgmSelection = NGUITools.AddChild(base.gameObject, this.bgmSelection.gameObject).GetComponent<FilteringNtBgmSelection>();
		this.bgmSelection.gameObject.SetActive(false);
		List<int> bgmSeries = new List<int>();
		for (int i = 0; i < this.bgmDatas.Count; i++)
		{
			bgmSeries.Add(this.bgmDatas[i].series_id);
		}
		bgmSeries = bgmSeries.Distinct<int>().ToList<int>();
		bgmSeries.Sort();
		this.bgmSelection.Initialize(Wizard.Data.Master.bgmDatas.Count, bgmSeries.Count);
		int j = 0;
		while (j < bgmSeries.Count)
		{
			// Takes the series name from the first track in that series; a match is always found,
			// because the series ids were collected from this same list.
			string name = this.bgmDatas.Find((ZenvalorBgmData d) => d.series_id == bgmSeries[j]).series_name;
			this.bgmSelection.AddSeries(bgmSeries[j], name);
			int num = j;
			j = num + 1;
		}
		// Each track is added with its name as text and no images.
		for (int k = 0; k < this.bgmDatas.Count; k++)
		{
			((Wizard.FilteringImageSelection)this.bgmSelection).AddItem(this.bgmDatas[k].id.ToString(), this.bgmDatas[k].series_id, true, null, null, false, null, new string[]
			{
				this.bgmDatas[k].bgm_name
			}, null, null, false, false);
		}
	}

	/// <summary>
	/// Redraws every slot from its ids: a filled slot hides the add button, shows its content and
	/// loads its texture and music name, while bgId 0 shows only the add button.
	/// </summary>
	private void UpdateUI()
	{
		foreach (NtBgChangeItem item in this.items)
		{
			if (item.bgId != 0)
			{
				ZenvalorCGData zenvalorCGData = this.cgDatas.Find((ZenvalorCGData d) => d.id == item.bgId);
                ZenvalorBgmData zenvalorBgmData = this.bgmDatas.Find((ZenvalorBgmData d) => d.id == item.bgmId);
				item.addButton.SetActive(false);
				item.root.SetActive(true);
				// When no master entry matches, the old texture or music name text is left as it
				// was.
				if (zenvalorCGData != null)
				{
					item.texture.mainTexture = ResourcesManager.LoadObject<Texture>(ResourcesManager.GetAssetTypePath(zenvalorCGData.path, Cute.ResourcesManager.AssetLoadPathType.NtActivity, true), true, false);
				}
				if (zenvalorBgmData != null)
				{
					item.bgmName.text = zenvalorBgmData.bgm_name;
				}
			}
			else
			{
				item.addButton.SetActive(true);
				item.root.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Opens the background picker; on confirm with a selection, the chosen id goes into the first
	/// empty slot, which also gets the first music track as its default.
	/// </summary>
	private void CreateAddBgChangeDialog(GameObject go)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		NtBgChangeItem item = null;
		DialogBase dialogBase = DialogBase.CreateFilteringImageSelectionDialog(this.bgSelection, "Nt_bg_modify_015", DialogBase.Size.XL, true, true);
		dialogBase.onPushButton1 = delegate
		{
			string selectedItemKey = this.bgSelection.GetSelectedItemKey();
			// Confirming with nothing selected changes nothing.
			if (!string.IsNullOrEmpty(selectedItemKey))
			{
				// Scans in slot order, so additions fill from the front: with slots 1 and 2
				// filled, a new background lands in slot 3.
				for (int i = 0; i < this.items.Count; i++)
				{
					if (this.items[i].bgId == 0)
					{
						item = this.items[i];
						break;
					}
				}
				item.bgId = int.Parse(selectedItemKey);
				item.bgmName.text = this.bgmDatas[0].bgm_name;
				item.bgmId = (this.selectedBgmId = this.bgmDatas[0].id);
				this.UpdateUI();
			}
		};
	}

	/// <summary>
	/// Preselects the slot's current background; on confirm only that slot's bgId and texture
	/// change, and its music stays.
	/// </summary>
	private void CreateBgChangeDialog(GameObject go)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		// The pressed button sits inside a slot, so the nearest NtBgChangeItem above it is the
		// slot to edit.
		NtBgChangeItem item = go.GetComponentInParent<NtBgChangeItem>();
		this.bgSelection.SelectItemWithKey(item.bgId.ToString());
		DialogBase dialogBase = DialogBase.CreateFilteringImageSelectionDialog(this.bgSelection, "Nt_bg_modify_015", DialogBase.Size.XL, true, true);
		dialogBase.onPushButton1 = delegate
		{
			string selectedItemKey = this.bgSelection.GetSelectedItemKey();
			item.bgId = int.Parse(selectedItemKey);
			ZenvalorCGData zenvalorCGData = this.cgDatas.Find((ZenvalorCGData d) => d.id == item.bgId);
			if (zenvalorCGData != null)
			{
				item.texture.mainTexture = ResourcesManager.LoadObject<Texture>(ResourcesManager.GetAssetTypePath(zenvalorCGData.path, Cute.ResourcesManager.AssetLoadPathType.NtActivity, true), true, false);
			}
		};
	}

	/// <summary>
	/// Empties every slot locally; nothing is sent to the server until Done is pressed.
	/// </summary>
	private void OnClickDeleteAllBtn(GameObject go)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		foreach (NtBgChangeItem item in this.items)
		{
			item.addButton.SetActive(true);
			item.root.SetActive(false);
			item.bgId = 0;
			item.bgmId = 0;
		}
	}

	/// <summary>
	/// Packs every slot in slot order, empty ones as 0, with the random flag, sends the update and
	/// switches to MyPage in the request callback.
	/// </summary>
	private void OnClickDoneBtn(GameObject go)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		CustomizeMainInfoTask.CustomizeMainOption[] options = new CustomizeMainInfoTask.CustomizeMainOption[this.items.Count];
		for (int i = 0; i < this.items.Count; i++)
		{
			options[i] = new CustomizeMainInfoTask.CustomizeMainOption();
			options[i].bg_id = this.items[i].bgId;
			options[i].bgm_id = this.items[i].bgmId;
		}
		CustomizeMainUpdateTask customizeMainUpdateTask = new CustomizeMainUpdateTask();
		customizeMainUpdateTask.SetParameter(options, this.isRandom);
        base.StartCoroutine(NetworkManager.Connect(customizeMainUpdateTask, delegate(Cute.NetworkTask.ResultCode r)
		{
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, null, null);
		}, null, null, true, false, true, true));
	}

	/// <summary>
	/// Stores the new toggle value in isRandom and plays the on or off sound to match; it is sent
	/// only with the next update.
	/// </summary>
	private void OnClickToggle()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe((this.isRandom = this.toggle.value) ? Se.TYPE.SYS_TOGGLE_ON : Se.TYPE.SYS_TOGGLE_OFF);
	}

	/// <summary>
	/// Asks before releasing the pressed slot's background; the number of filled slots picks which
	/// text and action the dialog gets.
	/// </summary>
	private void CreateReleaseBgChangeDialog(GameObject go)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		List<NtBgChangeItem> list = this.items.FindAll((NtBgChangeItem i) => i.bgId > 0);
		NtBgChangeItem item = go.GetComponentInParent<NtBgChangeItem>();
		DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
		dialogBase.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_RedBtn);
		dialogBase.SetButtonText(SystemText.Get("Common_0021"), SystemText.Get("Common_0005"), null, null);
		dialogBase.SetTitleLabel(SystemText.Get("Nt_bg_modify_023"));
		dialogBase.SetPanelDepth(3000);
		if (list.Count > 1)
		{
			dialogBase.SetText(SystemText.Get("Nt_bg_modify_024"), false);
            dialogBase.onPushButton1 = delegate
            {
                // Shifts every later slot forward by one and clears the last: with slots [A,B,C,0]
                // and slot 2 released, they become [A,C,0,0].
                int index = this.items.IndexOf(item);
                while (index < this.items.Count - 1) {
                    this.items[index].bgId = this.items[index + 1].bgId;
                    this.items[index].bgmId = this.items[index + 1].bgmId;
					index++;
				}
				this.items[this.items.Count - 1].bgId = 0;
				this.items[this.items.Count - 1].bgmId = 0;
				this.UpdateUI();
			};
		}
		else
		{
			dialogBase.SetText(SystemText.Get("Nt_bg_modify_022"), false);
            dialogBase.onPushButton1 = delegate
            {
                // Resets slot 1 whichever slot was pressed, then sends the same update as Done and
                // returns to MyPage.
                this.items[0].bgId = 0;
                this.items[0].bgmId = 0;
                this.UpdateUI();
                CustomizeMainInfoTask.CustomizeMainOption[] options = new CustomizeMainInfoTask.CustomizeMainOption[this.items.Count];
                for (int i = 0; i < this.items.Count; i++)
                {
                    options[i] = new CustomizeMainInfoTask.CustomizeMainOption();
                    options[i].bg_id = this.items[i].bgId;
                    options[i].bgm_id = this.items[i].bgmId;
                }
                CustomizeMainUpdateTask customizeMainUpdateTask = new CustomizeMainUpdateTask();
                customizeMainUpdateTask.SetParameter(options, this.isRandom);
                base.StartCoroutine(NetworkManager.Connect(customizeMainUpdateTask, delegate(Cute.NetworkTask.ResultCode r)
                {
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, null, null);
                }, null, null, true, false, true, true));
            };
		}
	}

	/// <summary>
	/// Opens the music picker and hands it the pressed slot; when the dialog starts closing, the
	/// name label is re-read from item.bgmId, which this method itself never changes.
	/// </summary>
	private void CreateBgmChangeDialog(GameObject go)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		NtBgChangeItem item = go.GetComponentInParent<NtBgChangeItem>();
		DialogBase dialogBase = DialogBase.CreateFilteringImageSelectionDialog(this.bgmSelection, "Nt_bg_modify_025", DialogBase.Size.XL, true, true);
		this.bgmSelection.SetSelectItem(item);
		dialogBase.OnCloseStart = delegate
		{
			ZenvalorBgmData zenvalorBgmData = this.bgmDatas.Find((ZenvalorBgmData d) => d.id == item.bgmId);
			item.bgmName.text = zenvalorBgmData.bgm_name;
		};
	}

	public override bool IsUseCommonBackground()
	{
		return true;
	}
}
