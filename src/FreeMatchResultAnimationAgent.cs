/*
 * Plays the free-match result screen as a coroutine. It picks the draw, win or lose title from
 * IsDraw and isWin, animates it in with sounds and effects, and shows reward dialogs except on a
 * draw. It then slides in the class panels, may animate class experience, and hands off to the
 * battle pass gauge. Timing comes from WaitForSeconds steps between tween launches, so a tween
 * started in one step keeps running into the next. SetBattleCamera must be called beforehand,
 * because the first step reads m_BattleCamera, and the result only finishes when the gauge calls
 * the local completion function.
 */
using static Cute.Toolbox;
using System.Collections;
using UnityEngine;
using Wizard;
using Wizard.Battle.View;

/// <summary>
/// フリーマッチ専用のリザルトアニメーションを行うクラス
/// </summary>
public class FreeMatchResultAnimationAgent : ResultAnimationAgent
{
    public override IEnumerator RunUI(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector, bool isWin , bool hasSkippedStorySpecialBattleResult = false)
    {
		// Dereferences m_BattleCamera, so calling RunUI before SetBattleCamera fails here before
		// any UI changes.
		m_BattleCamera.m_CutInCamera.gameObject.SetActive(false);

		//----------------------------------
		//初期配置を行う
		if( battleResultControl.IsDraw )
		{
			battleResultControl.TitleWin.gameObject.SetActive( false );
			battleResultControl.TitleLose.gameObject.SetActive( false );
			battleResultControl.TitleDraw.gameObject.SetActive( true );
			battleResultControl.TitleDraw.transform.localScale = Vector3.one * 10.0f;
			battleResultControl.TitleDraw.alpha=0.0f;
			battleResultControl.Bg.color = new Color32(0,48,16,0);
			battleResultControl.ResultTitle.spriteName="result_top_lose";
		}
		else if( isWin )
		{
			battleResultControl.TitleWin.gameObject.SetActive( true );
			battleResultControl.TitleLose.gameObject.SetActive( false );
			battleResultControl.TitleDraw.gameObject.SetActive( false );
			battleResultControl.TitleWin.transform.localScale = Vector3.one * 10.0f;
			battleResultControl.TitleWin.alpha=0.0f;
			battleResultControl.Bg.color = new Color32(32,24,0,0);
			battleResultControl.ResultTitle.spriteName="result_top_win";
		}
		else
		{
			battleResultControl.TitleWin.gameObject.SetActive( false );
			battleResultControl.TitleLose.gameObject.SetActive( true );
			battleResultControl.TitleDraw.gameObject.SetActive( false );
			battleResultControl.TitleLose.transform.localScale = Vector3.one * 10.0f;
			battleResultControl.TitleLose.alpha=0.0f;
			battleResultControl.Bg.color = new Color32(0,24,48,0);
			battleResultControl.ResultTitle.spriteName="result_top_lose";
		}

		// The main panel becomes opaque at once; only the title and background start hidden.
		battleResultControl.MainPanel.alpha = 1.0f;

		yield return new WaitForSeconds(0.1f);
		

		//----------------------------------
		//演出を行う
		if( battleResultControl.IsDraw )
		{			
			// Fade-in and shrink from 10x to 1x share the same 0.2 seconds, giving a slam-in
			// effect; a draw plays the same two sounds as a loss.
			TweenAlpha.Begin( battleResultControl.TitleDraw.gameObject, 0.2f, 1.0f );
			iTween.ScaleTo(
				battleResultControl.TitleDraw.gameObject,
				iTween.Hash(
					"scale", Vector3.one,
					"time", 0.2f,
					"islocal", true,
					"easetype", iTween.EaseType.easeInQuad
				)
			);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOULOSE);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_LOSE);
		}
		else if( isWin )
		{
			TweenAlpha.Begin( battleResultControl.TitleWin.gameObject, 0.2f, 1.0f );
			iTween.ScaleTo(
				battleResultControl.TitleWin.gameObject,
				iTween.Hash(
					"scale", Vector3.one,
					"time", 0.2f,
					"islocal", true,
					"easetype", iTween.EaseType.easeInQuad
				)
			);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOUWIN);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_WIN);
		}
		else
		{
			TweenAlpha.Begin( battleResultControl.TitleLose.gameObject, 0.2f, 1.0f );
			iTween.ScaleTo(
				battleResultControl.TitleLose.gameObject,
				iTween.Hash(
					"scale", Vector3.one,
					"time", 0.2f,
					"islocal", true,
					"easetype", iTween.EaseType.easeInQuad
				)
			);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOULOSE);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_LOSE);
		}

		// The background fades to 0.75 alpha over 0.5 seconds, so it keeps fading through the next
		// 0.2-second wait and the ring tweens below.
		TweenAlpha.Begin( battleResultControl.Bg.gameObject, 0.5f, 0.75f );

		yield return new WaitForSeconds(0.2f);
			
		// Both arcane rings fade in over 0.5 seconds while scaling to 1 over 2 seconds with
		// easeOutExpo, so most of the growth happens early.
		TweenAlpha.Begin( battleResultControl.ArcaneIn.gameObject, 0.5f, 1.0f );
		TweenAlpha.Begin( battleResultControl.ArcaneOut.gameObject, 0.5f, 1.0f );

		iTween.ScaleTo(
			battleResultControl.ArcaneIn.gameObject,
			iTween.Hash(
				"scale", Vector3.one,
				"time", 2.0f,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutExpo
			)
		);

		iTween.ScaleTo(
			battleResultControl.ArcaneOut.gameObject,
			iTween.Hash(
				"scale", Vector3.one,
				"time", 2.0f,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutExpo
			)
		);


		if( battleResultControl.IsDraw )
		{
			GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TITLE_3,Vector3.zero,null);
			// The title is pinned at exactly 1x after its 0.2-second shrink and then grows slowly
			// to 1.1x over 2 seconds, matching the 2-second wait below.
			battleResultControl.TitleDraw.transform.localScale = Vector3.one;
			iTween.ScaleTo(
				battleResultControl.TitleDraw.gameObject,
				iTween.Hash(
					"scale", Vector3.one * 1.1f,
					"time", 2.0f,
					"islocal", true,
					"easetype", iTween.EaseType.linear
				)
			);
		}
		else if( isWin)
		{
			GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TITLE_1,Vector3.zero,null);
			battleResultControl.TitleWin.transform.localScale = Vector3.one;
			iTween.ScaleTo(
				battleResultControl.TitleWin.gameObject,
				iTween.Hash(
					"scale", Vector3.one * 1.1f,
					"time", 2.0f,
					"islocal", true,
					"easetype", iTween.EaseType.linear
				)
			);
		}
		else
		{
			GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_TITLE_2,Vector3.zero,null);
			battleResultControl.TitleLose.transform.localScale = Vector3.one;
			iTween.ScaleTo(
				battleResultControl.TitleLose.gameObject,
				iTween.Hash(
					"scale", Vector3.one * 1.1f,
					"time", 2.0f,
					"islocal", true,
					"easetype", iTween.EaseType.linear
				)
			);
		}

		HideEmotionMessage();

		// The special result info runs as its own coroutine and is not awaited, so it overlaps the
		// 2-second wait and the steps after it.
		if ( battleResultControl.ResultMsgWindowFlag )
		{
			StartCoroutine(battleResultControl.ShowSpecialResultInfo());
		}

		yield return new WaitForSeconds(2.0f);

		// A draw opens no reward dialog: the title fades out over 0.2 seconds and the draw back
		// effect is parented to AnchorBottom.
		if ( battleResultControl.IsDraw )
		{
			TweenAlpha.Begin( battleResultControl.TitleDraw.gameObject, 0.2f, 0.0f );
			GameMgr.GetIns().GetEffectMgr().Start(
				EffectMgr.EffectType.CMN_RESULT_BACK_3,
				battleResultControl.AnchorBottom.transform.position,
				battleResultControl.AnchorBottom.gameObject
			);
		}
		else
		{
			// リザルトダイアログを表示する
			if (ShowRewardDialog(battleResultControl, false, false))
			{
				// ShowRewardDialog set IsRewardWait to true only when it opened a dialog; polling
				// once per frame until the controller clears it makes the win or lose exit below
				// wait until the player has closed every reward dialog.
				while (battleResultControl.IsRewardWait)
				{
					yield return null;
				}
			}

			if ( isWin )
			{
				TweenAlpha.Begin( battleResultControl.TitleWin.gameObject, 0.2f, 0.0f );
				// A win title also blows up to 3x while fading out, whereas a lose title only
				// fades.
				iTween.ScaleTo(
					battleResultControl.TitleWin.gameObject,
					iTween.Hash(
						"scale", Vector3.one * 3.0f,
						"time", 0.2f,
						"islocal", true,
						"easetype", iTween.EaseType.easeInQuad
					)
				);
				GameMgr.GetIns().GetEffectMgr().Start(
					EffectMgr.EffectType.CMN_RESULT_BACK_1,
					battleResultControl.AnchorBottom.transform.position,
					battleResultControl.AnchorBottom.gameObject
				);
			}
			else
			{
				TweenAlpha.Begin( battleResultControl.TitleLose.gameObject, 0.2f, 0.0f );
				GameMgr.GetIns().GetEffectMgr().Start(
					EffectMgr.EffectType.CMN_RESULT_BACK_2,
					battleResultControl.AnchorBottom.transform.position,
					battleResultControl.AnchorBottom.gameObject
				);
			}
		}

		yield return new WaitForSeconds(0.2f);

		//----------------------------------
		// BGMの変化。
		// 勝敗に応じたBGMループを開始する。
		if( isWin )
		{
			// The loop is chosen by isWin alone, not IsDraw, so on a draw it follows whatever
			// isWin the caller passed.
			GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_WIN_LOOP, 0.0f);
		}
		else
		{
			GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_LOSE_LOOP, 0.0f);
		}

		// Sound for the panels that slide in next: the result title, class character and class
		// info each return to the position stored under their name in DefaultPosDict over 0.5
		// seconds, with delays of 0, 0.1 and 0.3 seconds.
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_WINDOW_APPER);

		//----------------------------------
		//アピールを行う
		iTween.MoveTo(
			battleResultControl.ClassCharObj.gameObject,
			iTween.Hash(
				"position", battleResultControl.DefaultPosDict["ClassCharObj"],
				"time", 0.5f,
				"delay", 0.1f,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutExpo
			)
		);

		iTween.MoveTo(
			battleResultControl.ResultTitle.gameObject,
			iTween.Hash(
				"position", battleResultControl.DefaultPosDict["ResultTitle"],
				"time", 0.5f,
				"delay", 0.0f,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutExpo
			)
		);

		iTween.MoveTo(
			battleResultControl.ClassInfo.gameObject,
			iTween.Hash(
				"position", battleResultControl.DefaultPosDict["ClassInfo"],
				"time", 0.5f,
				"delay", 0.3f,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutExpo
			)
		);

		// One second covers the longest slide (0.3 delay plus 0.5 time is 0.8 seconds) before the
		// voice and experience steps.
		yield return new WaitForSeconds(1.0f);

		if( isWin ){
			PlayWinVoice();
		} 
		// With gained class experience, the text animation gets 0.5 seconds, then the gauge sound
		// plays ten times 0.05 seconds apart (0.5 seconds), then 0.5 more seconds, adding 1.5
		// seconds in all; at zero or below the block is skipped.
		if ( battleResultControl.AddClassExp > 0 )
		{
			battleResultControl.SettingAddClassExpTextAnimation();
			yield return new WaitForSeconds(0.5f);

			for ( int i = 0; i < 10; i++ )
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_GAUGEUP);
				yield return new WaitForSeconds(0.05f);
			}

			yield return new WaitForSeconds(0.5f);
		}

		// No waits follow: the coroutine ends once the battle pass gauge is started, and the
		// remaining work runs later from the gauge's completion callback.
		battleResultControl.SetDeckEditShowStatus(
			BattleResultUIController.CardEditType.ShowAll,
			true,
			true,
			true
		);

		//----------------------------------------------------------------
		battleResultControl.SetBattlePassGauge( OnCompleteAfterResult );

		//----------------------------------------------------------------
		void OnCompleteAfterResult()
		{
			nextSceneSelector.Show();     //リザルトの画面より先に「もどる」のショートカットを表示する
			// The local function captures the coroutine's parameters, so it can still use them
			// after the coroutine has ended; the achievement log is prepared before FinishResult
			// runs.
			battleResultControl.PrepareAchievementLog();
			battleResultControl.FinishResult();
		}
    }
}
