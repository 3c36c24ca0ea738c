/*
 * Plays the rank-match battle result screen as one coroutine that its caller steps through frame
 * by frame. It sets up the win, lose or draw title, fades in the background and titles, shows an
 * optional lottery image and dialog and the winner reward, then slides the result panels into
 * place. The class experience, rank point and NtActivity gauges fill in turn, followed by the
 * promotion-series outcome, a rank up or down, entry into a promotion series, the battle pass
 * gauge and an optional home dialog. Each wait is either a fixed delay or a per-frame poll of a
 * flag or callback. The reward object held on GameMgr is removed and cleared before the scene
 * moves on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

/// <summary>
/// Rank-match variant of ResultAnimationAgent. Its one member overrides RunUI and uses inherited
/// members such as m_BattleCamera, the lottery helpers, HideEmotionMessage, ShowRewardDialog and
/// PlayWinVoice.
/// </summary>
public class RankMatchResultAnimationAgent : ResultAnimationAgent
{
    /// <summary>
    /// A draw takes precedence over isWin in the title, sound and effect branches. The looping BGM
    /// near the end checks only isWin.
    /// </summary>
    public override IEnumerator RunUI(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector,
        bool isWin, bool hasSkippedStorySpecialBattleResult = false)
    {
        // ハイライトカメラOff
        m_BattleCamera.m_CutInCamera.gameObject.SetActive(false);

        // 抽選会いいね画像を表示
        if (battleResultControl.ResultReporter.LotteryData.IsEnable)
        {
            // Yields on the image load, so title setup only starts once loading has finished.
            yield return LoadLotteryImage(battleResultControl.ResultReporter.LotteryData);
        }

        // Win or Lose or Draw
        if (battleResultControl.IsDraw)
        {
            // Each branch starts its title at ten times normal size and fully transparent, so the
            // tweens further down can shrink it to normal size while fading it in. The draw reuses
            // the lose banner sprite.
            battleResultControl.TitleWin.gameObject.SetActive(false);
            battleResultControl.TitleLose.gameObject.SetActive(false);
            battleResultControl.TitleDraw.gameObject.SetActive(true);
            battleResultControl.TitleDraw.transform.localScale = Vector3.one * 10;
            battleResultControl.TitleDraw.alpha = 0;
            // Each background colour keeps alpha 0, so the panel starts invisible until the tween
            // further down raises it to 0.75.
            battleResultControl.Bg.color = new Color32(0,48,16,0);
            battleResultControl.ResultTitle.spriteName = "result_top_lose";
        }
        else if(isWin)
        {
            battleResultControl.TitleWin.transform.localScale = Vector3.one * 10;
            battleResultControl.TitleWin.gameObject.SetActive(true);
            battleResultControl.TitleLose.gameObject.SetActive(false);
            battleResultControl.TitleDraw.gameObject.SetActive(false);
            battleResultControl.TitleWin.alpha = 0;
            battleResultControl.Bg.color = new Color32(32,24,0,0);
            battleResultControl.ResultTitle.spriteName = "result_top_win";
        }
        else
        {
            battleResultControl.TitleLose.transform.localScale = Vector3.one * 10;
            battleResultControl.TitleWin.gameObject.SetActive(false);
            battleResultControl.TitleLose.gameObject.SetActive(true);
            battleResultControl.TitleDraw.gameObject.SetActive(false);
            battleResultControl.TitleLose.alpha = 0;
            battleResultControl.Bg.color = new Color32(0,24,48,0);
            battleResultControl.ResultTitle.spriteName = "result_top_lose";
        }
        // The main panel becomes visible now, while its title and background are still
        // transparent.
        battleResultControl.MainPanel.alpha = 1;

        yield return new WaitForSeconds(0.1f);

        RankMatchBattleResult rankMatchBattleResult = battleResultControl.RankMatchBattleResultObject;
        // BeforeRankLv is used as a one-based rank level, so a player who was at level 3 reads
        // RankInfoList[2]. It must be at least 1 and within the list, or the lookup throws.
        RankInfo matchInfo = Wizard.Data.Load.data.RankInfoList[rankMatchBattleResult.BeforeRankLv - 1];
        
		// The needed-points background is hidden only while a promotion series that was running
		// before this match is still undecided. Example: with necessary_win 3 and reset_lose 2,
		// one win and one loss give false; a third win or a second loss gives true.
		bool showNeedPts = true;
		if( rankMatchBattleResult.IsPromoPrev )
		{
			if( PlayerStaticData.UserPromotionWinCount < matchInfo.necessary_win &&
				PlayerStaticData.UserPromotionLoseCount < matchInfo.reset_lose )
			{
				showNeedPts = false;
			}
		}
		battleResultControl.SetBackGroundNeedBattlePoint( showNeedPts );

		// Win or Lose or Draw
		if( battleResultControl.IsDraw )
        {
            // The title fade-in and its shrink from 10x to 1x both take 0.2 s, and the result call
            // and jingle play together.
            TweenAlpha.Begin(battleResultControl.TitleDraw.gameObject, 0.2f, 1);
            iTween.ScaleTo(battleResultControl.TitleDraw.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOULOSE);
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_LOSE);
        }
        else if (isWin)
        {
            TweenAlpha.Begin(battleResultControl.TitleWin.gameObject, 0.2f, 1);
            iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOUWIN);
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_WIN);
        }
        else
        {
            TweenAlpha.Begin(battleResultControl.TitleLose.gameObject, 0.2f, 1);
            iTween.ScaleTo(battleResultControl.TitleLose.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOULOSE);
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_LOSE);
        }

        // The background fades to 0.75 alpha over 0.5 s. The 0.2 s wait below lets the title land
        // before the arcane rings fade and scale in over 2 s.
        TweenAlpha.Begin(battleResultControl.Bg.gameObject, 0.5f, 0.75f);

        yield return new WaitForSeconds(0.2f);

        TweenAlpha.Begin(battleResultControl.ArcaneIn.gameObject, 0.5f, 1);
        TweenAlpha.Begin(battleResultControl.ArcaneOut.gameObject, 0.5f, 1);

        iTween.ScaleTo(battleResultControl.ArcaneIn.gameObject, iTween.Hash("scale", Vector3.one, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        iTween.ScaleTo(battleResultControl.ArcaneOut.gameObject, iTween.Hash("scale", Vector3.one, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));

        if (battleResultControl.IsDraw)
        {
            // The title snaps to normal size before a slow, linear 2 s growth to 1.1x, which
            // covers the 2 s wait below.
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TITLE_3, Vector3.zero);
            battleResultControl.TitleDraw.transform.localScale = Vector3.one;
            iTween.ScaleTo(battleResultControl.TitleDraw.gameObject, iTween.Hash("scale", Vector3.one * 1.1f, "time", 2f, "islocal", true, "easetype", iTween.EaseType.linear));
        }
        else if (isWin)
        {
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TITLE_1, Vector3.zero);
            battleResultControl.TitleWin.transform.localScale = Vector3.one;
            iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash("scale", Vector3.one * 1.1f, "time", 2f, "islocal", true, "easetype", iTween.EaseType.linear));
        }
        else
        {
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TITLE_2, Vector3.zero);
            battleResultControl.TitleLose.transform.localScale = Vector3.one;
            iTween.ScaleTo(battleResultControl.TitleLose.gameObject, iTween.Hash("scale", Vector3.one * 1.1f, "time", 2f, "islocal", true, "easetype", iTween.EaseType.linear));
        }

        HideEmotionMessage();

        // The special result info runs as its own coroutine, so it overlaps the 2 s pause instead
        // of lengthening it.
        if (battleResultControl.ResultMsgWindowFlag)
        {
            StartCoroutine(battleResultControl.ShowSpecialResultInfo());
        }

		yield return new WaitForSeconds(2f);

		if( battleResultControl.ResultReporter.LotteryData.IsEnable )
		{
			// The lottery dialog appears after the title display and holds the sequence until its
			// coroutine ends.
			yield return CreateLotteryDialog(battleResultControl.ResultReporter.LotteryData);
		}

        // 勝ちランクマッチ報酬
        RankWinnerReward winnerReward = GameMgr.GetIns()._rankWinnerReward;

        //　ListScene → BattleSceneまでの制御で報酬情報のインスタンスが渡ってこない場合の処置
        if (winnerReward == null)
        {
            //　通常ではここのルートは通らない
            int rankReward = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.BATTLE_WINNER_REWARD_GRADE);
            // The fallback builds a reward only when the stored grade is non-zero and the stored
            // message is non-empty. The new object starts inactive and is registered on GameMgr,
            // so the cleanup below also removes it.
            string messageString = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.BATTLE_WINNER_REWARD_STRING);
            if (rankReward != 0 && messageString != "")
            {
                winnerReward = UIManager.GetInstance().createRankWinnerReward();
                GameMgr.GetIns()._rankWinnerReward = winnerReward;
                winnerReward.SetInfomation(rankReward, messageString);
                winnerReward.gameObject.SetActive(false);
            }
        }

        if (winnerReward != null)
        {
            // The reward animation plays only on a win, for a fixed 3 s, and its hide coroutine
            // then starts without being awaited. On a loss or draw the reward is never shown but
            // is still removed below.
            if (isWin)
            {
                //　ランクマッチ報酬演出　時間計測
                float rewardTime = 3.0f;
                StartCoroutine(winnerReward.ResultWinnerReward());

                yield return new WaitForSeconds(rewardTime);

                StartCoroutine(winnerReward.HideRewardObject());
            }
        }

        if (battleResultControl.IsDraw)
        {
            TweenAlpha.Begin(battleResultControl.TitleDraw.gameObject, 0.2f, 0);
            // A draw skips the reward dialog and fades its title out at once.
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_3, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
        }
        else
        {
            // When ShowRewardDialog reports that it opened a dialog, the sequence polls
            // IsRewardWait every frame until the flag is cleared.
            if( ShowRewardDialog( battleResultControl ) )
            {
                while( battleResultControl.IsRewardWait )
                {
                    yield return null;
                }
            }

            if (isWin)
            {
                TweenAlpha.Begin(battleResultControl.TitleWin.gameObject, 0.2f, 0);
                // Only the win title also scales up to 3x while it fades out.
                iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash("scale", Vector3.one * 3f, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_1, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
            }
            else
            {
                TweenAlpha.Begin(battleResultControl.TitleLose.gameObject, 0.2f, 0);
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_2, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
            }
        }

        //次のさせんでのランクマッチ報酬
        if (winnerReward != null)
        {
            // Clearing the GameMgr reference keeps a later result screen from picking up this
            // match's reward.
            winnerReward.RemoveObject();
            GameMgr.GetIns()._rankWinnerReward = null;
        }

        yield return new WaitForSeconds(0.2f);

        // The loop BGM depends on isWin alone, so a draw plays the lose loop.
        if (isWin)
        {
            GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_WIN_LOOP);
        }
        else
        {
            GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_LOSE_LOOP);
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_WINDOW_APPER);

        // Panels slide back to positions stored in DefaultPosDict, staggered by delays of 0, 0.1,
        // 0.3 and 0.4 s. Each key must exist in the dictionary.
        iTween.MoveTo(battleResultControl.ClassCharObj.gameObject, iTween.Hash("position", battleResultControl.DefaultPosDict["ClassCharObj"], "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        iTween.MoveTo(battleResultControl.ResultTitle.gameObject, iTween.Hash("position", battleResultControl.DefaultPosDict["ResultTitle"], "time", 0.5f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        iTween.MoveTo(battleResultControl.ClassInfo.gameObject, iTween.Hash("position", battleResultControl.DefaultPosDict["ClassInfo"], "time", 0.5f, "delay", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        
        // During a promotion series the rank and NtActivity panels stay where they are here; the
        // promotion block below moves them only once the series ends.
        if(!rankMatchBattleResult.IsPromoPrev)
        {
            iTween.MoveTo(rankMatchBattleResult.RankInfo.gameObject, iTween.Hash("position", battleResultControl.DefaultPosDict["RankInfo"], "time", 0.5f, "delay", 0.4f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
            iTween.MoveTo(battleResultControl.NtActivityInfo.gameObject, iTween.Hash("position", battleResultControl.DefaultPosDict["NtActivityInfo"], "time", 0.5f, "delay", 0.4f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        }

        yield return new WaitForSeconds(1);


        // The win-streak display appears only from two wins on. Both labels fade in, and the
        // object slides in from 50 units right of its current local x.
        if (rankMatchBattleResult.WinCount > 1)
        {
            TweenAlpha.Begin(rankMatchBattleResult.WinsObj.labels[0].gameObject, 0.3f, 1);
            TweenAlpha.Begin(rankMatchBattleResult.WinsObj.labels[1].gameObject, 0.3f, 1);
            iTween.MoveFrom(rankMatchBattleResult.WinsObj.gameObject, iTween.Hash("x", rankMatchBattleResult.WinsObj.transform.localPosition.x + 50, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        }

        if (isWin)
        {
            PlayWinVoice();
        }

        // 経験値ゲージ
        if (battleResultControl.AddClassExp > 0)
        {
            // Each gauge block has the same timing: start the gauge animation, wait 0.5 s, play
            // ten tick sounds 0.05 s apart, then wait 0.5 s, about 1.5 s in all.
            battleResultControl.SettingAddClassExpTextAnimation();

            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < 10; ++i)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_GAUGEUP);
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(0.5f);
        }
        
        //--------------------------------
        // 昇格戦 結果
        //--------------------------------
        if ( rankMatchBattleResult.IsPromoPrev )
        {
			// RunMatchUI is started without being awaited, and a fixed 3.5 s wait gives it time to
			// play before the series outcome is checked.
			StartCoroutine(rankMatchBattleResult.RunMatchUI());
			yield return new WaitForSeconds(3.5f);

            bool isEndPromo = false;
            // Wins are checked before losses, so if both thresholds are reached the series counts
            // as a tier-up. The tier-up is awaited by raising IsRunUIStop and polling it each
            // frame until it is set back to false elsewhere.
            if( PlayerStaticData.UserPromotionWinCount >= matchInfo.necessary_win )
            {
                isEndPromo = true;
                StartCoroutine(rankMatchBattleResult.RunTierUp());

                battleResultControl.RankMatchBattleResultObject.IsRunUIStop = true;
                while( battleResultControl.RankMatchBattleResultObject.IsRunUIStop )
                {
                    yield return null;
                }

                yield return new WaitForSeconds(0.5f);
            }
            else if( PlayerStaticData.UserPromotionLoseCount >= matchInfo.reset_lose )
            {
                // A failed series plays its animation for a fixed 3 s, with no completion flag.
                isEndPromo = true;
                StartCoroutine(rankMatchBattleResult.RunFailed());
                yield return new WaitForSeconds(3f);
            }

            if( isEndPromo )
            {
				// When the series ends either way, the match count is reset and the rank and
				// NtActivity panels that were held back earlier slide into place.
				PlayerStaticData.UserPromotionMatchCount = 0;
				iTween.MoveTo( rankMatchBattleResult.RankInfo.gameObject, iTween.Hash( "position", battleResultControl.DefaultPosDict["RankInfo"], "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo ) );
				iTween.MoveTo( battleResultControl.NtActivityInfo.gameObject, iTween.Hash( "position", battleResultControl.DefaultPosDict["NtActivityInfo"], "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo ) );
				yield return new WaitForSeconds( 0.5f );
			}
        }

        // ランクバーゲージ
        if ( !rankMatchBattleResult.IsPromoPrev || !rankMatchBattleResult.IsPromoNow )
        {
			if ( rankMatchBattleResult.AddRankExp != 0 )
			{
				rankMatchBattleResult.SettingAddRankExpTextAnimation();

				yield return new WaitForSeconds( 0.5f );

				for ( int i = 0; i < 10; ++i )
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_RESULT_GAUGEUP );
					yield return new WaitForSeconds( 0.05f );
				}

				yield return new WaitForSeconds( 0.5f );
			}
			// Rank protection shows only when both the trigger and the setting in the match-finish
			// data are positive.
			if (Wizard.Data.RankMatchFinish.data.rank_protect_trigger > 0 &&
				Wizard.Data.RankMatchFinish.data.rank_protect_setting > 0 )
			{
				rankMatchBattleResult.RankProtect();

				yield return new WaitForSeconds(0.5f);
			}

			// The bonus is animated after the base rank change, with the same tick timing as the
			// other gauges.
			if( rankMatchBattleResult.RankExpBonus > 0 )
			{
				rankMatchBattleResult.AddRankExpBonus();
				yield return new WaitForSeconds( 0.5f );

				for( int i = 0; i < 10; ++i )
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_RESULT_GAUGEUP );
					yield return new WaitForSeconds( 0.05f );
				}

				yield return new WaitForSeconds( 0.5f );
			}
		}

        // ネタ活ゲージ
        if (battleResultControl.addNum > 0)
        {
            battleResultControl.AddNtActivityExp();

            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < 10; ++i)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_GAUGEUP);
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(0.5f);
        }

		//--------------------------------
		// 現在の格好がランクアップ
		//--------------------------------
		if( !rankMatchBattleResult.IsPromoPrev && !rankMatchBattleResult.IsPromoNow )
        {
			if( PlayerStaticData.UserRankCurrentFormat() > rankMatchBattleResult.BeforeRankLv )
			{
				StartCoroutine(rankMatchBattleResult.RunRankUp());

                battleResultControl.RankMatchBattleResultObject.IsRunUIStop = true;
                while( battleResultControl.RankMatchBattleResultObject.IsRunUIStop )
                {
                    yield return null;
                }

                yield return new WaitForSeconds(0.5f);
            }
            else if( PlayerStaticData.UserRankCurrentFormat() < rankMatchBattleResult.BeforeRankLv )
            {
				StartCoroutine(rankMatchBattleResult.RunRankDown());

				battleResultControl.RankMatchBattleResultObject.IsRunUIStop = true;
                while( battleResultControl.RankMatchBattleResultObject.IsRunUIStop )
                {
                    yield return null;
                }

                yield return new WaitForSeconds(0.5f);
            }
        }

		//--------------------------------
		// 昇格戦に突入
		//--------------------------------
		if ( !rankMatchBattleResult.IsPromoPrev && rankMatchBattleResult.IsPromoNow )
		{
			// Entering a new promotion series gets a fixed 3 s for its animation, which is started
			// on battleResultControl rather than on rankMatchBattleResult.
			StartCoroutine(battleResultControl.RunMatch());
			yield return new WaitForSeconds(3f);
		}

        // Every deck-edit option is enabled, then the sequence waits for the battle pass gauge.
        // Its callback sets a local flag that the loop polls once per frame.
        battleResultControl.SetDeckEditShowStatus(BattleResultUIController.CardEditType.ShowAll, true, true, true);

        bool battlePathUIFinish = false;
        battleResultControl.SetBattlePassGauge(() => { battlePathUIFinish = true; });

        while (!battlePathUIFinish)
        {
            yield return null;
        }

        // The home dialog is skipped when its data is null or disabled. Otherwise it holds the
        // sequence until its close callback sets homeDialogFinish.
        if (battleResultControl.ResultReporter.HomeDialogData != null &&
            battleResultControl.ResultReporter.HomeDialogData.IsEnable)
        {
            bool homeDialogFinish = false;

            MyPageHomeDialog.Create(UIManager.GetInstance().HomeDialogPrefab,
              battleResultControl.resultReporter.HomeDialogData, () => { homeDialogFinish = true; });

            while (!homeDialogFinish)
            {
                yield return null;
            }
        }

        // These steps run only after every animation and dialog above has ended: the next-scene
        // choices appear, then the achievement log, the result finish and the app-rating prompt
        // for a rank battle.
        nextSceneSelector.Show();
        battleResultControl.PrepareAchievementLog();
        battleResultControl.FinishResult();
        battleResultControl.AskForAppRate(DataMgr.BattleType.RankBattle);
    }
}
