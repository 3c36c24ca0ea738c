/*
 * Plays the arena battle result screen as one Unity coroutine. It first presets the win, lose or
 * draw title and the background, then steps through timed tweens, effects and sounds, waits on a
 * reward dialog if one opens, slides the class panels to their stored positions and runs the class
 * experience gauge. IsDraw is tested before isWin at every branch, so a draw overrides the win
 * flag there. The battle camera field from the base agent must be set before RunUI starts, because
 * the first step dereferences it. The closing steps are handed to SetBattlePassGauge as a
 * callback, so scene selection and result finishing wait on that controller.
 */
using System.Collections;
using UnityEngine;

public class ArenaResultAnimationAgent : ResultAnimationAgent
{
	/// <summary>
	/// Scripted waits add up to 0.1 + 0.2 + 2 + 0.2 + 1 = 3.5 seconds before the gauge step, plus
	/// any frames spent on the reward dialog, plus 1.5 seconds more when class experience was
	/// gained.
	/// </summary>
	public override IEnumerator RunUI(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector, bool isWin, bool hasSkippedStorySpecialBattleResult = false)
    {
        // The cut-in camera is switched off first, so its view stays off for the whole result
        // sequence.
        m_BattleCamera.m_CutInCamera.gameObject.SetActive(false);

        // Only the title for the outcome stays active. It starts at ten times its size and fully
        // transparent, so the next step can shrink and fade it in. Every background colour has
        // alpha 0, so the background stays hidden until its own fade, and the draw case reuses the
        // lose header sprite.
        if (battleResultControl.IsDraw)
        {
            battleResultControl.TitleWin.gameObject.SetActive(false);
            battleResultControl.TitleLose.gameObject.SetActive(false);
            battleResultControl.TitleDraw.gameObject.SetActive(true);
            battleResultControl.TitleDraw.transform.localScale = Vector3.one * 10f;
            battleResultControl.TitleDraw.alpha = 0f;
            battleResultControl.Bg.color = new Color32(0, 48, 16, 0);
            battleResultControl.ResultTitle.spriteName = "result_top_lose";
        }
        else if(isWin)
        {
            battleResultControl.TitleWin.gameObject.SetActive(true);
            battleResultControl.TitleLose.gameObject.SetActive(false);
            battleResultControl.TitleDraw.gameObject.SetActive(false);
            battleResultControl.TitleWin.transform.localScale = Vector3.one * 10f;
            battleResultControl.TitleWin.alpha = 0f;
            battleResultControl.Bg.color = new Color32(32, 24, 0, 0);
            battleResultControl.ResultTitle.spriteName = "result_top_win";
        }
        else
        {
            battleResultControl.TitleWin.gameObject.SetActive(false);
            battleResultControl.TitleLose.gameObject.SetActive(true);
            battleResultControl.TitleDraw.gameObject.SetActive(false);
            battleResultControl.TitleLose.transform.localScale = Vector3.one * 10f;
            battleResultControl.TitleLose.alpha = 0f;
            battleResultControl.Bg.color = new Color32(0, 24, 48, 0);
            battleResultControl.ResultTitle.spriteName = "result_top_lose";
        }
        
        // The main panel shows at once, while the preset title stays invisible for 0.1 seconds
        // before its entry tween starts.
        battleResultControl.MainPanel.alpha = 1f;
        yield return new WaitForSeconds(0.1f);

        // Entry tween: alpha goes from 0 to 1 and scale from 10 to 1, both in 0.2 seconds.
        // easeInQuad makes the shrink speed up toward the end, and the result voice and jingle
        // play with it. A draw plays the same two lose sounds.
        if (battleResultControl.IsDraw)
        {
            TweenAlpha.Begin(battleResultControl.TitleDraw.gameObject, 0.2f, 1f);
            iTween.ScaleTo(battleResultControl.TitleDraw.gameObject, iTween.Hash(new object[]{
                "scale", Vector3.one,
                "time", 0.2f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInQuad
            }));
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOULOSE);
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_LOSE);
        }
        else if (isWin)
        {
            TweenAlpha.Begin(battleResultControl.TitleWin.gameObject, 0.2f, 1f);
            iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash(new object[]{
                "scale", Vector3.one,
                "time", 0.2f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInQuad
            }));
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOUWIN);
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_WIN);
        }
        else
        {
            TweenAlpha.Begin(battleResultControl.TitleLose.gameObject, 0.2f, 1f);
            iTween.ScaleTo(battleResultControl.TitleLose.gameObject, iTween.Hash(new object[]{
                "scale", Vector3.one,
                "time", 0.2f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInQuad
            }));
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOULOSE);
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_LOSE);
        }
        
        // The background fades from alpha 0 to 0.75 over 0.5 seconds. The 0.2 second wait matches
        // the title entry time, so the arcane rings start once the title has landed.
        TweenAlpha.Begin(battleResultControl.Bg.gameObject, 0.5f, 0.75f);
        yield return new WaitForSeconds(0.2f);

        // Both arcane rings fade in over 0.5 seconds and scale to 1 over 2 seconds with
        // easeOutExpo, so most of the growth happens early.
        TweenAlpha.Begin(battleResultControl.ArcaneIn.gameObject, 0.5f, 1f);
        TweenAlpha.Begin(battleResultControl.ArcaneOut.gameObject, 0.5f, 1f);
        iTween.ScaleTo(battleResultControl.ArcaneIn.gameObject, iTween.Hash(new object[]{
            "scale", Vector3.one,
            "time", 2f,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutExpo
        }));
        iTween.ScaleTo(battleResultControl.ArcaneOut.gameObject, iTween.Hash(new object[]{
            "scale", Vector3.one,
            "time", 2f,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutExpo
        }));

        // In every branch the title scale is snapped to exactly 1 before a slow linear grow to 1.1
        // over 2 seconds, so the grow starts from rest size whatever the entry tween reached.
        // Title effects 3, 1 and 2 go with draw, win and lose, started at the origin with no
        // parent.
        if (battleResultControl.IsDraw)
        {
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TITLE_3, Vector3.zero, null);
            battleResultControl.TitleDraw.transform.localScale = Vector3.one;
            iTween.ScaleTo(battleResultControl.TitleDraw.gameObject, iTween.Hash(new object[]{
                "scale", Vector3.one * 1.1f,
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.linear
            }));
        }
        else if (isWin)
        {
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TITLE_1, Vector3.zero, null);
            battleResultControl.TitleWin.transform.localScale = Vector3.one;
            iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash(new object[]{
                "scale", Vector3.one * 1.1f,
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.linear
            }));
        }
        else
        {
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TITLE_2, Vector3.zero, null);
            battleResultControl.TitleLose.transform.localScale = Vector3.one;
            iTween.ScaleTo(battleResultControl.TitleLose.gameObject, iTween.Hash(new object[]{
                "scale", Vector3.one * 1.1f,
                "time", 2f,
                "islocal", true,
                "easetype", iTween.EaseType.linear
            }));
        }

        HideEmotionMessage();

        // ShowSpecialResultInfo runs as its own coroutine and is not awaited, so it overlaps the 2
        // second hold below.
        if (battleResultControl.ResultMsgWindowFlag)
        {
            StartCoroutine(battleResultControl.ShowSpecialResultInfo());
        }

        // This 2 second hold matches the length of the arcane and title scale tweens started
        // above.
        yield return new WaitForSeconds(2f);

        // A draw skips the reward dialog entirely; it only fades its title and starts back effect
        // 3 parented to AnchorBottom.
        if (battleResultControl.IsDraw)
        {
            TweenAlpha.Begin(battleResultControl.TitleDraw.gameObject, 0.2f, 0f);
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_3, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
        }
        else
        {
            // When ShowRewardDialog reports a dialog, the coroutine checks IsRewardWait once per
            // frame and moves on only after it turns false; if it never does, the sequence stays
            // here.
            if (ShowRewardDialog(battleResultControl))
            {
                while (battleResultControl.IsRewardWait) yield return null;
            }

            // The win title fades while scaling up to 3 times its size, and the lose title only
            // fades; each starts its back effect at AnchorBottom.
            if (isWin)
            {
                TweenAlpha.Begin(battleResultControl.TitleWin.gameObject, 0.2f, 0f);
                iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash(new object[]{
                    "scale", Vector3.one * 3f,
                    "time", 0.2f,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeInQuad
                }));
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_1, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
            }
            else
            {
                TweenAlpha.Begin(battleResultControl.TitleLose.gameObject, 0.2f, 0f);
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_2, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
            }
        }

        // After the 0.2 second title exit, the looping BGM is picked from isWin alone, not from
        // IsDraw.
        yield return new WaitForSeconds(0.2f);

        // BGM と SE
        if (isWin)
            GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_WIN_LOOP, 0f);
        else
            GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_LOSE_LOOP, 0f);

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_WINDOW_APPER);


        // The three panels move back to the local positions stored under these keys in
        // DefaultPosDict, each over 0.5 seconds with delays of 0.1, 0 and 0.3. The header leads,
        // and the last move ends at 0.8 seconds, inside the following 1 second wait.
        iTween.MoveTo(battleResultControl.ClassCharObj.gameObject, iTween.Hash(new object[]{
                "position", battleResultControl.DefaultPosDict["ClassCharObj"],
                "time", 0.5f,
                "delay", 0.1f,
                "islocal", true,
                "easetype", iTween.EaseType.easeOutExpo
            }));
        iTween.MoveTo(battleResultControl.ResultTitle.gameObject, iTween.Hash(new object[]{
                "position", battleResultControl.DefaultPosDict["ResultTitle"],
                "time", 0.5f,
                "delay", 0f,
                "islocal", true,
                "easetype", iTween.EaseType.easeOutExpo
            }));
        iTween.MoveTo(battleResultControl.ClassInfo.gameObject, iTween.Hash(new object[]{
                "position", battleResultControl.DefaultPosDict["ClassInfo"],
                "time", 0.5f,
                "delay", 0.3f,
                "islocal", true,
                "easetype", iTween.EaseType.easeOutExpo
            }));
        yield return new WaitForSeconds(1f);

        // The win voice plays only on a win, once the panels have settled.
        if (isWin)
            PlayWinVoice();

        // The gauge step runs only for positive AddClassExp: the text animation, a 0.5 second
        // pause, ten gauge ticks 0.05 seconds apart (0.5 seconds), then 0.5 seconds more.
        if (battleResultControl.AddClassExp > 0)
        {
            battleResultControl.SettingAddClassExpTextAnimation();
            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < 10; ++i)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_GAUGEUP);
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(0.5f);
        }

        battleResultControl.SetDeckEditShowStatus(BattleResultUIController.CardEditType.Hide, true, true, true);
        // The lambda holds the last steps, which run only when SetBattlePassGauge invokes it; the
        // coroutine itself ends right after AskForAppRate.
        battleResultControl.SetBattlePassGauge(() => {
            nextSceneSelector.Show();
            battleResultControl.PrepareAchievementLog();
            battleResultControl.FinishResult();
        });
        // AskForAppRate runs as soon as SetBattlePassGauge returns, with the TwoPick battle type,
        // and does not wait for the callback.
        battleResultControl.AskForAppRate(DataMgr.BattleType.TwoPick);
    }
}
