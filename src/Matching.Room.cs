/*
 * Drives room battles and room spectating on the shared Matching flow. For players, DoMatching
 * picks the do_matching task by deck format (HOF, Windfall, normal or two-pick) and stores the
 * server's battle state and matching result. OnFinishedDoMatching then either opens a gathering
 * error dialog, reports a battle that is already loading, running or finished, or starts init
 * battle, and SettingOwnerToMatchingState decides the owner. _isInitRoomBattle, set once matching
 * succeeds, decides whether leaving returns to the room or to My Page. Matching_RoomWatch skips
 * do_matching, loads the battle at once and starts it after loading ends.
 */
using Cute;
using Wizard;
using Wizard.RoomMatch;
using Wizard.ErrorDialog;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ルーム戦用マッチング
/// DoMatching→ConnectAPI→DoMatchingResultActionでルーム戦用の処理を行います
/// </summary>
public class Matching_Room : Matching
{
    /// <summary>
    /// Values are cast directly from the server's battle_state, so by declaration order 0 is WAIT,
    /// 1 is LOADING, 2 is BATTLE and 3 is RESULT.
    /// </summary>
    public enum GAME_STATE
    {
        WAIT,
        LOADING,
        BATTLE,
        RESULT
    };

    public const int RESULT_CODE_ROOM_NOT_FOUND = 1751;
    public const int RESULT_CODE_GATHERING_NOT_JOIN = 5304;
    public const int RESULT_CODE_GATHERING_EXPIRE = 5311;

    /// <summary>
    /// Set through SetBattleParameter; DoMatching and GetBattleFinishTask both dereference it, so
    /// it must be set before either is called.
    /// </summary>
    private BattleParameter _battleParameter;
    private bool _isConvention;
    private bool _isGathering;

    /// <summary> 部屋での対戦初期化が完了していることを示す </summary>
    private bool _isInitRoomBattle;

    /// <summary>
    /// Server battle_state from the last accepted do_matching reply; anything but WAIT keeps
    /// OnFinishedDoMatching from starting init battle.
    /// </summary>
    private GAME_STATE _gameState;

    /// <summary>シーン切り替えを止めるかどうか</summary>
    public bool IsStopChangeScene { get; set; }

    /// <summary>
    /// 対戦準備開始
    /// 先攻後攻決めに使うパラメータなど指定
    /// </summary>
    /// <param name="classId">使用クラスID</param>
    /// <param name="selDeck">使用デッキ</param>
    /// <param name="def">デッキ情報でデフォルト則を使用するか</param>
    public override void FirstSetting(int classId, int selDeck, bool def, bool isRecovery = false)
    {
        // Reset on every battle preparation; in this class only SettingOwnerToMatchingState sets
        // it back to true.
        _isInitRoomBattle = false;
        // This return text applies until matching succeeds, when SettingOwnerToMatchingState
        // restores the constructor's text.
        errorDialogReturnText = SystemText.Get("Battle_0202");
        base.FirstSetting(classId, selDeck, def, isRecovery);
    }
    
    public void SetBattleParameter(BattleParameter battleParameter)
    {
        _battleParameter = battleParameter;   
    }
    
    public Matching_Room(bool isConvention, bool isGathering)
    {
        _isConvention = isConvention;
        _isGathering = isGathering;

        errorDialogReturnText = SystemText.Get("Battle_0434");
        isDisplayCancelButton = false;
        IsStopChangeScene = false;
    }

    /// <summary>
    /// do_matching行う
    /// </summary>
    /// <param name="onFinished">成功時に処理するコールバック</param>
    /// <param name="init">マッチング成功後にinitbattleを行うか</param>
    /// <param name="log">ログ用パラメータ</param>
    public override void DoMatching(Action onFinished, int init, DO_MATCHING_LOG log)
    {
        // The init argument is not used: 0 goes to both the base call and the task, and init
        // battle is started later from OnFinishedDoMatching when the game state is WAIT.
        base.DoMatching(onFinished, 0, log);

        RoomBattleDoMatchingTask task;
        // HOF and Windfall are tested before the normal-versus-two-pick check; GetBattleFinishTask
        // uses the same order so the finish task matches the matching task.
        if (_battleParameter.DeckFormat == Format.Hof)
        {
            task = new RoomBattleDoMatchingTaskHOF();
        }
        else if (_battleParameter.DeckFormat == Format.Windfall)
        {
            task = new RoomBattleDoMatchingTaskWindFall();
        }
        else if (RoomConnectController.IsNormalMatchingAPI(_battleParameter))
        {
            task = new RoomBattleDoMatchingTask(_isConvention, _isGathering);
        }
        else
        {
            task = new RoomBattle2PickDoMatchingTask(_battleParameter.TwoPickFormat, _battleParameter.Rule);
        }

        task.SetParameter(selectDeckID, 0, (int)log);

        ConnectAPI(task, (error) =>
            {
                // A matching_state of 3009 leaves the stored state untouched, skips onFinished and
                // does not set IsMatchingFinish, so nothing proceeds from that reply.
                if (Wizard.Data.RoomBattleMatching.data.matching_state != 3009)
                {
                    _gameState = (GAME_STATE)Wizard.Data.RoomBattleMatching.data.battle_state;
                    // The server's matching_state is used directly as the DoMatchingResult that
                    // both later switches read.
                    _doMatchingResultKind = (DoMatchingResult)Wizard.Data.RoomBattleMatching.data.matching_state;

                    onFinished.Call();

                    RoomBase.IsMatchingFinish = true;
                }
            });
    }

    /// <summary>
    /// マッチング成功後に行う処理
    /// </summary>
    protected override void OnFinishedDoMatching()
    {
        // Without a real-time network agent no dialog is shown and init battle is not started.
        if (ToolboxGame.RealTimeNetworkAgent == null)
        {
            return;
        }

        // Gathering errors are checked first and end the method, so the game state is ignored for
        // them. Not joined returns to My Page, while battle end and a missing room id return to
        // the gathering screen.
        switch (_doMatchingResultKind)
        {
            // ギャザリング関連のエラー時はエラーダイアログを開く
            case DoMatchingResult.RC_BATTLE_MATCHING_NOT_JOINED_GATHERING:
                OpenErrorDialog((int)_doMatchingResultKind, UIManager.ViewScene.MyPage);
                return;
            case DoMatchingResult.RC_BATTLE_MATCHING_GATHERING_BATTLE_END:
                OpenErrorDialog((int)_doMatchingResultKind, UIManager.ViewScene.Gathering);
                return;
            case DoMatchingResult.RC_BATTLE_MATCHING_NOT_ROOM_ID:
                OpenErrorDialog((int)_doMatchingResultKind, UIManager.ViewScene.Gathering);
                return;
        }

        // Example: battle_state 2 casts to BATTLE and shows the in-battle dialog. WAIT, and any
        // value outside 1 to 3, falls to default and starts init battle.
        switch (_gameState)
        {
            case GAME_STATE.LOADING:
                ErrorDialogWithReturn(SystemText.Get("Battle_0401"), SystemText.Get("Battle_0411"), SystemText.Get("Common_0132"));
                break;
            case GAME_STATE.BATTLE:
                ErrorDialogWithReturn(SystemText.Get("Battle_0402"), SystemText.Get("Battle_0411"), SystemText.Get("Common_0132"));
                break;
            case GAME_STATE.RESULT:
                ErrorDialogWithReturn(SystemText.Get("Battle_0403"), SystemText.Get("Battle_0411"), SystemText.Get("Common_0132"));
                break;
            default:
                MatchingInitBattle();
                break;
        }
    }

    /// <summary>
    /// マッチング完了後に自身の索敵情報を設定
    /// </summary>
    protected override void SettingOwnerToMatchingState()
    {
        // Marks init as reached, which makes GotoHomeScene return to the room scene instead of My
        // Page.
        _isInitRoomBattle = true;
        errorDialogReturnText = SystemText.Get("Battle_0434");

        base.SettingOwnerToMatchingState();
        // Owner success makes this client the owner and plain success makes it a guest. The
        // in-battle phase keeps whatever the base call set, and any other result shows an error
        // dialog.
        switch (_doMatchingResultKind)
        {
            case DoMatchingResult.RC_BATTLE_MATCHING_SUCCEEDED_OWNER:
                isOwner = true;
                break;
            case DoMatchingResult.RC_BATTLE_MATCHING_SUCCEEDED:
                isOwner = false;
                break;
            case DoMatchingResult.RC_BATTLE_MATCHING_IN_BATTLE_PHASE:
                // なにもしない
                break;
            default:
                ErrorDialogWithReturn(SystemText.Get("Battle_0404"), SystemText.Get("Error_0002"), SystemText.Get("Common_0132"));
                break;
        }
    }

    /// <summary>
    /// InitBattle用のURIを取得
    /// </summary>
    protected override NetworkBattleDefine.NetworkBattleURI GetInitBattleUri()
    {
        return NetworkBattleDefine.NetworkBattleURI.InitRoomBattle;
    }

    /// <summary>
    /// おでかけページに帰る
    /// </summary>
    protected override void GotoHomeScene()
    {
        // Cleared even when IsStopChangeScene suppresses the scene change.
        RoomBase.IsMatchingFinish = false;
        // True only if matching reached SettingOwnerToMatchingState since the last FirstSetting;
        // otherwise the route goes to My Page without card motion.
        bool readInit = _isInitRoomBattle;

        if (!IsStopChangeScene)
        {
            UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
            param.OnChange = () =>
            {
                UIManager.GetInstance().CloseInSceneLoadingBattle();
            };
            if (readInit)
            {
                // During the OC fast competition the competition manager chooses the return scene.
                // Otherwise the room scene loads and the battle loading overlay closes on change.
                if (OCFastCompetitionManager.GetInstance() != null &&
                    OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
                {
                    OCFastCompetitionManager.GetInstance().returnToOCFastScene(param);
                }
                else
                {
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Room, param);
                }
            }
            else
            {
                // エラー時はカード演出しないこと
                param.IsCutCardMotion = true;
                // Both loading overlays are closed only once the My Page view change has finished.
                param.OnFinishChangeView = () =>
                {
                    UIManager.GetInstance().CloseInSceneLoadingMatching();
                    UIManager.GetInstance().CloseInSceneLoadingBattle();
                };
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        }
    }

    /// <summary>
    /// 前の画面に戻る
    /// </summary>
    protected override void GotoDeckSelectScene()
    {
        // Backing out uses the same room or My Page routing as going home.
        GotoHomeScene();
    }

    /// <summary>
    /// 戦闘終了時のTaskを取得
    /// </summary>
    /// <returns></returns>
    public override FinishTaskBase GetBattleFinishTask()
    {
        if (_battleParameter.DeckFormat == Format.Hof)
        {
            return new RoomBattleFinishTaskHOF();
        }
        else if (_battleParameter.DeckFormat == Format.Windfall)
        {
            return new RoomBattleFinishTaskWindFall();
        }
        else if (RoomConnectController.IsNormalMatchingAPI(_battleParameter))
        {
            return new RoomBattleFinishTask(_isConvention, _isGathering);
        }
        else
        {
            return new RoomBattle2PickFinishTask(_battleParameter.TwoPickFormat, _battleParameter.Rule);
        }
    }

    /// <summary>
    /// 一定時間ネットワーク途絶時に表示するダイアログ
    /// ルーム対戦時はこちらから、再開できない場合のエラー表示を行います。
    /// </summary>
    /// <param name="text"></param>
    /// <param name="title"></param>
    protected override void ErrorDialog(string text, string title)
    {
        DialogBase dialog = CreateDialogBase();

        dialog.SetSize(DialogBase.Size.M);
        dialog.SetTitleLabel(title);
        dialog.SetText(text, false);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        // The single OK button shows errorDialogReturnText: the constructor's text, or after
        // FirstSetting a different text until matching succeeds.
        dialog.SetButtonText(errorDialogReturnText);
        dialog.SetFadeButtonEnabled(false);

        dialog.SetPanelDepth(5400); // ローディング画面と重なるため

        dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_CANCEL_TRANS;

        // Pressing OK runs the base ReturnScene.
        EventDelegate event1 = new EventDelegate(ReturnScene);

        dialog.SetButtonDelegate(event1, null, null, null);
    }

    public override void TimeOutAction(string log)
    {
        // Order of checks: a gathering without title-on-timeout goes to the title screen, and so
        // does a title-on-timeout match that has not received a matching timeout. Every other case
        // logs the reason and offers a retry.
        if (!_goTitleOnTimeout && _isGathering)
        {
            ErrorDialogGoToTitle(SystemText.Get("Battle_0508"), SystemText.Get("Battle_0412"));
            return;
        }
        
        if (_goTitleOnTimeout && !_receivedMatchingTimeout)
        {
            ErrorDialogGoToTitle(SystemText.Get("Battle_0508"), SystemText.Get("Battle_0412"));
            return;
        }
        
        LocalLog.AccumulateLastTraceLog("TimeOutAction " + log);
        ErrorDialogWithRetry(SystemText.Get("Error_0006"),
            SystemText.Get("ErrorHeader_0006")
        );
    }

    /// <summary>
    /// バトルへ遷移
    /// </summary>
    public override void GotoBattle()
    {
        base.GotoBattle();

        // Both flags record that the room battle has started; the PlayerPrefs value keeps it
        // beyond this object.
        RoomConnectController.IsAlreadyStartBattle = true;
        PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.IS_IN_ROOM_BATTLE, true);
    }

    private void OnPushErrorDialogButton(UIManager.ViewScene scene)
    {
        // Decides both whether all views are cleared first and whether the battle is ended before
        // the scene change.
        bool readFirstMatching = GetMatchingDataReady();

        if (!readFirstMatching && isOffViewAllEnable)
        {
            UIManager.GetInstance().OffViewAll();
        }

        ToolboxGame.DestroyNetworkAgent();

        // With matching data ready and a battle controller present, the scene change waits until
        // BattleEndCoroutin calls back, run on the UIManager's coroutine host.
        if (readFirstMatching && GameMgr.GetIns().GetBattleCtrl() != null)
        {
            UIManager.GetInstance().StartCoroutine(BattleEndCoroutin(() =>
            {
                UIManager.GetInstance().ChangeViewScene(scene);
            }));
        }
        else
        {
            UIManager.GetInstance().ChangeViewScene(scene);
        }
    }

    private void OpenErrorDialog(int errorCode, UIManager.ViewScene scene)
    {
        DialogBase dialog = CreateDialogBase();
        Dialog.Setup(dialog, errorCode.ToString());
        dialog.SetPanelDepth(5400); //ローディング画面と重なるため

        dialog.onPushButton1 = () =>
        {
            OnPushErrorDialogButton(scene);
        };

        // Stopping the matching time checker keeps TimeOutAction from firing while the error
        // dialog waits for input.
        _matchingTimeCheker.Stop();
    }
}

/// <summary>
/// 観戦用マッチング
/// DoMatching→ConnectAPI→DoMatchingResultActionで観戦用の処理を行います
/// </summary>
public class Matching_RoomWatch : Matching
{
    public Matching_RoomWatch()
    {
        errorDialogReturnText = SystemText.Get("Battle_0434");
        isDisplayCancelButton = false;
    }

    /// <summary>
    /// 対戦準備開始
    /// </summary>
    /// <param name="classId"></param>
    /// <param name="selDeck"></param>
    /// <param name="def"></param>
    public override void FirstSetting(int classId, int selDeck, bool def, bool isRecovery = false)
    {
        // Recovery is always passed as false, the battle is flagged as spectated, and loading
        // starts at once without a do_matching call. The time checker is stopped so the matching
        // timeout does not run during load.
        base.FirstSetting(classId, selDeck, def, false);
        GameMgr.GetIns().IsWatchBattle = true;
        StartBattleLoad();

        _matchingTimeCheker.Stop();
    }

    /// <summary>
    /// バトルへ進む
    /// </summary>
    public override void GotoBattle()
    {
        //マルチバトルに進んだ時に対戦相手の情報がとれるようにする
        SettingOpponentClassDataAndLoadObject();
        (BattleManagerBase.GetIns() as NetworkBattleManagerBase).IsStopIntervalCheck = false;

        //バトル開始の演出用起動
        SafeStartBattleCoroutine(GotoBattleAfterLoad());

        DestroyCoroutineObject();
    }

    /// <summary>The loaded battle started a frame on (this matching's own coroutines end with it).</summary>
    private static IEnumerator StartBattleNextFrame()
    {
        yield return null;
        BattleManagerBase.GetIns().SBattleLoad.StartBattleScene();
    }

    /// <summary>
    /// 戦闘データをロード完了後
    /// </summary>
    IEnumerator GotoBattleAfterLoad()
    {
        // Polls once per frame until the battle manager, its loader and the loader's load-end flag
        // are all present and set; the short-circuit avoids reading SBattleLoad from a null
        // manager.
        while (BattleManagerBase.GetIns() == null
               || BattleManagerBase.GetIns().SBattleLoad == null
               || BattleManagerBase.GetIns().SBattleLoad.isLoadEnd == false)
        {
            yield return null;
        }

        if (ToolboxGame.RealTimeNetworkAgent)
        {
            ToolboxGame.RealTimeNetworkAgent.SetCurrentMatchingStatus(RealTimeNetworkAgent.MatchingStatus.Prepared);
        }

        // the battle starts a frame later, once its watcher follows the opening (PlayerControllerForWatching)
        BattleManagerBase.GetIns().SBattleLoad.StartCoroutine(StartBattleNextFrame());

        //TOPページ剥がして戦闘開始演出
        UIManager.GetInstance().OffViewAllOutside(UIManager.ViewScene.Battle);
        // During watch recovery the battle loading overlay is left open.
        if (!OCFastCompetitionManager.GetInstance().IsWatchRecovery)
        {
            ToolboxGame.UIManager.CloseInSceneLoadingBattle();
        }
    }
        
    protected override void GotoHomeScene()
    {
        // Spectators return to the competition scene during an OC fast competition, otherwise to
        // the room.
        if (OCFastCompetitionManager.GetInstance() != null &&
            OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
        {
            OCFastCompetitionManager.GetInstance().returnToOCFastScene(null);
        }
        else
        {
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Room);
        }
    }

    /// <summary>
    /// 戦闘終了時のTaskを取得
    /// </summary>
    /// <returns></returns>
    public override FinishTaskBase GetBattleFinishTask()
    {
        // Spectating has no finish task, so callers receive null.
        return null;
    }
    
    public override void SettingRealTimeNetworkEvent()
    {
        // Clears the agent's matching-URI and emit handlers and the connect checker's init-network
        // timeout handler instead of registering them. MatchingNetworkConnectChecker calls this
        // right after init network succeeds.
        ToolboxGame.RealTimeNetworkAgent.OnMatchingReceiveUri = null;

        ToolboxGame.RealTimeNetworkAgent.OnEmit = null;

        _matchingNetworkConnectCheker.OnTimeoutInitNetwork = null;
    }
}
