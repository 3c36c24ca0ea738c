/*
 * Plays the story-battle result sequence as coroutines. RunUI sets up and animates the win, lose
 * or draw title, then takes one of two paths. For a skipped special-battle win it ends the battle
 * at once; otherwise it starts ShowResult. ShowResult clears the title, slides in the result
 * panels, plays the win voice and the experience gauge, then passes control to FinishResult
 * through the battle pass gauge callback. FinishResult shows the next-scene selector or checks
 * rewards, runs any lottery and story reward dialogs, and finally calls the controller's
 * FinishResult. The data manager's skip flag and emotion IDs are shared state that these steps
 * read and reset.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ストーリー戦バトルリザルト演出のエージェントクラス
/// </summary>
public class StoryResultAnimationAgent : ResultAnimationAgent
{
    /// <summary>
    /// ストーリー戦のリザルトUI制御
    /// </summary>
    /// <returns></returns>
    public override IEnumerator RunUI(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector, bool isWin, bool hasSkippedStorySpecialBattleResult = false)
    {
        // Lottery images are loaded before the title sequence starts; FinishResult checks the same
        // LotteryData again to create the dialog.
        if (battleResultControl.ResultReporter.LotteryData.IsEnable)
        {
            yield return LoadLotteryImage(battleResultControl.ResultReporter.LotteryData);
        }

        // スキップ演出TSを再生しなかった場合はスキップ演出スキップのフラグをリセットする。
        if (GameMgr.GetIns().GetDataMgr().SkipStorySpecialBatlleResult && !isWin)
        {
            GameMgr.GetIns().GetDataMgr().ResetStorySpecialBattleResultSkipFlag();
        }

        m_BattleCamera.m_CutInCamera.gameObject.SetActive(false);

        // A win with the skip flag set hides all three titles and clears both emotion IDs with no
        // animation; the same condition at the end of RunUI then bypasses ShowResult.
        if (GameMgr.GetIns().GetDataMgr().SkipStorySpecialBatlleResult & isWin) // スキップ戦演出スキップ
        {
            battleResultControl.TitleWin.gameObject.SetActive(false);
            battleResultControl.TitleLose.gameObject.SetActive(false);
            battleResultControl.TitleDraw.gameObject.SetActive(false);

            GameMgr.GetIns().GetDataMgr().SetPlayerEmotionId(string.Empty);
            GameMgr.GetIns().GetDataMgr().SetEnemyEmotionId(string.Empty);
        }
        else
        {
            // 引き分けの時
            if (battleResultControl.IsDraw)
            {
                // Each outcome starts its title at scale 10 and alpha 0 so the following tweens
                // can shrink it to 1 while it fades in; a draw reuses the lose header sprite.
                battleResultControl.TitleWin.gameObject.SetActive(false);
                battleResultControl.TitleLose.gameObject.SetActive(false);
                battleResultControl.TitleDraw.gameObject.SetActive(true);
                battleResultControl.TitleDraw.transform.localScale = (Vector3.one * 10);
                battleResultControl.TitleDraw.alpha = 0.0f;
                // The background starts with alpha 0 in every branch; the TweenAlpha after the
                // title tweens raises it to 0.75.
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
            // The main panel is made fully visible, then a 0.1 second pause comes before the 0.2
            // second fade-in and shrink from scale 10 to 1.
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

                // A draw plays the same result sound and jingle as a loss.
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
            // The background fades to 0.75 over 0.5 seconds, and the 0.2 second wait matches the
            // 0.2 second title shrink, so the arcane layers start after it.
            TweenAlpha.Begin(battleResultControl.Bg.gameObject, 0.5f, 0.75f);
            yield return new WaitForSeconds(0.2f);


            TweenAlpha.Begin(battleResultControl.ArcaneIn.gameObject, 0.5f, 1.0f);
            TweenAlpha.Begin(battleResultControl.ArcaneOut.gameObject, 0.5f, 1.0f);

            // Both arcane layers scale to 1 over 2 seconds with an ease-out curve, so most of the
            // growth happens early.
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
                // After the entry tween, the title scale is set back to 1 and grows linearly to
                // 1.1 over 2 seconds while the title effect plays; effect 3 goes with a draw, 1
                // with a win and 2 with a loss.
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
        }

        // スキップ演出スキップのフラグ被りに対応
        if (GameMgr.GetIns().GetDataMgr().SkipStorySpecialBatlleResult & isWin) // スキップ戦演出スキップ
        {
            // A skipped special-battle win still applies class level and experience, then ends the
            // battle straight into the scenario view; ShowResult, the reward dialogs and the
            // controller's FinishResult are not reached from this path.
            battleResultControl.SetClassLvAndExp();

            GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.Scenario, null);
        }
        else
        {
            // StartCoroutine is used instead of yield return, so RunUI completes while ShowResult
            // keeps running on this component.
            StartCoroutine(ShowResult(battleResultControl, nextSceneSelector, isWin));
        }
    }

    /// <summary>
    /// リザルト画面を出す演出
    /// </summary>
    /// <param name="battleResultControl"></param>
    /// <param name="isWin"></param>
    /// <returns></returns>
    IEnumerator ShowResult(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector, bool isWin)
    {
        HideEmotionMessage();

        if(battleResultControl.ResultMsgWindowFlag){
          // The special result info runs as its own coroutine alongside the 2 second wait below,
          // so it does not delay the title exit.
          StartCoroutine(battleResultControl.ShowSpecialResultInfo());
        }

        // Holds the title for 2 seconds, the same length as the 1.1 grow tween started in RunUI.
        yield return new WaitForSeconds(2f);

        if (battleResultControl.IsDraw)
        {
            TweenAlpha.Begin(battleResultControl.TitleDraw.gameObject, 0.2f, 0.0f);
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_3, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
        }
        else
        {
            if (isWin)
            {
                TweenAlpha.Begin(battleResultControl.TitleWin.gameObject, 0.2f, 0.0f);
                // Only the win title also scales up to 3 as it fades out; the draw and lose titles
                // only fade.
                iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash(new object[] {
                    "scale",Vector3.one * 3.0f,
                    "time", 0.2f,
                    "islocal",true,
                    "easetype",iTween.EaseType.easeInQuad,
                }));

            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_1, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
            }
            else
            {
                TweenAlpha.Begin(battleResultControl.TitleLose.gameObject, 0.2f, 0.0f);

            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_2, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
            }
        }
        yield return new WaitForSeconds(0.2f);

        if (isWin)
        {
            // The loop BGM depends only on isWin, so a draw gets the losing loop.
            GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_WIN_LOOP);
        }
        else
        {
            GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_LOSE_LOOP);
        }

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_WINDOW_APPER);
        // The panels move back to the positions saved in DefaultPosDict, with delays of 0.1, 0 and
        // 0.3 seconds so they arrive staggered; the 1 second wait covers the latest, which ends at
        // 0.3 + 0.5 = 0.8 seconds.
        iTween.MoveTo(battleResultControl.ClassCharObj.gameObject, iTween.Hash(new object[] { "position", battleResultControl.DefaultPosDict["ClassCharObj"], "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo }));
        iTween.MoveTo(battleResultControl.ResultTitle.gameObject, iTween.Hash(new object[] { "position", battleResultControl.DefaultPosDict["ResultTitle"], "time", 0.5f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo }));
        iTween.MoveTo(battleResultControl.ClassInfo.gameObject, iTween.Hash(new object[] { "position", battleResultControl.DefaultPosDict["ClassInfo"], "time", 0.5f, "delay", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo }));
        yield return new WaitForSeconds(1f);

        if (isWin)
        {
            // Only a win plays a voice, taken from the WIN entry of the player's emotion data.
            string voiceId = GameMgr.GetIns().GetDataMgr().GetPlayerEmotionData()[ClassCharaPrm.EmotionType.WIN].voice_id;

            GameMgr.GetIns().GetSoundMgr().PlayVoiceByKey(voiceId);
        }

        // Readyボイスをしならせた時一貫性の為WINIDも採留
        GameMgr.GetIns().GetDataMgr().SetPlayerEmotionId(string.Empty);
        GameMgr.GetIns().GetDataMgr().SetEnemyEmotionId(string.Empty);

        // リザルト画面経験値加算
        if (battleResultControl.AddClassExp > 0)
        {
            // When experience was gained, the gauge sound repeats 10 times at 0.05 second steps
            // (0.5 seconds in all), with a 0.5 second pause before and after.
            battleResultControl.SettingAddClassExpTextAnimation();
            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < 10; i++)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_GAUGEUP);
                yield return new WaitForSeconds(0.05f);
            }
            yield return new WaitForSeconds(0.5f);
        }

        // The flow continues only inside this callback, so FinishResult starts when
        // SetBattlePassGauge invokes it and not before.
        battleResultControl.SetBattlePassGauge(delegate()
        {
            StartCoroutine(FinishResult(battleResultControl, nextSceneSelector, isWin));
        });
    }

    public IEnumerator FinishResult(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector, bool isWin)
    {
        // The selector is shown for any loss and for every win outside the class tutorial; a
        // class-tutorial win skips it and checks rewards only when the selected chapter is
        // Cleared.
        if (!AreaSelectUI.IsClassTutorial || !isWin)
        {
            nextSceneSelector.Show();
        }
        else if (AreaSelectUI.SelectStoryInfoData.ClearStatus == AreaSelectUI.ChapterClearStatus.Cleared)
        {
            // バトル終了後に受け取れる報酬を確認する
            battleResultControl.RewardCheck();
        }

        battleResultControl.PrepareAchievementLog();

        // 懸賞処理
        if (battleResultControl.ResultReporter.LotteryData.IsEnable)
        {
            yield return CreateLotteryDialog(battleResultControl.ResultReporter.LotteryData);
        }

        // The story reward dialog is queued only for a win on a chapter whose Reward array is
        // non-empty; for example, a win on a chapter with two rewards passes true.
        bool isShowStoryRewardDialogQueue = isWin && AreaSelectUI.GetSelectChapterData().Reward.Length != 0;
        if (ShowRewardDialog(battleResultControl, isShowStoryRewardDialogQueue, false) == true)
        {
            // Polled once per frame until the controller clears IsRewardWait, so the controller's
            // FinishResult runs only after the reward dialogs close.
            while (battleResultControl.IsRewardWait == true)
            {
                // ダイアログ閉じるの待ち
                yield return null;
            }
        }

        battleResultControl.FinishResult();
    }
}
