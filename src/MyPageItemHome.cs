/*
 * Runs the home tab of the my-page screen. Initialize wires the buttons and greys or hides them by
 * open flags and first-guide state. SetHomeStatic stores the home card component and builds the
 * banners; it must run before Show or OnMyPageInfoReceive, which use _homeStatic and
 * _bannerObject. OnMyPageInfoReceive applies server data: custom music and background (an animated
 * character with an effect, or a texture with an effect), the maintenance notice, banners, badges,
 * notices and the home dialog. Show and Hide toggle _contentsRoot and the custom background
 * objects, and OnDestroy releases the asset group gathered in loadList.
 */
using Cute;
using Wizard;
using NtAas;
using BrivoRix.Unity3d;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using CommonLogic;
using Zenvalor;

public class MyPageItemHome : MyPageItem
{
    /// <summary>
    /// Root of the tab's visible widgets; the banners are created under it, and the hide-UI and
    /// display buttons switch it off and on.
    /// </summary>
    public GameObject ContentsRoot
    {
        get { return _contentsRoot; }
    }

    [SerializeField]
    private GameObject _bannerPrefab;
    [SerializeField]
    private GameObject _subBannerPrefab;

    private GameObject _bannerObject;
    private GameObject _subBannerObject;

    private MyPageBanner _banner;
    private MyPageSubBanner _subBanner;

    [SerializeField]
    private UIButton _giftButton;

    [SerializeField]
    private GameObject _giftNumberRoot;

    [SerializeField]
    private UILabel _giftNumber;

    /// <summary>
    /// Gift badge count, seeded from the server's unread_mail_count on each receive and lowered by
    /// one in OnReadGift.
    /// </summary>
    private int _giftCount;

    [SerializeField]
    private UIButton _informationButton;

    [SerializeField]
    private UIButton _missionButton;

    [SerializeField]
    private UILabel _missionNumberLabel;

    [SerializeField]
    private UIButton _guildButton;

    [SerializeField]
    private UILabel _guildNotificationLabel;

    [SerializeField]
    private GameObject _cardDetailObj;

    [SerializeField]
    private GameObject _contentsRoot;

    [SerializeField]
    private UIButton _battlePassButton;

    [SerializeField]
    private GameObject _homeDialogPrefab;
    /// <summary>
    /// Set only through SetHomeStatic; every show, hide, tutorial and card-detail path dereferences
    /// it, so it must be set before those run.
    /// </summary>
    private MyPageHomeStatic _homeStatic;

    [SerializeField]
    private GameObject _watchLiveButton;

    [SerializeField]
    private GameObject _backFlowButton;

    [SerializeField]
    private GameObject _backFlowChat;

    [SerializeField]
    private NtMyPageBannerListWrap _bannerList;

    [SerializeField]
    private UILabel _maintenanceNotice;

    [SerializeField]
    private UIButton _bgchangeBtn;

    [SerializeField]
    private UIButton _hideBtn;

    [SerializeField]
    private UIButton _displayBtn;

    [SerializeField]
    private GameObject _ntModifyBg;

    [SerializeField]
    private UILabel _txtAasTime;

    /// <summary>
    /// Bit set of pending notices; bit n stands for Notification value n, so Info is the value 1.
    /// </summary>
    private int _notificationMask;

    private const string TEXTURE_ROOM_CAMPAIGN = "campaign_banner_mypage";

    /// <summary>
    /// Offset handed to Parent.SetGuideEffect when pointing the tutorial guide at the footer's shop
    /// button.
    /// </summary>
    public static readonly Vector3 TUTORIAL_OFFSET_FOOTER = new Vector3(0, 19, 0);

    /// <summary>
    /// Info is bit 0 of _notificationMask; Max counts the kinds before it.
    /// </summary>
    private enum Notification
    {
        Info,
        Max,
    }

    /// <summary>
    /// Stores the home card component, then builds the banners, which calls _homeStatic.Initialize,
    /// so the component must be stored first.
    /// </summary>
    public void SetHomeStatic(MyPageHomeStatic homeDeck)
    {
        this._homeStatic = homeDeck;
        CreateBanner();
    }

    public override void Initialize(MyPageMenu parent)
    {
        base.Initialize(parent);

        _giftButton.onClick.Add(new EventDelegate(() => { OnPushGiftButton(); }));

        _informationButton.onClick.Add(new EventDelegate(() => { this.OnPushInfofmationButton(); }));

        _missionButton.onClick.Add(new EventDelegate(() => { this.OnPushMissionButton(); }));

        _guildButton.onClick.Add(new EventDelegate(() => { this.OnPushGuildButton(); }));

        _battlePassButton.onClick.Add(new EventDelegate(() => { this.OnPushBattlePassButton(); }));

        _bgchangeBtn.onClick.Add(new EventDelegate(() => { this.OnPushBgChangeButton(); }));
        _hideBtn.onClick.Add(new EventDelegate(() => { this.OnPushHideUIButton(); }));
        _displayBtn.onClick.Add(new EventDelegate(() => { this.OnDisplayUIButton(); }));
        // Remembered so OnDisplayUIButton can put the display button back after OnPushHideUIButton
        // moves it under this object.
        _displayBtnParent = _displayBtn.transform.parent;

        // During the first guide the background-change and hide-UI buttons are greyed;
        // FinishFirstTips clears this.
        UIManager.SetObjectToGrey(_bgchangeBtn.gameObject, parent.IsFirstGuid, true);
        UIManager.SetObjectToGrey(_hideBtn.gameObject, parent.IsFirstGuid, true);

        // Without the custom-main open flag all three customization buttons are hidden, so the
        // hide and display flow cannot start.
        if(!OpenFlagMgr.IsEnabled(OpenFlagType.CUSTOMIZE_MAIN_FLAG))
        {
            MonoUtils.SetActive(_bgchangeBtn, false);
            MonoUtils.SetActive(_hideBtn, false);
            MonoUtils.SetActive(_displayBtn, false);
        }

        // Hidden on every initialize; UpdateMaintenance and the tutorial helpers still grey or
        // ungrey it.
        MonoUtils.SetActive(_battlePassButton, false);

        _guildNotificationLabel.gameObject.SetActive(false);
        // Tapping the remaining-time label opens a small info dialog; UpdateAasTime decides
        // whether the label is visible at all.
        UIEventListener.Get(this._txtAasTime.gameObject).onClick = OnClickAasTime;
        UpdateAasTime();

        // On iPhone X layouts the guild, banner list, watch-live and back-flow groups get fixed x
        // positions (-220 for the guild group, 54 for the rest) while y and z are kept.
        if(UIManager.IsIphoneX)
        {
            Transform transGuildButtonParent = _guildButton.transform.parent;
            transGuildButtonParent.transform.localPosition = new Vector3(-220, transGuildButtonParent.transform.localPosition.y, transGuildButtonParent.transform.localPosition.z);
            transGuildButtonParent = _bannerList.transform.parent;
            transGuildButtonParent.transform.localPosition = new Vector3(54f, transGuildButtonParent.transform.localPosition.y, transGuildButtonParent.transform.localPosition.z);
            transGuildButtonParent = _watchLiveButton.transform.parent;
            transGuildButtonParent.transform.localPosition = new Vector3(54f, transGuildButtonParent.transform.localPosition.y, transGuildButtonParent.transform.localPosition.z);
            transGuildButtonParent = _backFlowButton.transform.parent;
            transGuildButtonParent.transform.localPosition = new Vector3(54f, transGuildButtonParent.transform.localPosition.y, transGuildButtonParent.transform.localPosition.z);
        }
        _backFlowChat.SetActive(false);
        // The bubble starts hidden and ShowBackFlowChat flips it now and every 3 seconds after, so
        // it alternates 3 seconds on and 3 off; the method is found by name, so renaming it stops
        // the toggling.
        InvokeRepeating("ShowBackFlowChat", 0f, 3f);
    }

    /// <summary>
    /// NTサーバー情報受信時処理
    /// </summary>
    public override void OnMyPageInfoReceive()
    {
        base.OnMyPageInfoReceive();

        // The custom-main branch picks music and background from master data; the else branch
        // marks the background done at once and goes back to home music.
        if(Data.MyPage.data.IsExistCustomMain)
        {
            // A music id of 0 or less leaves whatever music is playing untouched.
            if(Data.MyPage.data.customMainBgmId > 0)
            {
                ZenvalorBgmData bgmData = Wizard.Data.Master.bgmDatas.Find(d => d.id == Data.MyPage.data.customMainBgmId);
                if(bgmData != null)
                {
                    // A different track unloads the current one and plays the new one only from
                    // the load callback; the same track is played again at once without reloading.
                    if(bgmData.bgm_id != Cute.Toolbox.AudioManager.bgmName)
                    {
                        GameMgr.GetIns().GetSoundMgr().UnloadBGM(Cute.Toolbox.AudioManager.bgmName);
                        GameMgr.GetIns().GetSoundMgr().LoadBGM(bgmData.bgm_id, () =>
                        {
                            GameMgr.GetIns().GetSoundMgr().PlayBGM(bgmData.bgm_id, 0, 0);
                        });
                    }
                    else
                    {
                        GameMgr.GetIns().GetSoundMgr().PlayBGM(bgmData.bgm_id, 0, 0);
                    }
                }
                else
                {
                    // A custom music id not found in master data falls back to the home music.
                    GameMgr.GetIns().GetSoundMgr().Stop_Play_BGM(Bgm.BGM_TYPE.HOME, null, 0f);
                }
            }

            // If the background id is not in master data, nothing is destroyed or loaded and
            // isBgLoadFinish stays as it was.
            ZenvalorCGData cgData = Wizard.Data.Master.ntCGDatas.Find(d => d.id == Data.MyPage.data.customMainBgId);
            if(cgData != null)
            {
                this._homeStatic.Hide();
                this.isCardHide = true;

                // Objects made by an earlier receive are removed before new ones are added.
                if(chara != null) { Destroy(chara); }
                if(effect != null) { Destroy(effect); }
                if(this._ntBg != null) { Destroy(this._ntBg); }
                chara = null;
                effect = null;
                this._ntBg = null;
                _animator = null;
                _skeletonMecanim = null;

                // A non-zero mission_id selects the animated character with its effect; zero
                // selects a texture background with its effect.
                if(cgData.mission_id != 0)
                {
                    // Paths are appended to the shared loadList, which is cleared only in
                    // OnDestroy, so each receive adds to the group loaded here and released there.
                    loadList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(cgData.chara_name, ResourcesManager.AssetLoadPathType.StoryCharacter));
                    loadList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(cgData.chara_effect, ResourcesManager.AssetLoadPathType.Effect2D));
                    Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(loadList, () =>
                    {
                        //角色
                        chara = NGUITools.AddChild(gameObject, Cute.Toolbox.ResourcesManager.LoadObject<GameObject>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(cgData.chara_name, ResourcesManager.AssetLoadPathType.StoryCharacter, true), true));
                        // The load finishes later, so the character copies _contentsRoot's current
                        // state to stay hidden if Hide ran in the meantime.
                        chara.SetActive(_contentsRoot.activeSelf);

                        // Uses the first child's world y before moving, scaled by GetScale, as a
                        // negative offset; a child at y 0.5 with scale 1.2 puts the character at y
                        // -0.6, and the effect reuses the same offset.
                        float yOffset = -chara.transform.GetChild(0).position.y * GetScale();
                        chara.transform.position = new Vector3(0, yOffset, 0);
                        chara.transform.localScale = Vector3.one * GetScale();

                        // Show uses a non-null _animator as the sign that this character has
                        // finished loading before it re-shows and re-triggers it.
                        _animator = chara.transform.GetComponentInChildren<Animator>();
                        _skeletonMecanim = chara.transform.GetComponentInChildren<Spine.Unity.SkeletonMecanim>();
                        _animator.SetTrigger("IDLE");
                        _skeletonMecanim.skeleton.SetSlotsToSetupPose();

                        //特效
                        effect = NGUITools.AddChild(gameObject, Cute.Toolbox.ResourcesManager.LoadObject<GameObject>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(cgData.chara_effect, ResourcesManager.AssetLoadPathType.Effect2D, true), true));
                        GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(effect);

                        // The effect gets the character's scale times 320; the texture variant
                        // uses plain 320 because it sits under the already scaled background.
                        effect.transform.localScale = Vector3.one * GetScale() * 320;
                        effect.transform.position = new Vector3(0, yOffset, 0);
                        effect.SetActive(_contentsRoot.activeSelf);
                        // Set only in this callback, so the flag stays false until both assets
                        // have loaded and been placed.
                        this.isBgLoadFinish = true;
                    });
                }
                else
                {
                    // The background object is created at once from _ntModifyBg so it can be
                    // scaled now; its texture is filled in only when the load completes.
                    this._ntBg = NGUITools.AddChild(this.gameObject, _ntModifyBg);//背景
                    loadList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(cgData.nt_bg, ResourcesManager.AssetLoadPathType.NtActivity));
                    loadList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(cgData.nt_effect, ResourcesManager.AssetLoadPathType.Effect2D));

                    // Compares screen aspect with a 1136 by 640 base (1.775); a 2340 by 1080
                    // screen (2.167) gives rate 1.22 and the background is enlarged by that, while
                    // a 4:3 screen (rate 0.75) leaves scale 1.
                    float base_width = 1136f;
                    float base_height = 640f;
                    float base_asppect = base_width / base_height;
                    float checksize = (float)Screen.width / (float)Screen.height;
                    float rate = checksize / base_asppect;

                    // 背景寬高比UI寬高比大小
                    if(rate > 1f)
                    {
                        // 背景寬修正至UI寬
                        _ntBg.transform.localScale = Vector3.one * rate;
                    }

                    Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(loadList, () =>
                    {
                        this._ntBg.GetComponentInChildren<UITexture>().mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(cgData.nt_bg, ResourcesManager.AssetLoadPathType.NtActivity, true), true);
                        // Copies _contentsRoot's state so a background finishing while the tab is
                        // hidden stays hidden; the effect under it turns on and follows the
                        // background's visibility.
                        this._ntBg.SetActive(_contentsRoot.activeSelf);
                        effect = NGUITools.AddChild(this._ntBg, Cute.Toolbox.ResourcesManager.LoadObject<GameObject>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(cgData.nt_effect, ResourcesManager.AssetLoadPathType.Effect2D, true), true));
                        GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(effect);

                        effect.transform.localScale = Vector3.one * 320;
                        effect.SetActive(true);
                        // Moves the background hierarchy to the BackGroundUI layer after the
                        // effect is added, so the effect gets the same layer.
                        _ntBg.SetLayer(LayerMask.NameToLayer("BackGroundUI"));
                        this.isBgLoadFinish = true;
                    });
                }
            }
        }
        else
        {
            // With no custom main there is nothing to load, so the flag is set here and home music
            // is started.
            this.isBgLoadFinish = true;
            GameMgr.GetIns().GetSoundMgr().Stop_Play_BGM(Bgm.BGM_TYPE.HOME, null, 0f);
        }

        //显示缺损和维护关联公告
        if(Data.MyPage.DisplayMaintenanceNotice)
        {
            if(!_maintenanceNotice.gameObject.activeSelf)
            {
                _maintenanceNotice.gameObject.SetActive(true);
            }
            // The server gives the maintenance time as Unix seconds; it is formatted and passed as
            // the single argument of the notice text.
            System.DateTime dateTime = Cute.TimeUtil.FromUnixTime(Data.MyPage.MaintenanceTime);

            string Time = dateTime.ToString("yyyy-MM-dd HH:mm:ss ");
            _maintenanceNotice.text = Data.SystemText.Get("Nt_Maintain_101", new string[] { Time });
        }
        else
        {
            if(_maintenanceNotice.gameObject.activeSelf)
            {
                _maintenanceNotice.gameObject.SetActive(false);
            }
        }

        //毎回Banner作り直して地域情報含めて動作させる
        _bannerObject.GetComponent<MyPageBanner>().CreateMyPageBanner();
        // The banners are rebuilt on every receive so the latest server data, region included, is
        // used.
        _subBanner.CreateMyPageBanner();

        // The refresh request is consumed here; it is cleared even when the banner is not active
        // and enabled, so no forced rebuild happens later for that request.
        if(MyPageMenu.Instance.isRefreshBanner)
        {
            if(_bannerObject.GetComponent<MyPageBanner>().isActiveAndEnabled)
            {
                _bannerObject.GetComponent<MyPageBanner>().ForceCreateMyPageBanner();
            }
            MyPageMenu.Instance.isRefreshBanner = false;
        }
        UpdateGuildNotification();

        // ジュエル・ご褒美情報　
        UpdateMissionNumber();

        // 受け取り待ちプレゼントの表示
        _giftCount = Data.MyPage.data.unread_mail_count;
        // The server count replaces any local count lowered by OnReadGift since the last receive.
        SetUnreadGiftCount(_giftCount);

        // お知らせを表示する
        CheckNotify(() =>
        {
            // ホームダイアログ
            CheckHomeDialog();
        });

        // Runs after the server data is applied; it does nothing during the first guide.
        UpdateMaintenance();

        // お知らせボタンの表示切替
        bool haveBanner = (Data.MyPage.data._bannerList != null && Data.MyPage.data._bannerList.Count > 0);
        // The information button shows only when the server sends no banner list or an empty one.
        MonoUtils.SetActive(_informationButton, !haveBanner);

        if(OpenFlagMgr.IsEnabled(OpenFlagType.LIVE_WATCH_FLAG))
        {
            this._watchLiveButton.SetActive(true);
        }
        else
        {
            this._watchLiveButton.SetActive(false);
        }
        // Hands the anti-addiction check to NtAasManager after each receive.
        NtAasManager.GetInstance().CheckAasInfo();
    }

    /// <summary>
    /// Builds a small close-only dialog from two system texts, with panel depth 6000 so it draws
    /// above the home widgets.
    /// </summary>
    public void OnClickAasTime(GameObject btn)
    {
        SystemText text = Data.SystemText;
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
        dialog.SetSize(DialogBase.Size.S);
        dialog.SetTitleLabel(text.Get("Nt_AntiAddiction_005"));
        dialog.SetText(text.Get("Nt_AntiAddiction_004"), false);
        dialog.SetPanelDepth(6000);
    }

    /// <summary>
    /// Shows the label only when the anti-addiction flag is on, control is needed and some online
    /// time is left; 90061 seconds gives 1 day, 1 hour and 1 minute.
    /// </summary>
    public void UpdateAasTime()
    {
        NtAasManager _AasMgr = NtAasManager.GetInstance();
        if(_AasMgr.IsAAsFlagOpen())
        {
            if(_AasMgr.IsNeedAasControl() && _AasMgr.AASInfo.online_time_left > 0)
            {
                this._txtAasTime.gameObject.SetActive(true);
                long otl = _AasMgr.AASInfo.online_time_left;
                int day = (int)(otl / (24 * 60 * 60));
                int hour = (int)((otl - day * 24 * 60 * 60) / 3600);
                int minute = (int)((otl - day * 24 * 60 * 60 - hour * 3600) / 60);
                // Under a minute rounds up to 1 minute, so the label never shows an empty time
                // while time is left.
                if(otl < 60)
                {
                    minute = 1;
                }
                // Parts that are zero are left out, so 3600 seconds shows only the hour part after
                // the prefix text.
                string sDay = day > 0 ? Data.SystemText.Get("Nt_Shop_076", new string[] { day.ToString() }) : "";
                string sHour = hour > 0 ? Data.SystemText.Get("Nt_Shop_077", new string[] { hour.ToString() }) : "";
                string sMinute = minute > 0 ? Data.SystemText.Get("Nt_Shop_078", new string[] { minute.ToString() }) : "";

                this._txtAasTime.text = Data.SystemText.Get("Nt_AntiAddiction_003") + sDay + sHour + sMinute;
            }
            else
            {
                this._txtAasTime.gameObject.SetActive(false);
            }
        }
        else
        {
            this._txtAasTime.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 表示処理.
    /// </summary>
    public override void Show(bool skipCardAnimation = false)
    {
        // Activates _contentsRoot, then shows either the custom background or the home cards,
        // never both.
        base.Show(skipCardAnimation);
        this._contentsRoot.SetActive(true);

        // 自定義UI
        if(Data.MyPage.data != null && Data.MyPage.data.IsExistCustomMain)
        {
            this._homeStatic.Hide();
            this.isCardHide = true;
            // Only the character variant sets _animator; the texture variant is re-shown through
            // _ntBg further down.
            if(_animator != null)
            {
                // 再表示問題
                chara.SetActive(true);
                effect.SetActive(true);
                _animator.SetTrigger("IDLE");
                _skeletonMecanim.skeleton.SetSlotsToSetupPose();
            }
        }
        else
        {
            this._homeStatic.Show();
            this.isCardHide = false;
        }

        // The main banner stays hidden during the first guide, and the sub banner is hidden each
        // time the tab shows.
        _bannerObject.SetActive(!Parent.IsFirstGuid);
        _subBannerObject.SetActive(false);

        UpdateMaintenance();

        // ショップのチュートリアル
        CheckShopTutorial();

        NtLogManager.GetInstance().onEnterMainScene();

        //显示Banner 近期公告
        StartCoroutine(this._bannerList.LoadBanner());

        //显示回流按钮 -> 回归召回活动
        StartCoroutine(ShowBackFlowBtn());

        // 界面传送时,如果可能具有活动BANNER则刷新一次banner信息
        if(MyPageMenu.Instance.isRefreshBanner)
        {
            // Same one-time consumption of the refresh request as in OnMyPageInfoReceive.
            if(this._bannerObject.GetComponent<MyPageBanner>().isActiveAndEnabled)
            {
                _bannerObject.GetComponent<MyPageBanner>().ForceCreateMyPageBanner();
            }
            MyPageMenu.Instance.isRefreshBanner = false;
        }

        // 再表示問題
        if(this._ntBg != null)
        {
            this._ntBg.SetActive(true);
        }
    }

    /// <summary>
    /// Tutorial step 41 opens the shop guide dialog, greys the other buttons and, when the dialog
    /// closes, points the guide at the footer's shop button.
    /// </summary>
    private void CheckShopTutorial()
    {
        if(Wizard.Data.Load.data._userTutorial.TutorialStep == 41)
        {
            DialogBase dialog = MyPageMenu.CreateDialogForTutorial();
            dialog.SetText(Data.SystemText.Get("Tutorial_0012"), false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            Parent.SetGuideToOkOnlyDialog(dialog);

            UIManager.SetObjectToGrey(_giftButton.gameObject, true, true);
            UIManager.SetObjectToGrey(_missionButton.gameObject, true, true);
            UIManager.SetObjectToGrey(_informationButton.gameObject, true, true);
            UIManager.SetObjectToGrey(_guildButton.gameObject, true, true);
            UIManager.SetObjectToGrey(_battlePassButton.gameObject, true, true);

            this._homeStatic.SetTutorialMode();

            // The footer guide is placed only after the OK dialog closes, so both guides never
            // show together.
            dialog.OnClose = () =>
            {
                Footer footer = UIManager.GetInstance()._Footer;
                Parent.SetGuideEffect(footer._underButtons[(int)Footer.Kind.Shop].transform, TUTORIAL_OFFSET_FOOTER, 180);
            };
        }
    }

    /// <summary>
    /// 非表示処理.
    /// </summary>
    public override void Hide()
    {
        // This object is set active again whatever base.Hide did to it, so only _contentsRoot and
        // the custom background are hidden and Update keeps running.
        base.Hide();
        this._homeStatic.Hide();
        gameObject.SetActive(true);
        this._contentsRoot.SetActive(false);

        // 時間ちょっとかかるので非表示のみ
        if(chara != null)
        {
            // The character and its effect are set in the same callback, so a non-null character
            // means the effect exists; a texture-variant effect is hidden with _ntBg.
            chara.SetActive(false);
            effect.SetActive(false);
        }

        if(this._ntBg != null)
        {
            this._ntBg.SetActive(false);
        }
    }

    private void UpdateMaintenance()
    {
        // Skipped during the first guide so the guide's greying is not overwritten.
        if(Parent.IsFirstGuid) { return; }

        bool isGiftMaintenance = Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.GIFT_MAINTENANCE);
        bool isMissionMainenance = Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.MISSION_MAINTENANCE);
        bool isGuildMainenance = Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.GUILD_MAINTENANCE);

        UIManager.SetObjectToGrey(_giftButton.gameObject, isGiftMaintenance, true);
        UIManager.SetObjectToGrey(_missionButton.gameObject, isMissionMainenance, true);
        UIManager.SetObjectToGrey(_guildButton.gameObject, isGuildMainenance, true);

        bool isBpMaintenance = Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.BATTLE_PASS);
        // Outside the battle-pass period the button is greyed just as under maintenance.
        bool isBpPeriod = !Data.IsBattlePassPeriod;
        UIManager.SetObjectToGrey(_battlePassButton.gameObject, isBpMaintenance || isBpPeriod, true);
    }

    /// <summary>
    /// Called for each gift read locally; the next receive replaces the count with the server
    /// value.
    /// </summary>
    public void OnReadGift()
    {
        _giftCount--;
        SetUnreadGiftCount(_giftCount);
    }

    /// <summary>
    /// Runs onFinish, which checks the home dialog, only on the tutorial-complete path; a hidden
    /// tab or unfinished tutorial returns without calling it.
    /// </summary>
    private void CheckNotify(Action onFinish)
    {
        if(!this._contentsRoot.activeSelf) return;
        if(Wizard.Data.Load.data._userTutorial.TutorialStep != 100) return;

        System.DateTime announceTime = Data.MyPage.data.last_announce_time;
        // Only an announcement newer than the stored time queues the Info notice, and the stored
        // time moves forward so the same one is not queued twice.
        if(announceTime > GameMgr.GetIns().AnnounceTime)
        {
            GameMgr.GetIns().AnnounceTime = announceTime;
            _notificationMask |= 1 << (int)Notification.Info;

            if(_notificationMask != 0)
            {
                StartCoroutine(ShowNextNotification(onFinish));
            }
        }
        else
        {
            onFinish.Call();
        }
    }

    private void CheckHomeDialog()
    {
        MyPageHomeDialogData dialogData = Data.MyPage.data.MyPageHomeDialogData;

        if(!dialogData.IsEnable) return;

        MyPageHomeDialog.Create(this._homeDialogPrefab, dialogData);
    }

    /// <summary>
    /// Waits until no fade is running and no dialog is open, then takes the next queued notice.
    /// </summary>
    private IEnumerator ShowNextNotification(Action onFinish)
    {
        while(UIManager.GetInstance().isFading() || UIManager.GetInstance().isOpenDialog())
        {
            yield return null;
        }

        if(_notificationMask == 0) yield break;

        int index;
        // Finds the lowest set bit; a mask of 6 gives index 1, and the earlier zero check makes
        // sure the loop ends.
        for(index = 0; (_notificationMask & (1 << index)) == 0; index++) { }

        // Clears the bit just found so that notice is not taken again.
        _notificationMask ^= 1 << index;

        DialogBase dialog = null;
        bool handled = true;

        if(handled && _notificationMask != 0 && dialog != null)
        {
            dialog.OnClose = () =>
            {
                StartCoroutine(ShowNextNotification(onFinish));
            };
        }
        else
        {
            onFinish.Call();
        }
    }

    private bool _isFinishInitialize;

    /// <summary>
    /// Runs once, after the home cards finish loading, then does nothing more.
    /// </summary>
    void Update()
    {
        if(!_isFinishInitialize)
        {
            if(_homeStatic.CardLoadFinish)
            {
                _isFinishInitialize = true;

                GameObject obj = _giftButton.gameObject.transform.parent.gameObject;
                bool activeSelf = obj.activeSelf;

                // Turning the gift button's parent off, on and back to its previous state runs
                // OnDisable and OnEnable on its children once without changing the final state.
                obj.SetActive(false);
                obj.SetActive(true);
                obj.SetActive(activeSelf);
            }
        }
    }
    
    public void OnClickWatchLive()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        // Builds the live page link from the configured live URL with the viewer id as uid and the
        // session id as token, then opens it in the in-app web view.
        string url = "{0}?uid={1}&token={2}";
        string live = ConstProp.LIVE_URL;
        string viewerID = Cute.Certification.ViewerId.ToString();
        string sessionID = Cute.Certification.SessionId;
        url = string.Format(url, live, viewerID, sessionID);
        UIManager.GetInstance().WebViewHelper.OpenUniWebView(url);
    }

    public void OnClickBackFlowBtn()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtBackFlowActivity);
    }

    public void OnClickBaiKe()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        // Looks up the jump handler under a fixed id; nothing happens if none is registered, and
        // it is called with an empty url.
        Action<JumpTipsParams> jumpFunc = JumpMgr.GetInstance().Get(10019);
        if(jumpFunc != null)
        {
            JumpTipsParams param = new JumpTipsParams();
            param.url = "";
            jumpFunc.Invoke(param);
        }
    }

    #region Button Callback

    // プレゼントボタンの押下
    private void OnPushGiftButton()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        MailTopTask task = GameMgr.GetIns().GetMailTopTask();
        // The mail request is told whether the tutorial is still unfinished, that is, any step
        // other than 100.
        task.SetParameter(Wizard.Data.Load.data._userTutorial.TutorialStep != 100);
        // The mail scene opens from the request's completion callback, after the mail data request
        // has run.
        StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, OnRequestGift, null, null, true, false, true));
    }

    /// <summary>
    /// ミッションメール取得後の処理.
    /// </summary>
    /// <param name="error">エラーコード</param>
    private void OnRequestGift(Cute.NetworkTask.ResultCode error)
    {
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Mail);
    }

    // お知らせボタンの押下
    private void OnPushInfofmationButton()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        GMSDK.instance.OpenGMPage(false);
    }

    // ミッションの押下
    private void OnPushMissionButton()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        MissionInfoTask task = GameMgr.GetIns().GetMissionInfoTask();
        task.SetParameter();
        StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, OpenMission, null, null, true, false, true));
    }

    // ミッション取得
    private void OpenMission(Cute.NetworkTask.ResultCode error)
    {
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Mission);
    }

    /// <summary>
    /// ミッション数字情報の更新.
    /// </summary>
    public void UpdateMissionNumber()
    {
        //報酬受け取り
        if(_missionNumberLabel.gameObject == null) { return; }
        // Zero unclaimed rewards hides the label; 1 to 99 show the number and anything over 99
        // shows 99+.
        int fulfillCount = Data.MyPage.data.unreceived_mission_reward_count;
        _missionNumberLabel.gameObject.SetActive(fulfillCount >= 1);

        _missionNumberLabel.text = ("" + fulfillCount);
        if(fulfillCount > 99)
        {
            _missionNumberLabel.text = (99.ToString() + "+");
            return;
        }
        _missionNumberLabel.text = (fulfillCount.ToString());
    }

    private void OnPushBattlePassButton()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.BattlePass);
    }

    public void ShowBanner()
    {
        // Banners are shown only after the tutorial is complete (step 100).
        if(Wizard.Data.Load.data._userTutorial.TutorialStep == 100)
        {
            _banner.Show();
        }
    }

    #endregion

    public void HideBanner()
    {
        _banner.Hide();
        _subBanner.Hide();
    }

    /// <summary>
    /// Bannerの生成.
    /// </summary>
    private void CreateBanner()
    {
        // Both banners are placed under _contentsRoot so they hide with it; each call adds new
        // banner objects and overwrites the static MyPageBanner.instance.
        _bannerObject = NGUITools.AddChild(_contentsRoot, _bannerPrefab);
        this._banner = _bannerObject.GetComponent<MyPageBanner>();
        MyPageBanner.instance = this._banner;
        this._banner.hideSimpleCardDetailFun = OnHideSimpleCardDetailFunNt;
        this._homeStatic.Initialize();
        _subBannerObject = NGUITools.AddChild(_contentsRoot, _subBannerPrefab);
        this._subBanner = _subBannerObject.GetComponent<MyPageSubBanner>();

        // Both banners start out of first-tips mode; SetFirstTips turns it back on.
        this._banner._isFirstTips = false;
        this._subBanner._isFirstTips = false;
    }

    public void OnHideSimpleCardDetailFunNt()
    {
        // Guarded because the banner can call this back before SetHomeStatic has stored the
        // component.
        if(_homeStatic != null)
        {
            _homeStatic.NtCheckCardDetailWindowVisible();
        }
    }

    /// <summary>
    /// 分団ボタン押下時処理
    /// </summary>
    private void OnPushGuildButton()
    {
        // The card-detail window is checked before leaving for the guild scene.
        _homeStatic.NtCheckCardDetailWindowVisible();
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Guild);
    }

    /// <summary>
    /// 分団お知らせ表示更新
    /// </summary>
    private void UpdateGuildNotification()
    {
        // The label shows whenever IsGuildNotification finds any pending guild activity.
        _guildNotificationLabel.gameObject?.SetActive(IsGuildNotification());
    }

    /// <summary>
    /// 分団お知らせ有無判定
    /// </summary>
    private bool IsGuildNotification()
    {
        // Checks in order: invitation without a guild, a guild id differing from the saved joined
        // guild, an unread latest chat message, then a join request.
        GuildNotification notification = Data.MyPage.data.GuildNotification;

        // 自分が所属していない場合、申請・招待があればOK
        if(!notification.GuildId.HasValue)
        {
            // Without a guild, only an invitation counts.
            return notification.IsInvited;
        }

        // 想定外の申請・招待を受けた時対応（所属中に別の分団から申請・招待）
        if(notification.GuildId != PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.JOINING_GUILD_ID))
        {
            // A guild id that differs from the saved joined guild id is always treated as news.
            return true;
        }

        // 最新メッセージIDが未読のものか
        if(notification.GuildRoomMessageId.HasValue)
        {
            // A message id above the last one saved as read counts as unread.
            if(notification.GuildRoomMessageId.Value >
                PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.READ_LATEST_GUILD_CHAT_MESSAGE_ID))
            {
                return true;
            }
        }

        // 分団参加申請があること（団長）
        if(notification.IsJoinRequest)
        {
            // A pending join request for the player's own guild counts as news.
            return true;
        }

        return false; // きてない
    }

    /// <summary>
    /// First-tips mode hides both banners, puts the home cards in tutorial mode and greys the
    /// watch-live button until FinishFirstTips.
    /// </summary>
    public void SetFirstTips()
    {
        _banner._isFirstTips = true;
        _banner.SetActive(false);
        _subBanner._isFirstTips = true;
        _subBanner.SetActive(false);
        _homeStatic.SetTutorialMode();
        UIManager.SetObjectToGrey(_watchLiveButton.gameObject, true, true);
    }

    public void SetGuideEffectToGiftButton()
    {
        Parent.SetGuideEffect(_giftButton.transform, new Vector3(-14, 0, 0), -90);
    }

    /// <summary>
    /// Greys every home button except the gift button, so only the gift step can be taken.
    /// </summary>
    public void SetGiftReceiveTutorialMode()
    {
        UIManager.SetObjectToGrey(_missionButton.gameObject, true, true);
        UIManager.SetObjectToGrey(_informationButton.gameObject, true, true);
        UIManager.SetObjectToGrey(_guildButton.gameObject, true, true);
        UIManager.SetObjectToGrey(_battlePassButton.gameObject, true, true);
    }

    /// <summary>
    /// Clears the greying set by Initialize, SetFirstTips and the tutorial helpers, including the
    /// background-change and hide-UI buttons.
    /// </summary>
    public void FinishFirstTips()
    {
        UIManager.SetObjectToGrey(_giftButton.gameObject, false, true);
        UIManager.SetObjectToGrey(_missionButton.gameObject, false, true);
        UIManager.SetObjectToGrey(_informationButton.gameObject, false, true);
        UIManager.SetObjectToGrey(_guildButton.gameObject, false, true);
        UIManager.SetObjectToGrey(_battlePassButton.gameObject, false, true);
        UIManager.SetObjectToGrey(_watchLiveButton.gameObject, false, true);

        UIManager.SetObjectToGrey(_bgchangeBtn.gameObject, false, true);
        UIManager.SetObjectToGrey(_hideBtn.gameObject, false, true);
    }

    /// <summary>
    /// 表示しているプレゼントの数を設定する
    /// </summary>
    public void SetUnreadGiftCount(int count)
    {
        if(_giftNumberRoot.gameObject == null) { return; }
        // Zero hides the badge; counts over 99 show 99+.
        _giftNumberRoot.gameObject.SetActive(count > 0);
        if(count > 99)
        {
            _giftNumber.text = (99.ToString() + "+");
            return;
        }
        _giftNumber.text = (count.ToString());
    }

    public void HideAndRepositionSubBanner(string click)
    {
        this._subBanner.HideAndRepositionBanner(click);
    }

    public IEnumerator ShowBackFlowBtn()
    {
        // Waits a frame at a time until server data exists, so calling it from Show before the
        // first receive is allowed.
        while(Data.MyPage.data == null)
        {
            yield return null;
        }
        // 回流玩家 && 新手教学完成 -> 显示按钮
        _backFlowButton.SetActive((Data.MyPage.data.IsBackFlowPlayer && !Parent.IsFirstGuid));
    }

    public void ShowBackFlowChat()
    {
        // Called every 3 seconds by the repeating invoke set up in Initialize; each call flips the
        // bubble.
        if(_backFlowChat != null)
        {
            _backFlowChat.SetActive(!_backFlowChat.activeSelf);
        }
    }

    #region 自定义
    /// <summary>
    /// Asset paths for the custom background, loaded as one group and released together in
    /// OnDestroy.
    /// </summary>
    private List<string> loadList = new List<string>();
    /// <summary>
    /// Becomes true when the custom background finishes loading, or at once when no custom main is
    /// set.
    /// </summary>
    public bool isBgLoadFinish = false;
    public bool isHideUI = false;
    /// <summary>
    /// True while the custom background replaces the home cards; the display button appears only
    /// then.
    /// </summary>
    public bool isCardHide = false;

    /// <summary>
    /// 显示的礼物的数量的最大值
    /// </summary>
    private const int GIFT_MAX_COUNT = 99;
    /// <summary>
    /// 任务的最大值
    /// </summary>
    public const int MISSION_MAX_COUNT = 99;

    private GameObject _ntBg;//NT背景

    private GameObject chara;//角色
    private GameObject effect;//特效

    private Transform _displayBtnParent;

    private Animator _animator;
    private Spine.Unity.SkeletonMecanim _skeletonMecanim;

    private void OnPushBgChangeButton()
    {
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.BGModify);
    }

    /// <summary>
    /// Moves the display button onto this object, then hides contents, footer and top bar; the
    /// button is shown only when the cards are hidden.
    /// </summary>
    private void OnPushHideUIButton()
    {
        this.isHideUI = true;
        this._displayBtn.transform.parent = base.gameObject.transform;
        this.ContentsRoot.SetActive(false);
        UIManager.GetInstance()._Footer.gameObject.SetActive(false);
        MyPageMenu.Instance.TopBar.gameObject.SetActive(false);

        //卡片是否显示
        if(this.isCardHide)
        {
            MonoUtils.SetActive(this._displayBtn, true);
        }
    }

    public void OnDisplayUIButton()
    {
        this.isHideUI = false;
        // Returns the display button to its parent remembered in Initialize, then restores
        // contents, footer and top bar and hides the button.
        this._displayBtn.transform.parent = this._displayBtnParent;
        this.ContentsRoot.SetActive(true);
        UIManager.GetInstance()._Footer.gameObject.SetActive(true);
        MyPageMenu.Instance.TopBar.gameObject.SetActive(true);
        MonoUtils.SetActive(this._displayBtn, false);
    }

    /// <summary>
    /// Against a 1170 by 720 base (1.625): a 4:3 screen uses manualHeight / 720, while a 1920 by
    /// 1080 screen (1.778) uses manualHeight * 1.778 / 1170, so a manualHeight of 720 gives about
    /// 1.09.
    /// </summary>
    public float GetScale()
    {
        float checkSize = 1170f;
        float checkHeight = 720f;
        float base_asppect = checkSize / checkHeight;
        float asppect = (float)Screen.width / (float)Screen.height;

        // 指定手机尺寸比指定值还要窄时
        if(asppect < base_asppect)
        {
            return UIManager.GetInstance().UIManagerRoot.manualHeight / checkHeight;
        }

        return UIManager.GetInstance().UIManagerRoot.manualHeight * asppect / checkSize;
    }

    private void OnDestroy()
    {
        // Releases the asset group only when something was loaded, drops the references to the
        // loaded objects, then asks Unity to unload unused assets.
        if(loadList.Count > 0)
        {
            Cute.Toolbox.ResourcesManager.RemoveAssetGroup(loadList);
            loadList.Clear();
            chara = null;
            effect = null;
            _animator = null;
            _skeletonMecanim = null;
            _ntBg = null;
            Resources.UnloadUnusedAssets();
        }
    }
    #endregion
}
