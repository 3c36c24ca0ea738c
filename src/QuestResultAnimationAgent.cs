/*
 * Runs the quest result sequence as a Unity coroutine, using the same title, arcane and
 * panel-slide timeline as PracticeResultAnimationAgent plus quest-specific steps. After the 2 s
 * title hold it awaits the lottery dialog for every outcome. In a puzzle battle that was not won,
 * it then hands a quest-exit callback to SetBattlePassGauge and stops early. Otherwise it awaits
 * any reward dialog and slides the quest point panel in with the class panels. It then plays up to
 * six gauge stages for class exp and the quest point sources in QuestFinish data, each built from
 * ten PlayUpdateGaugeSe ticks.
 */
using System.Collections;
using UnityEngine;
using Wizard.Foundation.Runtime.Logger;
using wizard.solaire.Scripts.RMT.Game.Battle;

/// <summary>
/// Created and owned by QuestResultAnimationHandler, which places it on its own GameObject and
/// passes it the battle camera.
/// </summary>
public class QuestResultAnimationAgent : ResultAnimationAgent
{
	/// <summary>
	/// As elsewhere in this method, IsDraw takes priority over isWin in three-way branches;
	/// hasSkippedStorySpecialBattleResult is not read.
	/// </summary>
	public override IEnumerator RunUI(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector, bool isWin, bool hasSkippedStorySpecialBattleResult = false)
	{
		// Yielded before any visual starts, so a slow lottery image load delays the whole
		// sequence.
		if (battleResultControl.ResultReporter.LotteryData.IsEnable)
		{
			yield return LoadLotteryImage(battleResultControl.ResultReporter.LotteryData);
		}
		m_BattleCamera.m_CutInCamera.gameObject.SetActive(false);
		// The chosen title starts at 10x scale and alpha 0 and the background tint at alpha 0; the
		// other titles are hidden until the entry tweens run.
		if (battleResultControl.IsDraw)
		{
			battleResultControl.TitleWin.gameObject.SetActive(false);
			battleResultControl.TitleLose.gameObject.SetActive(false);
			battleResultControl.TitleDraw.gameObject.SetActive(true);
			battleResultControl.TitleDraw.transform.localScale = Vector3.one * 10f;
			battleResultControl.TitleDraw.alpha = 0f;
			battleResultControl.Bg.color = new Color32(0, 48, 16, 0);
			// A draw reuses the lose header sprite.
			battleResultControl.ResultTitle.spriteName = "result_top_lose";
		}
		else if (isWin)
		{
			battleResultControl.TitleWin.transform.localScale = Vector3.one * 10f;
			battleResultControl.TitleWin.gameObject.SetActive(true);
			battleResultControl.TitleLose.gameObject.SetActive(false);
			battleResultControl.TitleDraw.gameObject.SetActive(false);
			battleResultControl.TitleWin.alpha = 0f;
			battleResultControl.Bg.color = new Color32(32, 24, 0, 0);
			battleResultControl.ResultTitle.spriteName = "result_top_win";
		}
		else
		{
			battleResultControl.TitleLose.transform.localScale = Vector3.one * 10f;
			battleResultControl.TitleWin.gameObject.SetActive(false);
			battleResultControl.TitleLose.gameObject.SetActive(true);
			battleResultControl.TitleDraw.gameObject.SetActive(false);
			battleResultControl.TitleLose.alpha = 0f;
			battleResultControl.Bg.color = new Color32(0, 24, 48, 0);
			battleResultControl.ResultTitle.spriteName = "result_top_lose";
		}
		battleResultControl.MainPanel.alpha = 1f;
		yield return new WaitForSeconds(0.1f);
		// Quest-only call, made after the 0.1 s pause and before the title tweens start.
		battleResultControl.SetBackGroundNeedBattlePoint(true);
		if (battleResultControl.IsDraw)
		{
			// Over 0.2 s the title fades in and shrinks from 10x to 1x with ease-in; a draw plays
			// the loss sounds.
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
		// Only 0.2 s of this 0.5 s background fade is awaited, so the arcane layers overlap it.
		TweenAlpha.Begin(battleResultControl.Bg.gameObject, 0.5f, 0.75f);
		yield return new WaitForSeconds(0.2f);
		TweenAlpha.Begin(battleResultControl.ArcaneIn.gameObject, 0.5f, 1f);
		TweenAlpha.Begin(battleResultControl.ArcaneOut.gameObject, 0.5f, 1f);
		iTween.ScaleTo(battleResultControl.ArcaneIn.gameObject, iTween.Hash("scale", Vector3.one, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		iTween.ScaleTo(battleResultControl.ArcaneOut.gameObject, iTween.Hash("scale", Vector3.one, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		// The title is set to scale 1 as the slam-in ends, then swells linearly to 1.1 across the
		// 2 s hold below.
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
			// Run as its own coroutine, so it does not lengthen the 2 s hold.
			StartCoroutine(battleResultControl.ShowSpecialResultInfo());
		}
		yield return new WaitForSeconds(2f);
		// The lottery dialog is awaited before the draw check here, so draws see it too, unlike in
		// PracticeResultAnimationAgent.
		if (battleResultControl.ResultReporter.LotteryData.IsEnable)
		{
			yield return CreateLotteryDialog(battleResultControl.ResultReporter.LotteryData);
		}
		// Early exit for a puzzle battle that was not won, including a draw passed with isWin
		// false. The callback finishes the result and ends the battle to the quest selection page.
		// yield break then skips the reward dialog, title fade-out, BGM, panel slides, gauge
		// stages, emotion reset and the deck-edit button.
		if (BattleManagerBase.GetIns().IsPuzzleMgr && !isWin)
		{
			battleResultControl.SetBattlePassGauge(delegate
			{
				battleResultControl.FinishResult();
				GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.QuestSelectionPage);
			});
			yield break;
		}
		if (battleResultControl.IsDraw)
		{
			TweenAlpha.Begin(battleResultControl.TitleDraw.gameObject, 0.2f, 0f);
			GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_BACK_3, battleResultControl.AnchorBottom.transform.position, battleResultControl.AnchorBottom.gameObject);
		}
		else
		{
			// When a reward dialog was shown, this polls IsRewardWait once per frame and continues
			// only after it clears.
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
				// Only the win title grows to 3x while fading.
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
		// The loop is chosen by isWin alone, so a non-win draw gets the lose loop.
		if (isWin)
		{
			GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_WIN_LOOP, 0f);
		}
		else
		{
			GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.SYS_LOSE_LOOP, 0f);
		}
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_WINDOW_APPER);
		iTween.MoveTo(battleResultControl.ClassCharObj.gameObject, iTween.Hash("position", battleResultControl.DefaultPosDict["ClassCharObj"], "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		iTween.MoveTo(battleResultControl.ResultTitle.gameObject, iTween.Hash("position", battleResultControl.DefaultPosDict["ResultTitle"], "time", 0.5f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		iTween.MoveTo(battleResultControl.ClassInfo.gameObject, iTween.Hash("position", battleResultControl.DefaultPosDict["ClassInfo"], "time", 0.5f, "delay", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		// The quest point panel uses the same 0.3 s delay as ClassInfo, so both arrive together;
		// QuestPointInfo must be a key in DefaultPosDict.
		iTween.MoveTo(battleResultControl.QuestBattleResultObject._questPointInfo.gameObject, iTween.Hash("position", battleResultControl.DefaultPosDict["QuestPointInfo"], "time", 0.5f, "delay", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		yield return new WaitForSeconds(1f);
		if (isWin)
		{
			PlayWinVoice();
		}
		// One counter is shared by every gauge loop below and reset by each for statement.
		int i;
		// Every gauge stage follows the same rhythm: a 0.5 s lead-in, ten 0.05 s ticks (0.5 s),
		// then a 0.5 s tail, about 1.5 s per stage, or about 9 s if all six run.
		if (battleResultControl.AddClassExp > 0)
		{
			battleResultControl.SettingAddClassExpTextAnimation();
			yield return new WaitForSeconds(0.5f);
			for (i = 0; i < 10; i++)
			{
				yield return PlayUpdateGaugeSe();
			}
			yield return new WaitForSeconds(0.5f);
		}
		// AddPoint is tested with != 0, so a negative change also animates, while the later stages
		// need a positive total or a non-empty list.
		if (Wizard.Data.QuestFinish.data.AddPoint != 0)
		{
			battleResultControl.QuestBattleResultObject.SettingAddQuestPointTextAnimation();
			yield return new WaitForSeconds(0.5f);
			for (i = 0; i < 10; i++)
			{
				yield return PlayUpdateGaugeSe();
			}
			yield return new WaitForSeconds(0.5f);
		}
		if (Wizard.Data.QuestFinish.data.WinBonusPoint > 0)
		{
			// This stage calls AddWinBonusQuestPoint instead of a text-animation setup like the
			// stages around it.
			battleResultControl.QuestBattleResultObject.AddWinBonusQuestPoint();
			yield return new WaitForSeconds(0.5f);
			for (i = 0; i < 10; i++)
			{
				yield return PlayUpdateGaugeSe();
			}
			yield return new WaitForSeconds(0.5f);
		}
		if (Wizard.Data.QuestFinish.data.GetTotalBonusPoint() > 0)
		{
			battleResultControl.QuestBattleResultObject.SettingAddBounusQuestPointTextAnimation();
			yield return new WaitForSeconds(0.5f);
			for (i = 0; i < 10; i++)
			{
				yield return PlayUpdateGaugeSe();
			}
			yield return new WaitForSeconds(0.5f);
		}
		// The common and character mission stages each run once, however many entries their lists
		// hold.
		if (Wizard.Data.QuestFinish.data.CommonMissionClearInfoList.Count > 0)
		{
			battleResultControl.QuestBattleResultObject.SettingAddCommonMissionQuestPointTextAnimation();
			yield return new WaitForSeconds(0.5f);
			for (i = 0; i < 10; i++)
			{
				yield return PlayUpdateGaugeSe();
			}
			yield return new WaitForSeconds(0.5f);
		}
		if (Wizard.Data.QuestFinish.data.CharacterMissionClearInfoList.Count > 0)
		{
			battleResultControl.QuestBattleResultObject.SettingAddCharacterMissionQuestPointTextAnimation();
			yield return new WaitForSeconds(0.5f);
			for (i = 0; i < 10; i++)
			{
				yield return PlayUpdateGaugeSe();
			}
			yield return new WaitForSeconds(0.5f);
		}
		// Emotion IDs are reset only after every gauge stage, so the puzzle early exit above
		// leaves them set.
		GameMgr.GetIns().GetDataMgr().SetPlayerEmotionId("");
		GameMgr.GetIns().GetDataMgr().SetEnemyEmotionId("");
		battleResultControl.SetDeckEditShowStatus(BattleResultUIController.CardEditType.ShowCardEdit, true);
		// The coroutine ends once this callback is handed over; it shows the next-scene selector,
		// prepares the achievement log and finishes the result when SetBattlePassGauge invokes it.
		battleResultControl.SetBattlePassGauge(delegate
		{
			nextSceneSelector.Show();
			battleResultControl.PrepareAchievementLog();
			battleResultControl.FinishResult();
		});
	}

	/// <summary>
	/// One gauge tick: plays the gauge-up sound, then waits 0.05 s. RunUI yields it as a nested
	/// coroutine, so its ten calls per stage take about 0.5 s.
	/// </summary>
	public IEnumerator PlayUpdateGaugeSe()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_GAUGEUP);
		yield return new WaitForSeconds(0.05f);
	}
}
