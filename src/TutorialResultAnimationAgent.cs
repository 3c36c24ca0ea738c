/*
 * Plays the tutorial-battle result sequence. RunUI sets up and animates the win, lose or draw
 * title with the same timings as the story sequence, holds it for 2 seconds, then leaves the
 * battle based on the stored tutorial state. In a tutorial battle, returnTutorial is scheduled 2
 * seconds later through Invoke. In tutorial replay mode, BattleEndTutorialReplay runs at once.
 * Emotion IDs are then cleared and the controller's FinishResult is called, with no panel,
 * experience, lottery or reward steps.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// チュートリアル戦バトルリザルト演出のエージェントクラス
/// </summary>
public class TutorialResultAnimationAgent : ResultAnimationAgent
{
    /// <summary>
    /// チュートリアル戦のリザルトUI制御
    /// </summary>
    /// <returns></returns>
    public override IEnumerator RunUI(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector, bool isWin, bool hasSkippedStorySpecialBattleResult = false)
    {
        // The cut-in camera comes from the base agent's m_BattleCamera, which
        // TutorialResultAnimationHandler sets through SetBattleCamera when it creates this agent.
        m_BattleCamera.m_CutInCamera.gameObject.SetActive(false);

        // 引き分けの時
        if (battleResultControl.IsDraw)
        {
            battleResultControl.TitleWin.gameObject.SetActive(false);
            battleResultControl.TitleLose.gameObject.SetActive(false);
            battleResultControl.TitleDraw.gameObject.SetActive(true);
            // Titles start at scale 10 and alpha 0 so the later tweens can shrink them to 1 while
            // fading in; the draw uses the lose header sprite.
            battleResultControl.TitleDraw.transform.localScale = (Vector3.one * 10);
            battleResultControl.TitleDraw.alpha = 0.0f;
            battleResultControl.Bg.color = new Color32(0, 48, 16, 0);  // 勝(赤),負(青)
            battleResultControl.ResultTitle.spriteName = "result_top_lose";
        }
        else
        {
            if (isWin)
            {
                battleResultControl.TitleWin.transform.localScale = (Vector3.one * 10);
                battleResultControl.TitleWin.gameObject.SetActive(true);
                battleResultControl.TitleLose.gameObject.SetActive(false);
                battleResultControl.TitleDraw.gameObject.SetActive(false);
                battleResultControl.TitleWin.alpha = 0.0f;
                battleResultControl.Bg.color = new Color32(32, 24, 0, 0);  // 勝(赤),負(青)
                battleResultControl.ResultTitle.spriteName = "result_top_win";
            }
            else
            {
                battleResultControl.TitleLose.transform.localScale = (Vector3.one * 10);
                battleResultControl.TitleWin.gameObject.SetActive(false);
                battleResultControl.TitleLose.gameObject.SetActive(true);
                battleResultControl.TitleDraw.gameObject.SetActive(false);
                battleResultControl.TitleLose.alpha = 0.0f;
                battleResultControl.Bg.color = new Color32(0, 24, 48, 0);  // 勝(赤),負(青)
                battleResultControl.ResultTitle.spriteName = "result_top_lose";
            }
        }
        battleResultControl.MainPanel.alpha = 1.0f;
        yield return new WaitForSeconds(0.1f);

        if (battleResultControl.IsDraw)
        {
            TweenAlpha.Begin(battleResultControl.TitleDraw.gameObject, 0.2f, 1.0f);

            iTween.ScaleTo(battleResultControl.TitleDraw.gameObject, iTween.Hash(new object[] {
                "scale",Vector3.one,
                "time", 0.2f,
                "islocal",true,
                "easetype",iTween.EaseType.easeInQuad,
            }));

            // A draw plays the losing result sound and jingle.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOULOSE);
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_LOSE);
        }
        else
        {
            if (isWin)
            {
                TweenAlpha.Begin(battleResultControl.TitleWin.gameObject, 0.2f, 1.0f);

                iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash(new object[] {
                        "scale",Vector3.one,
                        "time", 0.2f,
                        "islocal",true,
                        "easetype",iTween.EaseType.easeInQuad,
                    }));

                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOUWIN);
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_WIN);
            }
            else
            {
                TweenAlpha.Begin(battleResultControl.TitleLose.gameObject, 0.2f, 1.0f);

                iTween.ScaleTo(battleResultControl.TitleLose.gameObject, iTween.Hash(new object[] {
                        "scale",Vector3.one,
                        "time", 0.2f,
                        "islocal",true,
                        "easetype",iTween.EaseType.easeInQuad,
                    }));

                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOULOSE);
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_LOSE);
            }

        }
        // The background fades to 0.75 over 0.5 seconds, and the 0.2 second wait lets the 0.2
        // second title shrink finish before the arcane layers start.
        TweenAlpha.Begin(battleResultControl.Bg.gameObject, 0.5f, 0.75f);
        yield return new WaitForSeconds(0.2f);


        TweenAlpha.Begin(battleResultControl.ArcaneIn.gameObject, 0.5f, 1.0f);
        TweenAlpha.Begin(battleResultControl.ArcaneOut.gameObject, 0.5f, 1.0f);

        iTween.ScaleTo(battleResultControl.ArcaneIn.gameObject, iTween.Hash(new object[] {
            "scale",Vector3.one,
            "time", 2f,
            "islocal",true,
            "easetype",iTween.EaseType.easeOutExpo,
        }));
        iTween.ScaleTo(battleResultControl.ArcaneOut.gameObject, iTween.Hash(new object[] {
            "scale",Vector3.one,
            "time", 2f,
            "islocal",true,
            "easetype",iTween.EaseType.easeOutExpo,
        }));

        // 引き分けの時
        if (battleResultControl.IsDraw)
        {
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TITLE_3, Vector3.zero, null);
            battleResultControl.TitleDraw.transform.localScale = Vector3.one;
            iTween.ScaleTo(battleResultControl.TitleDraw.gameObject, iTween.Hash(new object[] {
                "scale",Vector3.one * 1.1f,
                "time", 2f,
                "islocal",true,
                "easetype",iTween.EaseType.linear,
            }));

        }
        else
        {
            if (isWin)
            {
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TITLE_1, Vector3.zero, null);
                battleResultControl.TitleWin.transform.localScale = Vector3.one;
                iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash(new object[] {
                    "scale",Vector3.one * 1.1f,
                    "time", 2f,
                    "islocal",true,
                    "easetype",iTween.EaseType.linear,
                }));
            }
            else
            {
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TITLE_2, Vector3.zero, null);
                battleResultControl.TitleLose.transform.localScale = Vector3.one;
                iTween.ScaleTo(battleResultControl.TitleLose.gameObject, iTween.Hash(new object[] {
                    "scale",Vector3.one * 1.1f,
                    "time", 2f,
                    "islocal",true,
                    "easetype",iTween.EaseType.linear,
                }));
            }

        }
        // Holds the title for the 2 second grow tween to 1.1; this sequence shows no result panels
        // afterwards.
        yield return new WaitForSeconds(2f);

        if (BattleManagerBase.IsTutorial)
        {
            // Invoke calls returnTutorial by name after another 2 seconds, so renaming that method
            // breaks this call with no compile error; RunUI does not wait and goes straight on to
            // FinishResult.
            Invoke("returnTutorial",2.0f);
        }
        else if(AreaSelectUI.AREASELECT_MODE == AreaSelectUI.AreaSelectMode.TutorialReplay) {
            // Replay mode is checked only when the battle is not a tutorial battle.
            BattleEndTutorialReplay(isWin);
        }

        // Readyボイスをしならせた時一貫性の為WINIDも採留
        GameMgr.GetIns().GetDataMgr().SetPlayerEmotionId(string.Empty);
        GameMgr.GetIns().GetDataMgr().SetEnemyEmotionId(string.Empty);

        battleResultControl.FinishResult();
    }
    private void returnTutorial()
    {
        // Steps 1, 11 and 21 end the battle into the area select view; step 31 and any other step
        // do nothing here.
        switch (Wizard.Data.Load.data._userTutorial.tutorial_step)
        {
            // ここで戦闘から抜ける処理
            case 1:
            case 11:
            case 21:
                GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.AreaSelect);
                break;

            case 31:
                break;
        }
    }
    private void BattleEndTutorialReplay(bool isWin)
    {
        // Replay steps 1 and 11 return to area select, and steps 21 and 100 go to the scenario on
        // a win or to area select on a loss; any other step does nothing.
        switch (Wizard.Data.Load.data._userTutorial.tutorial_replay_step)
        {
            // ここで戦闘から抜ける処理
            case 1:
            case 11:
                GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.AreaSelect);
                break;

            case 21:
            case 100:
                if (isWin)
                {
                    // The scenario path shows in-scene loading and a fade close first; once the
                    // fade closes, the battle-ending coroutine runs on UIManager and switches the
                    // view in its callback.
                    UIManager.GetInstance().createInSceneLoading();
                    UIManager.GetInstance().CreatFadeClose(() => {
                        UIManager.GetInstance().StartCoroutine(GameMgr.GetIns().GetBattleCtrl().BattleEnd(() =>
                        {
                            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Scenario);
                        }));
                    });
                }
                else
                {
                    GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.AreaSelect);
                }
                break;
        }
    }

    private void OnRequestTutorialFinish(Cute.NetworkTask.ResultCode successcode)
    {
        // Builds the first scene first, then after the fade close ends the battle, destroys the
        // area select view and switches to the scenario.
        Wizard.ToolboxGame.SetUp.BuildFirstScene();
        UIManager.GetInstance().createInSceneLoading();
        UIManager.GetInstance().CreatFadeClose(() => {
            UIManager.GetInstance().StartCoroutine(GameMgr.GetIns().GetBattleCtrl().BattleEnd(() =>
            {// シナリオへ
                UIManager.GetInstance().DestroyView(UIManager.ViewScene.AreaSelect);
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Scenario);
            }));
        });
    }
}
