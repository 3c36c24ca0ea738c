/*
 * Drives the friend-recall activity page from the shared Data.NtFriendRecruitActivityInfo.
 * InitData wires the three tabs, buttons and input, then fills the invite half and the
 * pending-requests list. Each tab change goes through _parent.RefreshUIType and back into
 * RefreshUIType here, which shows the matching content and reloads it. Each server action runs
 * through Toolbox.NetworkManager.Connect; most success paths fetch the activity data again with
 * FriendRecruitActivityTask before redrawing red points, lists and the parent's mission data, and
 * result codes are turned into dialogs. _playerLoad and the pooled items are shared by every
 * refresh, and InitData must run before any other member because it stores the resource handler
 * and wires the handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using static Cute.Toolbox;
using Zenvalor;
using Wizard;

public class NtFriendRecruitActivityContentUI : MonoBehaviour
{
    #region 界面描述
    [SerializeField] private UIToggle _inviteTg;
    [SerializeField] private UIToggle _missionTg;
    [SerializeField] private UISprite _missionRed;
    [SerializeField] private UILabel _missionRedNum;
    [SerializeField] private UIToggle _sureTg;
    [SerializeField] private UISprite _sureRed;
    [SerializeField] private UILabel _sureRedNum;
    [SerializeField] private UILabel _inviteDes;
    [SerializeField] private GameObject _inviteContent;
    [SerializeField] private GameObject _inviteDetailBt;
    [SerializeField] private GameObject _inviteInviteBt;
    [SerializeField] private UIScrollView _inviteRewardScrollView;
    [SerializeField] private UITable _inviteRewardWrapContent;
    [SerializeField] private NtFriendRecruitRewardItem _inviteRewardItemOri;
    [SerializeField] private BoxCollider _inviteRewardDragArea;
    /// <summary>
    /// Grid that holds the pooled recruit-friend rows built by InitFriendRecuitItems; its
    /// UIScrollView is reset after each rebuild.
    /// </summary>
    [SerializeField] private UIGrid _inviteGrid;

    [SerializeField] private GameObject _sureContent;
    [SerializeField] private UIScrollView _sureScrollView;
    [SerializeField] private UITable _sureWrapContent;
    [SerializeField] private NtFriendRecruitPlayerItem _surePlayerOri;

    /// <summary>
    /// Owning activity component. Tab routing, mission refresh and the send-to-player action go
    /// through it, and it also hosts most coroutines.
    /// </summary>
    [SerializeField] private NtFriendRecruitActivity _parent;

    [SerializeField] private NtShareFriendRecruitUI _shareFriendRecruitUIPrefab;

    #region V2.0

    [SerializeField] private UILabel _doneLabel; //已召回5名玩家
    [SerializeField] private UIInput _input;
    [SerializeField] private GameObject _submitContent;
    [SerializeField] private GameObject _submitBt;
    [SerializeField] private GameObject _recruitItem;
    /// <summary>
    /// Single player row shown in place of the recruit list once SurePlayerDataForNewer is
    /// confirmed; it gets no accept or refuse callbacks.
    /// </summary>
    [SerializeField] private NtFriendRecruitPlayerItem _surePlayerItem;
    [SerializeField] private GameObject _giftBtn;
    [SerializeField] private UILabel _giftBtnLabel;
    /// <summary>
    /// Prefab whose copy becomes the body of the gift dialog built in OnClickGift.
    /// </summary>
    [SerializeField] private DialogSelectBuyRecruitGift _diaGift;
    [SerializeField] private GameObject MailReceive;
    [SerializeField] private GameObject _line;
    [SerializeField] private GameObject _title;
    [SerializeField] private Wizard.PurchaseConfirm _confirm;

    /// <summary>
    /// Gift dialog created by OnClickGift. BuyGift is only handed to that dialog as its callback,
    /// so this is set before BuyGift closes it.
    /// </summary>
    private DialogBase _dialog;
    #endregion
    #endregion
    #region 数据描述
    /// <summary>
    /// Pool of recruit-friend rows. Rows are reused across refreshes, destroyed when the
    /// confirmed-player view replaces the list, and destroyed in OnDestroy.
    /// </summary>
    private List<GameObject> items = new List<GameObject>();
    /// <summary>
    /// Shared portrait loader. Its LoadedList is read by the player rows and by the gift dialog,
    /// and it is cleared in InitData and OnDestroy.
    /// </summary>
    private NtFriendRecruitPlayerLoad _playerLoad = new NtFriendRecruitPlayerLoad();
    #endregion

    private ResourceHandler _resourceHandler;

    #region 界面方法
    public void InitData(ResourceHandler resourceHandler)
    {
        NtFriendRecruitActivityInfo info = Data.NtFriendRecruitActivityInfo;

        _resourceHandler = resourceHandler;

        // Only an old player (SelfType 3) starts on the invite tab; a new player's page starts on its own half.
        _inviteTg.value = info.SelfType == 3;
        // Mission and sure tabs start off; only the invite toggle can start on.
        _missionTg.value = false;
        _sureTg.value = false;

        // Drops whatever the loader held from an earlier open before new loads start.
        _playerLoad.LoadClear();

        // The lambdas are added on every call, so calling InitData again adds another set of
        // handlers to each toggle.
        EventDelegate.Add(_inviteTg.onChange, () => { onTogInviteClick(); });
        EventDelegate.Add(_missionTg.onChange, () => { onTogMissionClick(); });
        EventDelegate.Add(_sureTg.onChange, () => { onTogSureClick(); });

        UIEventListener.Get(_inviteDetailBt).onClick = onClickDetail;
        UIEventListener.Get(_inviteInviteBt).onClick = onClickInvite;
        UIEventListener.Get(_submitBt).onClick = OnClickSubmit;
        UIEventListener.Get(_giftBtn).onClick = OnClickGift;

        // Submit starts greyed; OnInputChange ungreys it once the input reaches nine characters.
        UIManager.SetObjectToGrey(_submitBt, true);
        _input.onChange.Add(new EventDelegate(OnInputChange));

        // Picks the gift button caption by SelfType: 1 and 2 have their own texts, and any other
        // value uses the default. BuyGift later reuses this caption as the item name.
        switch (info.SelfType)
        {
            case 1:
                _giftBtnLabel.text = Data.SystemText.Get("Nt_recall_dec_007");
                break;
            case 2:
                _giftBtnLabel.text = Data.SystemText.Get("Nt_recall_dec_008");
                break;
            default:
                _giftBtnLabel.text = Data.SystemText.Get("Nt_recall_dec_006");
                break;
        }

        _inviteInviteBt.gameObject.SetActive(false);

        // Builds one reward row per RewardPreviewList entry; index i shows entry i with the stored
        // resource handler.
        UIManager.RefreshTableItem<NtFriendRecruitRewardItem>(_inviteRewardWrapContent, info.RewardPreviewList.Count, _inviteRewardItemOri,
            (rewardItem, index) => {
                rewardItem.SetData(info.RewardPreviewList[index], _resourceHandler);
            });

        _sureScrollView.ResetPosition();

        _sureContent.SetActive(false);
        _inviteContent.SetActive(true);
        _submitContent.SetActive(false);
        // A confirmed SurePlayerDataForNewer replaces the recruit list and input with the single
        // player row and the done label. Without it, the submit area and the recruit list are
        // built instead.
        if (info.SurePlayerDataForNewer != null && info.SurePlayerDataForNewer.IsSure)
        {
            MonoUtils.SetActive(_doneLabel, true);
            _line.SetActive(false);
            _title.SetActive(false);
            _surePlayerItem.gameObject.SetActive(true);
            // The asset load is started on _parent and not awaited, so SetPlayerData below gets
            // LoadedList as it stands at that moment.
            _parent.StartCoroutine(_playerLoad.LoadAssetGroup(_parent, new List<NtFriendRecruitActivityInfo.FRPlayerInfo>() { info.SurePlayerDataForNewer }));
            _surePlayerItem.SetPlayerData(info.SurePlayerDataForNewer, _playerLoad.LoadedList, null, null, _parent.SendToPlayer);
            UIManager.SetObjectToGrey(_inviteInviteBt, true);
        }
        else
        {
            _submitContent.SetActive(true);
            _parent.StartCoroutine(InitFriendRecuitItems());
        }

        RefreshRedPoint();
        // Started on _parent so the coroutine belongs to that component and is not stopped when
        // this object is deactivated.
        _parent.StartCoroutine(RefreshSurePlayerData());
    }

    /// <summary>
    /// Confirms accepting a pending request from playerInfo. On success it greys the invite button
    /// and refreshes through SendInitTaskAndRefresh. Two error codes also refresh and show a
    /// message, 99722 returns to MyPage, and any other code does nothing.
    /// </summary>
    private void AcceptPlayer(NtFriendRecruitActivityInfo.FRPlayerInfo playerInfo, NtFriendRecruitPlayerItem playerItem)
    {
        var dialog = UIManager.GetInstance().CreateDialogClose();
        dialog.SetTitleLabel(Data.SystemText.Get("Nt_FriendRecruit_0017")); //"召回申请"
        dialog.SetText(Data.SystemText.Get("Nt_FriendRecruit_0018", new string[] { playerInfo.Name }), false); //你确定同意ID:{0}的召回邀请吗？
        dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        dialog.SetButtonText(Data.SystemText.Get("Nt_FriendRecruit_0019"), null, null, null); //确认同意
        dialog.onPushButton1 = () =>
        {
            var request = new FriendRecruitAcceptHandleTask();
            request.SetParameter(playerInfo.ViewerId);
            StartCoroutine(Toolbox.NetworkManager.Connect(request, resultCode =>
            {
                UIManager.SetObjectToGrey(_inviteInviteBt, true);
                SendInitTaskAndRefresh(playerItem);
            },
            null,
            resultCode =>
            {
                if (resultCode == 99723)
                {

                    SendInitTaskAndRefresh(playerItem);
                    UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0020"), ""); //该玩家已被其他玩家召回谢谢～
                }
                else if (resultCode == 99727)
                {
                    SendInitTaskAndRefresh(playerItem);
                    UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0021"), ""); //已召回满员
                }
                else if (resultCode == 99722)
                {
                    UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0046"), "", () => //活动已结束，即将回到主界面。
                    {
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
                    });
                }
            }));
        };
    }

    /// <summary>
    /// Fetches the activity data again. On success it redraws playerItem, the red points, the
    /// pending list and the parent's missions. Any failure is treated as the activity having ended
    /// and returns to MyPage after the dialog.
    /// </summary>
    private void SendInitTaskAndRefresh(NtFriendRecruitPlayerItem playerItem)
    {
        var request = new FriendRecruitActivityTask();
        StartCoroutine(Toolbox.NetworkManager.Connect(request, (rCode) =>
        {
            playerItem.RefreshData();
            RefreshRedPoint();
            _parent.StartCoroutine(RefreshSurePlayerData());
            _parent.RefreshMissionData();
        }, null,
        rCode =>
        {
            UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0046"), "", () => //活动已结束，即将回到主界面。
            {
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
            });
        }));
    }

    /// <summary>
    /// Confirms refusing a pending request. On success it reloads the pending list and red points
    /// from the current data without fetching again. Only error 99722 gets a response.
    /// </summary>
    private void RefusePlayer(NtFriendRecruitActivityInfo.FRPlayerInfo playerInfo, NtFriendRecruitPlayerItem playerItem)
    {
        var dialog = UIManager.GetInstance().CreateDialogClose();
        dialog.SetTitleLabel(Data.SystemText.Get("Nt_FriendRecruit_0022"));
        dialog.SetText(Data.SystemText.Get("Nt_FriendRecruit_0023", new string[] { playerInfo.Name }), false);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        dialog.SetButtonText(Data.SystemText.Get("Nt_FriendRecruit_0024"), null, null, null);
        dialog.onPushButton1 = () =>
        {
            var request = new FriendRecruitRefuseHandleTask();
            request.SetParameter(playerInfo.ViewerId);
            StartCoroutine(Toolbox.NetworkManager.Connect(request, resultCode =>
            {
                _parent.StartCoroutine(RefreshSurePlayerData());
                RefreshRedPoint();
            },
            null,
            resultCode =>
            {
                if (resultCode == 99722) //active期间不能进行操作了
                {
                    UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0046"), "", () => //活动已结束，即将回到主界面。
                    {
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
                    });
                }
            }));
        };
    }

    /// <summary>
    /// Mission red point shows how many missions have Status 1; for example, statuses 1, 0, 1 show
    /// the point with 2.
    /// </summary>
    public void RefreshRedPoint()
    {
        NtFriendRecruitActivityInfo info = Data.NtFriendRecruitActivityInfo;
        int finishCount = info.MissionInfoList.FindAll(missionData => missionData.Status == 1).Count;
        MonoUtils.SetActive(_missionRed, finishCount > 0);
        _missionRedNum.text = finishCount.ToString();

        int sureInfoCount = info.SurePlayerDataInfoListForActiver.Count;
        // The sure red point needs free invite slots and at least one pending entry. With
        // InviteNum 5, MaxInviteNum 5 and 2 pending it stays hidden, although its label is still
        // set to 2.
        MonoUtils.SetActive(_sureRed, info.InviteNum < info.MaxInviteNum && sureInfoCount > 0);
        _sureRedNum.text = sureInfoCount.ToString();
    }

    /// <summary>
    /// Waits for the pending players' assets to load, then fills the table. Row i shows pending
    /// entry i and gets the accept, refuse and send callbacks.
    /// </summary>
    private IEnumerator RefreshSurePlayerData()
    {
        NtFriendRecruitActivityInfo info = Data.NtFriendRecruitActivityInfo;

        yield return _parent.StartCoroutine(_playerLoad.LoadAssetGroup(_parent, info.SurePlayerDataInfoListForActiver));

        UIManager.RefreshTableItem<NtFriendRecruitPlayerItem>(_sureWrapContent, info.SurePlayerDataInfoListForActiver.Count, _surePlayerOri,
            (playerItem, index) =>
            {
                playerItem.SetPlayerData(info.SurePlayerDataInfoListForActiver[index], _playerLoad.LoadedList, AcceptPlayer, RefusePlayer, _parent.SendToPlayer);
            });

        _sureScrollView.ResetPosition();        
    }

    //howToPlay
    private void onClickDetail(GameObject go)
    {
        // Opens the how-to-play web view with the title and body texts from SystemText.
        UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(Data.SystemText.Get("Nt_FriendRecruit_0003"), Data.SystemText.Get("Nt_FriendRecruit_0004"), null, null);
    }

    /// <summary>
    /// Opens the share dialog whose QR code carries this player's viewer id. When a channel is
    /// picked, a hidden share UI is instantiated and its resources are loaded; then it is passed to
    /// the share manager as the replacement background object.
    /// </summary>
    private void onClickInvite(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

        NgShareParams shareParams = new NgShareParams();
        shareParams.mQrType = QRCodeMgr.QRType.Friend;
        shareParams.qrCodeUrlParams = new object[] { PlayerStaticData.UserViewerID };
        shareParams.ShareConfigId = NgShareConfigTextId.FriendRecruit;
        shareParams.mOnManualShareing = (channel) =>
        {
            var m_ShareFriendRecruitUI = Instantiate(_shareFriendRecruitUIPrefab) as NtShareFriendRecruitUI;
            m_ShareFriendRecruitUI.gameObject.SetActive(false);
            m_ShareFriendRecruitUI.Init(PlayerStaticData.UserViewerID);
            m_ShareFriendRecruitUI.LoadResources(() => 
            {
                NgShareMgr.getInstance().ShareReplaceBgObj(channel, m_ShareFriendRecruitUI.gameObject, shareParams);
            });
        };
        NgShareDialogMgr.getInstance().ShowShareDialog(shareParams);
    }
    #endregion

    #region V2Desc

    /// <summary>
    /// Every branch activates this object before starting a coroutine on it. The mission branch and
    /// the default branch hide both the invite and sure contents.
    /// </summary>
    public void RefreshUIType(NtFriendRecruitActivity.EUIType uiType)
    {
        switch (uiType)
        {
            case NtFriendRecruitActivity.EUIType.OldInvite:
                base.gameObject.SetActive(true);
                _sureContent.SetActive(false);
                _inviteContent.SetActive(true);
                // Runs on this component, which the line above has just activated; RefreshInviteUI
                // fetches the data again before redrawing.
                StartCoroutine(RefreshInviteUI());
                break;
            case NtFriendRecruitActivity.EUIType.OldSure:
                base.gameObject.SetActive(true);
                _sureContent.SetActive(true);
                _inviteContent.SetActive(false);
                _parent.StartCoroutine(RefreshSurePlayerData());
                break;
            case NtFriendRecruitActivity.EUIType.OldMission:
                base.gameObject.SetActive(true);
                _sureContent.SetActive(false);
                _inviteContent.SetActive(false);
                break;
            default:
                base.gameObject.SetActive(true);
                _sureContent.SetActive(false);
                _inviteContent.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// onChange fires both when a toggle turns on and when it turns off. The early return makes
    /// only the newly selected tab route through the parent.
    /// </summary>
    private void onTogInviteClick()
    {
        if (!_inviteTg.value)
        {
            return;
        }

        _parent.RefreshUIType(NtFriendRecruitActivity.EUIType.OldInvite);
    }

    private void onTogMissionClick()
    {
        if (!_missionTg.value)
        {
            return;
        }

        _parent.RefreshUIType(NtFriendRecruitActivity.EUIType.OldMission);
    }

    private void onTogSureClick()
    {
        if (!_sureTg.value)
        {
            return;
        }

        _parent.RefreshUIType(NtFriendRecruitActivity.EUIType.OldSure);
    }

    /// <summary>
    /// Clears the shared loader and destroys every pooled row so nothing outlives this component.
    /// </summary>
    private void OnDestroy()
    {
        _playerLoad.LoadClear();
        foreach (GameObject obj in items)
        {
            GameObject.Destroy(obj);
        }
        items.Clear();
    }

    /// <summary>
    /// Hides the grid while the friends' assets load, then fills the pool. When rows already exist,
    /// row i shows friend i and rows past the list are hidden: 5 rows and 3 friends show rows 0–2
    /// and hide 3–4. Only an empty pool creates one row per friend.
    /// </summary>
    private IEnumerator InitFriendRecuitItems()
    {
        MonoUtils.SetActive(_inviteGrid, false);
        var info = Data.NtFriendRecruitActivityInfo;
        yield return _parent.StartCoroutine(_playerLoad.LoadAssetGroup(_parent, info.RecruitFriendList));
        if (items.Count > 0)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                if (i < info.RecruitFriendList.Count)
                {
                    items[i].SetActive(true);
                    items[i].GetComponent<NtFriendRecruitItem>().Init(info.RecruitFriendList[i], RecruitFriend);
                }
                else
                {
                    items[i].SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < info.RecruitFriendList.Count; ++i)
            {
                GameObject copyItem = NGUITools.AddChild(_inviteGrid.gameObject, _recruitItem);
                copyItem.gameObject.SetActive(true);
                copyItem.GetComponent<NtFriendRecruitItem>().Init(info.RecruitFriendList[i], RecruitFriend);
                items.Add(copyItem.gameObject);
            }
        }
        // The grid is shown again and repositioned only after the rows are set, so the layout uses
        // the final set of active rows.
        MonoUtils.SetActive(_inviteGrid, true);
        _inviteGrid.GetComponent<UIScrollView>().ResetPosition();
        _inviteGrid.repositionNow = true;
    }

    /// <summary>
    /// Looks up the typed viewer id on the server, then opens the recruit confirmation for the
    /// returned user's name and id. Empty input returns before any request is sent.
    /// </summary>
    private void OnClickSubmit(GameObject go)
    {
        if (string.IsNullOrEmpty(_input.value)) return;
        var viewID = int.Parse(_input.value);
        var request = new FriendUserSearchTask();
        request.SetParameter(viewID);
        StartCoroutine(Toolbox.NetworkManager.Connect(request, r =>
        {
            var user = Data.SearchUserInfo.data.user;
            RecruitFriend(user.name, user.viewerId);
        }));
    }

    /// <summary>
    /// Requests gift data for this SelfType, then builds a medium dialog with no buttons around a
    /// fresh copy of the gift prefab. That copy gets LoadedList and BuyGift.
    /// </summary>
    private void OnClickGift(GameObject go)
    {
        var request = new FriendRecruitGiftTask();
        request.SetParameter(Data.NtFriendRecruitActivityInfo.SelfType);
        StartCoroutine(Toolbox.NetworkManager.Connect(request, (r) =>
        {
            _dialog = UIManager.GetInstance().CreateDialogClose();
            _dialog.SetSize(DialogBase.Size.M);
            _dialog.SetButtonLayout(DialogBase.ButtonLayout.NONE);
            _dialog.SetTitleLabel(Data.SystemText.Get("Nt_recall_dec_002"));
            var dialog = GameObject.Instantiate(_diaGift).GetComponent<DialogSelectBuyRecruitGift>();
            _dialog.SetObj(dialog.gameObject);
            dialog.Init(_playerLoad.LoadedList, BuyGift);
            _dialog.SetPanelDepth(900);
        }));
    }

    /// <summary>
    /// The button is greyed below nine characters and ungreyed at nine or more; for example, 8
    /// characters grey it and 9 ungrey it.
    /// </summary>
    private void OnInputChange()
    {
        if (_input.value.Length < 9)
        {
            UIManager.SetObjectToGrey(_submitBt, true);
        }
        else
        {
            UIManager.SetObjectToGrey(_submitBt, false);
        }
    }

    /// <summary>
    /// Greys the gift button when enable is false.
    /// </summary>
    public void EnableGiftBtn(bool enable)
    {
        UIManager.SetObjectToGrey(_giftBtn, !enable);
    }

    /// <summary>
    /// Shows the centre loading indicator, waits for the activity data request to finish, then
    /// closes the indicator. All redrawing happens in the success callback, between those two
    /// steps.
    /// </summary>
    private IEnumerator RefreshInviteUI()
    {
        UIManager.GetInstance().createInSceneCenterLoading(false);

        var request = new FriendRecruitActivityTask();
        yield return StartCoroutine(Toolbox.NetworkManager.Connect(request, (r) =>
        {
            var info = Data.NtFriendRecruitActivityInfo;

            _sureContent.SetActive(false);
            _inviteContent.SetActive(true);
            _submitContent.SetActive(false);

            RefreshRedPoint();
            _parent.RefreshMissionData();
            // Once a player is confirmed, the pooled rows are detached and destroyed and the pool
            // is emptied. A later switch back to the list therefore rebuilds it from scratch.
            if (info.SurePlayerDataForNewer != null && info.SurePlayerDataForNewer.IsSure)
            {
                if (items.Count > 0)
                {
                    foreach (GameObject obj in items)
                    {
                        obj.transform.parent = null;
                        GameObject.Destroy(obj);
                    }
                    items.Clear();
                }
                _inviteGrid.GetComponent<UIScrollView>().ResetPosition();
                _inviteGrid.repositionNow = true;
                MonoUtils.SetActive(_doneLabel, true);
                _line.SetActive(false);
                _title.SetActive(false);
                _surePlayerItem.gameObject.SetActive(true);

                // Here the row is filled in the load-complete callback, so LoadedList already
                // holds this player's assets.
                _parent.StartCoroutine(_playerLoad.LoadAssetGroup(_parent, new List<NtFriendRecruitActivityInfo.FRPlayerInfo>() { info.SurePlayerDataForNewer }, () =>
                {
                    _surePlayerItem.SetPlayerData(info.SurePlayerDataForNewer, _playerLoad.LoadedList, null, null, _parent.SendToPlayer);
                }));
            }
            else
            {
                _submitContent.SetActive(true);
                _parent.StartCoroutine(InitFriendRecuitItems());
            }
            
        }));
        UIManager.GetInstance().closeInSceneCenterLoading();
    }

    /// <summary>
    /// Opens a crystal purchase confirmation named after the gift button caption and priced at
    /// recruitGiftData.Cost. Confirming sends the buy request and closes the gift dialog straight
    /// away, without waiting for the reply.
    /// </summary>
    private void BuyGift()
    {
        ShopCommonUtility.CreatePurchaseConfirmPopup(
            new ShopCommonSaleInfo
            {
                name = _giftBtnLabel.text,
                costCrystal = Data.NtFriendRecruitActivityInfo.recruitGiftData.Cost
            },
            ShopCommonUtility.SalesType.crystal,
            _confirm,
            () =>
            {
                var request = new FriendRecruitBuyGiftTask();
                StartCoroutine(Toolbox.NetworkManager.Connect(request, (r) =>
                {
                    // Counts the purchase locally and greys the button once the count reaches the
                    // limit. With limit 1, the count goes from 0 to 1 and 1 < 1 is false, so the
                    // button is greyed.
                    Data.NtFriendRecruitActivityInfo.recruitGiftData.PurchaseCount++;
                    EnableGiftBtn(Data.NtFriendRecruitActivityInfo.recruitGiftData.PurchaseCount < Data.NtFriendRecruitActivityInfo.recruitGiftData.PurchaseLimit);
                    // Adds a ReceiveReward component only if one is missing, then shows the gift
                    // rewards with MailReceive.
                    var component = gameObject.AddMissingComponent<ReceiveReward>();
                    component.ShowReadDialog(Data.NtFriendRecruitActivityInfo.gift_rewards, MailReceive, gameObject, _resourceHandler);
                }, null, (r) =>
                {
                    if (r == 99730) //背包满
                    {
                        UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Shop_0206"),
                            Data.SystemText.Get("Shop_0072"));
                    }
                }));
                _dialog.Close();
            },
            null);
    }

    /// <summary>
    /// Confirms inviting the user viewID. On success it stores the invite locally and refreshes the
    /// invite UI. Each known error code gets its own message. 99728 also records the invite when
    /// viewID is in RecruitFriendList, and 99731 offers to accept or refuse directly.
    /// </summary>
    private void RecruitFriend(string name, int viewID)
    {
        var dialog = UIManager.GetInstance().CreateDialogClose();
        dialog.SetTitleLabel(Data.SystemText.Get("Nt_FriendRecruit_0009"));
        dialog.SetText(Data.SystemText.Get("Nt_FriendRecruit_0010", new string[] { name, viewID.ToString() }), false);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        dialog.SetButtonText(Data.SystemText.Get("Nt_FriendRecruit_0009"), null, null, null);
        dialog.onPushButton1 = () =>
        {
            var request = new FriendRecruitInviteHandleTask();
            request.SetParameter(viewID);
            StartCoroutine(Toolbox.NetworkManager.Connect(request, rCode =>
            {
                // Keyed by the invited id as a string, with this player's viewer id as the value,
                // then saved through SavedataManager.
                PlayerPrefs.SetInt(viewID.ToString(), PlayerStaticData.UserViewerID);
                Toolbox.SavedataManager.Save();
                StartCoroutine(RefreshInviteUI());

                UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0011"), Data.SystemText.Get("Nt_FriendRecruit_0012")); // 成功发送, 请等待对方回应
            }, null, rCode =>
            {
                if (rCode == 99724)
                {
                    UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0013"), Data.SystemText.Get("Nt_FriendRecruit_0009")); // 对方还没有添加你为好友，召回失败
                }
                else if (rCode == 99723)
                {
                    UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0014"), Data.SystemText.Get("Nt_FriendRecruit_0009"));
                }
                //already recall
                else if (rCode == 99725)
                {
                    UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0015"), Data.SystemText.Get("Nt_FriendRecruit_0009"));
                }
                //已召回5人
                else if (rCode == 99726)
                {
                    UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0016"), Data.SystemText.Get("Nt_FriendRecruit_0009"));
                }
                //not in active period
                else if (rCode == 99722)
                {
                    UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0046"), "", () => //活动已结束，即将回到主界面。
                    {
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
                    });
                }
                //alredy replied
                else if (rCode == 99728)
                {
                    // The invite is recorded and the page refreshed only when the id is in the
                    // current recruit list; the message dialog is shown either way.
                    var friendInfo = Data.NtFriendRecruitActivityInfo.RecruitFriendList.Find(info => info.ViewerId == viewID);
                    if (friendInfo != null)
                    {

                        PlayerPrefs.SetInt(viewID.ToString(), PlayerStaticData.UserViewerID);
                        Toolbox.SavedataManager.Save();
                        StartCoroutine(RefreshInviteUI());
                    }
                    //已收到回复
                    UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0048"));
                }
                //reach upper void
                else if (rCode == 99727)
                {
                    UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0021"));
                }
                else if (rCode == 99731)
                {
                    // This case opens a second dialog whose two buttons call DirectAccept and
                    // DirectRefuse for the same viewID instead of just showing a message.
                    var dialogLimit = UIManager.GetInstance().CreateDialogClose();
                    dialogLimit.SetTitleLabel(Data.SystemText.Get("Nt_FriendRecruit_0027"));
                    dialogLimit.SetText(Data.SystemText.Get("Nt_recall_dec_010", new string[] { name }), false);
                    dialogLimit.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
                    dialogLimit.SetButtonText(Data.SystemText.Get("Nt_FriendRecruit_0019"), Data.SystemText.Get("Nt_FriendRecruit_0024"), null, null); //"确认同意", "拒绝"
                    dialogLimit.onPushButton1 = () =>
                    {
                        //接受 
                        DirectAccept(viewID);
                        //发送活动数据，更新数据
                    };
                    dialogLimit.onPushButton2 = () =>
                    {
                        DirectRefuse(viewID);
                    };
                }
            }));
        };
    }

    /// <summary>
    /// Accepts viewID from the 99731 dialog. On success it greys the invite button and re-runs
    /// RefreshInviteUI, which fetches the data itself. Unlike AcceptPlayer, error codes 99723 and
    /// 99727 only show their message and do not refresh.
    /// </summary>
    private void DirectAccept(int viewID)
    {
        //active status
        var requestHander = new FriendRecruitAcceptHandleTask();
        requestHander.SetParameter(viewID);
        StartCoroutine(Toolbox.NetworkManager.Connect(requestHander, resultCode =>
        {
            UIManager.SetObjectToGrey(_inviteInviteBt, true);
            StartCoroutine(RefreshInviteUI());
        },
        null,
        resultCode =>
        {
            if (resultCode == 99723)
            {
                UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0020"), ""); //该玩家已被其他玩家召回谢谢～
            }
            else if (resultCode == 99727)
            {
                UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0021"), ""); //已召回满员
            }
            else if (resultCode == 99722)
            {
                UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0046"), "", () => //活动已结束，即将回到主界面。
                {
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
                });
            }
        }));
    }

    /// <summary>
    /// Refuses viewID. On success it fetches the activity data again and then only redraws the red
    /// points. Only error 99722 gets a response.
    /// </summary>
    private void DirectRefuse(int viewID)
    {
        var requestHander = new FriendRecruitRefuseHandleTask();
        requestHander.SetParameter(viewID);
        StartCoroutine(Toolbox.NetworkManager.Connect(requestHander, resultCode =>
        {
            var request = new FriendRecruitActivityTask();
            StartCoroutine(Toolbox.NetworkManager.Connect(request, r => 
            {
                RefreshRedPoint();
            }));
            
        },
        null,
        resultCode =>
        {
            if (resultCode == 99722) //active期间不能进行操作了
            {
                UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_FriendRecruit_0046"), "", () => //活动已结束，即将回到主界面。
                {
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
                });
            }
        }));
    }
    #endregion
}
