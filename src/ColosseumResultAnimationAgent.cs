/*
 * Plays the colosseum battle result screen as a Unity coroutine with the same opening timeline as
 * the arena flow: title preset and slam-in, background and arcane fades, reward dialog wait, panel
 * slide-in and class experience gauge. It then reads the colosseum result effect from the shared
 * arena data. Unless that effect is None, it picks a match title sprite and gives RunMatch 3
 * seconds. IsDraw is checked before isWin at each branch. The base agent's battle camera must be
 * set before RunUI runs, and the closing steps are deferred to the battle pass gauge callback.
 */
using System.Collections;
using UnityEngine;

public class ColosseumResultAnimationAgent : ResultAnimationAgent
{
    const float OBJECT_APPEAR_MOVE_SEC = 0.5f;  // オブジェクトの出現時間
    /// <summary>
    /// These delays stagger the panel slide-in: title at 0, class character at 0.1 and class info
    /// at 0.3 seconds. With 0.5 second moves, the last one ends at 0.8 seconds.
    /// </summary>
    const float RESULT_TITLE_DELAY_SEC = 0f;  // リザルトタイトルのディレイ開始までの時間
    const float CLASS_CHAR_DELAY_SEC = 0.1f;      // クラスキャラのディレイ開始までの時間
    const float CLASS_INFO_DELAY_SEC = 0.3f;      // クラスお気に入りキャラのディレイ開始までの時間
    const float GAUGE_WAIT_SEC = 0.5f;                  // ゲージが動き終わるまで待つ時間

    

	/// <summary>
	/// Scripted waits total 0.1 + 0.2 + 2 + 0.2 + 1 = 3.5 seconds. Add 1.5 seconds when AddClassExp
	/// is positive, 3 seconds when a result effect is shown, and any frames spent on the reward
	/// dialog.
	/// </summary>
	public override IEnumerator RunUI(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector, bool isWin, bool hasSkippedStorySpecialBattleResult = false)
    {

        // Dereferences the battle camera set on the base agent, so SetBattleCamera must have run
        // before this coroutine starts.
        m_BattleCamera.m_CutInCamera.gameObject.SetActive(false);

        // Only the title for the outcome stays active, preset at scale 10 and alpha 0. Every
        // background colour carries alpha 0, and a draw reuses the lose header sprite.
        if(battleResultControl.IsDraw)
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

        
        // The 0.1 second wait keeps the invisible preset in place before the entry tweens start.
        battleResultControl.MainPanel.alpha = 1f;
        yield return new WaitForSeconds(0.1f);

        // Entry tween: scale goes from 10 to 1 and alpha from 0 to 1, both over 0.2 seconds. A
        // draw plays the lose voice and jingle.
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
        
        // The background fades to alpha 0.75 over 0.5 seconds, and the 0.2 second wait lets the
        // title entry finish first.
        TweenAlpha.Begin(battleResultControl.Bg.gameObject, 0.5f, 0.75f);

        yield return new WaitForSeconds(0.2f);

        // 光周り
        TweenAlpha.Begin(battleResultControl.ArcaneIn.gameObject, 0.5f, 1f);
        // Both rings reach full alpha in 0.5 seconds but keep scaling for 2 seconds with
        // easeOutExpo, the same span as the 2 second hold below.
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

        // タイトル
        if (battleResultControl.IsDraw)
        {
            // In each branch the scale is snapped to 1, so the linear 2 second grow to 1.1 starts
            // from rest size. Effects 3, 1 and 2 go with draw, win and lose.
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

        if (battleResultControl.ResultMsgWindowFlag)
        {
            // Not awaited: the special result info runs alongside the 2 second hold.
            StartCoroutine(battleResultControl.ShowSpecialResultInfo());		// 特別ダイアログ表示
        }

        yield return new WaitForSeconds(2f);

        // A draw never shows the reward dialog; it just fades its title and starts back effect 3
        // at AnchorBottom.
        if (battleResultControl.IsDraw)
        {
            TweenAlpha.Begin(battleResultControl.TitleDraw.gameObject, 0.2f, 0f);
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_3, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
        }
        else
        {
            // If ShowRewardDialog returns true, the coroutine yields each frame until IsRewardWait
            // is false, with no timeout.
            if (ShowRewardDialog(battleResultControl))
            {
                while (battleResultControl.IsRewardWait) yield return null;		// リワードダイアログが閉じるのを待つ
            }

            // The win exit scales the title up to 3 while fading it; the lose exit only fades.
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

        // The BGM loop is chosen by isWin alone, so the draw flag plays no part here.
        yield return new WaitForSeconds(0.2f);

        if (isWin)
            GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_WIN_LOOP, 0f);
        else
            GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_LOSE_LOOP, 0f);

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_WINDOW_APPER);

        // クラスキャラ移動状態にセット
        iTween.MoveTo(battleResultControl.ClassCharObj.gameObject, iTween.Hash(new object[]{
				"position", battleResultControl.DefaultPosDict["ClassCharObj"],
				"time", 0.5f,
				"delay", CLASS_CHAR_DELAY_SEC,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutExpo
			}));
        // リザルトタイトル移動状態にセット
        iTween.MoveTo(battleResultControl.ResultTitle.gameObject, iTween.Hash(new object[]{
				"position", battleResultControl.DefaultPosDict["ResultTitle"],
				"time", 0.5f,
				"delay", RESULT_TITLE_DELAY_SEC,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutExpo
			}));
        // クラスお気に入りキャラ移動状態にセット
        iTween.MoveTo(battleResultControl.ClassInfo.gameObject, iTween.Hash(new object[]{
				"position", battleResultControl.DefaultPosDict["ClassInfo"],
				"time", 0.5f,
				"delay", CLASS_INFO_DELAY_SEC,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutExpo
			}));
        // The 1 second wait covers the staggered moves, which end by 0.8 seconds.
        yield return new WaitForSeconds(1f);

        if(isWin)
            PlayWinVoice();

        // クラスゲージが動く演出
        if (battleResultControl.AddClassExp > 0)
        {
            // Gauge sequence: text animation, 0.5 seconds, the 0.5 seconds of ticks from
            // PlayGaugeUpSe awaited as a nested coroutine, then 0.5 seconds more.
            battleResultControl.SettingAddClassExpTextAnimation();

            yield return new WaitForSeconds(0.5f);
            yield return PlayGaugeUpSe();
            yield return new WaitForSeconds(0.5f);
        }
        // 対戦情勢表示
        var colosseumInfo = Wizard.Data.ArenaData.ColosseumData;
        // ResultEffect comes from the shared Wizard.Data arena data, not from battleResultControl.
        // None skips this block and its 3 seconds. GroupA picks title 01, Final picks 02, and any
        // other value picks 03.
        if (colosseumInfo.ResultEffect != ArenaColosseum.eResultEffect.None)
        {
            if (colosseumInfo.ResultEffect == ArenaColosseum.eResultEffect.GroupA)
            {
                battleResultControl.TitleMatch.spriteName = "colosseum_battle_title_01";
            }
            else if (colosseumInfo.ResultEffect == ArenaColosseum.eResultEffect.Final)
            {
                battleResultControl.TitleMatch.spriteName = "colosseum_battle_title_02";
            }
            else
            {
                battleResultControl.TitleMatch.spriteName = "colosseum_battle_title_03";
            }
            // RunMatch is started but not awaited; the fixed 3 second wait is all the time it gets
            // before the ending steps.
            StartCoroutine(battleResultControl.RunMatch());

            yield return new WaitForSeconds(3f);
        }


        // Same deferred ending as the arena flow, without the app-rate prompt; the lambda runs
        // only when SetBattlePassGauge invokes it.
        battleResultControl.SetDeckEditShowStatus(BattleResultUIController.CardEditType.Hide, true, true, true);
        battleResultControl.SetBattlePassGauge(() =>
        {
            nextSceneSelector.Show();
            battleResultControl.PrepareAchievementLog();
            battleResultControl.FinishResult();
        });
    }

    /// <summary>
    /// Plays the gauge tick ten times, 0.05 seconds apart, for 0.5 seconds in all; the sound
    /// manager is fetched once before the loop.
    /// </summary>
    IEnumerator PlayGaugeUpSe()
    {
        SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
        for (int i = 0; i < 10; ++i)
        {
            soundMgr.PlaySe(Se.TYPE.SYS_RESULT_GAUGEUP);
            yield return new WaitForSeconds(0.05f);
        }
    }
}
