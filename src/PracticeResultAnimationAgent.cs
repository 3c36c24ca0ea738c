/*
 * Plays the end-of-battle result sequence for a practice match as one Unity coroutine. It picks
 * the win, lose or draw title and slams it in with a fade and sound. The title then grows under
 * the arcane effects, is dismissed, and the class panels slide back into place. Timing comes from
 * WaitForSeconds yields between steps, while TweenAlpha and iTween tweens run alongside without
 * being awaited. Lottery and reward dialogs pause the sequence on win or lose, and the class-exp
 * gauge gets its own ticking sound stage before the closing callback is handed to
 * SetBattlePassGauge.
 */
using System.Collections;
using UnityEngine;
using Wizard.Foundation.Runtime.Logger;

/// <summary>
/// Only RunUI is overridden; it reads the inherited m_BattleCamera, so that camera has to be set
/// before RunUI starts.
/// </summary>
public class PracticeResultAnimationAgent : ResultAnimationAgent
{
	/// <summary>
	/// IsDraw on the controller is checked before isWin in every three-way branch, so a draw shows
	/// the draw title whatever isWin says, while the BGM choice later reads only isWin;
	/// hasSkippedStorySpecialBattleResult is not read here.
	/// </summary>
	public override IEnumerator RunUI(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector, bool isWin, bool hasSkippedStorySpecialBattleResult = false)
	{
		// The lottery image load is yielded before any visual starts, so a slow load delays the
		// whole sequence rather than the dialog later on.
		if (battleResultControl.ResultReporter.LotteryData.IsEnable)
		{
			yield return LoadLotteryImage(battleResultControl.ResultReporter.LotteryData);
		}
		m_BattleCamera.m_CutInCamera.gameObject.SetActive(false);
		// Setup step: the chosen title starts at ten times its size and fully transparent, the
		// other two titles are hidden, and the background gets a tint with alpha 0; the entry
		// tweens after the 0.1 s pause bring them in.
		if (battleResultControl.IsDraw)
		{
			battleResultControl.TitleWin.gameObject.SetActive(false);
			battleResultControl.TitleLose.gameObject.SetActive(false);
			battleResultControl.TitleDraw.gameObject.SetActive(true);
			battleResultControl.TitleDraw.transform.localScale = Vector3.one * 10f;
			battleResultControl.TitleDraw.alpha = 0f;
			// A draw tints the background green, a win amber and a loss blue, each starting
			// invisible until the alpha tween below.
			battleResultControl.Bg.color = new Color32(0, 48, 16, 0);
			// A draw reuses the lose header sprite.
			battleResultControl.ResultTitle.spriteName = "result_top_lose";
		}
		else if (isWin)
		{
			battleResultControl.TitleWin.transform.localScale = Vector3.one * 10f;
			battleResultControl.TitleWin.gameObject.SetActive(value: true);
			battleResultControl.TitleLose.gameObject.SetActive(value: false);
			battleResultControl.TitleDraw.gameObject.SetActive(value: false);
			battleResultControl.TitleWin.alpha = 0f;
			battleResultControl.Bg.color = new Color32(32, 24, 0, 0);
			battleResultControl.ResultTitle.spriteName = "result_top_win";
		}
		else
		{
			battleResultControl.TitleLose.transform.localScale = Vector3.one * 10f;
			battleResultControl.TitleWin.gameObject.SetActive(value: false);
			battleResultControl.TitleLose.gameObject.SetActive(value: true);
			battleResultControl.TitleDraw.gameObject.SetActive(value: false);
			battleResultControl.TitleLose.alpha = 0f;
			battleResultControl.Bg.color = new Color32(0, 24, 48, 0);
			battleResultControl.ResultTitle.spriteName = "result_top_lose";
		}
		battleResultControl.MainPanel.alpha = 1f;
		yield return new WaitForSeconds(0.1f);
		if (battleResultControl.IsDraw)
		{
			// Over 0.2 s the title fades to full alpha and shrinks from 10x to 1x with ease-in,
			// giving a slam-in; a draw plays the same two sounds as a loss.
			TweenAlpha.Begin(battleResultControl.TitleDraw.gameObject, 0.2f, 1f);
			iTween.ScaleTo(battleResultControl.TitleDraw.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOULOSE);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_LOSE);
		}
		else if (isWin)
		{
			TweenAlpha.Begin(battleResultControl.TitleWin.gameObject, 0.2f, 1f);
			iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOUWIN);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_WIN);
		}
		else
		{
			TweenAlpha.Begin(battleResultControl.TitleLose.gameObject, 0.2f, 1f);
			iTween.ScaleTo(battleResultControl.TitleLose.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_YOULOSE);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_JINGLE_LOSE);
		}
		// The background fades to alpha 0.75 over 0.5 s but only 0.2 s is awaited, so the arcane
		// layers start while it is still fading.
		TweenAlpha.Begin(battleResultControl.Bg.gameObject, 0.5f, 0.75f);
		yield return new WaitForSeconds(0.2f);
		TweenAlpha.Begin(battleResultControl.ArcaneIn.gameObject, 0.5f, 1f);
		TweenAlpha.Begin(battleResultControl.ArcaneOut.gameObject, 0.5f, 1f);
		// Both arcane layers scale to 1 over 2 s with ease-out-expo, starting from whatever scale
		// they already have.
		iTween.ScaleTo(battleResultControl.ArcaneIn.gameObject, iTween.Hash("scale", Vector3.one, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		iTween.ScaleTo(battleResultControl.ArcaneOut.gameObject, iTween.Hash("scale", Vector3.one, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		// The title is set to exactly scale 1 once the 0.2 s slam-in is due to end, then swells
		// linearly to 1.1 over 2 s, matching the 2 s wait below.
		if (battleResultControl.IsDraw)
		{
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
		if (battleResultControl.ResultMsgWindowFlag)
		{
			// The special result info runs as a separate coroutine, so however long it takes, it
			// does not extend the 2 s hold.
			StartCoroutine(battleResultControl.ShowSpecialResultInfo());
		}
		yield return new WaitForSeconds(2f);
		// Exit branch: a draw only fades its title and plays the draw back effect at AnchorBottom,
		// skipping the lottery and reward dialogs, which a win or loss awaits first.
		if (battleResultControl.IsDraw)
		{
			TweenAlpha.Begin(battleResultControl.TitleDraw.gameObject, 0.2f, 0f);
			GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_3, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
		}
		else
		{
			if (battleResultControl.ResultReporter.LotteryData.IsEnable)
			{
				yield return CreateLotteryDialog(battleResultControl.ResultReporter.LotteryData);
			}
			// When ShowRewardDialog returns true, the loop yields one frame at a time until
			// IsRewardWait clears; if the flag never clears, the sequence stops here.
			if (ShowRewardDialog(battleResultControl))
			{
				while (battleResultControl.IsRewardWait)
				{
					yield return null;
				}
			}
			if (isWin)
			{
				TweenAlpha.Begin(battleResultControl.TitleWin.gameObject, 0.2f, 0f);
				// Only the win title also grows to 3x while it fades out.
				iTween.ScaleTo(battleResultControl.TitleWin.gameObject, iTween.Hash("scale", Vector3.one * 3f, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
				GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_1, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
			}
			else
			{
				TweenAlpha.Begin(battleResultControl.TitleLose.gameObject, 0.2f, 0f);
				GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_2, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
			}
		}
		yield return new WaitForSeconds(0.2f);
		// isWin alone picks the loop, so a draw passed with isWin false gets the lose loop.
		if (isWin)
		{
			GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_WIN_LOOP, 0f);
		}
		else
		{
			GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_LOSE_LOOP, 0f);
		}
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_WINDOW_APPER);
		// Each panel slides back to its stored position over 0.5 s, staggered by delays of 0.1, 0
		// and 0.3 s; the string keys must be present in DefaultPosDict.
		iTween.MoveTo(battleResultControl.ClassCharObj.gameObject, iTween.Hash("position", battleResultControl.DefaultPosDict["ClassCharObj"], "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		iTween.MoveTo(battleResultControl.ResultTitle.gameObject, iTween.Hash("position", battleResultControl.DefaultPosDict["ResultTitle"], "time", 0.5f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		iTween.MoveTo(battleResultControl.ClassInfo.gameObject, iTween.Hash("position", battleResultControl.DefaultPosDict["ClassInfo"], "time", 0.5f, "delay", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		yield return new WaitForSeconds(1f);
		if (isWin)
		{
			PlayWinVoice();
		}
		GameMgr.GetIns().GetDataMgr().SetPlayerEmotionId("");
		GameMgr.GetIns().GetDataMgr().SetEnemyEmotionId("");
		// Exp stage of about 1.5 s: a 0.5 s lead-in, ten gauge ticks 0.05 s apart, then a 0.5 s
		// tail; it is skipped when AddClassExp is zero or negative.
		if (battleResultControl.AddClassExp > 0)
		{
			battleResultControl.SettingAddClassExpTextAnimation();
			yield return new WaitForSeconds(0.5f);
			for (int i = 0; i < 10; i++)
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_GAUGEUP);
				yield return new WaitForSeconds(0.05f);
			}
			yield return new WaitForSeconds(0.5f);
		}
		battleResultControl.SetDeckEditShowStatus(BattleResultUIController.CardEditType.ShowCardEdit, true);
		// The closing steps live in this callback rather than after it, so the coroutine ends as
		// soon as the callback is handed over; when the callback runs is decided by
		// SetBattlePassGauge.
		battleResultControl.SetBattlePassGauge(delegate
		{
			nextSceneSelector.Show();
			battleResultControl.PrepareAchievementLog();
			battleResultControl.FinishResult();
		});
	}
}
