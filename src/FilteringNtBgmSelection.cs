/*
 * Specialises the filterable image list for picking background music. Clicking an entry opens a
 * confirm dialog that can preview the track. Confirming writes the entry's id into the shared
 * selectedItem and passes the click to the base list. OnFinish greys out whichever entry matches
 * selectedItem.bgmId. SetSelectItem must run before any click, because the dialog text and
 * OnFinish both read selectedItem.
 */
using UnityEngine;
using RaceDomainObject;
using static Cute.Toolbox;

public class FilteringNtBgmSelection : Wizard.FilteringImageSelection {

	[SerializeField]
	private NtBgmConfirmDialog bgmConfirm;
	private NtBgChangeItem selectedItem;
	
	public void SetSelectItem(NtBgChangeItem selectItem)
	{
		selectedItem = selectItem;
		OnFinish ();
		UIManager.GetInstance ().AttachAtlas (gameObject,true);
	}
	protected override void OnClickSelectableItem (ItemData data)
	{
		// 音楽読み込みに成功したかどうか.
		bool isLoadBgm = false;
		string defaultBgm = AudioManager.bgmName;
		// The item key is the music master id written as decimal text.
		ZenvalorBgmData bgmData = Wizard.Data.Master.bgmDatas.Find (d => d.id == int.Parse (data._key));
		
		// BGM確認ダイアログ.
		DialogBase dialog = UIManager.GetInstance ().CreateDialogClose (false);
		NtBgmConfirmDialog ntBgmConfirm = Instantiate (bgmConfirm);
		dialog.SetObj (ntBgmConfirm.gameObject);

		// 再生リクエスト.
		ntBgmConfirm.Init (() => {
			if(!isLoadBgm && bgmData.bgm_id != defaultBgm)
			{
				// 未ロード状態ならば読み込み +　デフォルトのBGMと違う場合のみ読み込み.
				GameMgr.GetIns().GetSoundMgr().LoadBGM(bgmData.bgm_id,()=>{
					isLoadBgm = true;
					GameMgr.GetIns().GetSoundMgr().StopBGM(null, 2f);
					GameMgr.GetIns().GetSoundMgr().PlayBGM(bgmData.bgm_id,0f);
				});
			}else
			{
				GameMgr.GetIns().GetSoundMgr().StopBGM(null, 2f);
				GameMgr.GetIns().GetSoundMgr().PlayBGM(bgmData.bgm_id,0f);
			}

		},bgmData.bgm_name,Wizard.Data.SystemText.Get("Nt_bg_modify_032",new string[]{selectedItem.name}));
		dialog.SetSize(DialogBase.Size.S);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_RedBtn);
		dialog.SetButtonText(Wizard.Data.SystemText.Get("Common_0021"), Wizard.Data.SystemText.Get("Common_0005"));
		dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_bg_modify_031"));

		dialog.SetPanelDepth (3000);	
		dialog.onPushButton1 = () => {
			// 演舞の場で使いたいので、仮データを更新する.
			selectedItem.bgmId = int.Parse (data._key);
			base.OnClickSelectableItem (data);
		};

		// ダイアログ破棄.
		dialog.OnClose = ()=> {
			// On close, the original track is restored only if a different one was actually
			// loaded; the preview track is then unloaded.
			if(bgmData.bgm_id != defaultBgm && isLoadBgm)
			{
				// ロードしていてかつデフォのBGMと異なっていればデフォに戻す.
				GameMgr.GetIns().GetSoundMgr().StopBGM(null, 2f);
				GameMgr.GetIns().GetSoundMgr().UnloadBGM(bgmData.bgm_id);
				GameMgr.GetIns().GetSoundMgr().PlayBGM(defaultBgm,0f);
			}
		};
	}
	
	protected override void SetSelectedDisplay (ItemData data)
	{
		OnFinish ();
	}
	
	protected override void OnFinish ()
	{
		foreach (var item in activeItemList) {
			// Ids are compared as strings. The matching entry loses its collider and sprite, so it
			// can't be clicked again, and shows the selected-state label instead.
			if (item.Data._key == selectedItem.bgmId.ToString ()) {
				item.GetComponent<BoxCollider> ().enabled = false;
				item.GetComponent<UISprite> ().enabled = false;
				item.GetComponent<FilteringNtBgmSeletionItem>().btnLabel.SetActive(false);
				item.GetComponent<FilteringNtBgmSeletionItem>().noBtnLabel.SetActive(true);
			} else {
				item.GetComponent<BoxCollider> ().enabled = true;
				item.GetComponent<UISprite> ().enabled = true;
				item.GetComponent<FilteringNtBgmSeletionItem>().btnLabel.SetActive(true);
				item.GetComponent<FilteringNtBgmSeletionItem>().noBtnLabel.SetActive(false);
			}
			
		}
	}
}
