/*
 * Guild category page that shows the guild the player has applied to, with a button to withdraw
 * the request. OpenCategory refreshes guild info through the shared GuildManager. UpdateDisply
 * then either shows a "not applied" label or loads the guild's small emblem and builds a
 * one-button plate. Confirming the cancel dialog sends GuildJoinRequestCancelTask; on success, or
 * on error number 4469, a confirmation is shown and the page refreshes. Loaded emblem paths are
 * tracked in _loadedResourceList and released before each reload and on close.
 */
using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Guild;

namespace Wizard
{
  public class GuildApply : GuildCategoryBase
  {
    [SerializeField]
    private GameObject _rootGuildPlate;
    [SerializeField]
    private GameObject _prefabGuildPlateOriginal;
    [SerializeField]
    private UILabel _labelNotApply;

    /// <summary>
    /// Asset paths loaded by LoadImages; UnloadImages releases them as one group.
    /// </summary>
    private List<string> _loadedResourceList = new List<string>();

    #region GuildCategoryBase
    public override void OpenCategory(Action onOpenFinCallBack)
    {
      UpdateApplyGuild(onOpenFinCallBack);
    }

    public override void ReadyCloseCategory()
    {
    }

    public override void CloseCategory()
    {
      // Emblem assets are released before the object is destroyed.
      UnloadImages();
      Destroy(gameObject);
    }
    #endregion

    #region DisplayUpdate
    private void UpdateApplyGuild(Action onFinish = null)
    {
      _guildManager.UpdateGuildInfo(() =>
      {
          UpdateDisply(onFinish);
      });
    }

    private void UpdateDisply(Action onFinish = null)
    {
      // Only APPLYING status shows a plate; every other status shows _labelNotApply.
      if (GuildInfo.eGUILD_STATUS.APPLYING == _guildManager.GuildInfo.GuildStatus)
      {
        // loadimage
        UIManager.GetInstance().createInSceneCenterLoading(false);

        // The loading indicator opened just above is closed inside this callback, after the plate
        // is built.
        StartCoroutine(LoadImages(() =>
        {
          _rootGuildPlate.gameObject.SetActive(true);
          _labelNotApply.gameObject.SetActive(false);

          // Each call in APPLYING state adds a new plate under _rootGuildPlate. Plates from
          // earlier calls are not removed here.
          GuildListPlate guildListPlate = NGUITools.AddChild(_rootGuildPlate, _prefabGuildPlateOriginal).GetComponent<GuildListPlate>();
          // layout
          guildListPlate.SetLayout(GuildListPlate.PlateLayout.ONE_BUTTON);

          // text
          guildListPlate.SetGuildInfoText(
              _guildManager.GuildInfo.DetailInfo,
              _guildManager.GuildInfo.Common);

          // 取り消し
          guildListPlate.SetRightButton(Data.SystemText.Get("Guild_Join_Request_0002"), () => { OnClickCancelBtn(); });

          guildListPlate.gameObject.SetActive(true);

          UIManager.GetInstance().closeInSceneCenterLoading();

          onFinish.Call();
        }));
      }
      else
      {
        _rootGuildPlate.gameObject.SetActive(false);
        _labelNotApply.gameObject.SetActive(true);

        // onFinish runs at once here because nothing needs loading.
        onFinish.Call();
      }
    }
    #endregion

    #region EventCallBack
    private void OnClickCancelBtn()
    {
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

      // create dialog
      DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
      dialog.SetTitleLabel(Data.SystemText.Get("Guild_Find_List_0020"));
      dialog.SetText(Data.SystemText.Get("Guild_Join_Request_0003", _guildManager.GuildInfo.DetailInfo.GuildName));

      dialog.SetSize(DialogBase.Size.S);
      dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
      dialog.SetButtonText(Data.SystemText.Get("Guild_Join_Request_0004"));

      // Only onPushButton1 is bound, so only that button sends the cancel request.
      dialog.onPushButton1 = () => { CancelJoinRequest(); };
    }

    private void CancelJoinRequest()
    {
      GuildJoinRequestCancelTask task = new GuildJoinRequestCancelTask();
      // Result-code popups are skipped, so failures reach OnErrorJoinRequestCancelTask instead.
      task.SkipAllCuteResultCodeCheckErrorPopup();

      StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (Cute.NetworkTask.ResultCode successCode) =>
      {
        OnSuccessJoinRequestCancelTask(successCode);
      }, null, (int errorNumber) =>
       {
         OnErrorJoinRequestCancelTask(errorNumber);
       }));
    }

    private void OnSuccessJoinRequestCancelTask(Cute.NetworkTask.ResultCode code)
    {
      UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Guild_Join_Request_0005"));

      // Reloads guild info so the page shows the status after the cancel; no finish callback is
      // passed.
      UpdateApplyGuild();
    }

    private void OnErrorJoinRequestCancelTask(int errorId)
    {
      // Error number 4469 takes the success path: the confirmation shows and the page refreshes.
      // Any other number opens the error dialog for that number.
      if (errorId == 4469)
      {
        OnSuccessJoinRequestCancelTask(Cute.NetworkTask.ResultCode.Success);
        return;
      }
      Wizard.ErrorDialog.Dialog.Create(errorId);
    }
    #endregion

    #region ResourceManage
    private IEnumerator LoadImages(Action callBack = null)
    {
      // Releases the previous load first, so the list holds only the current emblem.
      UnloadImages();

      GuildDetailInfo info = _guildManager.GuildInfo.DetailInfo;

      // Path for the guild's emblem id under the Emblem_S load type.
      string emId = Cute.Toolbox.ResourcesManager.GetAssetTypePath(info.GuildEmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S);
      _loadedResourceList.Add(emId);

      yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(_loadedResourceList));

      callBack.Call();
    }

    private void UnloadImages()
    {
      if (_loadedResourceList.Count > 0)
      {
        // Load予定リストをクリアするので、ここで解放処理を行っておく
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadedResourceList);

        // Cleared only after RemoveAssetGroup, because that call needs the list of paths.
        _loadedResourceList.Clear();
      }
    }
    #endregion
  }
}
