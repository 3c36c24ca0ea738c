/*
 * Shows the colosseum state on a my-page card: remaining time, round or stage titles and
 * free-entry icons, restyled every frame for special or normal mode. Update counts _updateTimer
 * down and rebuilds the texts only when it drops below zero. It then sets the timer to the seconds
 * left until the next whole minute of the estimated clock, so the text changes once a minute.
 * NowUpdate zeroes the timer to force a rebuild on the next frame; enabling, resuming the app and
 * changing the icon permission all call it. When the remaining time has run out, the panel
 * requests ColosseumEntryInfoTask, whose success callback schedules a rebuild half a second later.
 */
using UnityEngine;
using Cute;
using static Cute.Toolbox;
using Wizard;

class ColosseumCardPanel : MyPageCardPanel
{
    [SerializeField]
    GameObject _infoRoot;

    [SerializeField]
    UILabel _infoTitleLabel;

    [SerializeField]
    UILabel _infoNextRoundLabel;

    [SerializeField]
    UILabel _infoTimeLabel;

    [SerializeField]
    UILabel _nameLabel;

    [SerializeField]
    GameObject _freeEntryIcon;

    [SerializeField]
    UISprite _panelLineSprite;

    const int SECONDS_PER_MINUTE            = 60;       // 秒／分
    const float SECONDS_TASK_END_NEXT_INTERVAL = 0.5f;  // 通信完了後の再更新までの秒数

    float _updateTimer = 0.0f;

    bool _isFreeEntryIconDisplayPermission;             // 無料挑戦回数が表示権限を持っているか

    public override void CheckMaintenanceType()
    {
        base.CheckMaintenanceType();
        // Hides the whole info block when this card's maintenanceType is in the current
        // maintenance list, and shows it otherwise.
        var maintenance = Data.MaintenanceCodeList.Contains(maintenanceType);
        if (maintenance)
        {
            _infoRoot.SetActive(false);
        }
        else
        {
            _infoRoot.SetActive(true);
        }
    }

    public void SetIconDisplayPermission(bool isPermission)
    {
        _isFreeEntryIconDisplayPermission = isPermission;
        NowUpdate();
    }

    public override string GetResourcePath(bool isfetch)
    {
        // Special mode loads its own downloaded panel asset; otherwise the base path is used.
        if (Data.ArenaData.ColosseumData.IsSpecialMode)
        {
            return Toolbox.ResourcesManager.GetAssetTypePath("menu_arena_colosseum_special", Cute.ResourcesManager.AssetLoadPathType.UiDownLoad, isfetch);
        }
        else
        {
            return base.GetResourcePath(isfetch);
        }
    }

    /// <summary>
    /// Set from outside and read only here; it must be assigned before Update runs during a
    /// colosseum period, where it is toggled without a null check.
    /// </summary>
    public GameObject MyPageFreeEntryIcon
    {
        private get;
        set;
    }

    public void NowUpdate()
    {
        // Zero is enough, because the next Update subtracts deltaTime and finds the timer below
        // zero.
        _updateTimer = 0.0f;
    }

    void OnEnable()
    {
        NowUpdate();
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            NowUpdate();
        }
    }

    void Update()
    {
        var colosseumData = Data.ArenaData.ColosseumData;

        // Outside the colosseum period only the styling is applied, and the timer is left as it
        // is.
        if (!colosseumData.IsColosseumPeriod)
        {
            SetUILabelParam();
            return;
        }

        _updateTimer -= Time.deltaTime;
        if (_updateTimer < 0.0f)
        {
            var systemText = Data.SystemText;
            // Takes the stored server time and advances it by the real seconds elapsed since
            // RemainingSinceTime was taken; the result is what gets compared with
            // RemainingUnixTime below.
            var updateTime = (colosseumData.RemainingServerUnixTime + Time.realtimeSinceStartup) - colosseumData.RemainingSinceTime;
            // Example: an updateTime of 1000125 gives 125 % 60 = 5, so the timer becomes 55 and
            // the next rebuild lands on the minute.
            _updateTimer = SECONDS_PER_MINUTE - (float)(updateTime % SECONDS_PER_MINUTE);

            _nameLabel.text = colosseumData.Name;

            string remainingText;
            string DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_DAY;
            string DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_HOUR;
            string DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_MIN;

            // Round periods and the gaps between them use separate text ids for the day, hour and
            // minute forms.
            if (colosseumData.IsRoundPeriod)
            {
                DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_DAY = "Colosseum_0044";
                DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_HOUR = "Colosseum_0057";
                DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_MIN = "Colosseum_0058";
            }
            else
            {
                DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_DAY = "Colosseum_0059";
                DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_HOUR = "Colosseum_0060";
                DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_MIN = "Colosseum_0061";
            }

            if (updateTime > colosseumData.RemainingUnixTime)
            {
                remainingText = systemText.Get(DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_MIN, "0");

                // スタートアップから時間が経っていたら更新を行う
                bool isFinalStageAndNowRound = colosseumData.StageNo == ArenaColosseum.eStageNo.FinalStage ? colosseumData.IsRoundPeriod : false;
                // The period check above returned early, so this condition is false only in the
                // final stage during a round; everywhere else a refresh is requested. If fresh
                // data still shows the time as passed, each later expiry requests again.
                if (colosseumData.StageNo != ArenaColosseum.eStageNo.FinalStage || !isFinalStageAndNowRound && colosseumData.IsColosseumPeriod)
                {
                    var entryTask = new ColosseumEntryInfoTask();
                    UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(entryTask, ColosseumEntryInfoTaskSuccess));
                }
            }
            else
            {
                var remainingUnixTime = colosseumData.RemainingUnixTime - updateTime;
                // Minutes round up while hours and days truncate: 125 s shows 3 minutes, 3599 s
                // shows 60 minutes, 7199 s shows 1 hour and 90000 s shows 1 day.
                if (remainingUnixTime < 3600)
                {
                    remainingText = systemText.Get(DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_MIN, (((int)(remainingUnixTime / SECONDS_PER_MINUTE)) + 1).ToString());
                }
                else if (remainingUnixTime < 86400)
                {
                    remainingText = systemText.Get(DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_HOUR, ((int)(remainingUnixTime / 3600)).ToString());
                }
                else
                {
                    remainingText = systemText.Get(DESCRIPTION_COLOSSEUM_INFO_REMAINING_OUTPUT_DAY, ((int)(remainingUnixTime / 86400)).ToString());
                }
            }

            if (colosseumData.IsRoundPeriod)
            {
                string _title;
                if (colosseumData.StageNo == ArenaColosseum.eStageNo.FinalStage)
                    _title = systemText.Get("Colosseum_0062", systemText.Get("Colosseum_0008"));
                else
                    _title = systemText.Get("Colosseum_0062", systemText.Get("Colosseum_0007", ((int)colosseumData.StageNo).ToString()));
                _infoTitleLabel.text = _title;
                _infoNextRoundLabel.text = systemText.Get("Colosseum_0043");
                _infoTimeLabel.text = remainingText;
                // The card's own icon obeys the permission flag, but the my-page icon below
                // follows IsFreeEntry alone.
                if (_isFreeEntryIconDisplayPermission)  
                {   // 無料挑戦回数権限がある
                    _freeEntryIcon.SetActive(colosseumData.IsFreeEntry);
                }
                else
                {   // 無料挑戦回数権限がない
                    _freeEntryIcon.SetActive(false);
                }
                UIManager.GetInstance()._Footer.UpdateArenaBadgeIcon();
                MyPageFreeEntryIcon.SetActive(colosseumData.IsFreeEntry);           // マイページの無料挑戦アイコンの状態	
            }
            else
            {
                // Between rounds, the stage title moves to the next-round label, and the title
                // label shows a text chosen by whether this is Stage1.
                string _stageText;
                if (colosseumData.StageNo == ArenaColosseum.eStageNo.Stage1)
                    _stageText = systemText.Get("Colosseum_0041");
                else
                    _stageText = systemText.Get("Colosseum_0045");
                string _title;
                if (colosseumData.StageNo == ArenaColosseum.eStageNo.FinalStage)
                    _title = systemText.Get("Colosseum_0042", systemText.Get("Colosseum_0008"));
                else
                    _title = systemText.Get("Colosseum_0042", systemText.Get("Colosseum_0007", ((int)colosseumData.StageNo).ToString()));

                _infoTitleLabel.text = _stageText;
                _infoNextRoundLabel.text = _title;
                _infoTimeLabel.text = remainingText;
                _freeEntryIcon.SetActive(false);
                UIManager.GetInstance()._Footer.UpdateArenaBadgeIcon();
                MyPageFreeEntryIcon.SetActive(false);                               // マイページの無料挑戦アイコンの状態	
            }
        }

        SetUILabelParam();
    }

    // エントリー情報通信成功
    void ColosseumEntryInfoTaskSuccess(NetworkTask.ResultCode inResult)
    {
        // The panel rebuilds half a second after the fetch succeeds, instead of waiting for the
        // minute boundary set in Update.
        _updateTimer = SECONDS_TASK_END_NEXT_INTERVAL;
    }

    void SetUILabelParam()
    {
        var colosseumData = Data.ArenaData.ColosseumData;
        // Runs every frame from both paths of Update; only special mode gives the info title an
        // outline, and the normal branch removes it.
        if (colosseumData.IsSpecialMode)
        {
            _panelLineSprite.color = ColorCode.Get(eColorCodeId.CARD_PANEL_GP_SP_LINE_SPRITE_COLOR);
            TitleLabel.applyGradient = true;
            TitleLabel.gradientTop = ColorCode.Get(eColorCodeId.CARD_PANEL_GP_SP_TITLE_GRAD_TOP);
            TitleLabel.gradientBottom = ColorCode.Get(eColorCodeId.CARD_PANEL_GP_SP_TITLE_GRAD_BOTTOM);
            TitleLabel.effectStyle = UILabel.Effect.Outline8;
            TitleLabel.effectColor = ColorCode.Get(eColorCodeId.CARD_PANEL_GP_SP_TITLE_OUTLINE);

            _infoTitleLabel.effectStyle = UILabel.Effect.Outline8;
            _infoTitleLabel.effectColor = ColorCode.Get(eColorCodeId.CARD_PANEL_GP_SP_ROUND_INFO_OUTLINE);
        }
        else
        {
            _panelLineSprite.color = ColorCode.Get(eColorCodeId.CARD_PANEL_GP_LINE_SPRITE_COLOR);
            TitleLabel.applyGradient = true;
            TitleLabel.gradientTop = ColorCode.Get(eColorCodeId.CARD_PANEL_GP_TITLE_GRAD_TOP);
            TitleLabel.gradientBottom = ColorCode.Get(eColorCodeId.CARD_PANEL_GP_TITLE_GRAD_BOTTOM);
            TitleLabel.effectStyle = UILabel.Effect.Outline8;
            TitleLabel.effectColor = ColorCode.Get(eColorCodeId.CARD_PANEL_GP_TITLE_OUTLINE);

            _infoTitleLabel.effectStyle = UILabel.Effect.None;
        }
    }
}
