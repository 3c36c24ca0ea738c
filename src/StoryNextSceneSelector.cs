/*
 * Sets up the result screen after a story battle: either the normal buttons (mission list,
 * continue or home, retry) or, after repeated losses in a chapter that isn't cleared, an offer of
 * a prebuilt rental deck. Setup must run before Show. Setup records the outcome and decides which
 * path applies, and wires the buttons only on the normal path. Show then either starts the rental
 * coroutine or plays the menu slide-in. On the rental path a confirm dialog opens a deck list with
 * a build deck placed first. Declining resets the story's stored lose count and falls back to the
 * normal buttons. A static flag shared across instances suppresses the offer once a prebuilt deck
 * has been used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using Wizard;

public class StoryNextSceneSelector : INextSceneSelector
{
    private BattleResultUIController m_battleResultNewControl;
    /// <summary>
    /// Losses needed before the rental offer; for example, a stored count of 1 plus the current
    /// loss gives 2, which reaches this value.
    /// </summary>
    private const int BUILD_DECK_RENTAL_LOSE_COUNT = 2;
    /// <summary>
    /// Pause in seconds after a pending reward dialog closes, before the rental confirm dialog
    /// opens.
    /// </summary>
    private const float INTERVAL_OPEN_DIALOG = 0.1f;
    
    /// <summary>
    /// Set by Setup when the rental offer replaces the normal buttons; Show reads it to pick its
    /// path.
    /// </summary>
    private bool _isEnableBuildDeckRental;
    private bool _isWin;
    /// <summary>
    /// Read once from preferences at construction; Setup adds the current loss to it without
    /// writing it back.
    /// </summary>
    private int _loseCount;
    /// <summary>
    /// Set once a deck is confirmed, so closing the build-deck list no longer reopens the confirm
    /// dialog.
    /// </summary>
    private bool _isDeckDecide;
    private StoryInfoData _storyInfoData;
    /// <summary>
    /// Static, so it outlives this instance; once true it blocks the rental offer until
    /// ResetHistoryOfUsingPreBuildDeck clears it.
    /// </summary>
    private static bool _isHistoryOfUsingPreBuildDeck;

    public StoryNextSceneSelector(BattleResultUIController battleResultControl)
    {
        m_battleResultNewControl = battleResultControl;
        _loseCount = GetDeckRentalLoseCount();
        // Supplies the clear status, story id and available deck classes used by the rental check
        // and the deck list requests.
        _storyInfoData = AreaSelectUtility.GetStoryDetailData(AreaSelectUI._selectCharaId, AreaSelectUI._selectChapter);
    }
    
    /// <summary>
    /// The key appends the currently selected story id, so each story keeps its own lose count; it
    /// is rebuilt on every access.
    /// </summary>
    private static KeyValuePair<string, int> DeckRentalPlayerPrefsKey
    {
        get
        {
            return new KeyValuePair<string, int>(PlayerPrefsWrapper.STORY_BATTLE_LOSE_COUNT + AreaSelectUI._selectStoryId.ToString(), 0);
        }
    }

    public static int GetDeckRentalLoseCount()
    {
        return PlayerPrefsWrapper.GetValue(DeckRentalPlayerPrefsKey);
    }

    public static void SetDeckRentalLoseCount(int loseCount)
    {
        PlayerPrefsWrapper.SetValue(DeckRentalPlayerPrefsKey, loseCount);
    }

    public static void ResetHistoryOfUsingPreBuildDeck()
    {
        _isHistoryOfUsingPreBuildDeck = false;
    }

    public void Setup(bool isWin, GameObject gameObject)
    {
        _isWin = isWin;
        // Passes the deck flag for the battle just played to DataMgr before a loss clears it
        // below.
        GameMgr.GetIns().GetDataMgr().SetIsPreBuildDeck(Data.StoryInfo.IsPreBuildDeck);
        // Accumulates: once any battle used a prebuilt deck, this stays true.
        _isHistoryOfUsingPreBuildDeck = _isHistoryOfUsingPreBuildDeck || Data.StoryInfo.IsPreBuildDeck;
        
        if (!isWin)
        {
            // A loss drops the prebuilt deck flag so the next attempt doesn't carry it over.
            Data.StoryInfo.IsPreBuildDeck = false;
        }

        // Stays 0 on a win or when rental doesn't apply, so the threshold check below fails.
        int temporaryDeckRentalLoseCount = 0;

        // IsEnableBuildDeckRentalStory also hides the deck edit button whenever it returns true,
        // and it is called twice in this method.
        if (IsEnableBuildDeckRentalStory() && !isWin)
        {
            temporaryDeckRentalLoseCount = _loseCount + 1;
        }

        // On this path the buttons aren't wired here; DeckRentalFinish wires them if the player
        // declines the rental.
        if (IsEnableBuildDeckRentalStory() && temporaryDeckRentalLoseCount >= BUILD_DECK_RENTAL_LOSE_COUNT && !_isHistoryOfUsingPreBuildDeck)
        {
            _isEnableBuildDeckRental = true;
        }
        else
        {
            ShowResult(isWin);
        }
    }

    /// <summary>
    /// Clears each handler before adding one, so calling this again doesn't stack delegates.
    /// </summary>
    private void ShowResult(bool isWin)
    {
        m_battleResultNewControl.MissionBtnObj.labels[0].text = Data.SystemText.Get("Battle_0200");
        m_battleResultNewControl.MissionBtnObj.buttons[0].onClick.Clear();
        // Shows a loading overlay, sends the mission info request and builds the mission list in
        // the callback without checking the result code.
        m_battleResultNewControl.MissionBtnObj.buttons[0].onClick.Add(new EventDelegate(() => {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
            MissionInfoTask missionInfoTask = GameMgr.GetIns().GetMissionInfoTask();
            missionInfoTask.SetParameter();
            m_battleResultNewControl.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(missionInfoTask, delegate (NetworkTask.ResultCode error)
            {
                m_battleResultNewControl.CreateMissionList();
            }, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode, true, false, true, true));
        }));

        m_battleResultNewControl.HomeBtnObj.buttons[0].onClick.Clear();
        m_battleResultNewControl.RetryBtnObj.buttons[0].onClick.Clear();

        // After a win the home button is hidden and the retry button ends the battle into the
        // scenario view.
        if (isWin)
        {
            m_battleResultNewControl.HomeBtnObj.gameObject.SetActive(false);
            m_battleResultNewControl.RetryBtnObj.labels[0].text = Data.SystemText.Get("Story_0004");
            m_battleResultNewControl.RetryBtnObj.buttons[0].onClick.Add(new EventDelegate(() => {
                AreaSelectUI.CheckAndReturnCharaID();
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
                if (isWin) GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.Scenario);
                // Clears the selected emotion types before leaving the result screen.
                AreaSelectUI._selectStoryEmotionType = 0;
                AreaSelectUI._selectStoryEnemyEmotionType = 0;
            }));
        }
        else
        {
            m_battleResultNewControl.HomeBtnObj.labels[0].text = Data.SystemText.Get("Story_0002");
            m_battleResultNewControl.HomeBtnObj.buttons[0].onClick.Add(new EventDelegate(() => {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
                GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.AreaSelect);
                AreaSelectUI._selectStoryEmotionType = 0;
                AreaSelectUI._selectStoryEnemyEmotionType = 0;
            }));
            m_battleResultNewControl.RetryBtnObj.labels[0].text = Data.SystemText.Get("Battle_0204");
            m_battleResultNewControl.RetryBtnObj.buttons[0].onClick.Add(new EventDelegate(() => {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                // In the class tutorial, retry restarts the chapter's starting stories with the
                // stored deck id; otherwise the player picks a deck again.
                if (AreaSelectUI.IsClassTutorial)
                {
                    var storyStartTask = new StoryStartTask(Data.StorySection.IsLimitedStory);
                    storyStartTask.SetParameter(AreaSelectUtility.GetChapterStartStoryIds(
                        AreaSelectUI.SelectStoryClassId, AreaSelectUI._selectChapter, AreaSelectUI.SelectSubChapter), AreaSelectUI._selectStoryDeckId);
                    TaskManager.GetInstance().StartStoryBattle(storyStartTask, true);
                }
                else
                {
                    CreateDeckSelectForStory();
                }
            }));
        }
    }

    /// <summary>
    /// Accepting opens the deck list with a build deck first; cancelling or closing the dialog both
    /// lead to DeckRentalFinish.
    /// </summary>
    private void ShowDeckRentalConfirmDialog()
    {
        SystemText systemText = Data.SystemText;
        var dialog = UIManager.GetInstance().CreateConfirmationDialog(systemText.Get("Story_0054"), string.Empty, null, string.Empty);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        dialog.SetTitleLabel(systemText.Get("Story_0053"));
        dialog.SetButtonText(systemText.Get("Story_0055"), systemText.Get("Common_0005"));
        dialog.onPushButton1 = new System.Action(() => CreateDeckSelectForStoryWithPrimaryBuildDeck());
        dialog.onPushButton2 = new System.Action(() => DeckRentalFinish());
        dialog.onCloseWithoutSelect = new System.Action(() => DeckRentalFinish());
    }
    
    /// <summary>
    /// Does nothing while a prebuilt deck is chosen; otherwise it resets the stored lose count and
    /// runs the button wiring and animation that Show skipped.
    /// </summary>
    private void DeckRentalFinish()
    {
        if (!Data.StoryInfo.IsPreBuildDeck)
        {
            SetDeckRentalLoseCount(0);
            ShowResult(_isWin);
            ResultMenuAppearAnimation();
        }
    }

    /// <summary>
    /// Requests this story's deck list and opens the selection dialog in the callback; the result
    /// code isn't inspected.
    /// </summary>
    public void CreateDeckSelectForStory()
    {
        var requestTask = new StoryDeckListTask
            (_storyInfoData.DictDeckSkinIdOverride, Data.StorySection.IsLimitedStory);
        requestTask.SetParameter(_storyInfoData.story_id, _storyInfoData.AvailableDeckClassList);
        UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(requestTask,
            delegate (NetworkTask.ResultCode result)
            {
                DisplayDeckSelectForStory(requestTask, requestTask.DisplayDeckListParamData);
            }));
    }
    
    /// <summary>
    /// Works like CreateDeckSelectForStory, but puts the first build-attribute deck first (null if
    /// there is none). It hooks OnBuildDeckSelectUIFinish to close-without-select and then clears
    /// IsPreBuildDeck, so only a confirmed selection sets it again.
    /// </summary>
    private void CreateDeckSelectForStoryWithPrimaryBuildDeck()
    {
        var requestTask = new StoryDeckListTask
            (_storyInfoData.DictDeckSkinIdOverride, Data.StorySection.IsLimitedStory);
        requestTask.SetParameter(_storyInfoData.story_id, _storyInfoData.AvailableDeckClassList);
        UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(requestTask,
            delegate (NetworkTask.ResultCode result)
            {
                var paramData = requestTask.DisplayDeckListParamData;
                paramData.PrimaryFirstDisplayDeck = requestTask.DisplayDeckListParamData.
                    GetDeckListByAttribute(DeckAttributeType.BuildDeck).
                    FirstOrDefault();
                DisplayDeckSelectForStory(requestTask, paramData, OnBuildDeckSelectUIFinish);
                Data.StoryInfo.IsPreBuildDeck = false;
            }));
    }

    /// <summary>
    /// Marks the battle type as Story, then opens the dialog in the deck format last stored in
    /// preferences.
    /// </summary>
    public void DisplayDeckSelectForStory(StoryDeckListTask task, DisplayDeckListParamData displayDeckListParamData, System.Action onCloseWithoutSelect = null)
    {
        GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.Story;

        DeckListDialogWithChangeFormatCategoryUI.DeckListDialogArgParameters parameterData = new DeckListDialogWithChangeFormatCategoryUI.DeckListDialogArgParameters(displayDeckListParamData, Data.SystemText.Get("Story_0018"),
            false, (DialogBase dialog, DeckData deck) =>
            {
                // An unusable custom deck is swapped for the task's original custom deck with the
                // same format and id; other unusable decks pass through unchanged.
                if (deck.IsUsable(false))
                {
                    OnSelectDeck(dialog, deck);
                }
                else
                {
                    if (deck.IsDeckAttributeMatch(DeckAttributeType.CustomDeck))
                    {
                        deck = task.GetOriginalCustomDeckData(deck.Format, deck.GetDeckID());
                    }
                    OnSelectDeck(dialog, deck);
                }
            }, true, true, true, _storyInfoData.AvailableDeckClassList, null, false, true, DeckListUtility.DeckListHeader, null, true, true, onCloseWithoutSelect);
        DeckListDialogWithChangeFormatCategoryUI.Create(
            (Format)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_SELECT_DECK_FORMAT),
            parameterData);
    }

    private void OnSelectDeck(DialogBase dialogDeckList, DeckData deck)
    {
        // Runs on confirmation. It records whether the chosen deck is a build deck, which
        // DeckRentalFinish then checks.
        System.Action<DeckData, bool> action = new System.Action<DeckData, bool>((DeckData deckData, bool isBattle) =>
        {
            _isDeckDecide = true;
            Data.StoryInfo.IsPreBuildDeck = deckData.IsDeckAttributeMatch(DeckAttributeType.BuildDeck);
        });

        deckSelectEnd.OnSelectDeckWithConfirmAction(dialogDeckList, deck, action, null, null, null);
    }
    
    /// <summary>
    /// Rental applies only outside the class tutorial and while the chapter isn't cleared.
    /// </summary>
    private bool IsEnableBuildDeckRentalStory()
    {
        if (AreaSelectUI.IsClassTutorial)
        {
            return false;
        }
        
        if (_storyInfoData.ClearStatus == AreaSelectUI.ChapterClearStatus.Cleared)
        {
            return false;
        }
        
        m_battleResultNewControl.SetDeckEditShowStatus(BattleResultUIController.CardEditType.Hide, true, false, false);
        return true;
    }

    /// <summary>
    /// Closing the build-deck list without confirming returns to the confirm dialog, repeating
    /// until a deck is chosen or the rental is declined.
    /// </summary>
    private void OnBuildDeckSelectUIFinish()
    {
        if (!_isDeckDecide)
        {
            ShowDeckRentalConfirmDialog();
        }
    }

    /// <summary>
    /// Waits 0.5 seconds and then for any pending reward dialog; if it had to wait, it adds
    /// INTERVAL_OPEN_DIALOG so the two dialogs don't open back to back.
    /// </summary>
    private IEnumerator ShowRentalDeckCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        bool isWaitRewardDialog = m_battleResultNewControl.IsRewardWait;
        while (m_battleResultNewControl.IsRewardWait)
        {
            yield return null;
        }
        if (isWaitRewardDialog)
        {
            yield return new WaitForSeconds(INTERVAL_OPEN_DIALOG);
        }
        ShowDeckRentalConfirmDialog();
    }

    /// <summary>
    /// Relies on _isEnableBuildDeckRental, so Setup must have run first.
    /// </summary>
    public void Show()
    {
        if (_isEnableBuildDeckRental)
        {
            m_battleResultNewControl.StartCoroutine(ShowRentalDeckCoroutine());
        }
        else
        {
            ResultMenuAppearAnimation();
        }
    }

    /// <summary>
    /// Slides the button grid to its stored default local position over 0.5 seconds, then hands
    /// control back to the controller.
    /// </summary>
    private void ResultMenuAppearAnimation()
    {
        //メニューボタンのアニメーション
        iTween.MoveTo(
            m_battleResultNewControl.ButtonGrid.gameObject,
            iTween.Hash(
                "position", m_battleResultNewControl.DefaultPosDict["ButtonGrid"],
                "time", 0.5f,
                "islocal", true,
                "easetype", iTween.EaseType.easeOutExpo));

        m_battleResultNewControl.runBattleFinishEndCoNt();
    }
}
