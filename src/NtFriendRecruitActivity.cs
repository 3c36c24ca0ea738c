/*
 * Drives a friend-recruit campaign screen. On first start it hides the footer, fetches the
 * campaign data, loads the background and character textures through a shared ResourceHandler,
 * picks an initial EUIType and hands it to three sub-views. A second request then decides whether
 * the gift button is enabled. A specific error result sends the player back to MyPage instead. The
 * sub-views call back through RefreshUIType, RefreshMissionData, RefreshRedPoint and SendToPlayer,
 * and OnDestroy releases every resource loaded through the handler.
 */
using UnityEngine;

public class NtFriendRecruitActivity : UIBase
{
    [SerializeField] private UITexture _texBg;
    [SerializeField] private UITexture _texChara;
    [SerializeField] private UILabel _activityTimeLabel;
    [SerializeField] private GameObject _closeBt;
    [SerializeField] private UILabel _popText;

    [SerializeField] private NtFriendRecruitActivityContentUI _activityContent;
    [SerializeField] private NtFriendRecruitMissionContentUI _missionContent;
    [SerializeField] private NtFriendRecruitNewContentUI _newContent;

    /// <summary>
    /// 前画面に戻るボタンフラグ
    /// </summary>
    private bool _isBackToMainScene;

    /// <summary>
    /// リソースハンドラ
    /// </summary>
    private ResourceHandler _resourceHandler;

    /// <summary>
    /// UI状態定義
    /// </summary>
    public enum EUIType
    {
        /// <summary>
        /// Only the starting value of _currentUIType; LoadUI replaces it once the campaign data
        /// arrives.
        /// </summary>
        None,

        OldInvite,

        OldSure,

        OldMission,

        NewSure,

        NewMission,
    }

    /// <summary>
    /// 当前UI状态
    /// </summary>
    EUIType _currentUIType = EUIType.None;

    /// <summary>
    /// 初回起動処理
    /// </summary>
    public override void onFirstStart()
    {
        // フッターメニュー無効
        IsShowFooterMenu = false;
        // The footer is hidden before base.onFirstStart runs, so the base start logic already sees
        // IsShowFooterMenu as false.
        UIManager.GetInstance().ShowFooterMenu(IsShowFooterMenu);

        base.onFirstStart();

        // リソースハンドラ
        _resourceHandler = NGUITools.AddMissingComponent<ResourceHandler>(gameObject);

        StartCoroutine(LoadUI());
    }

    /// <summary>
    /// 「閉じる」ボタンが押された
    /// </summary>
    public void OnCloseBtnClick()
    {
        // The page loads its data as it first starts, so it is made anew when next opened.
        var param = new UIManager.ChangeViewSceneParam();
        param.IsDestroy_CurrentView = true;
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
    }

    /// <summary>
    /// Refresh red point
    /// </summary>
    public void RefreshRedPoint()
    {
        _activityContent.RefreshRedPoint();
    }

    /// <summary>
    /// Send friend request to player
    /// </summary>
    /// <param name="playerInfo"></param>
    public void SendToPlayer(Wizard.NtFriendRecruitActivityInfo.FRPlayerInfo playerInfo)
    {
        // On success this shows a plain OK dialog. The error callback below handles only one
        // result code; any other code gets no handling here.
        var task = new Wizard.FriendApplySendTask();
        task.SetParameter(playerInfo.ViewerId);
        StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, _=> {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Dia_Friend_011_Title"));
            dialog.SetText(Wizard.Data.SystemText.Get("OtherFriend_0049"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        }, null, r => {
            // Request already sent or received: open the friend mail view
            if (r == 1553) {
                // Marks the caller's own FRPlayerInfo object, so views holding the same object see
                // the player as a friend.
                playerInfo.IsFriend = true;
                Wizard.NetworkUI.GetInstance().CloseErrorDialog();
                var param = new UIManager.ChangeViewSceneParam();
                // This runs only after the Friend view has finished opening, which is when
                // Friend.instance is used to pick the friend category and open mail for this
                // viewer.
                param.OnFinishChangeView = () =>
                {
                    Wizard.UIFriend.Friend.instance.CategoryMenuInst.FriendButtonCallBack();
                    Wizard.UIFriend.Friend.instance.ShowFriendMailView(playerInfo.ViewerId);
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Friend, param);
            }
        }));
    }

    /// <summary>
    /// Load ui
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator LoadUI()
    {
        var task = new Wizard.FriendRecruitActivityTask();
        // Deactivate subview
        _activityContent.gameObject.SetActive(false);
        _missionContent.gameObject.SetActive(false);
        _newContent.gameObject.SetActive(false);
        yield return StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, _ =>
        {
            var info = Wizard.Data.NtFriendRecruitActivityInfo;
            // Get load texture list
            string bgTxName = info.BgTextureName;
            string charaTxName = info.CharactId;
            var loadTextureLst = new System.Collections.Generic.List<string>();
            // The list order matters: index 0 is the background path and index 1 the character
            // path, matching the two Add calls below.
            loadTextureLst.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(bgTxName, Cute.ResourcesManager.AssetLoadPathType.Background));
            loadTextureLst.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(charaTxName, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase));
            // Loaded through the resource handler, so the teardown unloads them and no load outlives
            // this screen.
            _resourceHandler.Add(loadTextureLst[0], () =>
            {
                // Init texture
                _texBg.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(
                    Cute.Toolbox.ResourcesManager.GetAssetTypePath(bgTxName, Cute.ResourcesManager.AssetLoadPathType.Background, true));
            });
            _resourceHandler.Add(loadTextureLst[1], () =>
            {
                _texChara.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(
                    Cute.Toolbox.ResourcesManager.GetAssetTypePath(charaTxName, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, true));
            });

            // Subview init data
            _missionContent.InitData(_resourceHandler);
            // A SelfType of 3 starts on OldInvite; any other value starts on NewSure.
            _currentUIType = info.SelfType == 3 ? EUIType.OldInvite : EUIType.NewSure;
            _activityContent.InitData(_resourceHandler);
            _newContent.InitData(_resourceHandler);

            // Refresh data
            RefreshUIType(_currentUIType);
            // Set time label
            _activityTimeLabel.text = Wizard.Data.SystemText.Get("Nt_FriendRecruit_0001",
                    info.BeginTime.Month.ToString(),
                    info.BeginTime.Day.ToString(),
                    info.EndTime.Month.ToString(),
                    info.EndTime.Day.ToString());

            // This request is started but not awaited, so LoadUI can finish and signal readiness
            // before the gift button state is set.
            var giftTask = new Wizard.FriendRecruitGiftTask();
            giftTask.SetParameter(info.SelfType);
            // The button is enabled only while purchases stay under the limit. For example, a
            // count of 2 against a limit of 3 enables it, while 3 against 3 disables it.
            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(giftTask, r =>
            {
                // Gift flag
                _activityContent.EnableGiftBtn(Wizard.Data.NtFriendRecruitActivityInfo.recruitGiftData.PurchaseCount
                    < Wizard.Data.NtFriendRecruitActivityInfo.recruitGiftData.PurchaseLimit);
            }));
        }, null, resultCode =>
        {
            // On this result code the screen hides itself and, once the view transition is ready,
            // switches to MyPage.
            if(resultCode == 99722) {
                _isBackToMainScene = true;
                gameObject.SetActive(false);
                // 画面演出待ち
                UIManager.GetInstance().OnReadyViewScene(true, null, () =>
                {
                    // 画面を切り替え
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
                });
            }
        }));

        // Connect is awaited above, so any flag the error callback set is already visible here and
        // the normal ready signal is skipped.
        if (!_isBackToMainScene)
        {
            // 画面演出待ち
            UIManager.GetInstance().OnReadyViewScene();
        }
    }

    public void RefreshMissionData()
    {
        // Forwards to the mission sub-view; this screen keeps no mission state of its own.
        _missionContent.RefreshData();
    }

    public void RefreshUIType(EUIType uiType)
    {
        // The new state goes to all three sub-views before the popup text is chosen, so each
        // sub-view shows or hides itself for that state.
        _currentUIType = uiType;
        _missionContent.RefreshUIType(uiType);
        _activityContent.RefreshUIType(uiType);
        _newContent.RefreshUIType(uiType);
        // This default text remains for OldInvite and None, since neither case replaces it.
        string txt = Wizard.Data.SystemText.Get("Nt_FriendRecruit_0026");
        switch (uiType)
        {
            case EUIType.OldSure:
                txt = Wizard.Data.SystemText.Get("Nt_FriendRecruit_0042");
                break;
            case EUIType.OldMission:
                txt = Wizard.Data.SystemText.Get("Nt_FriendRecruit_0043");
                break;
            case EUIType.NewSure:
                txt = Wizard.Data.SystemText.Get("Nt_FriendRecruit_0044");
                break;
            case EUIType.NewMission:
                txt = Wizard.Data.SystemText.Get("Nt_FriendRecruit_0045");
                break;
            case EUIType.OldInvite:
                break;
        }
        _popText.text = txt;
    }

    protected override void onOpen()
    {
        base.onOpen();
    }

    public override bool IsUseCommonBackground()
    {
        // Returning true means this screen uses the common background behind its own textures.
        return true;
    }

    protected override void onClose()
    {
        base.onClose();
    }

    protected override void OnDestroy()
    {
        // Releases the textures and any sub-view loads queued on the handler, then unloads the
        // emblem and degree resources before the base teardown.
        _resourceHandler.UnloadAll();
        Wizard.Data.Master.EmblemMgr.UnloadEmblemResources();
        Wizard.Data.Master.DegreeMgr.UnloadDegreeResources();
        base.OnDestroy();
    }
}
