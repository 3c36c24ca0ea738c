/*
 * Runs the matchmaking waiting screen. onOpen picks a Matching strategy from the current battle
 * type, fills in the class level, rank or promotion widgets and the mode title, and starts an
 * asynchronous load of the character, class icon and background textures. Only after that group
 * has loaded and the scene reports ready does StartMatching hand the chosen class and deck to the
 * strategy. onMove then polls the strategy every frame: it toggles the cancel button and match
 * label and creates the battle loading view once data is ready, and it also keeps the maintenance
 * notice current. onClose releases the same asset group that onOpen queued.
 */
using UnityEngine;
using System.Collections.Generic;
using Wizard;
using Cute;

public class RankMatchUI : UIBase
{
    [SerializeField]
    UIButton CancelButton;
    [SerializeField]
    UILabel MatchLabel;

    [SerializeField]
    UITexture CharacterTex;
    [SerializeField]
    Wizard.ClassInfoParts _classInfoParts;
    [SerializeField]
    UITexture RankIconTex;
    [SerializeField]
    UILabel LevelLabel;
    [SerializeField]
    UILabel NextExpLabel;
    [SerializeField]
    Wizard.UIGauge ExpGage;

    [SerializeField]
    UILabel TitleLabel;

    [SerializeField]
    UITable _titleUiTable;
    [SerializeField]
    UISprite _formatIcon;
    [SerializeField]
    UISprite _formatIconAtEnd;
    [SerializeField]
    UILabel _titleWithRankIcon;
    [SerializeField]
    GameObject _titleRootWithoutRankIcon;
    [SerializeField]
    GameObject _titleRootWithRankIcon;
    [SerializeField]
    UILabel _titleFormat;

    [SerializeField]
    RankMatchUI_RankGage rankGageObj;
    [SerializeField]
    RankMatchUI_RankUp rankUpObj;
    [SerializeField]
    UILabel rankUpInfo;
    [SerializeField]
    UILabel _formatLabel;
    [SerializeField]
    UILabel _formatLabelForRankUp;
    [SerializeField]
    UITexture _arcaneBG;
    [SerializeField]
    GameObject _backGroundWithRank;
    [SerializeField]
    GameObject _backGroundNotNeedRank;

    [SerializeField]
    UILabel _maintenanceNotice;

    [SerializeField]
    UILabel[] Labels;

    /// <summary>
    /// Created on the first frame that battle data is ready. After that it is non-null, so onMove
    /// does not create the battle loading view again.
    /// </summary>
    LoadingInScene m_loading = null;

    /// <summary>
    /// Asset paths requested in onOpen. onClose passes this same list to RemoveAssetGroup, so every
    /// path added here is released when the screen closes. Paths are appended on each onOpen and
    /// the list is never cleared.
    /// </summary>
    List<string> m_LoadList = new List<string>();

    /// <summary>
    /// Last maintenance time rendered into the notice. onMove rebuilds the formatted string only
    /// when the server value differs from this.
    /// </summary>
    long oldTime = 0;

    /// <summary>
    /// Matching strategy for the current battle type. onOpen assigns nothing for the types whose
    /// cases are empty, so code that touches it either checks for null or, in the cancel handler,
    /// depends on the button being hidden.
    /// </summary>
    Matching _matchingInstance = null;

    public override void onFirstStart()
    {
        base.onFirstStart();

        var systemText = Wizard.Data.SystemText;
        var idList = new string[]
        {
            "Common_0005",
            "Battle_0205"
        };

        // Labels are paired with ids by index, and the Min bound stops at the shorter array. For
        // example, three labels and two ids leave the third label with its scene text.
        for (int i = 0; i < Mathf.Min(Labels.Length, idList.Length); i++)
        {
            Labels[i].text = systemText.Get(idList[i]);
        }

        // The three format labels all get the same name, looked up for each label from the default
        // behaviour of the current format.
        foreach (var label in new[] {
            _titleFormat,
            _formatLabel,
            _formatLabelForRankUp,
        })
        {
            label.text = FormatBehaviorManager.GetDefaultBehaviour(Data.CurrentFormat).Name;
        }
        _formatIcon.spriteName = FormatBehaviorManager.GetDefaultBehaviour(Data.CurrentFormat).SmallIconSpriteName;

        UIManager.GetInstance().ShowFooterMenu(false);
    }

    public override void onMove()
    {
        base.onMove();

        // The notice object is only toggled when its state must change. Its text is rebuilt only
        // when MaintenanceTime differs from oldTime, so the same timestamp on consecutive frames
        // reuses the existing string.
        if (Data.MyPage.DisplayMaintenanceNotice)
        {
            if(!_maintenanceNotice.gameObject.activeSelf) _maintenanceNotice.gameObject.SetActive(true);

            if (oldTime != Data.MyPage.MaintenanceTime)
            {
                // Converts the Unix time and formats it as year-month-day hour:minute:second with
                // a trailing space. The result is the single argument to the notice template.
                var dt = Cute.TimeUtil.FromUnixTime(Data.MyPage.MaintenanceTime);
                var formatDt = dt.ToString("yyyy-MM-dd HH:mm:ss ");

                _maintenanceNotice.text = Wizard.Data.SystemText.Get("Nt_Maintain_101",new string[]{formatDt});
                oldTime = Data.MyPage.MaintenanceTime;
            }
        }
        else
        {
            if (_maintenanceNotice.gameObject.activeSelf) _maintenanceNotice.gameObject.SetActive(false);
        }
        
        
        if (_matchingInstance != null)
        {
            // Polled every frame so the strategy can make progress. Its ready flag then drives the
            // UI below.
            _matchingInstance.UpdateOffLineMatching();

            var readyBattleStart = _matchingInstance.GetMatchingDataReady();

            // When the strategy allows cancelling, the button shows only until battle data is
            // ready, so a found match cannot be cancelled from here. On every ready frame the
            // opponent's chara id is passed to the loading view.
            if (_matchingInstance.isDisplayCancelButton)
            {
                CancelButton.gameObject.SetActive(readyBattleStart == false);

                if (readyBattleStart == true)
                {
                    UIManager.GetInstance().LoadingViewManager.setMatcingCharaIdNt(Data.DoMatchingDetail.data.charaId);
                }
            }

            MatchLabel.gameObject.SetActive(readyBattleStart);

            // The m_loading check makes sure only one battle loading view is created across the
            // later ready frames.
            if(readyBattleStart == true && !m_loading){
                m_loading = UIManager.GetInstance().createInSceneLoadingBattle();
            }
        }
    }

    protected override void onOpen()
    {
        DataMgr Mgr = GameMgr.GetIns().GetDataMgr();
        if (Mgr.IsFormatEnableBattleType())
        {
            // RankInfoList is indexed by the current rank minus one, so rank 1 reads element 0.
            // The text shows that rank's match count and the wins it needs.
            RankInfo rankInfo = Data.Load.data.RankInfoList[PlayerStaticData.UserRankCurrentFormat() -1];
            rankUpInfo.text = Data.SystemText.Get("Battle_0415", rankInfo.match_count.ToString(), rankInfo.necessary_win.ToString());
        }

        // Resets to the searching state. The statement after the cancel setup and later onMove
        // calls then adjust both objects.
        CancelButton.gameObject.SetActive(true);
        MatchLabel.gameObject.SetActive(false);
		
        // These values are captured now and closed over by the load callback. StartMatching
        // therefore uses the class and deck from open time, even though it runs after the
        // asynchronous load.
        int nowClassId = Mgr.GetPlayerClassId();
        int seldeckId = Mgr.GetSelectDeckId();
        bool defDeck = Mgr.GetSelectDefDeck();

        // Picks the matching strategy. The cases for room, story, practice, room two-pick and
        // backdraft assign nothing.
        switch (Mgr.m_BattleType)
        {
            case DataMgr.BattleType.FreeBattle:
                _matchingInstance = new Matching_Free();
                break;
            case DataMgr.BattleType.RankBattle:
                _matchingInstance = new Matching_RankMatch();
                break;
            case DataMgr.BattleType.ColosseumNormal:
            case DataMgr.BattleType.ColosseumTwoPick:
            case DataMgr.BattleType.ColosseumHof:
            case DataMgr.BattleType.ColosseumWindFall:
                _matchingInstance = new Matching_Colosseum();
                break;
            case DataMgr.BattleType.TwoPick:
                _matchingInstance = new Matching_TwoPick();
                break;
            case DataMgr.BattleType.Sealed:
                _matchingInstance = new Wizard.Matching_Sealed();
                break;
            case DataMgr.BattleType.RoomBattle:
                break;
            case DataMgr.BattleType.Story:
                break;
            case DataMgr.BattleType.Practice:
                break;
            case DataMgr.BattleType.RoomTwoPick:
                break;
            case DataMgr.BattleType.TwoPickBackdraft:
                break;
        }

        base.onOpen();

        //キャラアイコン
        _classInfoParts.InitByCharaPrm(Mgr.GetPlayerCharaData(), -1, Mgr.GetPlayerClassId());

        //ファイル読み込み
        var resMgr = Toolbox.ResourcesManager;
        var SkinId = Mgr.GetPlayerSkinId();

        // The ids are padded to two digits, so skin 7 becomes "07". Here the paths pass false as
        // the third argument for the group load; the callback rebuilds each path with the
        // two-argument overload when it fetches the loaded object.
        m_LoadList.Add(resMgr.GetAssetTypePath(SkinId.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, false));
        m_LoadList.Add(resMgr.GetAssetTypePath(Mgr.GetPlayerClassId().ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaIconLevel, false));
        m_LoadList.Add(resMgr.GetAssetTypePath("arcane_01", ResourcesManager.AssetLoadPathType.Background, false));

        // Matching starts only at the end of this chain: the group load completes, the textures
        // are assigned, and then the OnReadyViewScene callback calls StartMatching.
        StartCoroutine(resMgr.LoadAssetGroupAsync(m_LoadList, () =>
        {
            CharacterTex.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(SkinId.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase)) as Texture2D;
            RankIconTex.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(Mgr.GetPlayerClassId().ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaIconLevel)) as Texture2D;
            _arcaneBG.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath("arcane_01", ResourcesManager.AssetLoadPathType.Background)) as Texture2D;
            // Deactivating and then reactivating the object runs its disable and enable handlers
            // with the new texture already in place.
            CharacterTex.gameObject.SetActive(false);
            CharacterTex.gameObject.SetActive(true);

            UIManager.GetInstance().OnReadyViewScene(true,
                () =>
                {
                    StartMatching(nowClassId, seldeckId, defDeck);
                }
                );
        }, true));


        //キャンセルボタンセッティング
        CancelButton.onClick.Clear();
        // Uses _matchingInstance without a null check. The button is only made visible by the
        // statement below or by onMove, and both of those require a non-null instance.
        CancelButton.onClick.Add(new EventDelegate(() =>
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
            _matchingInstance.QuitMatching();
        }));

        // For battle types with no matching mode there is nothing to cancel, so the button hides.
        CancelButton.gameObject.SetActive(_matchingInstance != null && _matchingInstance.isDisplayCancelButton);

        //経験値情報を表示
        var cexp = CharacterExps.GetClassCharacterExps(nowClassId);
        NextExpLabel.text = cexp.ExpRequiredInLvUp.ToString();
        LevelLabel.text = cexp.ClassLv.ToString();
        ExpGage.Value = cexp.ExpRatioInCurrentLv;

        // Both rank widgets and the end format icon start hidden. Only the RankBattle, TwoPick and
        // Sealed cases below turn one of them back on.
        rankGageObj.gameObject.SetActive(false);
        rankUpObj.gameObject.SetActive(false);
        _formatIconAtEnd.gameObject.SetActive(false);

        if (Mgr.m_BattleType == DataMgr.BattleType.RankBattle)
        {
            _backGroundWithRank.SetActive(true);
            _backGroundNotNeedRank.SetActive(false);
        }
        else
        {
            _backGroundWithRank.SetActive(false);
            _backGroundNotNeedRank.SetActive(true);
        }

        var systemText = Data.SystemText;
        var isFormatDisplayed = true;
        // For FreeBattle and RankBattle, the title depends on whether the format is STANDARD.
        // isFormatDisplayed stays true for free, rank, colosseum normal and any type without a
        // case here, which selects the title layout with the rank icon.
        switch (Mgr.m_BattleType)
        {
            case DataMgr.BattleType.FreeBattle:
                TitleLabel.text = systemText.Get(Data.CurrentFormat == FormatType.STANDARD ? "BattleLog_0128" : "BattleLog_0129");
                _titleWithRankIcon.text = systemText.Get("MyPage_0010");
                break;
            case DataMgr.BattleType.RankBattle:
                TitleLabel.text = systemText.Get(Data.CurrentFormat == FormatType.STANDARD ? "BattleLog_0130" : "BattleLog_0131");
                _titleWithRankIcon.text = systemText.Get("MyPage_0011");
                // During a promotion series the match chart replaces the point gauge. Only one of
                // the two is ever shown.
                if (PlayerStaticData.UserPromotionFlag)
                {
                    rankUpObj.gameObject.SetActive(true);
                    rankUpObj.UpdateStatusWithLoad();
                }
                else
                {
                    rankGageObj.gameObject.SetActive(true);
                    rankGageObj.UpdateStatusWithLoad();
                }
                break;
            case DataMgr.BattleType.ColosseumNormal:
                _titleWithRankIcon.text = systemText.Get("Colosseum_0001");
                break;
            case DataMgr.BattleType.ColosseumHof:
                TitleLabel.text = systemText.Get("Colosseum_0001");
                isFormatDisplayed = false;
                break;
            case DataMgr.BattleType.ColosseumWindFall:
                TitleLabel.text = systemText.Get("Colosseum_0118");
                isFormatDisplayed = false;
                break;
            case DataMgr.BattleType.ColosseumTwoPick:
                if( Mgr.TwoPickFormat == TwoPickFormat.Chaos )
                    TitleLabel.text = systemText.Get("Colosseum_0001") + " " + systemText.Get("Chaos_FormatName");
                else
                    TitleLabel.text = systemText.Get("Colosseum_0001") + " " + systemText.Get("Colosseum_0105");
                isFormatDisplayed = false;
                break;
            case DataMgr.BattleType.TwoPick:
                TitleLabel.text = systemText.Get("Battle_0004");
                _formatIconAtEnd.spriteName = "icon_2pick";
                _formatIconAtEnd.gameObject.SetActive(true);
                isFormatDisplayed = false;
                break;
            case DataMgr.BattleType.Sealed:
                TitleLabel.text = systemText.Get("BattleName_Sealed");
                _formatIconAtEnd.spriteName = "icon_sealed_s";
                _formatIconAtEnd.gameObject.SetActive(true);
                isFormatDisplayed = false;
                break;
        }

        // Exactly one title root is active. The table is then repositioned so the layout takes the
        // newly visible children into account.
        _titleRootWithoutRankIcon.gameObject.SetActive(!isFormatDisplayed);
        _titleRootWithRankIcon.gameObject.SetActive(isFormatDisplayed);
        _titleUiTable.Reposition();
    }

    protected override void onClose()
    {
        // Releases the group queued in onOpen, using the same path strings that were added to
        // m_LoadList.
        Toolbox.ResourcesManager.RemoveAssetGroup(m_LoadList);
    }

    void StartMatching(int nowClassId, int seldeckId, bool defDeck)
    {
        // Creates the matching loading view and then closes the in-scene loading. The strategy
        // receives the class and deck only if one was chosen for this battle type.
        UIManager.GetInstance().createInSceneLoadingMatching();
        UIManager.GetInstance().closeInSceneLoading(true);
        if (_matchingInstance != null)
            _matchingInstance.FirstSetting(nowClassId, seldeckId, defDeck);
    }
}
